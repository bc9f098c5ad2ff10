/*
 * Builds DAX for a value expressed as a share of a total. The numerator is the base value from a
 * ValueDaxBuilderSummarize. The denominator is a SUMW window function from a summarize-based
 * ICalcValueBuilder, partitioned by the divide-by columns for any divide type other than
 * DIVIDE_NONE. The returned expression is CALCULATE(DIVIDE(numerator, total)); for example, a
 * numerator of 25 over a total of 200 gives 0.125.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    using GrapeCity.Enterprise.AnalysisService.Facade;
    using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
    using System;
    using System.Collections.Generic;
    using Microsoft.Extensions.Logging;

    internal class CalcValuePercentageDaxBuilder : CalcValueBase
    {
        /// <summary>
        /// Built once in the constructor after CalcValue is set, since SwitchCalcValueBuilder reads
        /// CalcValue.Value.
        /// </summary>
        private readonly ICalcValueBuilder _calcValueBuilder;

        public PercentValue CalcValue { get; set; }

        public CalcValuePercentageDaxBuilder(
            PercentValue calcValue,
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
            _calcValueBuilder = SwitchCalcValueBuilder();
        }

        public string GetName()
        {
            // The suffix is only the shape name, "Percent_GroupBy" or "Percent_PartitionBy";
            // divide-by columns are not part of it.
            return Helper.CreateFullName(Helper.ConvertComputationalValueToValue(CalcValue.Value),
                string.Format("{0}", GetPercentageCalcValueType()));
        }

        public IDaxElement GetExpression(IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null)
        {
            IDaxElement result = null;
            // GetPercentageCalcValueType returns only these two values, so result is always
            // assigned.
            switch (GetPercentageCalcValueType())
            {
                case PercentageCalcValueType.Percent_GroupBy:
                    result = BuildPercentage_GroupBy(filterExpression, calcFilters);
                    break;
                case PercentageCalcValueType.Percent_PartitionBy:
                    result = BuildPercentage_PartitionBy(filterExpression, calcFilters);
                    break;
            }
            return result;
        }

        private IDaxElement BuildPercentage_GroupBy(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            return BuildPercentage(filterExpression, calcFilters, false);
        }

        private IDaxElement BuildPercentage_PartitionBy(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            return BuildPercentage(filterExpression, calcFilters, true);
        }

        /// <summary>
        /// The grouped and partitioned forms differ only in whether the total window gets a
        /// partition clause.
        /// </summary>
        private IDaxElement BuildPercentage(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, bool needPartitionBy)
        {
            var calculateFun = new DaxExpressionElement(JsonDaxExpressionType.Function, "CALCULATE", null);
            var ifFunExpr = new DaxExpressionElement(JsonDaxExpressionType.Function, "IF", null);
            var conditionExpr = new DaxExpressionElement(JsonDaxExpressionType.BinaryOperator, "=", null);
            var zeroExpr = new DaxExpressionElement(JsonDaxExpressionType.Constant, 0, null);
            var blankExpr = new DaxExpressionElement(JsonDaxExpressionType.Null, DBNull.Value, null);
            var divideFun = new DaxExpressionElement(JsonDaxExpressionType.Function, "DIVIDE", null);
            
            // The numerator is built through ValueDaxBuilderSummarize, separately from
            // _calcValueBuilder, which supplies only the total.
            IDaxElement numeratorExpr = CreateNumeratorExp(filterExpression, calcFilters);
            // "SUMW" is fixed here whatever the value's own aggregation is.
            var totalWinFunc = _calcValueBuilder.GetWindowFun( "SUMW");
            // No table columns and no aggregation string are passed, so the total covers the whole
            // filtered table; in the partitioned form it is split by the partition clause.
            var totalTable = _calcValueBuilder.GetTable(null, filterExpression, calcFilters);
            var totalInnerExpr = _calcValueBuilder.GetInnerExpression();
            // Partition columns come from the divide-by list, so each partition's rows share one
            // denominator.
            var totalPartitionBy = needPartitionBy ? _calcValueBuilder.GetPartitionBy(CalcValue.DivideBy.Columns) : null;
            Helper.AddRelationAndElements(totalWinFunc, totalTable, totalInnerExpr, totalPartitionBy);

            // DIVIDE gets a clone of the total window function, not the instance that was
            // assembled above.
            IDaxElement divideWinFunc = totalWinFunc.Clone();
            IDaxElement conditionWinFunc = totalWinFunc.Clone();
            Helper.AddRelationAndElements(conditionExpr, conditionWinFunc, zeroExpr);
            // DIVIDE returns blank instead of an error when the total is zero.
            Helper.AddRelationAndElements(divideFun, numeratorExpr, divideWinFunc);
            Helper.AddRelationAndElements(ifFunExpr, conditionExpr, blankExpr, divideFun);
            // CALCULATE wraps the DIVIDE as its only argument.
            Helper.AddRelationAndElements(calculateFun, divideFun);
            return calculateFun;
        }

        private IDaxElement CreateNumeratorExp(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            var valueDax = new ValueDaxBuilderSummarize(
                Helper.ConvertComputationalValueToValue(CalcValue.Value),
                Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext);
            return valueDax.GetExpression(filterExpression, calcFilters);
        }

        private PercentageCalcValueType GetPercentageCalcValueType()
        {
            // Any divide type other than DIVIDE_NONE, including DIVIDE_TABLE, is treated as
            // partitioned; unlike the aggregation builder, nothing here throws.
            if (GetDivideType() != DivideTypeEnum.DIVIDE_NONE)
            {
                return PercentageCalcValueType.Percent_PartitionBy;
            }
            else
            {
                return PercentageCalcValueType.Percent_GroupBy;
            }
        }

        private DivideTypeEnum GetDivideType()
        {
            return CalcValue.DivideBy.Type;
        }

        private ICalcValueBuilder SwitchCalcValueBuilder()
        {
            // Every percentage value gets a CalcValueBuilderBaseSummarize, built from the
            // inherited context plus CalcValue.Value.
            return new CalcValueBuilderBaseSummarize(Model, CustomAttributes, GlobalFilter, ExtensionInfo, CalcValue.Value, LoggerFactory, ModelContext);
        }
    }
}
