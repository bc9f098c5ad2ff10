/*
 * Compiles semantic-model expressions into ExpressionCompilationResult values. It first walks the
 * expression's role path from the context entity, then branches on the runtime type of the
 * expression's node. Attribute references recurse into the attribute's own expression or its
 * calculated attribute. Function nodes go to an IFunctionCompiler looked up by name in a table
 * that subclasses must fill through AddFunctionCompiler before compiling. Errors gather in one
 * list passed down to function compilers; exceptions come only from a null or unsupported node, a
 * calculated attribute without a context entity, or the assert helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation;

/// <summary>
/// Responsible to provide compilation service for expressions
/// </summary>
public abstract class FunctionCompilerManager
{
    /// <summary>
    /// Maps a function name to its IFunctionCompiler and is filled only by AddFunctionCompiler.
    /// With string keys, Hashtable uses default string equality, so lookup is ordinal and
    /// case-sensitive.
    /// </summary>
    private readonly Hashtable _expressionCompilers = new Hashtable();

    /// <summary>
    /// Compiles an expression in an attribute context
    /// </summary>
    /// <param name="contextEntity">Context Entity</param>
    /// <param name="expression">Expression</param>
    /// <returns>Compilation result</returns>
    public ExpressionCompilationResult Compile(Entity contextEntity, Expression expression)
    {
        // AllowOneToMany is false here, so a OneToMany role in the path is flagged unless the
        // compiled result turns out to be an aggregate.
        return this.Compile(expression, new ExpressionCompilationContext(contextEntity, false));
    }

    /// <summary>
    /// Compiles a CalculatedAttribute. Finds the context entity from the CalculatedAttribute and compiles.
    /// </summary>
    /// <param name="calculatedAttribute">Calculated Attribute</param>
    public ExpressionCompilationResult Compile(Expression calculatedAttribute)
    {
        // The context entity comes from the expression's ContextEntityID custom property; when
        // that property is absent, a SemanticModelingException is thrown before any compiling
        // happens.
        return this.Compile(calculatedAttribute, new ExpressionCompilationContext(GetCalculatedAttributeContextEntity(calculatedAttribute), false));
    }

    /// <summary>
    /// Checks whether an expression can be compiled successfully or not. If not, this method throws
    /// a CompilationException.
    /// </summary>
    /// <param name="contextEntity">Context Entity</param>
    /// <param name="expression">Expression</param>
    public void AssertNoCompilationErrors(Entity contextEntity, Expression expression)
    {
        // Compile only records errors; the overload below turns an unsuccessful result into an
        // exception.
        ExpressionCompilationResult result = this.Compile(contextEntity, expression);
        this.AssertNoCompilationErrors(result);
    }

    /// <summary>
    /// Checks whether an expression can be compiled successfully or not. If not, this method throws
    /// a CompilationException.
    /// </summary>
    public void AssertNoCompilationErrors(ExpressionCompilationResult expressionCompilationResult)
    {
        if (!expressionCompilationResult.Successful)
        {
            // The exception carries the full error list, so callers can inspect every error found,
            // not only the first.
            throw new CompilationException("There were errors during expression compilation.", expressionCompilationResult.CompilationErrors);
        }
    }

    /// <summary>
    /// Returns the collection of registered function namess
    /// </summary>
    public IEnumerable RegisteredFunctionNames
    {
        // Returns the table's live key collection, whose enumeration order Hashtable does not
        // define.
        get { return this._expressionCompilers.Keys; }
    }

    #region Private members

    internal ExpressionCompilationResult Compile(Expression expression, ExpressionCompilationContext context)
    {
        List<GrapeCity.DataModel.SemanticModeling.ExpressionError> compilationErrorList = new List<GrapeCity.DataModel.SemanticModeling.ExpressionError>();
        // Each call through this overload starts a fresh, empty error list; the three-argument
        // overload lets a caller append to a list it already holds.
        return this.Compile(expression, context, compilationErrorList);
    }

    internal ExpressionCompilationResult Compile(Expression expression,
        ExpressionCompilationContext context, IList<GrapeCity.DataModel.SemanticModeling.ExpressionError> compilationErrorList)
    {
        bool forbiddenOneToManyRoles = false;
        // CheckPath returns null only when a path item has a null role; the result then carries
        // just the errors gathered so far and no node is examined.
        Entity Entity = CheckPath(expression, context, compilationErrorList, out forbiddenOneToManyRoles);
        if (Entity == null)
        {
            return new ExpressionCompilationResult(compilationErrorList);
        }

        // Each node-type check below is a separate if, and only the branch matching the node's
        // runtime type sets this; a value still null at the end means the node type is
        // unsupported.
        ExpressionCompilationResult compilationResult = null;
        AttributeReferenceNode attributeReferenceNode = expression.Node as AttributeReferenceNode;
        if (attributeReferenceNode != null)
        {
            if (attributeReferenceNode.Attribute == null)
            {
                if (attributeReferenceNode.CalculatedAttribute != null)
                {
                    // Goes through the public Compile overload, so the calculated attribute
                    // compiles with its own new error list in its own context entity, and its
                    // errors stay in its own result.
                    compilationResult = this.Compile(GetCalculatedAttributeContextEntity(attributeReferenceNode.CalculatedAttribute), attributeReferenceNode.CalculatedAttribute);
                }
                else
                {
                    compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.NullAttributeInAttributeReference));
                    compilationResult = new ExpressionCompilationResult(compilationErrorList);
                }
            }
            else
            {
                // The attribute must belong to the entity reached by the path; a mismatch is
                // recorded, but compilation carries on.
                if (!Entity.Attributes.Contains(attributeReferenceNode.Attribute))
                {
                    compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.AttributeReferenceDoesNotCorrespondToPath));
                }
                if (attributeReferenceNode.Attribute.Expression != null)
                {
                    // The attribute's expression compiles against the attribute's owning entity
                    // with its own error list; the checks below compare that result against the
                    // attribute's declared metadata.
                    compilationResult = this.Compile(attributeReferenceNode.Attribute.Entity, attributeReferenceNode.Attribute.Expression);
                    // DataType values are combined as flags, so this reports a mismatch only when
                    // no flag is shared; an attribute declaring two types whose expression yields
                    // one of them passes.
                    if ((attributeReferenceNode.Attribute.DataType & compilationResult.DataType) == 0)
                    {
                        compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.AttributeAndItsExpressionDataTypeMismatch));
                    }
                    // Only an attribute declared non-nullable can fail here, when its expression
                    // may be null or its path crosses a OneToZeroOrOne role.
                    if (!attributeReferenceNode.Attribute.Nullable && IsNullable(compilationResult.IsNullable, attributeReferenceNode.Attribute.Expression.Path))
                    {
                        compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.AttributeAndItsExpressionIsNullableMismatch));
                    }
                    if (compilationResult.IsAggregate != attributeReferenceNode.Attribute.IsAggregate)
                    {
                        compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.AttributeAndItsExpressionIsAggregateMismatch));
                    }
                }
                else
                {
                    // An attribute with no expression is not compiled; the result is built from
                    // its declared type, nullability, aggregate and grouping flags.
                    compilationResult = new ExpressionCompilationResult(compilationErrorList,
                        attributeReferenceNode.Attribute.DataType, attributeReferenceNode.Attribute.Nullable, false,
                        attributeReferenceNode.Attribute.IsAggregate, attributeReferenceNode.Attribute.DiscourageGrouping);
                }
            }
        }

        LiteralNode literalNode = expression.Node as LiteralNode;
        if (literalNode != null)
        {
            // A literal must sit directly on the context entity; a path is reported as an error,
            // yet a result is still produced.
            if (expression.Path.Count != 0)
            {
                compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.LiteralAndNullCannotHasPath));
            }

            // A literal counts as nullable exactly when its value is null.
            compilationResult = new ExpressionCompilationResult(compilationErrorList, literalNode.DataType,
                literalNode.Value == null, literalNode.IsArray);
        }

        ParameterReferenceNode parameterReferenceNode = expression.Node as ParameterReferenceNode;
        if (parameterReferenceNode != null)
        {
            Parameter parameter = parameterReferenceNode.Parameter;
            if (parameter == null)
            {
                compilationErrorList.Add( new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.NullParameterReference, parameterReferenceNode.ParameterName));
            }
            else if (!InHierarchyFilter(expression))
            {
                compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.UnexpectedParameterReference, parameterReferenceNode.ParameterName));
            }

            // A missing parameter still yields a result, with data type 0 and not nullable, so the
            // checks that follow can run.
            compilationResult = new ExpressionCompilationResult(compilationErrorList,
                parameter != null ? parameter.DataType : 0, parameter != null && parameter.Nullable, false);
        }

        EntityReferenceNode entityReferenceNode = expression.Node as EntityReferenceNode;
        if (entityReferenceNode != null)
        {
            if (entityReferenceNode.Entity == null)
            {
                compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.NullEntityInEntityReference));
            }
            // With an empty path, Entity is the context entity and no comparison is made; with a
            // path, the referenced entity must be the one the path reaches.
            if ((Entity != entityReferenceNode.Entity) && (expression.Path.Count != 0))
            {
                compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.EntityReferenceDoesNotCorrespondToPath));
            }

            compilationResult = new ExpressionCompilationResult(compilationErrorList, DataType.Entity, false, false);
        }

        FunctionNode functionNode = expression.Node as FunctionNode;
        if (functionNode != null)
        {
            // Null and empty names return early, skipping the one-to-many check and the
            // related-entity step below.
            if (functionNode.FunctionName == null)
            {
                compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.NullFunctionName));

                compilationResult = new ExpressionCompilationResult(compilationErrorList);
                return compilationResult;
            }
            if (functionNode.FunctionName.Length == 0)
            {
                compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.EmptyFunctionName));

                compilationResult = new ExpressionCompilationResult(compilationErrorList);
                return compilationResult;
            }

            // The as-cast gives null both for an unregistered name and for a stored value that is
            // not an IFunctionCompiler.
            IFunctionCompiler functionCompiler = this._expressionCompilers[functionNode.FunctionName] as IFunctionCompiler;
            if (functionCompiler == null)
            {
                compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.FunctionIsNotSupported, functionNode.FunctionName));

                compilationResult = new ExpressionCompilationResult(compilationErrorList);
                return compilationResult;
            }
            // The function compiler receives the same context and shared error list, so errors it
            // reports join this compilation's errors.
            compilationResult = functionCompiler.Compile(expression, context, compilationErrorList);
        }

        if (expression.Node is NullNode)
        {
            if (expression.Path.Count != 0)
            {
                compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.LiteralAndNullCannotHasPath));
            }
            // Null has data type 0 and is always nullable.
            compilationResult = new ExpressionCompilationResult(compilationErrorList, 0, true, false, false);
        }

        if (compilationResult == null)
        {
            if (expression.Node == null)
            {
                throw new NullExpressionNodeException();
            }

            throw new NotSupportedException(string.Format("ExpressionNode of type '{0}' is not supported", expression.Node.GetType().Name));
        }
        // if the expression is not part of aggregation and that contains oneToMany role 
        // it will generate unwanted relationship to the main query, so throw limitation error
        if (!compilationResult.IsAggregate && forbiddenOneToManyRoles)
        {
            // forbiddenOneToManyRoles is set only when the context disallows OneToMany, so
            // contexts that allow it never reach this error.
            compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.OneToManyPathNotAllowedInCurrentContext));
        }

        // this context entity must be join with current context for proper filter
        compilationResult.RelatedEntities.Add(Entity);
        return compilationResult;
    }

    /// <summary>
    /// Walks up from the expression, remembering the child it came from; at the first Hierarchy
    /// found, it returns whether that child is the hierarchy's Filter. Only the nearest Hierarchy
    /// is checked, and running out of parents gives false.
    /// </summary>
    private static bool InHierarchyFilter(Expression expression)
    {
        SemanticQueryItem current = expression.ParentSemanticQueryItem;
        // Starting with the expression itself lets an expression that is directly a hierarchy's
        // Filter match on the first step.
        SemanticQueryItem parent = expression;

        while (current != null)
        {
            if (current is Hierarchy)
            {
                return ((Hierarchy)current).Filter == parent;
            }
            parent = current;
            current = GetParent(current);
        }

        return false;
    }

    /// <summary>
    /// Maps each known item kind to its owner; any other type returns null, which ends the walk in
    /// InHierarchyFilter with false.
    /// </summary>
    private static SemanticQueryItem GetParent(SemanticQueryItem item)
    {
        Expression expression = item as Expression;
        if (expression != null)
        {
            return expression.ParentSemanticQueryItem;
        }

        ExpressionNode expressionNode = item as ExpressionNode;
        if (expressionNode != null)
        {
            return expressionNode.Expression;
        }

        Grouping grouping = item as Grouping;
        if (grouping != null)
        {
            return grouping.Hierarchy;
        }

        SubtotalSet subtotalSet = item as SubtotalSet;
        if (subtotalSet != null)
        {
            return subtotalSet.MeasureGroup;
        }

        SubtotalSetGroupingItem subtotalSetGroupingItem = item as SubtotalSetGroupingItem;
        if (subtotalSetGroupingItem != null)
        {
            return subtotalSetGroupingItem.SubtotalSet;
        }

        SubtotalSetMeasureItem subtotalSetMeasureItem = item as SubtotalSetMeasureItem;
        if (subtotalSetMeasureItem != null)
        {
            return subtotalSetMeasureItem.SubtotalSet;
        }

        return null;
    }

    /// <summary>
    /// Path items with a null Role are skipped; that error is reported by CheckPath.
    /// </summary>
    private static bool IsNullable(bool nullable, IEnumerable<RolePathItem> path)
    {
        // A nullable input stays nullable; otherwise one OneToZeroOrOne role anywhere in the path
        // makes the result nullable. A null path returns the input unchanged.
        if (path != null)
        {
            if (!nullable)
            {
                if (path.Any(pathItem => pathItem.Role != null && pathItem.Role.Cardinality == Cardinality.OneToZeroOrOne)) {
                    return true;
                }
            }
        }
        return nullable;
    }

    /// <summary>
    /// Starts at the context entity and, for each role, checks that the role starts at the current
    /// entity, then moves to its related entity. An empty path returns the context entity; a path
    /// of one role returns that role's RelatedEntity.
    /// </summary>
    private static Entity CheckPath(Expression expression,
        ExpressionCompilationContext context,
        ICollection<GrapeCity.DataModel.SemanticModeling.ExpressionError> compilationErrorList,
        out bool forbiddenOneToManyRoles)
    {
        forbiddenOneToManyRoles = false;
        Entity entity = context.Entity;
        foreach (RolePathItem rolePathItem in expression.Path)
        {
            if (rolePathItem.Role == null)
            {
                compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.NullRoleInExpressionPath));
                // A null role cannot be followed, so the walk stops at once and the caller builds
                // an error-only result.
                return null;
            }
            if (rolePathItem.Role.Entity != entity)
            {
                // An inconsistent step is recorded, but the walk still moves on through the role's
                // RelatedEntity.
                compilationErrorList.Add(new GrapeCity.DataModel.SemanticModeling.ExpressionError(ErrorLevel.Error, expression, ErrorMessages.InconsistentPath));
            }
            if (!context.AllowOneToMany)
            {
                // A OneToMany role, outside an aggregate, causes the
                // OneToManyPathNotAllowedInCurrentContext error.
                if (rolePathItem.Role.Cardinality == Cardinality.OneToMany)
                {
                    forbiddenOneToManyRoles = true;
                }
            }
            entity = rolePathItem.Role.RelatedEntity;
        }
        return entity;
    }

    private static Entity GetCalculatedAttributeContextEntity(Expression calculatedAttribute)
    {
        CustomProperty contextEntityIdProperty = calculatedAttribute.CustomProperties.Find("ContextEntityID");
        if (contextEntityIdProperty != null)
        {
            // The stored value must be a non-empty string; its first character is dropped before
            // the rest is parsed as a Guid, and a failed parse throws from the converter.
            string contextEntityGuidAsString = ((string)contextEntityIdProperty.Value).Substring(1);
            GuidConverter converter = new GuidConverter();
            Guid contextEntityId = (Guid)converter.ConvertFrom(contextEntityGuidAsString);
            return calculatedAttribute.SemanticModel.FindItem<Entity>(contextEntityId);
        }
        throw new SemanticModeling.SemanticModelingException("Calculated attribute contains no context entity."); //No ContextEntityID for Calculated Attribute
    }

    #endregion

    #region Protected members

    /// <summary>
    /// Subclasses register their compilers here before compiling. Hashtable.Add throws
    /// ArgumentException on a duplicate function name and ArgumentNullException on a null name, so
    /// each name maps to exactly one compiler.
    /// </summary>
    protected void AddFunctionCompiler(IFunctionCompiler functionCompiler)
    {
        if (functionCompiler == null)
        {
            throw new ArgumentNullException("functionCompiler");
        }

        _expressionCompilers.Add(functionCompiler.FunctionName, functionCompiler);
    }

    #endregion
}
