/*
 * Builds the query for a percent-of-total calculated value: each row's value divided by the same
 * aggregate computed in a window. The constructor stores the element, derives the calculation
 * state and builds the calc filter when needed. BuildCalcValue treats the incoming table's last
 * column as the value and the earlier columns as attributes. It yields a calculated table whose
 * new column is IF(agg OVER(...) = 0, NULL, value / agg OVER(...)). The window function comes from
 * mapping the value's aggregation type through CommonHelper.TypeMapping, and PARTITION BY is added
 * only in the partition states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValues
{
    /// <summary>
    ///     Represents an implementation of <see cref="CalcValueExtBase" /> class that represents a percent of total value.
    ///     This class provides specific processing logic for a percent of total value in a pivot table.
    /// </summary>
    internal class PercentValueExt : CalcValueExtBase
    {
        /// <summary>
        /// The percent element, read by the state, aggregation and divide-by methods.
        /// </summary>
        private readonly PercentValue _calcValue;
        /// <summary>
        /// Number of trailing value columns. It is used both for the query context and for dropping
        /// that many columns when copying attributes.
        /// </summary>
        private readonly int valueCount = 1;

        /// <summary>
        ///     Initializes a new instance of the <see cref="PercentValueExt" /> class.
        /// </summary>
        /// <param name="modelContext">The data model context.</param>
        /// <param name="pivotModel">The pivot model.</param>
        /// <param name="globalFilter">The global filter.</param>
        /// <param name="calcValue">The percent value element to be processed.</param>
        /// <param name="builder">The query builder object.</param>
        /// <param name="extensionInfo">Additional custom information.</param>
        /// <param name="loggerFactory">Logger Factory Interface.</param>
        public PercentValueExt(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, PercentValue calcValue, BuilderBase builder, ExtensionInfo extensionInfo, ILoggerFactory loggerFactory) 
            : base(modelContext, pivotModel, globalFilter, calcValue, builder, extensionInfo, loggerFactory)
        {
            // Must be assigned before GetCalcValueState runs, because that method reads it.
            _calcValue = calcValue;
            CalcValueState = GetCalcValueState();
            if (NeedFilter)
            {
                CalcFilterConverter.Build();
            }
        }

        protected override CalcValueStateEnum GetCalcValueState()
        {
            // Reads Options and DivideBy directly, so both must be non-null on a percent value.
            return base.GetCalcValueState(_calcValue.Options.AfterCalcFilter, _calcValue.DivideBy.Type);
        }

        /// <summary>
        ///      Gets the calculation method of the percent value element.
        /// </summary>
        protected override string GetCalcValueFuncType()
        {
            // The aggregation type name, used as the lookup key into CommonHelper.TypeMapping.
            return _calcValue.Value.AggregationType.ToString();
        }

        protected override Column[] GetDivideByColumns()
        {
            return _calcValue.DivideBy.Columns;
        }

        protected override QueryTable BuildCalcValue(QueryTable calculatedTable)
        {
            var queryContext = Helper.BuildQueryContext(calculatedTable, valueCount);
            // For example, with incoming columns [Region, Product, value], only value becomes the
            // calc column.
            var calcColumns = queryContext.BaseTable.QueryColumns.TakeLast(1);

            return BuildCalculatedTableForCalcValue(queryContext, calcColumns.ToList());
        }

        private CalculatedTable BuildCalculatedTableForCalcValue(QueryContext queryContext, List<QueryColumn> calcColumns)
        {
            var calculatedTable = new CalculatedTable(Helper.GetCTEName(queryContext));
            // Continuing that example, Region and Product are copied as attribute columns and
            // value is left out.
            calculatedTable.AddColumns(queryContext.BaseTable.QueryColumns.SkipLast(valueCount).Select(c => Helper.CreateAttributeColumn(c)));

            var calcColumn = new CalculatedColumn(BuildCalcValueExp(calcColumns, queryContext), queryContext, Helper.GetRandomColumnName());
            calculatedTable.AddColumn(calcColumn);

            // Records the percent column as this element's output.
            OutputColumn = (PivotElementTypeEnum.CalcValue, calcColumn);

            return calculatedTable;
        }

        protected override ExpressionItem BuildCalcValueExp(List<QueryColumn> calcColumns, QueryContext queryContext)
        {
            // A null first entry throws QueryColumnNotFound.
            var calcColumn = calcColumns[0] ?? throw Exceptions.QueryColumnNotFound();
            var calcValueExp = CreateCalcValueOverExp(calcColumn, queryContext);
            var constExp = Helper.CreateConstantExp(0);
            // Compares the window aggregate, not the row value, against zero.
            var eqExp = Helper.CreateBinaryOperatorExp("=", calcValueExp, constExp);


            var nullExp = Helper.CreateNullValueExp();
            var valueExp = Helper.CreateColumnExp(calcColumn, true);
            // If Sum maps to SUM and a partition holds 25 and 75, the aggregate is 100, giving
            // 0.25 and 0.75; an aggregate of 0 yields NULL, so no division by zero occurs.
            var divExp = Helper.CreateBinaryOperatorExp("/", valueExp, calcValueExp);
            
            return Helper.CreateIfExp(eqExp, nullExp, divExp);
        }

        protected override ExpressionItem CreateCalcValueOverExp(QueryColumn calcColumn, QueryContext queryContext, string specialType = null)
        {
            // An aggregation type missing from the mapping throws CalcValueTypeNotSupported.
            if (CommonHelper.TypeMapping.TryGetValue(GetCalcValueFuncType(), out string type))
            {
                // A passed specialType overrides the mapped function type.
                var calcValueFuncExp = BuildValueForCalcValueExp(calcColumn, specialType ?? type);
                var partitionByExpList = CreatePartitionByExpList(queryContext);
                // Built from the value column, but GetOverFuncExpList here does not add it, so it
                // does not reach the OVER expression.
                var orderByExpList = new List<ExpressionItem> { Helper.CreateColumnExp(calcColumn, true)};

                return Helper.CreateOverExp(GetOverFuncExpList(calcValueFuncExp, partitionByExpList, orderByExpList).ToArray());
            }
            else
                throw Exceptions.CalcValueTypeNotSupported();
        }

        protected override List<ExpressionItem> GetOverFuncExpList(ExpressionItem calcValueFuncExp, List<ExpressionItem> partitionByExpList, List<ExpressionItem> orderByExpList, params ExpressionItem[] otherExpList)
        {
            var list = new List<ExpressionItem>();

            list.Add(calcValueFuncExp);
            // PARTITION BY is added only in the PartitionAfter or PartitionBefore state with a
            // non-empty list. Otherwise the list holds just the function, and otherExpList is
            // never used.
            if(CalcValueState == CalcValueStateEnum.PartitionAfter || CalcValueState == CalcValueStateEnum.PartitionBefore)
                if (partitionByExpList != null && partitionByExpList.Count > 0)
                {
                    list.Add(Helper.CreatePartitionByExp(partitionByExpList.ToArray()));
                }

            return list;
        }
    }
}
