/*
 * Builds the query table for an identity calculated value in a pivot. It wraps the value column in
 * the base value expression and puts no window function on top. The constructor stores the
 * element, derives the calculation state and, when the base reports a filter is needed, builds the
 * calc filter. BuildValue chooses a path by divide-by type: GROUP keys the calculated table on the
 * distinct divide-by attribute columns, and every other type keys it on the pivot's calc-value
 * attribute columns. Both paths append the calculated column last, so BuildCalcValue can take the
 * table's last column as the output.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValues
{
    /// <summary>
    ///     Represents an implementation of <see cref="CalcValueExtBase" /> class that represents an identity value element
    ///     in a pivot table.
    ///     This class provides specific processing logic for an identity value element in a pivot table.
    /// </summary>
    internal class IdentityValueExt : CalcValueExtBase
    {
        /// <summary>
        /// The identity element, read by the state, divide-by and build methods.
        /// </summary>
        private readonly IdentityValue _calcValue;
        /// <summary>
        /// Count of trailing value columns passed to BuildQueryContext on the partition path; one,
        /// for the single value column appended there.
        /// </summary>
        private readonly int valueCount = 1;

        /// <summary>
        ///     Initializes a new instance of the <see cref="IdentityValueExt" /> class.
        /// </summary>
        /// <param name="modelContext">The data model context.</param>
        /// <param name="pivotModel">The pivot model.</param>
        /// <param name="globalFilter">The global filter.</param>
        /// <param name="calcValue">The identity value element to be processed.</param>
        /// <param name="builder">The query builder object.</param>
        /// <param name="extensionInfo">Additional custom information.</param>
        /// <param name="loggerFactory">Logger Factory Interface.</param>
        public IdentityValueExt(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, IdentityValue calcValue, BuilderBase builder, ExtensionInfo extensionInfo, ILoggerFactory loggerFactory) 
            : base(modelContext, pivotModel, globalFilter, calcValue, builder, extensionInfo, loggerFactory)
        {
            // Must be assigned before GetCalcValueState runs, because that method reads it.
            _calcValue = calcValue;
            CalcValueState = GetCalcValueState();
            // Checked only after CalcValueState is set; the filter converter is built just when a
            // filter is needed.
            if (NeedFilter)
            {
                CalcFilterConverter.Build();
            }
        }

        protected override CalcValueStateEnum GetCalcValueState()
        {
            // A missing Options object gives the None state instead of reading AfterCalcFilter
            // from null.
            if (_calcValue.Options == null)
            {
                return CalcValueStateEnum.None;
            }
            // DivideBy is read here without a check, so it must be set whenever Options is.
            return base.GetCalcValueState(_calcValue.Options.AfterCalcFilter, _calcValue.DivideBy.Type);
        }

        /// <summary>
        ///      Gets the calculation method of the identity value.
        /// </summary>
        protected override string GetCalcValueFuncType()
        {
            throw Exceptions.NotImplementedException(GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// The result can be null or empty, and callers test both cases before using it.
        /// </summary>
        protected override Column[] GetDivideByColumns()
        {
            return _calcValue.DivideBy.Columns;
        }

        /// <summary>
        /// Partition-path dimensions: the attribute columns of the pivot's calc-value query table,
        /// rebuilt as attribute columns for the calculated table.
        /// </summary>
        private IEnumerable<QueryColumn> GetPartitionDimensionColumns()
        {
            var queryTable = Helper.BuildAttributeQueryTable(PivotModel, GlobalFilter, PivotElementTypeEnum.CalcValue);
            queryTable.Distinct = true;
            return queryTable.QueryColumns.Select(c => Helper.CreateAttributeColumn(c));
        }

        /// <summary>
        /// GROUP-path dimensions come from the divide-by columns. With no divide-by columns an
        /// empty array is returned, so the calculated table then holds only the calculated column.
        /// </summary>
        private IEnumerable<QueryColumn> GetGroupDimensionColumns()
        {
            if (GetDivideByColumns() != null && GetDivideByColumns().Length > 0)
            {
                var queryTable = Helper.BuildAttributeQueryTable(PivotModel, GlobalFilter, GetDivideByColumns());
                queryTable.Distinct = true;
                return queryTable.QueryColumns.Select(c => Helper.CreateAttributeColumn(c));
            }
            else
                return new QueryColumn[0];
        }

        protected override QueryTable BuildValue()
        {
            // Only DivideTypeEnum.GROUP takes the group path; every other divide type builds the
            // partition table.
            return _calcValue.DivideBy.Type == DivideTypeEnum.GROUP ? BuildCalculatedTableForGroupValue() : BuildCalculatedTableForPartitionValue();
        }

        private CalculatedTable BuildCalculatedTableForGroupValue()
        {
            var queryTable = Helper.BuildAttributeQueryTable(PivotModel, GlobalFilter, PivotElementTypeEnum.CalcValue);
            queryTable.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.ValueForCalcValue);

            // Added after the attribute columns, so the value column is the last query column.
            var col = Helper.CreateQueryColumn(_calcValue.Value.Column);
            queryTable.AddColumn(col);
            QueryContext queryContext;

            // For example, DivideBy [Region] builds the context over Region, and the calculated
            // table gets the distinct Region attribute plus the calculated column.
            if (GetDivideByColumns() != null && GetDivideByColumns().Length > 0)
            {
                queryContext = Helper.BuildQueryContext(queryTable, GetDivideByColumns().Select(col => Helper.CreateQueryColumn(col)));
            }
            else
            {
                // Without divide-by columns, the count of all query columns, including the value
                // column, is passed instead.
                queryContext = Helper.BuildQueryContext(queryTable, queryTable.QueryColumns.Count());
            }

            // The filter table is set before the CTE name is taken and before the calculated
            // column is built on this context.
            SetFilterTable(queryContext);
            var calculatedTable = new CalculatedTable(Helper.GetCTEName(queryContext));
            calculatedTable.AddColumns(GetGroupDimensionColumns());
            // Added after the dimension columns so that it stays last, which BuildCalcValue relies
            // on.
            var calcColumn = new CalculatedColumn(BuildValueForCalcValueExp(col), queryContext, Helper.GetRandomColumnName());
            calculatedTable.AddColumn(calcColumn);

            return calculatedTable;
        }

        private CalculatedTable BuildCalculatedTableForPartitionValue()
        {
            var queryTable = Helper.BuildAttributeQueryTable(PivotModel, GlobalFilter, PivotElementTypeEnum.CalcValue);
            queryTable.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.ValueForCalcValue);

            var col = Helper.CreateQueryColumn(_calcValue.Value.Column);
            queryTable.AddColumn(col);
            QueryContext queryContext;

            // Fixed count of one, matching the single value column appended just above.
            queryContext = Helper.BuildQueryContext(queryTable, valueCount);

            SetFilterTable(queryContext);
            var calculatedTable = new CalculatedTable(Helper.GetCTEName(queryContext));
            calculatedTable.AddColumns(GetPartitionDimensionColumns());
            var calcColumn = new CalculatedColumn(BuildValueForCalcValueExp(col), queryContext, Helper.GetRandomColumnName());
            calculatedTable.AddColumn(calcColumn);

            return calculatedTable;
        }

        protected override QueryTable BuildCalcValue(QueryTable calculatedTable)
        {
            // Relies on both build paths adding the calculated column last; the table itself is
            // returned unchanged.
            var calcColumn = calculatedTable.QueryColumns.Last();
            OutputColumn = (PivotElementTypeEnum.CalcValue, calcColumn);
            return calculatedTable;
        }

        /// <summary>
        /// Identity results come straight from BuildValue. This member and the two below throw a
        /// not-implemented error that names this type and method.
        /// </summary>
        protected override ExpressionItem BuildCalcValueExp(List<QueryColumn> calcColumns, QueryContext queryContext)
        {
            throw Exceptions.NotImplementedException(GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        protected override ExpressionItem CreateCalcValueOverExp(QueryColumn calcColumn, QueryContext queryContext, string specialType = null)
        {
            throw Exceptions.NotImplementedException(GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        protected override List<ExpressionItem> GetOverFuncExpList(ExpressionItem calcValueFuncExp, List<ExpressionItem> partitionByExpList, List<ExpressionItem> orderByExpList, params ExpressionItem[] otherExpList)
        {
            throw Exceptions.NotImplementedException(GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
    }
}
