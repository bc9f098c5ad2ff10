/*
 * Checks a semantic query against its semantic model and collects every problem it finds into one
 * CompilationResult instead of stopping at the first. The default compiler compiles each measure,
 * grouping, grouping detail and filter through a FunctionCompilerManager, and each compilation
 * adds its errors and the entities it referenced. The referenced entities gather in one set, and
 * afterwards each entity's parameters are checked against the query's parameters. The second
 * namespace declares the extension interfaces for command building, model compilation, model
 * resolution and query-builder options.
 */
namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using GrapeCity.DataModel.SemanticModeling;
    using GrapeCity.DataModel.SemanticModeling.Definition;

    /// <summary>
    /// Base for query compilers; the constructor is internal, so only this assembly can derive from
    /// it and supply the function compiler manager that every Compile call goes through.
    /// </summary>
    public abstract class SemanticQueryCompiler
    {
        /// <summary>
        /// Compiles each expression against a base entity and reports errors, related entities,
        /// data type and grouping flags.
        /// </summary>
        private readonly FunctionCompilerManager _functionCompilerManager;
        /// <summary>
        /// Shared default compiler using the semantic-model function compiler manager; the field is
        /// not readonly, so assigning it changes the instance all later callers get.
        /// </summary>
        public static SemanticQueryCompiler DefaultInstance = new DefaultSemanticQueryCompiler(new SemanticModelFunctionCompilerManager());

        internal SemanticQueryCompiler(FunctionCompilerManager functionCompilerManager)
        {
            this._functionCompilerManager = functionCompilerManager;
        }

        /// <summary>
        /// Converts the standard error code to int and records it at Error level with the given
        /// message arguments.
        /// </summary>
        private static void AddError(CompilationResult result, Error.StandardErrorCode errorCode, params object[] arguments)
        {
            result.Errors.Add(new GrapeCity.DataModel.SemanticModeling.Error(ErrorLevel.Error, (int) errorCode, arguments));
        }

        /// <summary>
        /// Appends each expression error in enumeration order after the errors already in the
        /// result, so the errors from all expressions accumulate.
        /// </summary>
        private static void AddErrors(CompilationResult result, ExpressionCompilationResult from)
        {
            using (IEnumerator<GrapeCity.DataModel.SemanticModeling.ExpressionError> enumerator = from.CompilationErrors.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GrapeCity.DataModel.SemanticModeling.ExpressionError current = enumerator.Current;
                    result.Errors.Add(current);
                }
            }
        }

        /// <summary>
        /// Returns a result whose Errors list is empty when the query passed every check.
        /// </summary>
        public abstract CompilationResult Compile(GrapeCity.DataModel.SemanticModeling.Definition.SemanticQuery semanticQuery);

        private class DefaultSemanticQueryCompiler : SemanticQueryCompiler
        {
            public DefaultSemanticQueryCompiler(FunctionCompilerManager functionCompilerManager) : base(functionCompilerManager)
            {
            }

            /// <summary>
            /// Order matters: the model null check comes first, then the structural count checks,
            /// then expression compilation, and the parameter validation runs last because it needs
            /// the entity set that compilation fills.
            /// </summary>
            public override CompilationResult Compile(GrapeCity.DataModel.SemanticModeling.Definition.SemanticQuery semanticQuery)
            {
                CompilationResult result = new CompilationResult();
                // Entities referenced by any compiled expression; the set removes duplicates, so
                // the parameters of an entity used by several expressions are checked only once.
                HashSet<GrapeCity.DataModel.SemanticModeling.Definition.Entity> set = new HashSet<GrapeCity.DataModel.SemanticModeling.Definition.Entity>();
                // Without a model nothing else can be checked, so this is the only case that
                // returns with exactly one error before any compilation.
                if (semanticQuery.SemanticModel == null)
                {
                    AddError(result, Error.StandardErrorCode.ModelIsNull, new object[0]);
                    return result;
                }
                // Too many hierarchies or measure groups is recorded but does not stop the method;
                // the blocks below only handle a count of exactly one, so with two hierarchies
                // none of them is compiled.
                if (semanticQuery.Hierarchies.Count > 1)
                {
                    AddError(result, Error.StandardErrorCode.OnlyOneHierarchyIsAllowed, new object[0]);
                }
                if (semanticQuery.MeasureGroups.Count > 1)
                {
                    AddError(result, Error.StandardErrorCode.OnlyOneMeasureGroupIsAllowed, new object[0]);
                }
                // Reports a single error no matter how many parameters have a null or empty name.
                if (semanticQuery.Parameters.Any<GrapeCity.DataModel.SemanticModeling.Definition.Parameter>(parameter => string.IsNullOrEmpty(parameter.Name)))
                {
                    AddError(result, Error.StandardErrorCode.EmptyReservedParameter, new object[0]);
                }
                // The catch below discards every error gathered so far, including the structural
                // ones added above.
                try
                {
                    if (semanticQuery.MeasureGroups.Count == 1)
                    {
                        GrapeCity.DataModel.SemanticModeling.Definition.MeasureGroup measureGroup = semanticQuery.MeasureGroups[0];
                        using (IEnumerator<GrapeCity.DataModel.SemanticModeling.Definition.Expression> enumerator = measureGroup.Measures.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                GrapeCity.DataModel.SemanticModeling.Definition.Expression expression = enumerator.Current;
                                // Measures are compiled against the measure group's base entity.
                                ExpressionCompilationResult from = this._functionCompilerManager.Compile(measureGroup.BaseEntity, expression);
                                set.UnionWith(from.RelatedEntities);
                                AddErrors(result, from);
                            }
                        }
                    }
                    // Without a hierarchy there are no groupings or filters, so the method returns
                    // early only when no measure referenced any entity; otherwise the parameters of
                    // entities referenced by measures are still validated below.
                    if (semanticQuery.Hierarchies.Count == 0 && set.Count == 0)
                    {
                        return result;
                    }
                    if (semanticQuery.Hierarchies.Count == 1)
                    {
                        GrapeCity.DataModel.SemanticModeling.Definition.Hierarchy by = semanticQuery.Hierarchies[0];
                        // A null base entity is reported, but the groupings and the filter are
                        // still compiled with that null entity.
                        if (by.BaseEntity == null)
                        {
                            AddError(result, Error.StandardErrorCode.ByEntityIsNull, new object[0]);
                        }
                        using (IEnumerator<GrapeCity.DataModel.SemanticModeling.Definition.Grouping> enumerator2 = by.Groupings.GetEnumerator())
                        {
                            while (enumerator2.MoveNext())
                            {
                                GrapeCity.DataModel.SemanticModeling.Definition.Grouping grouping = enumerator2.Current;
                                if (grouping.Expression == null)
                                {
                                    // This error is built from a message in ErrorMessages instead
                                    // of a standard error code, and it names the grouping.
                                    Error error = new Error(ErrorLevel.Error, GrapeCity.DataModel.SemanticModeling.ErrorMessages.NullExpressionInGrouping, new object[] { grouping.Name });
                                    result.Errors.Add(error);
                                }
                                else
                                {
                                    ExpressionCompilationResult from = this._functionCompilerManager.Compile(by.BaseEntity, grouping.Expression);
                                    set.UnionWith(from.RelatedEntities);
                                    AddErrors(result, from);
                                    string str = grouping.Name;
                                    // DataType is a flag set, so a type that combines Array with
                                    // another flag is still rejected as an array.
                                    if ((from.DataType & DataFieldType.Array) != DataFieldType.None)
                                    {
                                        AddError(result, Error.StandardErrorCode.GroupingExpressionDataTypeIsArray, new object[] { str });
                                    }
                                    if (from.DiscourageGrouping)
                                    {
                                        // Uses "none" as the entity name in the message when the
                                        // hierarchy has no base entity.
                                        AddError(result, Error.StandardErrorCode.DiscourageByGroupingExpression, new object[] { ((by.BaseEntity == null) ? "none" : by.BaseEntity.Name), str });
                                    }
                                    if (from.IsAggregate)
                                    {
                                        AddError(result, Error.StandardErrorCode.GroupingExpressionIsAggregation, new object[] { str });
                                    }
                                    if (from.IsArray)
                                    {
                                        AddError(result, Error.StandardErrorCode.GroupingExpressionIsArray, new object[] { str });
                                    }
                                    // Details are allowed only when the grouping expression is a
                                    // bare entity reference; each detail is compiled against the
                                    // referenced entity, not against the hierarchy's base entity.
                                    GrapeCity.DataModel.SemanticModeling.Definition.EntityReferenceNode node = grouping.Expression.Node as GrapeCity.DataModel.SemanticModeling.Definition.EntityReferenceNode;
                                    if (node != null)
                                    {
                                        // Details are skipped when the grouping expression itself
                                        // had errors, so a broken reference adds no follow-on
                                        // errors.
                                        if (from.CompilationErrors.Count == 0)
                                        {
                                            using (IEnumerator<GrapeCity.DataModel.SemanticModeling.Definition.Expression> enumerator = grouping.Details.GetEnumerator())
                                            {
                                                while (enumerator.MoveNext())
                                                {
                                                    GrapeCity.DataModel.SemanticModeling.Definition.Entity baseEntity = node.Entity;
                                                    GrapeCity.DataModel.SemanticModeling.Definition.Expression expression = enumerator.Current;
                                                    ExpressionCompilationResult result4 = this._functionCompilerManager.Compile(baseEntity, expression);
                                                    set.UnionWith(result4.RelatedEntities);
                                                    AddErrors(result, result4);
                                                }
                                            }
                                        }
                                    }
                                    else if (grouping.Details.Count != 0)
                                    {
                                        AddError(result, Error.StandardErrorCode.GroupingExpressionIsNotEntitiyReferenceNode, new object[0]);
                                    }
                                }
                            }
                        }
                        if (by.Filter != null)
                        {
                            // The filter is compiled against the hierarchy's base entity, and the
                            // entities it references are added to the set.
                            ExpressionCompilationResult from = this._functionCompilerManager.Compile(by.BaseEntity, by.Filter);
                            set.UnionWith(from.RelatedEntities);
                            AddErrors(result, from);
                        }
                    }
                    using (HashSet<GrapeCity.DataModel.SemanticModeling.Definition.Entity>.Enumerator enumerator3 = set.GetEnumerator())
                    {
                        while (enumerator3.MoveNext())
                        {
                            using (IEnumerator<GrapeCity.DataModel.SemanticModeling.Definition.EntityParameter> enumerator4 = enumerator3.Current.Parameters.GetEnumerator())
                            {
                                while (enumerator4.MoveNext())
                                {
                                    GrapeCity.DataModel.SemanticModeling.Definition.EntityParameter modelParameter = enumerator4.Current;
                                    // A query parameter matches when its name equals the model
                                    // parameter's Id as a string, ignoring case with invariant
                                    // culture; if several match, the first one is used.
                                    GrapeCity.DataModel.SemanticModeling.Definition.Parameter queryParameter = semanticQuery.Parameters.FirstOrDefault<GrapeCity.DataModel.SemanticModeling.Definition.Parameter>(p => string.Equals(p.Name, modelParameter.Id.ToString(), StringComparison.InvariantCultureIgnoreCase));
                                    // A model parameter with no value needs a matching query
                                    // parameter that has a value: if the query supplies that
                                    // parameter with a null value, it is still reported as
                                    // required. A model parameter that already has a value must
                                    // not be supplied by the query at all, even with a null value.
                                    if (modelParameter.Value == null)
                                    {
                                        if ((queryParameter == null) || (queryParameter.Value == null))
                                        {
                                            AddError(result, Error.StandardErrorCode.ModelParamterRequired, new object[] { modelParameter.Name });
                                        }
                                    }
                                    else if (queryParameter != null)
                                    {
                                        AddError(result, Error.StandardErrorCode.ModelParamterDuplicated, new object[] { modelParameter.Name });
                                    }
                                }
                            }
                        }
                    }
                }
                catch (NullExpressionNodeException)
                {
                    result.Errors.Clear();
                    AddError(result, Error.StandardErrorCode.QueryContainsNullNode, new object[0]);
                    return result;
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Compiles one expression in a given context; the compiler appends errors to the list passed
    /// in, and FunctionName gives the function name the compiler is for.
    /// </summary>
    public interface IFunctionCompiler
    {
        ExpressionCompilationResult Compile(GrapeCity.DataModel.SemanticModeling.Definition.Expression expression, ExpressionCompilationContext context, IList<GrapeCity.DataModel.SemanticModeling.ExpressionError> compilationErrorList);

        string FunctionName { get; }
    }

    public static class SpecialFunctions
    {
        /// <summary>
        /// Name of the filter function, kept as a constant so callers can use it without repeating
        /// the string.
        /// </summary>
        public const string FilterFunctionName = "Filter";
    }
}



namespace GrapeCity.DataModel.SemanticProvider.Extensibility
{
    using GrapeCity.DataModel.SemanticModeling.Definition;
    using GrapeCity.DataModel.SemanticModeling.Extensibility;
    using GrapeCity.DataModel.SemanticProvider.Compilation;
    using GrapeCity.DataModel.SemanticProvider.Querying;
    using Field = GrapeCity.DataModel.SemanticProvider.Querying.Field;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Query trees are added first, and the field maps for the built command are then read through
    /// BuildFieldMaps.
    /// </summary>
    public interface ISemanticCommandBuilder : IDbCommandBuilder
    {
        void Add(QueryTree queryTree);
        IEnumerable<Field> BuildFieldMaps();
    }

    public interface ISemanticModelCompiler
    {
        /// <summary>
        /// Returns a CompilationResult for a whole semantic model, the model-level counterpart of
        /// the query compiler.
        /// </summary>
        CompilationResult Compile(SemanticModel semanticModel);
    }

    public interface ISemanticModelResolver
    {
        /// <summary>
        /// Returns a model as a stream for a connection string; Fallback exposes another resolver.
        /// </summary>
        Stream Resolve(string connectionString);
        /// <summary>
        /// Updates a data source, with the model's custom properties available through the context.
        /// </summary>
        void UpdateDataSource(DataSource dataSource, ISemanticModelResolverContext context);

        ISemanticModelResolver Fallback { get; }
    }

    public interface ISemanticModelResolverContext
    {
        CustomProperty[] ModelProperties { get; }

    }

    public interface ISemanticQueryBuilderOption
    {
        /// <summary>
        /// Query-builder setting that the interface exposes as a flag about discouraging DISTINCT.
        /// </summary>
        bool AlwaysDiscourageDistinct { get; }

    }
}
