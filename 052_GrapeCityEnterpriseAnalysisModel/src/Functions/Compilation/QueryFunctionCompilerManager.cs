/*
 * Compiles a structured query by running its measures, groupings and filter through a shared
 * function-compiler manager and gathering every problem into one CompilationResult.
 * QueryFunctionCompilerManager is a single instance that registers one compiler object per
 * function descriptor when it is built. SemanticQueryCompiler.DefaultInstance wraps that shared
 * manager. Its Compile first checks the query's shape, then compiles measures against the measure
 * group's base entity, and groupings and the filter against the hierarchy's base entity. Errors
 * accumulate rather than stopping compilation, except when a NullReferenceException replaces them
 * all with one error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;
using static GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Error;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    /// <summary>
    /// Singleton manager: the constructor is private, so Instance is the only way to reach it, and
    /// every registered compiler is bound to that one object.
    /// </summary>
    internal class QueryFunctionCompilerManager : FunctionCompilerManager
    {
        internal static FunctionCompilerManager Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// Built once during type initialization, so the full registration in the constructor has
        /// finished before Instance can hand the object out.
        /// </summary>
        private static FunctionCompilerManager _instance = new QueryFunctionCompilerManager();

        private QueryFunctionCompilerManager()
        {

            // Registration runs inside the constructor, so no caller can see a manager without its
            // compilers.
            this.RegisterFunctionCompilers();
        }

        /// <summary>
        /// Pairs each function descriptor with the compiler class that handles it, passing this
        /// manager to each one. Which class a descriptor gets here decides how calls to that
        /// function are compiled, so changing a function's compile behaviour means changing the
        /// class chosen on its line. Descriptors not listed here have no compiler in this manager.
        /// </summary>
        private void RegisterFunctionCompilers()
        {
            //aggregate
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Count));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.CountDistinct));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Max));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Min));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.SqSum));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Sum));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.SumDistinct));
            // Average is the only aggregate in this group built with AverageFunctionCompiler.
            // Every other aggregate uses AggregateFunctionCompiler.
            AddFunctionCompiler(new AverageFunctionCompiler(this, FunctionDescriptors.Average));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.StDev));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.StDevP));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Var));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.VarP));
            AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Aggregate));

            //conditional
            AddFunctionCompiler(new IfFunctionCompiler(this, FunctionDescriptors.If));
            AddFunctionCompiler(new InFunctionCompiler(this, FunctionDescriptors.In));
            AddFunctionCompiler(new NotInFunctionCompiler(this, FunctionDescriptors.NotIn));
            AddFunctionCompiler(new SwitchFunctionCompiler(this, FunctionDescriptors.Switch));

            //convert
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Binary16));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Decimal));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Float));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Int));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Text));

            //date and time
            AddFunctionCompiler(new DateArithmeticFunctionCompiler(this, FunctionDescriptors.DateAdd));
            AddFunctionCompiler(new DateArithmeticFunctionCompiler(this, FunctionDescriptors.DateDiff));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Date));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DateOnly));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DateTime));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Now));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Today));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Day));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DayOfWeek));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DayOfYear));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Hour));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Minute));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Month));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Quarter));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Second));
            // Week is the only date part built with VariableArgumentsFunctionCompiler. The other
            // date parts use the plain FunctionCompiler.
            AddFunctionCompiler(new VariableArgumentsFunctionCompiler(this, FunctionDescriptors.Week));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Year));

            //Logical

            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.And));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Or));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Not));

            //numeric
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Mod));
            // Mod uses the plain FunctionCompiler, while the other arithmetic operators and
            // Trunc/Round use ArithmeticFunctionCompiler.
            AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Trunc));
            AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Round));
            AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Add));
            AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Subtract));
            AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Multiply));
            AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Divide));
            // All six comparison operators share ComparisonFunctionCompiler, each with its own
            // descriptor.
            AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.EqualTo));
            AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.GreaterThan));
            AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.GreaterThanOrEqualTo));
            AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.LessThan));
            AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.LessThanOrEqualTo));
            AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.NotEqualTo));
            AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Exponential));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Negate));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Between));


            //String
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.BeginsWith));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.EndsWith));
            // Substring, Find and Filter are the three descriptors registered with
            // NotNullFirstArgumentFunctionCompiler.
            AddFunctionCompiler(new NotNullFirstArgumentFunctionCompiler(this, FunctionDescriptors.Substring));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Left));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Right));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Upper));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Lower));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.LeftTrim));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.RightTrim));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Concat));
            AddFunctionCompiler(new NotNullFirstArgumentFunctionCompiler(this, FunctionDescriptors.Find));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Length));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Replace));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Contains));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DoesNotContain));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DoesNotBeginWith));

            //Misc
            AddFunctionCompiler(new NotNullFirstArgumentFunctionCompiler(this, FunctionDescriptors.Filter));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.GetUserValue));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.GetUserValues));

            //window functions
            AddFunctionCompiler(new WindowFunctionCompiler(this, FunctionDescriptors.Over));
            AddFunctionCompiler(new VariableArgumentsFunctionCompiler(this, FunctionDescriptors.PartitionBy));
            AddFunctionCompiler(new VariableArgumentsFunctionCompiler(this, FunctionDescriptors.OrderBy));
            AddFunctionCompiler(new VariableArgumentsFunctionCompiler(this, FunctionDescriptors.Rows));
            AddFunctionCompiler(new VariableArgumentsFunctionCompiler(this, FunctionDescriptors.WindowFrame));
            AddFunctionCompiler(new VariableArgumentsFunctionCompiler(this, FunctionDescriptors.Range));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.RowNumber));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DenseRank));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Rank));
            AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.FirstValue));
        }
    }

    /// <summary>
    /// Abstract entry point for compiling a StructuredQuery. The constructor is internal, so only
    /// types in this assembly can supply a manager and subclass it.
    /// </summary>
    public abstract class SemanticQueryCompiler
    {
        /// <summary>
        /// Set once in the constructor, and used for every measure, grouping and filter expression
        /// this compiler processes.
        /// </summary>
        private readonly FunctionCompilerManager _functionCompilerManager;

        /// <summary>
        /// The ready-made compiler built on the shared QueryFunctionCompilerManager instance, so
        /// every use of it shares one set of registered function compilers.
        /// </summary>
        public static SemanticQueryCompiler DefaultInstance = new DefaultSemanticQueryCompiler(QueryFunctionCompilerManager.Instance);

        internal SemanticQueryCompiler(FunctionCompilerManager functionCompilerManager)
        {
            _functionCompilerManager = functionCompilerManager;
        }

        /// <summary>
        /// Wraps a StandardErrorCode as an Error-level entry, passing the enum's integer value and
        /// the message arguments on to the Error constructor.
        /// </summary>
        private static void AddError(CompilationResult result, StandardErrorCode errorCode, params object[] arguments)
        {
            result.Errors.Add(new Error(ErrorLevel.Error, (int)errorCode, arguments));
        }

        /// <summary>
        /// Appends each of the expression result's CompilationErrors to the query result in their
        /// original order, without filtering or de-duplicating them.
        /// </summary>
        private static void AddErrors(CompilationResult result, ExpressionCompilationResult from)
        {
            foreach (ExpressionError row in from.CompilationErrors)
            {
                result.Errors.Add(row);
            }
        }
        public abstract CompilationResult Compile(StructuredQuery semanticQuery);

        private class DefaultSemanticQueryCompiler : SemanticQueryCompiler
        {
            public DefaultSemanticQueryCompiler(FunctionCompilerManager functionCompilerManager) : base(functionCompilerManager)
            {
            }

            #region SemanticQueryCompiler members

            /// <summary>
            /// Structural checks never stop compilation. For example, with two hierarchies,
            /// NotValidHierarchyNumber is added, measures are still compiled, and the hierarchy
            /// section is skipped because the count is neither 0 nor 1, so the result carries that
            /// error alone plus any measure errors.
            /// </summary>
            public override CompilationResult Compile(StructuredQuery queryModel)
            {
                // The single result returned on every path, including the early returns.
                var result = new CompilationResult();

                //Retrieve related entities.
                var relatedEntities = new HashSet<IEntity>();

                // Only more than one is an error. Zero hierarchies is valid and ends compilation
                // after the measures.
                if (queryModel.Hierarchies.Count > 1)
                {
                    AddError(result, StandardErrorCode.NotValidHierarchyNumber);
                }
                if (queryModel.MeasureGroups.Count > 1)
                {
                    AddError(result, StandardErrorCode.NotValidMeasureGroupNumber);
                }
                // Flags the query once, however many parameters have a null or empty name.
                if (queryModel.Parameters.Any(parameter => string.IsNullOrEmpty(parameter.Name)))
                {
                    AddError(result, StandardErrorCode.NullParameterNameInSemanticQuery);
                }
                // Any NullReferenceException raised anywhere in measure, grouping or filter
                // compilation lands in the catch below.
                try
                {
                    #region Measure compiling

                    // Measures are compiled only when there is exactly one measure group. With two
                    // or more, the count error above is the only trace of them.
                    if (queryModel.MeasureGroups.Count == 1)
                    {
                        var measureGroup = queryModel.MeasureGroups[0];
                        foreach (var measure in measureGroup.Measures)
                        {
                            // Each measure is compiled against the group's own base entity, not
                            // the hierarchy's.
                            var compilationResult = _functionCompilerManager.Compile(measureGroup.BaseEntity, measure);
                            relatedEntities.UnionWith(compilationResult.RelatedEntities);
                            AddErrors(result, compilationResult);
                        }
                    }

                    #endregion

                    // With no hierarchy, the measure errors and structural errors are the whole
                    // result.
                    if (queryModel.Hierarchies.Count == 0)
                    {
                        return result;
                    }

                    //has one hierarchy
                    if (queryModel.Hierarchies.Count == 1)
                    {
                        var hierarchy = queryModel.Hierarchies[0];

                        #region check base entity

                        // A missing base entity only records an error. The groupings and filter
                        // below are still compiled with a null base entity.
                        if (hierarchy.BaseEntity == null)
                        {
                            AddError(result, StandardErrorCode.HierarchyBaseEntityIsNull);
                        }

                        #endregion

                        #region grouping compiling

                        foreach (var group in hierarchy.Groupings)
                        {
                            // A grouping without an expression gets a message-based error naming
                            // the grouping and is skipped, so none of the checks after it run for
                            // that grouping.
                            if (group.Expression == null)
                            {
                                result.Errors.Add(new Error(ErrorLevel.Error, ErrorMessages.NullExpressionInGrouping, group.Name));
                                continue;
                            }

                            //Dimension.
                            var compilationResult = _functionCompilerManager.Compile(hierarchy.BaseEntity, group.Expression);
                            relatedEntities.UnionWith(compilationResult.RelatedEntities);
                            AddErrors(result, compilationResult);

                            #region extra validation.

                            string name = group.Name;

                            //not allow Binary16 on grouping
                            if ((compilationResult.DataType & DataType.Binary) != 0)
                            {
                                AddError(result, StandardErrorCode.GroupingOnBinary, name);
                            }

                            // Reports the base entity's name, or the literal "none" when it is
                            // null, so the message can still be built after the null-entity error
                            // above.
                            if (compilationResult.DiscourageGrouping)
                            {
                                AddError(result, StandardErrorCode.GroupingOnDiscouraged, hierarchy.BaseEntity == null ? "none" : hierarchy.BaseEntity.Name, name);
                            }

                            // The aggregate and array checks are independent, so one grouping can
                            // add several errors, for example both GroupingOnAggregate and
                            // GroupingOnArray.
                            if (compilationResult.IsAggregate)
                            {
                                AddError(result, StandardErrorCode.GroupingOnAggregate, name);
                            }

                            if (compilationResult.IsArray)
                            {
                                AddError(result, StandardErrorCode.GroupingOnArray, name);
                            }

                            #endregion
                        }

                        #endregion

                        #region Filter compiling

                        // The filter is optional. It is compiled only when present, against the
                        // same base entity as the groupings.
                        if (hierarchy.Filter != null)
                        {
                            var compilationResult = _functionCompilerManager.Compile(hierarchy.BaseEntity, hierarchy.Filter);
                            relatedEntities.UnionWith(compilationResult.RelatedEntities);
                            AddErrors(result, compilationResult);
                        }

                        #endregion
                    }
                }
                catch (NullReferenceException)
                {
                    //ExpressionNode maybe contain nulls.
                    result.Errors.Clear();
                    // Clearing first means every error gathered earlier, structural ones included,
                    // is dropped, and the caller sees NullExpressionNode as the only error.
                    AddError(result, StandardErrorCode.NullExpressionNode);
                    return result;
                }

                return result;
            }

            #endregion
        }
    }
}
