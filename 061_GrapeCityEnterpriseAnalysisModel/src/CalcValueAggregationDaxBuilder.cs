/*
 * Builds the DAX expression and the name for an aggregation-type calculated value. The constructor
 * stores the value and creates one summarize-based ICalcValueBuilder. GetExpression then picks one
 * of four shapes from two things: the divide-by type, and whether both the base value and the
 * outer aggregation are AVG. Normal shapes wrap a single window function in CALCULATE. AVG-on-AVG
 * shapes divide a SUMX-based window by a COUNTX-based window, both using SUMW, through DIVIDE.
 * With DIVIDE_TABLE the divide-by columns become a partition clause; with DIVIDE_NONE they are
 * handed to the table instead.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    using GrapeCity.Enterprise.AnalysisService.Facade;
    using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
    using System;
    using System.Collections.Generic;
    using Microsoft.Extensions.Logging;

    internal class CalcValueAggregationDaxBuilder : CalcValueBase
    {
        /// <summary>
        /// Created once per instance and shared by every CreateWindowFunCommon call, so both halves
        /// of an AVG-on-AVG DIVIDE come from the same builder.
        /// </summary>
        private readonly ICalcValueBuilder _calcValueBuilder;

        public AggregationValue CalcValue { get; set; }

        public CalcValueAggregationDaxBuilder(
            AggregationValue calcValue,
            PivotModel pivotModel,
            List<CustomAttributeExt> customAttributes,
            FilterTree globalFilter,
            IReadOnlyDictionary<string, object> extensionInfo,
            ILoggerFactory loggerFactory,
            IModelContext modelContext)
            : base(
                pivotModel,
                customAttributes,
                globalFilter,
                extensionInfo,
                loggerFactory,
                modelContext)
        {
            CalcValue = calcValue;
            // Must run after CalcValue is assigned, because SwitchCalcValueBuilder reads
            // CalcValue.Value; a null calcValue therefore fails here, in the constructor.
            _calcValueBuilder = SwitchCalcValueBuilder();
        }

        public string GetName()
        {
            // The suffix is "<options aggregation>___<shape>", for example
            // "AVG___Aggregation_AvgOnAvg_PartitionBy". Shapes built differently therefore get
            // different names. GetAggregationCalcValueType throws for unsupported divide types, so
            // GetName throws for them too.
            return Helper.CreateFullName(Helper.ConvertComputationalValueToValue(CalcValue.Value),
                string.Format("{0}{1}{2}",
                    CalcValue.Options.AggregationType, "___", GetAggregationCalcValueType()));
        }

        public IDaxElement GetExpression(IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null)
        {
            IDaxElement result = null;
            // GetAggregationCalcValueType either returns one of these four cases or throws, so
            // result is always set by one of the branches.
            switch (GetAggregationCalcValueType())
            {
                case AggregationCalcValueType.Aggregation_Normal_PartitionBy:
                    result = BuildNormal_PartitionBy(filterExpression, calcFilters);
                    break;
                case AggregationCalcValueType.Aggregation_Normal_GroupBy:
                    result = BuildNormal_GroupBy(filterExpression, calcFilters);
                    break;
                case AggregationCalcValueType.Aggregation_AvgOnAvg_PartitionBy:
                    result = BuildAvgOnAvg_PartitionBy(filterExpression, calcFilters);
                    break;
                case AggregationCalcValueType.Aggregation_AvgOnAvg_GroupBy:
                    result = BuildAvgOnAvg_GroupBy(filterExpression, calcFilters);
                    break;
            }
            return result;
        }

        private IDaxElement BuildNormal_PartitionBy(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            // A single CALCULATE(window) whose partition clause comes from the divide-by columns;
            // the window function name comes from the options aggregation type.
            return CreateWindowFunCommon(filterExpression, true, calcFilters);
        }

        private IDaxElement BuildAvgOnAvg_PartitionBy(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            // "SUMW" overrides the window function for both halves, while "SUMX" and "COUNTX" are
            // passed on to the table and the inner expression. The result is DIVIDE(CALCULATE(SUMW
            // over SUMX), CALCULATE(SUMW over COUNTX)).
            var firstPart = CreateWindowFunCommon(filterExpression, true, calcFilters, "SUMX", "SUMW");
            var secondPart = CreateWindowFunCommon(filterExpression, true, calcFilters, "COUNTX", "SUMW");
            var divideFun = new DaxExpressionElement(JsonDaxExpressionType.Function, "DIVIDE", null);
            // Argument order matters: the first part becomes the DIVIDE numerator and the second
            // the denominator.
            Helper.AddRelationAndElements(divideFun, firstPart, secondPart);
            return divideFun;
        }

        private IDaxElement BuildNormal_GroupBy(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            // Same as the partition shape, except the divide-by columns go to GetTable and no
            // partition clause is built.
            return CreateWindowFunCommon(filterExpression, false, calcFilters);
        }

        private IDaxElement BuildAvgOnAvg_GroupBy(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            // Same numerator/denominator pair as BuildAvgOnAvg_PartitionBy, but grouped by the
            // divide-by columns in the table rather than partitioned.
            var firstPart = CreateWindowFunCommon(filterExpression, false, calcFilters, "SUMX", "SUMW");
            var secondPart = CreateWindowFunCommon(filterExpression, false, calcFilters, "COUNTX", "SUMW");
            var divideFun = new DaxExpressionElement(JsonDaxExpressionType.Function, "DIVIDE", null);
            Helper.AddRelationAndElements(divideFun, firstPart, secondPart);
            return divideFun;
        }

        /// <summary>
        /// CalcValue类型为Aggregation时相应的Dax构造器
        /// 需要根据CalcValye的类型决定使用分支方法进行构造
        ///    对于需要PartitionBy类型: Aggregation_Normal_PartitionBy,
        ///                            Aggregation_AvgOnAvg_PartitionBy
        ///    对于GroupBy类型: Aggregation_Normal_GroupBy
        ///                           Aggregation_AvgOnAvg_GroupBy
        /// </summary>
        private IDaxElement CreateWindowFunCommon(
            IDaxElement filterExpression,
            bool needPartitionBy,
            IEnumerable<IDaxElement> calcFilters,
            string aggrTypeStr = null,
            string overFunType = null)
        {
            // The divide-by columns are used exactly once: as table columns in the group-by case
            // (here), or as the partition clause in the partition case.
            var columns = needPartitionBy ? null : CalcValue.DivideBy.Columns;

            var calculateFun = new DaxExpressionElement(JsonDaxExpressionType.Function, "CALCULATE", null);
            // Callers without an override get the window name mapped from Options.AggregationType;
            // the AVG-on-AVG builders force "SUMW".
            var windowFun = _calcValueBuilder.GetWindowFun(overFunType ?? Helper.GetWindowFunctionName(CalcValue.Options.AggregationType));
            var table = _calcValueBuilder.GetTable(columns, filterExpression, calcFilters, aggrTypeStr);
            var innerExpr = _calcValueBuilder.GetInnerExpression(aggrTypeStr);
            // In the group-by case partitionBy stays null and is still passed as the third child
            // below.
            var partitionBy = needPartitionBy ? _calcValueBuilder.GetPartitionBy(CalcValue.DivideBy.Columns) : null;
            // Children are attached in the order table, inner expression, partition clause.
            Helper.AddRelationAndElements(windowFun, table, innerExpr, partitionBy);
            // CALCULATE has the window function as its only argument and adds no filters of its
            // own.
            Helper.AddRelationAndElements(calculateFun, windowFun);
            return calculateFun;
        }

        private bool IsAvgOnAvgCase()
        {
            // Both levels must be AVG; for example, an AVG value re-aggregated with SUM takes the
            // normal path.
            return CalcValue.Value.AggregationType == ComputationalMethodEnum.AVG 
                && CalcValue.Options.AggregationType == ComputationalMethodEnum.AVG;
        }

        protected DivideTypeEnum GetDivideType()
        {
            return CalcValue.DivideBy.Type;
        }

        private AggregationCalcValueType GetAggregationCalcValueType()
        {
            // DIVIDE_TABLE maps to the partition shapes and DIVIDE_NONE to the group-by shapes;
            // each is then split by IsAvgOnAvgCase.
            switch (GetDivideType())
            {
                case DivideTypeEnum.DIVIDE_TABLE:
                    if (!IsAvgOnAvgCase())
                    {
                        return AggregationCalcValueType.Aggregation_Normal_PartitionBy;
                    }
                    else
                    {
                        return AggregationCalcValueType.Aggregation_AvgOnAvg_PartitionBy;
                    }                  
                case DivideTypeEnum.DIVIDE_NONE:
                    if (!IsAvgOnAvgCase())
                    {
                        return AggregationCalcValueType.Aggregation_Normal_GroupBy;
                    }
                    else
                    {
                        return AggregationCalcValueType.Aggregation_AvgOnAvg_GroupBy;
                    }
                default:
                    // Any other divide type is rejected with an exception rather than falling back
                    // to a default shape.
                    throw Exceptions.CalcValueTypeNotSupported();
            }
        }

        private ICalcValueBuilder SwitchCalcValueBuilder()
        {
            // Every aggregation value gets a CalcValueBuilderBaseSummarize, built from the
            // inherited context plus CalcValue.Value.
            return new CalcValueBuilderBaseSummarize(Model, CustomAttributes, GlobalFilter, ExtensionInfo, CalcValue.Value, LoggerFactory, ModelContext);
        }
    }
}
