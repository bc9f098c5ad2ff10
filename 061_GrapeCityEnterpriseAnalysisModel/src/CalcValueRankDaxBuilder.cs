/*
 * Builds the DAX expression tree for a rank measure, which can also be scaled to a percentage.
 * GetExpression sorts the definition into one of four cases using two things: the UsePercentage
 * option, and whether DivideBy.Type is ALL. Each case is a thin wrapper over BuildRankCommon or
 * BuildDivideRank. BuildRankCommon wraps a window function over the summarized table in CALCULATE.
 * BuildDivideRank reuses that rank as the numerator of a DIVIDE over the row count. The window,
 * table, PARTITIONBY, ORDERBY and frame nodes all come from one summarize builder, made in the
 * constructor for the ranked value.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// Rank度量生成
    /// </summary>
    internal class CalcValueRankDaxBuilder: CalcValueBase
    {
        /// <summary>
        /// The rank definition that every method reads: the ranked value, its DivideBy columns and
        /// type, and the options for duplicates, sort order and percentage.
        /// </summary>
        public RankValue CalcValue { get; set; }
        /// <summary>
        /// Supplies the window-function, table, PARTITIONBY, ORDERBY and frame nodes for the ranked
        /// value; it is created once per instance.
        /// </summary>
        private readonly ICalcValueBuilder _calcValueBuilder;

        public CalcValueRankDaxBuilder(RankValue calcValue,PivotModel pivotModel,List<CustomAttributeExt> customAttributes,FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext) : base(pivotModel, customAttributes, globalFilter, extensionInfo, loggerFactory,modelContext)
        {
            CalcValue = calcValue;
            // Must follow the CalcValue assignment, because SwitchCalcValueBuilder reads
            // CalcValue.Value.
            _calcValueBuilder = this.SwitchCalcValueBuilder();
        }

        /// <summary>
        /// 获取度量名称
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            //表达式比较复杂，加上最后的名字
            return Helper.CreateFullName(Helper.ConvertComputationalValueToValue(CalcValue.Value), $"{CalcValue.Options.TreatDuplicateAs}___{GetRankCalcValueType()}___{CalcValue.Type}");
        }

        /// <summary>
        /// 获取度量的表达式
        /// </summary>
        public IDaxElement GetExpression(IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null)
        {
            IDaxElement calValueDaxElement = null;
            // The four cases below cover every value GetRankCalcValueType can return, so each path
            // sets calValueDaxElement.
            var rankType = this.GetRankCalcValueType();
            switch (rankType)
            {
                case RankCalcValueType.Normal_GroupBy:
                    calValueDaxElement = this.BuildNormal_GroupBy(filterExpression, calcFilters);
                    break;
                case RankCalcValueType.Normal_PartitionBy:
                    calValueDaxElement = this.BuildNormal_PartitionBy(filterExpression, calcFilters);
                    break;
                case RankCalcValueType.Divide_GroupBy:
                    calValueDaxElement = this.BuildDivide_GroupBy(filterExpression, calcFilters);
                    break;
                case RankCalcValueType.Divide_PartitionBy:
                    calValueDaxElement = this.BuildDivide_PartitionBy(filterExpression, calcFilters);
                    break;
            }
            return calValueDaxElement;
        }

        //生成表达式Normal + PartitionBy
        private IDaxElement BuildNormal_PartitionBy(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            return BuildRankCommon(true, filterExpression, calcFilters);
        }
        //生成表达式Divide + PartitionBy
        private IDaxElement BuildDivide_PartitionBy(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            return this.BuildDivideRank(true, filterExpression, calcFilters);
        }

        //生成表达式Normal + GroupBy
        private IDaxElement BuildNormal_GroupBy(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            return BuildRankCommon(false, filterExpression, calcFilters);
        }

        private IDaxElement BuildDivide_GroupBy(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            return this.BuildDivideRank(false, filterExpression, calcFilters);
        }

        private IDaxElement BuildRankCommon(bool needPartitionBy, IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            // With PARTITIONBY, the divide-by columns go into the partition and the table gets
            // none. Without it (DivideBy.Type is ALL), they are handed to GetTable and the
            // partition stays null.
            var divideByCols = needPartitionBy ? null : CalcValue.DivideBy.Columns;
            var calculateExp = new DaxExpressionElement(JsonDaxExpressionType.Function, "CALCULATE");
            var windowFun = _calcValueBuilder.GetWindowFun(this.GetWindowFunName());
            var table = this._calcValueBuilder.GetTable(divideByCols, filterExpression, calcFilters);
            var partitonBy = needPartitionBy ? _calcValueBuilder.GetPartitionBy(CalcValue.DivideBy.Columns) : null;
            // The sort direction is the option's enum name, passed as text.
            var orderBy = _calcValueBuilder.GetOrderBy(CalcValue.Value, CalcValue.Options.Order.ToString());
            var frame = _calcValueBuilder.GetFrame("RANGE", "UNBOUNDED", "PRECEDING");
            // Only the Rank option passes the constant 1 and the RANGE frame starting UNBOUNDED
            // PRECEDING. The other three options pass only table, partition and order, with the
            // function name chosen by GetWindowFunName.
            switch (CalcValue.Options.TreatDuplicateAs)
            {
                case TreatDuplicateAsEnum.Dense_Rank:
                    Helper.AddRelationAndElements(windowFun, table, partitonBy, orderBy);
                    break;
                case TreatDuplicateAsEnum.Rank:
                    var valueOne = new DaxExpressionElement(JsonDaxExpressionType.Constant, new DaxExpressionItem(1, DaxExpressionType.Long));
                    Helper.AddRelationAndElements(windowFun, table, valueOne, partitonBy, orderBy, frame);
                    break;
                case TreatDuplicateAsEnum.Ordinal:
                    Helper.AddRelationAndElements(windowFun, table, partitonBy, orderBy);
                    break;
                case TreatDuplicateAsEnum.Range:
                    Helper.AddRelationAndElements(windowFun, table, partitonBy, orderBy);
                    break;
            }
            // The window function becomes the only argument of CALCULATE, and that CALCULATE node
            // is what gets returned.
            Helper.AddRelationAndElements(calculateExp, windowFun);
            return calculateExp;
        }

        /// <summary>
        /// 生成百分比排名表达式
        /// </summary>
        private IDaxElement BuildDivideRank(bool needPartitionBy, IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            //分组器
            var divideByColumns = needPartitionBy ? null : CalcValue.DivideBy.Columns;
            // The constant-1 element is cloned for each further use below, because each node can
            // have only one parent relation.
            var valueOne = new DaxExpressionElement(JsonDaxExpressionType.Constant, new DaxExpressionItem(1, DaxExpressionType.Long));
            var sub = new DaxExpressionElement(JsonDaxExpressionType.BinaryOperator, "-");
            var calculateExp = new DaxExpressionElement(JsonDaxExpressionType.Function, "CALCULATE");
            // COUNTW over the same table and partition, counting 1 per row, gives the row count n
            // of the ranked set.
            var window = _calcValueBuilder.GetWindowFun("COUNTW");
            var table = this.SwitchCalcValueBuilder().GetTable(divideByColumns, filterExpression, calcFilters);
            var partitionBy = needPartitionBy ? _calcValueBuilder.GetPartitionBy(CalcValue.DivideBy.Columns) : null;
            Helper.AddRelationAndElements(window, table, valueOne, partitionBy);
            Helper.AddRelationAndElements(calculateExp, window);
            // sub is the COUNTW row count minus 1, the denominator of the percentage.
            Helper.AddRelationAndElements(sub, calculateExp, valueOne.Clone());

            var sub2 = new DaxExpressionElement(JsonDaxExpressionType.BinaryOperator, "-");
            // The numerator is the plain rank from BuildRankCommon, using the same partition
            // choice, minus 1.
            var minus = this.BuildRankCommon(needPartitionBy, filterExpression, calcFilters);
            Helper.AddRelationAndElements(sub2, minus, valueOne.Clone());

            var nullElement = new DaxExpressionElement(JsonDaxExpressionType.Null, DBNull.Value);
            var zeroElement = new DaxExpressionElement(JsonDaxExpressionType.Constant, 0);
            var equalsElement = new DaxExpressionElement(JsonDaxExpressionType.BinaryOperator, "=");
            Helper.AddRelationAndElements(equalsElement, sub, zeroElement);

            var divideElement = new DaxExpressionElement(JsonDaxExpressionType.Function, "DIVIDE");
            // DIVIDE(rank - 1, n - 1) maps rank 1 to 0 and rank n to 1. For example, rank 3 of n =
            // 5 gives (3 - 1) / (5 - 1) = 0.5. When n is 1 the divisor is 0, and DAX DIVIDE then
            // returns BLANK instead of an error.
            Helper.AddRelationAndElements(divideElement, sub2, sub);

            var ifElement = new DaxExpressionElement(JsonDaxExpressionType.Function, "IF");
            Helper.AddRelationAndElements(ifElement, equalsElement, nullElement, divideElement);
            return divideElement;
        }

        /// <summary>
        /// Maps TreatDuplicateAs to the window function name used by BuildRankCommon; any other
        /// enum value leaves the name empty.
        /// </summary>
        private string GetWindowFunName()
        {
            string result = string.Empty;
            switch (CalcValue.Options.TreatDuplicateAs)
            {
                case TreatDuplicateAsEnum.Dense_Rank:
                    result = "RANKW";
                    break;
                case TreatDuplicateAsEnum.Rank:
                    result = "COUNTW";
                    break;
                case TreatDuplicateAsEnum.Ordinal:
                    result = "DENSERANKW";
                    break;
                case TreatDuplicateAsEnum.Range:
                    result = "ROWNUMBERW";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Percentage selects the Divide family, otherwise Normal. Within each family, any
        /// DivideBy.Type other than ALL selects PartitionBy, and ALL selects GroupBy. For example,
        /// UsePercentage true with type ALL gives Divide_GroupBy.
        /// </summary>
        private RankCalcValueType GetRankCalcValueType()
        {
            if (this.UsePercentage())
            {
                if (this.GetDivideType() != DivideTypeEnum.ALL)
                {
                    return RankCalcValueType.Divide_PartitionBy;
                }
                else
                {
                    return RankCalcValueType.Divide_GroupBy;
                }
            }
            else
            {
                if (this.GetDivideType() != DivideTypeEnum.ALL)
                {
                    return RankCalcValueType.Normal_PartitionBy;
                }
                else
                {
                    return RankCalcValueType.Normal_GroupBy;
                }
            }
        }
        protected DivideTypeEnum GetDivideType()
        {
            return this.CalcValue.DivideBy.Type;
        }
        /// <summary>
        /// Reads the AfterCalcFilter option of the rank definition.
        /// </summary>
        protected bool ISAfterCalcFilter()
        {
            return this.CalcValue.Options.AfterCalcFilter;
        }
        private bool UsePercentage()
        {
            return this.CalcValue.Options.UsePercentage;
        }

        /// <summary>
        /// Each call creates a new summarize builder for CalcValue.Value. It shares this instance's
        /// model, attributes, global filter, extension info, logger factory and model context.
        /// </summary>
        private ICalcValueBuilder SwitchCalcValueBuilder()
        {
            var defaultValue = CalcValue.Value;
            return new CalcValueBuilderBaseSummarize(this.Model, this.CustomAttributes, this.GlobalFilter, ExtensionInfo, defaultValue, LoggerFactory,ModelContext);
        }
    }
}
