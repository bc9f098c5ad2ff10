/*
 * Turns an aggregation calculated value into a query step. The constructor sets the calculation
 * state from the options and the divide-by type, and builds the filter converter when filtering is
 * needed. BuildCalcValue wraps the incoming table in a new calculated table. That table keeps the
 * attribute columns and adds one column holding a windowed aggregate over the trailing value
 * columns, published through OutputColumn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValues
{
    internal class AggregationValueExt : CalcValueExtBase
    {
        private AggregationValue _calcValue;

        public AggregationValueExt(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter,
            AggregationValue calcValue, BuilderBase builder, ExtensionInfo extensionInfo, ILoggerFactory loggerFactory) :
            base(modelContext, pivotModel, globalFilter, calcValue, builder, extensionInfo, loggerFactory)
        {
            this._calcValue = calcValue;
            // The state comes from the AfterCalcFilter option and the divide-by type, and later
            // decides whether a partition clause is emitted.
            CalcValueState = GetCalcValueState();
            if (NeedFilter)
            {
                CalcFilterConverter.Build();
            }
        }

        protected override CalcValueStateEnum GetCalcValueState() => base.GetCalcValueState(_calcValue.Options.AfterCalcFilter, _calcValue.DivideBy.Type);

        /// <summary>
        /// True only when both the source value and the calculated option aggregate with Avg; this
        /// selects the two-column ratio path.
        /// </summary>
        private bool IsAvgOnAvgCase()
        {
            return _calcValue.Value.AggregationType == ComputationalMethodEnum.Avg
                && _calcValue.Options.AggregationType == ComputationalMethodEnum.Avg;
        }

        protected override string GetCalcValueFuncType()
        {
            return _calcValue.Options.AggregationType.ToString();
        }

        protected override Column[] GetDivideByColumns() => _calcValue.DivideBy.Columns;

        /// <summary>
        /// Number of trailing value columns in the input table: 2 in the Avg-on-Avg case, otherwise
        /// 1.
        /// </summary>
        private int valueCount => IsAvgOnAvgCase() ? 2 : 1;

        protected override QueryTable BuildCalcValue(QueryTable calculatedTable)
        {
            var queryContext = Helper.BuildQueryContext(calculatedTable, valueCount);
            // With input columns A, B, V1, V2, the Avg-on-Avg case takes V1 and V2, and any other
            // case takes V2 only.
            var calcColumns = IsAvgOnAvgCase() ? calculatedTable.QueryColumns.TakeLast(2) : calculatedTable.QueryColumns.TakeLast(1);

            return BuildCalculatedTableForCalcValue(queryContext, calcColumns.ToList());
        }

        private CalculatedTable BuildCalculatedTableForCalcValue(QueryContext queryContext, List<QueryColumn> calcColumns)
        {
            var calculatedTable = new CalculatedTable(Helper.GetCTEName(queryContext));

            // Every column except the trailing value columns is kept as an attribute, so for A, B,
            // V1, V2 with valueCount 2 only A and B remain.
            calculatedTable.AddColumns(queryContext.BaseTable.QueryColumns.SkipLast(valueCount).Select(c => Helper.CreateAttributeColumn(c)));
            QueryColumn outputColumn = null;
            outputColumn = new CalculatedColumn(BuildCalcValueExp(calcColumns, queryContext), queryContext, Helper.GetRandomColumnName());
            calculatedTable.AddColumn(outputColumn);
            OutputColumn = (PivotElementTypeEnum.CalcValue, outputColumn);
            return calculatedTable;
        }

        protected override ExpressionItem BuildCalcValueExp(List<QueryColumn> calcColumns, QueryContext queryContext)
        {
            if (IsAvgOnAvgCase())
            {
                var calcColumn0 = calcColumns[0] ?? throw Exceptions.QueryColumnNotFound();
                var calcColumn1 = calcColumns[1] ?? throw Exceptions.QueryColumnNotFound();
                var sum1OverExp = CreateCalcValueOverExp(calcColumn0, queryContext, "Sum");
                var sum2OverExp = CreateCalcValueOverExp(calcColumn1, queryContext, "Sum");
                // Each column gets its own windowed Sum, and the first sum is divided by the
                // second to give one ratio per row.
                return Helper.CreateBinaryOperatorExp("/", sum1OverExp, sum2OverExp);
            }
            else
            {
                //其他情况，仅需取第一个设置的聚合列
                var calcColumn = calcColumns[0] ?? throw Exceptions.QueryColumnNotFound();
                return CreateCalcValueOverExp(calcColumn, queryContext);
            }
        }

        protected override ExpressionItem CreateCalcValueOverExp(QueryColumn calcColumn, QueryContext queryContext,
            string specialType = null)
        {
            // The option's aggregation name must have a mapping even when specialType is supplied;
            // otherwise CalcValueTypeNotSupported is thrown.
            if (CommonHelper.TypeMapping.TryGetValue(GetCalcValueFuncType(), out var mappingFunc))
            {
                // A supplied specialType, such as "Sum" in the Avg-on-Avg case, replaces the
                // mapped function name.
                var funcExp = BuildValueForCalcValueExp(calcColumn, specialType ?? mappingFunc);
                var partitionByExpList = CreatePartitionByExpList(queryContext);
                var orderByExpList = new List<ExpressionItem> { Helper.CreateColumnExp(calcColumn, true) };
                return Helper.CreateOverExp(GetOverFuncExpList(funcExp, partitionByExpList, orderByExpList).ToArray());
            }
            throw Exceptions.CalcValueTypeNotSupported();
        }


        protected override List<ExpressionItem> GetOverFuncExpList(ExpressionItem calcValueFuncExp, List<ExpressionItem> partitionByExpList, List<ExpressionItem> orderByExpList, params ExpressionItem[] otherExpList)
        {
            var list = new List<ExpressionItem>();

            list.Add(calcValueFuncExp);
            // A partition clause is added only in the two partition states and only when partition
            // expressions exist; otherwise the list holds just the function.
            if (CalcValueState == CalcValueStateEnum.PartitionAfter || CalcValueState == CalcValueStateEnum.PartitionBefore) //partition在内部场景
            {   //partition by exp 可选
                if (partitionByExpList != null && partitionByExpList.Count > 0)
                {
                    list.Add(Helper.CreatePartitionByExp(partitionByExpList.ToArray()));
                }
            }

            return list;
        }
    }
}
