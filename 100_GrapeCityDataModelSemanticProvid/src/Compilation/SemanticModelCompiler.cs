/*
 * Checks a semantic model's structure and compiles its attribute expressions, collecting every
 * problem as an Error in a CompilationResult rather than stopping at the first.
 * Compile(SemanticModel) first checks the model-level preconditions and then walks each entity.
 * Each entity in turn checks its attributes (and their variations), roles, parameters and every
 * attribute-reference collection. Each level wraps the messages it gathers with its own context
 * through UpdateErrorsContext, so one message ends up nested inside several labels. The model is
 * held read-only for the whole walk and restored afterwards, whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    /// <summary>
    /// Compiles structure and computable expressions of semantic model.
    /// </summary>
    public abstract class SemanticModelCompiler
    {
        /// <summary>
        /// Shared default compiler; it is built with a SemanticModelFunctionCompilerManager, so
        /// attribute expressions are checked against the functions that class registers.
        /// </summary>
        public static SemanticModelCompiler DefaultInstance = new DefaultSemanticModelCompiler(new SemanticModelFunctionCompilerManager());

        /// <summary>
        /// Used only by Compile(Attribute, string) to compile attribute expressions; it is set once
        /// in the constructor.
        /// </summary>
        private readonly FunctionCompilerManager _functionCompilerManager;

        protected SemanticModelCompiler(FunctionCompilerManager functionCompilerManager)
        {
            _functionCompilerManager = functionCompilerManager;
        }

        /// <summary>
        /// Compiles structure and computable expressions of <paramref name="semanticModel"/>.
        /// </summary>
        /// <param name="semanticModel"></param>
        /// <returns><see cref="CompilationResult"/> that contains compilation errors if exist.</returns>
        public abstract CompilationResult Compile(SemanticModel semanticModel);

        private class DefaultSemanticModelCompiler : SemanticModelCompiler
        {
            public DefaultSemanticModelCompiler(FunctionCompilerManager functionCompilerManager) : base(functionCompilerManager) { }

            public override CompilationResult Compile(SemanticModel semanticModel)
            {
                var compilationResult = new CompilationResult();

                var isReadOnly = semanticModel.IsReadOnly;
                // The model is locked during the walk and the earlier flag is restored in the
                // finally block. That restore also runs for the early returns below.
                semanticModel.IsReadOnly = true;

                try
                {
                    if (semanticModel.DataSourceView == null)
                    {
                        // Without a data source view nothing else is checked, and the result holds
                        // this single error.
                        compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.NullDataSourceViewInSemanticModel));
                        return compilationResult;
                    }

                    if (semanticModel.DataSourceView.DataSources.Count == 0)
                    {
                        compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.ThereIsNoDataSourceInSemanticModel));
                        return compilationResult;
                    }

                    // Unlike the two checks above, this one does not return, so the entity errors
                    // are still collected after it.
                    if (semanticModel.Perspectives.Count > 0)
                    {
                        compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.PerspectivesNotSupported));
                    }

                    try
                    {
                        foreach (Entity entity in semanticModel.Entities)
                        {
                            compilationResult.Join(Compile(entity));
                        }
                    }
                    catch (NullExpressionNodeException)
                    {
                        // A null expression node discards every error gathered so far and reports
                        // only this one.
                        compilationResult.Errors.Clear();
                        compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.NullExpressionNode));
                        return compilationResult;
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception becomes an error with code int.MaxValue carrying the
                    // exception message. Errors joined before the throw are kept.
                    compilationResult.Errors.Add(new Error(ErrorLevel.Error, int.MaxValue, ex.Message, Array.Empty<object>()));
                }
                finally
                {
                    semanticModel.IsReadOnly = isReadOnly;
                }

                return compilationResult;
            }

            private CompilationResult Compile(Entity entity)
            {
                if (entity.SemanticModel == null)
                {
                    return new CompilationResult(new Error(ErrorLevel.Error, ErrorMessages.NullSemanticModelInEntity, entity.Id, entity.Name));
                }

                // The entity must be the very instance the model returns for its id. A different
                // object with the same id fails, and so does an id that finds nothing.
                if (!ReferenceEquals(entity, entity.SemanticModel.FindItem<Entity>(entity.Id)))
                {
                    return new CompilationResult(new Error(ErrorLevel.Error, ErrorMessages.NotValidEntityId, entity.Id, entity.Name));
                }

                var compilationResult = new CompilationResult();

                foreach (Attribute attribute in entity.Attributes)
                {
                    compilationResult.Join(Compile(attribute));
                }

                foreach (Role entityRole in entity.Roles)
                {
                    compilationResult.Join(Compile(entityRole));
                }

                foreach (EntityParameter entityParameter in entity.Parameters)
                {
                    compilationResult.Join(Compile(entityParameter));
                }

                if (entity.DefaultSecurityFilter != null)
                {
                    CompilationResult result = Compile(entity.DefaultSecurityFilter);
                    // The filter's errors are prefixed with "DefaultSecurityFilter: " before they
                    // are joined. The entity context is added once more at the end.
                    compilationResult.Join(new CompilationResult(UpdateErrorsContext(result.Errors, "DefaultSecurityFilter: {0}")));
                }

                // This returns a fresh result, so errors already gathered from attributes, roles,
                // parameters and the default security filter are not returned. The entity context
                // label is not added either.
                if (entity.IdentifyingAttributes.Count == 0)
                {
                    return new CompilationResult(new Error(ErrorLevel.Error, ErrorMessages.EmptyIdentifyingAttributes, entity.Name));
                }

                foreach (AttributeReference identifyingAttribute in entity.IdentifyingAttributes)
                {
                    CompilationResult result = Compile(identifyingAttribute);
                    compilationResult.Join(new CompilationResult(UpdateErrorsContext(result.Errors, "IdentifyingAttributes: {0}")));
                }

                foreach (AttributeReference defaultDetailAttribute in entity.DefaultDetailAttributes)
                {
                    CompilationResult result = Compile(defaultDetailAttribute);
                    compilationResult.Join(new CompilationResult(UpdateErrorsContext(result.Errors, "DefaultDetailAttributes: {0}")));
                }

                foreach (AttributeReference defaultAggregateAttribute in entity.DefaultAggregateAttributes)
                {
                    CompilationResult result = Compile(defaultAggregateAttribute);
                    compilationResult.Join(new CompilationResult(UpdateErrorsContext(result.Errors, "DefaultAggregateAttributes: {0}")));

                    if (defaultAggregateAttribute.Attribute != null && defaultAggregateAttribute.Attribute.IsAggregate == false)
                    {
                        // This error is added after the reference's own errors were labelled, so
                        // it only receives the entity context at the end.
                        compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.NonAggregateAttributeInAggregateCollection, defaultAggregateAttribute.Attribute.Id));
                    }
                }

                foreach (SortAttribute sortAttribute in entity.SortAttributes)
                {
                    CompilationResult result = Compile(sortAttribute.AttributeReference);
                    compilationResult.Join(new CompilationResult(UpdateErrorsContext(result.Errors, "SortAttributes: {0}")));
                }

                foreach (AttributeReference securityFilter in entity.SecurityFilters)
                {
                    CompilationResult result = Compile(securityFilter);
                    compilationResult.Join(new CompilationResult(UpdateErrorsContext(result.Errors, "SecurityFilters: {0}")));
                }

                // Example: an attribute message M comes back as "Attribute (id: 'a', name: 'n'):
                // M". Here it becomes "Entity (id: 'e', name: 'x'): Attribute (id: 'a', name:
                // 'n'): M".
                return new CompilationResult(UpdateErrorsContext(compilationResult.Errors, "Entity (id: '{1}', name: '{2}'): {0}", entity.Id, entity.Name));
            }

            private CompilationResult Compile(Attribute attribute)
            {
                return Compile(attribute, "Attribute");
            }

            /// <summary>
            /// Variations are compiled recursively through this same method with the prefix
            /// "Variation". The prefix fills {3} in the context format, so nested variations are
            /// labelled with their own ids.
            /// </summary>
            private CompilationResult Compile(Attribute attribute, string prefix)
            {
                if (attribute.SemanticModel == null)
                {
                    return new CompilationResult(new Error(ErrorLevel.Error, ErrorMessages.NullSemanticModelInAttribute, attribute.Id, attribute.Name));
                }

                if (!ReferenceEquals(attribute, attribute.SemanticModel.FindItem<Attribute>(attribute.Id)))
                {
                    return new CompilationResult(new Error(ErrorLevel.Error, ErrorMessages.NotValidAttributeId, attribute.Id, attribute.Name));
                }

                var compilationResult = new CompilationResult();

                if (attribute.Expression != null)
                {
                    // The expression is compiled in the scope of the attribute's entity. Its own
                    // errors are copied into the result unchanged, and then its type, nullability
                    // and aggregation are compared with the attribute's.
                    ExpressionCompilationResult expressionCompilationResult = _functionCompilerManager.Compile(attribute.Entity, attribute.Expression);

                    foreach (var expressionError in expressionCompilationResult.CompilationErrors)
                    {
                        compilationResult.Errors.Add(expressionError);
                    }

                    // DataType values are combined with a bitwise AND. The check fails only when
                    // the expression type and the attribute type have no bit in common.
                    if ((expressionCompilationResult.DataType & attribute.DataType) == 0)
                    {
                        compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.AttributeAndItsExpressionDataTypeMismatch));
                    }

                    // A non-nullable attribute is rejected if its expression may be null, either
                    // directly or through its role path (see IsNullable).
                    if (!attribute.Nullable && IsNullable(expressionCompilationResult.IsNullable, attribute.Expression.Path))
                    {
                        compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.AttributeAndItsExpressionIsNullableMismatch));
                    }

                    if (expressionCompilationResult.IsAggregate != attribute.IsAggregate)
                    {
                        compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.AttributeAndItsExpressionIsAggregateMismatch));
                    }
                }

                foreach (Attribute variation in attribute.Variations)
                {
                    compilationResult.Join(Compile(variation, "Variation"));
                }

                return new CompilationResult(UpdateErrorsContext(compilationResult.Errors, "{3} (id: '{1}', name: '{2}'): {0}", attribute.Id, attribute.Name, prefix));
            }

            /// <summary>
            /// Returns true when the expression is already nullable. It also returns true when the
            /// path is non-null and any role on it has Cardinality.OneToZeroOrOne, because that
            /// related item may be absent. With a null path the expression's own flag is returned
            /// as is.
            /// </summary>
            private static bool IsNullable(bool nullable, IEnumerable<RolePathItem> path)
            {
                if (path != null && !nullable && path.Any(pathItem => pathItem.Role.Cardinality == Cardinality.OneToZeroOrOne))
                {
                    return true;
                }

                return nullable;
            }

            /// <summary>
            /// Role errors are not wrapped with a role context. Only the enclosing entity label is
            /// added to them.
            /// </summary>
            private static CompilationResult Compile(Role role)
            {
                if (role.SemanticModel == null)
                {
                    return new CompilationResult(new Error(ErrorLevel.Error, ErrorMessages.NullSemanticModelInRole, role.Id, role.Name));
                }

                if (!ReferenceEquals(role, role.SemanticModel.FindItem<Role>(role.Id)))
                {
                    return new CompilationResult(new Error(ErrorLevel.Error, ErrorMessages.NotValidRoleId, role.Id, role.Name));
                }

                var compilationResult = new CompilationResult();

                if (role.RelatedRole == null)
                {
                    compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.NullRelatedRole, role.Id, role.Name));
                }

                return compilationResult;
            }

            /// <summary>
            /// Only a parameter whose valid values have a lookup reference is checked; every other
            /// parameter yields an empty result.
            /// </summary>
            private static CompilationResult Compile(EntityParameter entityParameter)
            {
                var compilationResult = new CompilationResult();

                ValidValues validValues = entityParameter.ValidValues;

                if (validValues != null && validValues.LookupReference != null)
                {
                    compilationResult.Join(Compile(validValues.LookupReference.Reference));
                }

                return compilationResult;
            }

            /// <summary>
            /// The path is walked from the reference's Entity. Each role must start at the current
            /// entity, and the current entity then becomes that role's RelatedEntity. Example: for
            /// path [r1, r2], r1.Entity must be the reference's Entity, r2.Entity must be
            /// r1.RelatedEntity, and the attribute must belong to r2.RelatedEntity.
            /// </summary>
            private static CompilationResult Compile(AttributeReference attributeReference)
            {
                if (attributeReference.Entity == null)
                {
                    return new CompilationResult(new Error(ErrorLevel.Error, ErrorMessages.NullEntityInAttributeReference, GetAttributeReferencePath(attributeReference)));
                }

                if (attributeReference.Attribute == null)
                {
                    return new CompilationResult(new Error(ErrorLevel.Error, ErrorMessages.AttributeReferenceAttributeIsNull, GetAttributeReferencePath(attributeReference)));
                }

                var compilationResult = new CompilationResult();

                Entity entity = attributeReference.Entity;
                foreach (RolePathItem rolePathItem in attributeReference.Path)
                {
                    if (rolePathItem.Role == null)
                    {
                        compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.NullRoleInAttributeReference));
                        // A null role leaves the current entity unchanged, so the next role is
                        // compared with the entity before the gap.
                        continue;
                    }

                    if (entity != null && !ReferenceEquals(entity, rolePathItem.Role.Entity))
                    {
                        compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.UncoordinatedPath));
                    }

                    // When RelatedEntity is null, the later coordination checks are skipped,
                    // because both comparisons first test entity for null.
                    entity = rolePathItem.Role.RelatedEntity;
                }

                if (entity != null && !entity.Attributes.Contains(attributeReference.Attribute))
                {
                    compilationResult.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.PathAndAttributeNotCoordianted));
                }

                return new CompilationResult(UpdateErrorsContext(compilationResult.Errors, "AttributeReference (id: '{1}', name: '{2}', path: '{3}'): {0}", attributeReference.Attribute.Id, attributeReference.Attribute.Name, GetAttributeReferencePath(attributeReference)));
            }

            /// <summary>
            /// Joins the role ids of the path with ", " and writes "&lt;null&gt;" for a missing
            /// item. Ids 3 and 8 give "3, 8", and an empty path gives an empty string.
            /// </summary>
            private static string GetAttributeReferencePath(AttributeReference attributeReference)
            {
                var resultBuilder = new StringBuilder();
                for (var i = 0; i < attributeReference.Path.Count; i++)
                {
                    RolePathItem rolePathItem = attributeReference.Path[i];
                    if (i != 0)
                    {
                        resultBuilder.Append(", ");
                    }

                    resultBuilder.Append(rolePathItem != null ? rolePathItem.RoleId.ToString() : "<null>");
                }

                return resultBuilder.ToString();
            }

            private static IEnumerable<Error> UpdateErrorsContext(IEnumerable<Error> errors, string format, params object[] args)
            {
                // The original message is put first in the argument array so that it fills {0`,
                // and the caller's arguments fill {1} onward. Each error keeps its level and code.
                return errors.Select(error => new Error(error.Level, error.ErrorCode, format, new[] { error.Message }.Concat(args).ToArray()));
            }
        }
    }
}
