/*
 * Builds the query expression for an accumulation calculated value: a windowed aggregate over one
 * or two pivot value columns. The window is either running (Previous is int.MinValue and Next is
 * int.MaxValue) or moving over a bounded frame. BuildCalcValue appends the order columns to the
 * calculated table and picks the value columns. BuildCalculatedTableForCalcValue then wraps the
 * resulting expression in a new calculated table whose single column becomes OutputColumn. A
 * moving window that includes the current row becomes one OVER expression guarded by a row-count
 * check. A moving window that excludes it is split into a before-frame and an after-frame, built
 * as separate tables, unioned when both offsets are nonzero, and summed under a count check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValues
{
    /// <summary>
    /// Ordering comes from GetAccumulationWindowFunctionOrderByFormula and partitioning from the
    /// base class; GetOverFuncExpList merges both into every OVER clause built here.
    /// </summary>
    internal class AccumulationValueExt : CalcValueExtBase
    {
        /// <summary>
        /// Pairs of a model Column with the QueryColumn that carries it, used both as extra columns
        /// appended to the table and as a fallback source of ORDER BY columns.
        /// </summary>
        private List<(Column, QueryColumn)> _orderColumnsDict { get; set; } = new List<(Column, QueryColumn)>();

        private AccumulationValue _calcValue;
        /// <summary>
        /// The overridable GetCalcValueState is called from the constructor, so _calcValue must be
        /// assigned first, because the override reads its Options and DivideBy.
        /// </summary>
        public AccumulationValueExt(IModelContext modelContext, PivotModel pivotModel,
            FilterTree globalFilter, AccumulationValue calcValue, BuilderBase builder,
            List<(Column, QueryColumn)> orderColumnsDict, ExtensionInfo extensionInfo, Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
            : base(modelContext, pivotModel, globalFilter, calcValue, builder, extensionInfo, loggerFactory)
        {
            this._calcValue = calcValue;
            // CalcValueState is fixed here and later decides in GetOverFuncExpList whether
            // PARTITION BY is emitted.
            this.CalcValueState = this.GetCalcValueState();
            this._orderColumnsDict = orderColumnsDict;
            // The filter converter is built only when the base class reports that a filter is
            // needed.
            if (this.NeedFilter)
                this.CalcFilterConverter.Build();
        }

        /// <summary>
        /// Returns the ORDER BY expressions for the window: first every pivot dimension not in
        /// DivideBy, and for a moving window with none of those, the DivideBy columns instead. An
        /// empty result is possible, and callers then fall back to ordering by the value column.
        /// </summary>
        private List<ExpressionItem> GetAccumulationWindowFunctionOrderByFormula(QueryContext queryContext)
        {
            
            var result = new List<ExpressionItem>();
            // Names are compared as the table/column/subtype strings that
            // Helper.GetTableNameAndColumnNameAndSubType produces, so both lists use the same key
            // format.
            var dimensionFormulas = _calcValue.DivideBy.Columns.Select(x => Helper.GetTableNameAndColumnNameAndSubType(x)).ToList();
            // Except removes dimensions that are also DivideBy columns, so a dimension used for
            // partitioning is never also used for ordering.
            var rowFormulas = PivotModel.Dimensions.Select(x => Helper.GetTableNameAndColumnNameAndSubType(x.Column)).Except(dimensionFormulas).Distinct().ToList();
            // Takes as many trailing base-table columns as there are order entries, so this relies
            // on those entries sitting at the end of the base table, as BuildCalcValue arranges by
            // appending them.
            var generatedColumns = queryContext.BaseTable.QueryColumns.TakeLast(this._orderColumnsDict.Count());
            for (int i = 0; i < rowFormulas.Count; i++)
            {
                // A generated column matches when the display name of the first argument of its
                // QueryItem's second argument equals the dimension key. If none matches, the
                // QueryColumn from the order list entry whose Column has that key is used instead,
                // and a dimension matching neither is skipped.
                var temp = generatedColumns.Where(col => col.QueryItem.Arguments[1].Arguments[0].DisplayName().Equals(rowFormulas[i]))
                    .Select(col => Helper.CreateColumnExp(col, true))
                    .FirstOrDefault()
                    ?? _orderColumnsDict.Where(x => rowFormulas[i].Equals(Helper.GetTableNameAndColumnNameAndSubType(x.Item1))).Select(col => Helper.CreateColumnExp(col.Item2, true))
                    .FirstOrDefault();

                if (temp != null)
                {
                    result.Add(temp);
                }
            }
            // A running window keeps an empty list here, while a moving window orders by the
            // DivideBy columns when no other dimension is available.
            if (result.Count == 0 && this.IsMovingCalcValue())
            {
                foreach (var item in dimensionFormulas)
                {
                    var temp = generatedColumns.Where(col => col.QueryItem.Arguments[1].Arguments[0].DisplayName().Equals(item))
                    .Select(col => Helper.CreateColumnExp(col, true))
                    .FirstOrDefault()
                    ?? _orderColumnsDict.Where(x => item.Equals(Helper.GetTableNameAndColumnNameAndSubType(x.Item1))).Select(col => Helper.CreateColumnExp(col.Item2, true))
                    .FirstOrDefault();
                    if (temp != null)
                    {
                        result.Add(temp);
                    }
                }
            }
            return result;
        }

        protected override CalcValueStateEnum GetCalcValueState()
        {
            // The state is derived from the AfterCalcFilter option together with the DivideBy
            // type.
            return base.GetCalcValueState(this._calcValue.Options.AfterCalcFilter, this._calcValue.DivideBy.Type);
        }

        protected override Column[] GetDivideByColumns()
        {
            return this._calcValue.DivideBy.Columns;
        }

        protected override string GetCalcValueFuncType()
        {
            return this._calcValue.Options.AccumulationType.ToString();
        }

        private bool IsAvgOnAvgCase()
        {
            // True when the value is already averaged and the accumulation is also an average, in
            // which case two value columns are carried and divided instead of averaging one
            // column.
            return _calcValue.Value.AggregationType == ComputationalMethodEnum.Avg && _calcValue.Options.AccumulationType == AccumulationTypeEnum.Avg;
        }

        private bool IsRunningCalcValue()
        {
            // Running means both offsets sit at the int extremes, which keeps every row on either
            // side; any other pair of offsets is treated as moving.
            return _calcValue.Options.Next == int.MaxValue && _calcValue.Options.Previous == int.MinValue;
        }

        private bool IsMovingCalcValue()
        {
            return !IsRunningCalcValue();
        }

        private int GetIncludingMovingCount()
        {
            // Row count of a full inclusive window; for example, Previous 2 and Next 1 give 2 + 1
            // + 1 = 4.
            return (_calcValue.Options.Previous + 1 + _calcValue.Options.Next);
        }

        private int GetExcludingMovingCount()
        {
            // Row count of a full window without the current row; for example, Previous 2 and Next
            // 1 give 3.
            return (_calcValue.Options.Previous + _calcValue.Options.Next);
        }

        private bool IsExcludingMovingCalcValue()
        {
            // Only a moving window can exclude the current row; a running one ignores Include.
            return (!_calcValue.Options.Include && IsMovingCalcValue());
        }

        private int GetMovingCalcValuePrevious()
        {
            return _calcValue.Options.Previous;
        }

        private int GetMovingCalcValueNext()
        {
            return _calcValue.Options.Next;
        }


        /// <summary>
        /// Number of value columns that sit just before the order columns in the calculated table.
        /// </summary>
        private int valueCount => this.IsAvgOnAvgCase() ? 2 : 1;

        protected override QueryTable BuildCalcValue(QueryTable calculatedTable)
        {
            // Appends the order QueryColumns to the end of the table, which is where
            // GetAccumulationWindowFunctionOrderByFormula looks for them.
            calculatedTable.AddColumns(_orderColumnsDict.Select(x => x.Item2));
            var queryContext = this.Helper.BuildQueryContext(calculatedTable, _orderColumnsDict.Count() + valueCount, false);
            // Strips the appended order columns, then takes the last one or two value columns; for
            // example, with columns [d1, v1, v2, o1, o2] in the avg-on-avg case, SkipLast(2)
            // leaves [d1, v1, v2] and TakeLast(2) gives [v1, v2].
            var valueColumns = this.IsAvgOnAvgCase() ? calculatedTable.QueryColumns.SkipLast(_orderColumnsDict.Count()).TakeLast(2) : calculatedTable.QueryColumns.SkipLast(_orderColumnsDict.Count()).TakeLast(1);
            return this.BuildCalculatedTableForCalcValue(queryContext, valueColumns.ToList());
        }

        /// <summary>
        /// The returned table holds exactly one column, which is also published as OutputColumn so
        /// later stages can find the calculated value.
        /// </summary>
        private CalculatedTable BuildCalculatedTableForCalcValue(QueryContext queryContext, List<QueryColumn> valueColumns)
        {
            var result = new CalculatedTable(Helper.GetCTEName(queryContext));
            ExpressionItem calcValueExp;
            QueryContext calculatedQueryContext;
            // Excluding windows need a new table and context built from before/after parts; all
            // other cases reuse the incoming context.
            if (this.IsExcludingMovingCalcValue())
            {
                (calcValueExp, calculatedQueryContext) = this.BuildExcludingCalcValueExpAndContext(queryContext, valueColumns);
            }
            else
            {
                calcValueExp = this.BuildCalcValueExp(valueColumns, queryContext);
                calculatedQueryContext = queryContext;
            }
            var aggColumn = new CalculatedColumn(calcValueExp, calculatedQueryContext, this.Helper.GetRandomColumnName());
            result.AddColumn(aggColumn);
            this.OutputColumn = (PivotElementTypeEnum.CalcValue, aggColumn);
            return result;
        }

        /// <summary>
        /// Returns the final expression together with the context of the table it reads from,
        /// because that table differs from the incoming one.
        /// </summary>
        private (ExpressionItem, QueryContext) BuildExcludingCalcValueExpAndContext(QueryContext queryContext, List<QueryColumn> valueColumns)
        {
            // Assumes the dimension columns are the first columns of the base table, in the order
            // returned by GetDimensionColumns.
            var dimensionColumns = queryContext.BaseTable.QueryColumns.Take(this.GetDimensionColumns().Count()).ToList();
            ExpressionItem returnValue;
            QueryContext newContext;
            // In avg-on-avg each value column gets its own excluded sum table, and the two are
            // joined and divided.
            if (this.IsAvgOnAvgCase())
            {
                var count = dimensionColumns.Count();
                var valueColumn = valueColumns[0] ?? throw Exceptions.QueryColumnNotFound();
                var sumTable1 = this.BuildAvgOnAvgExcludeTable(queryContext, dimensionColumns, valueColumn);
                var valueColumn2 = valueColumns[1] ?? throw Exceptions.QueryColumnNotFound();
                var sumTable2 = this.BuildAvgOnAvgExcludeTable(queryContext, dimensionColumns, valueColumn2);
                var resultTable = new JoinTable(sumTable1, sumTable2);
                // The two columns after the first count columns of the joined table are read as
                // the two sums, in the order of sumTable1 then sumTable2.
                var tableColumns = resultTable.QueryColumns.Skip(count).ToList();
                var sumValue1 = tableColumns[0];
                var sumValue2 = tableColumns[1];
                var calcCalcValueExp = this.Helper.CreateBinaryOperatorExp("/", this.Helper.CreateColumnExp(sumValue1, true), this.Helper.CreateColumnExp(sumValue2, true));
                returnValue = calcCalcValueExp;
                newContext = this.Helper.BuildQueryContext(resultTable, 2, false);
            }
            else
            {
                var valueColumn = valueColumns[0] ?? throw Exceptions.QueryColumnNotFound();
                var table = this.BuildExcludingValueTable(queryContext,
                    dimensionColumns,
                    valueColumn);
                var count = dimensionColumns.Count();
                // After the dimension columns, the table holds the windowed aggregate first and
                // the row count second, so index 0 is the value and index 1 is the count.
                var tableColumns = table.QueryColumns.Skip(count).ToList();
                var countForCheckCalcValue = tableColumns[1];
                var movingCalcValue = tableColumns[0];
                returnValue = this.BuildExcludingMovingFinalExp(movingCalcValue, countForCheckCalcValue);
                newContext = this.Helper.BuildQueryContext(table, 2, false);
            }
            return (returnValue, newContext);
        }


        /// <summary>
        /// Builds a table of the dimension columns plus one count-checked sum of the given value
        /// column over the excluding window, for use as one side of the avg-on-avg division.
        /// </summary>
        private QueryTable BuildAvgOnAvgExcludeTable(QueryContext queryContext,
            List<QueryColumn> dimensionColumns,
            QueryColumn column)
        {
            var valueColumn = column ?? throw Exceptions.QueryColumnNotFound();
            var table = this.BuildExcludingValueTable(queryContext,
            dimensionColumns,
            valueColumn, "Sum");
            var count = dimensionColumns.Count();
            var tableColumns = table.QueryColumns.Skip(count).ToList();
            var countForCheckCalcValue = tableColumns[1];
            var movingCalcValue = tableColumns[0];
            var calcCalcValueExp = this.BuildExcludingMovingFinalExp(movingCalcValue, countForCheckCalcValue);
            var calcCalcValueQueryContext = this.Helper.BuildQueryContext(table, 2, false);
            var aggColumn = new CalculatedColumn(calcCalcValueExp, calcCalcValueQueryContext, this.Helper.GetRandomColumnName());
            var calculatedTable = new CalculatedTable(Helper.GetCTEName(queryContext));
            calculatedTable.AddColumns(table.QueryColumns.Take(count));
            calculatedTable.AddColumn(aggColumn);
            return calculatedTable;
        }

        /// <summary>
        /// Produces dimension columns plus an aggregate column and a count column for the window
        /// before the current row, the window after it, or both stacked as a union. specialType
        /// overrides the mapped aggregate function name.
        /// </summary>
        private QueryTable BuildExcludingValueTable(QueryContext queryContext,
            List<QueryColumn> dimensionColumns,
            QueryColumn valueColumn,
            string specialType = null)
        {
            // Despite its name, this list holds the value aggregate, and the next one holds the
            // Count(1) expressions; index 0 of each uses the before-frame and index 1 the
            // after-frame.
            var countForCheckCalcValueExp = this.BuildExcludingMovingCalcValueExp(valueColumn, queryContext, specialType);
            var movingCalcValueExp = this.BuildExcludingMovingConstantExp(queryContext, valueColumn);
            var movingColumnName = this.Helper.GetRandomColumnName();
            var movingCalcValueName = this.Helper.GetRandomColumnName();
            // The before and after columns share one name per pair so that the unioned tables line
            // up column for column.
            var countForCheckCalcValueColumn1 = new CalculatedColumn(countForCheckCalcValueExp[0], queryContext, movingColumnName);
            var countForCheckCalcValueColumn2 = new CalculatedColumn(countForCheckCalcValueExp[1], queryContext, movingColumnName);
            var movingCalcValueColumn1 = new CalculatedColumn(movingCalcValueExp[0], queryContext, movingCalcValueName);
            var movingCalcValueColumn2 = new CalculatedColumn(movingCalcValueExp[1], queryContext, movingCalcValueName);
            var tableBefore = new CalculatedTable(this.Helper.GetCTEName(queryContext));
            var tableAfter = new CalculatedTable(this.Helper.GetCTEName(queryContext));
            // CreateTableForUnionTable adds its first column argument first, so each side is laid
            // out as dimensions, aggregate, count.
            this.CreateTableForUnionTable(tableBefore, dimensionColumns, countForCheckCalcValueColumn1, movingCalcValueColumn1);
            this.CreateTableForUnionTable(tableAfter, dimensionColumns, countForCheckCalcValueColumn2, movingCalcValueColumn2);
            var unionTable = new UnionTable(tableBefore, tableAfter, true);
            // A zero offset leaves that side of the window empty, so only the other side's table
            // is returned; the union is used only when both offsets are nonzero.
            if (this.GetMovingCalcValuePrevious() == 0)
            {
                return tableAfter;
            }
            else if (this.GetMovingCalcValueNext() == 0)
            {
                return tableBefore;
            }
            else
            {
                return unionTable;
            }
        }

        private void CreateTableForUnionTable(CalculatedTable table,
                     List<QueryColumn> dimensionColumns,
                     QueryColumn calcValueColumn,
                     QueryColumn countForCheckcalcValueColumn)
        {
            table.AddColumns(dimensionColumns);
            table.AddColumn(calcValueColumn);
            table.AddColumn(countForCheckcalcValueColumn);
        }
        /// <summary>
        /// Returns the summed aggregate only when the summed row counts equal Previous + Next,
        /// otherwise null. For example, with Previous 2 and Next 1 a row with only one earlier
        /// neighbour sums to 1 + 1 = 2, not 3, and yields null.
        /// </summary>
        private ExpressionItem BuildExcludingMovingFinalExp(QueryColumn movingCalcValue, QueryColumn countForCheckCalcValue)
        {
            var constant = this.Helper.CreateConstantExp(this.GetExcludingMovingCount());
            var count = this.Helper.CreateFuncExp("Sum", this.Helper.CreateColumnExp(countForCheckCalcValue, true));
            var condition = this.Helper.CreateBinaryOperatorExp("=", count, constant);

            var sum = this.Helper.CreateFuncExp("Sum", this.Helper.CreateColumnExp(movingCalcValue, true));
            var nullValue = this.Helper.CreateNullValueExp();
            var final = this.Helper.CreateIfExp(condition, sum, nullValue);
            return final;
        }

        /// <summary>
        /// Builds the value aggregate over the before-frame and the after-frame, in that order, as
        /// a two-element list.
        /// </summary>
        private List<ExpressionItem> BuildExcludingMovingCalcValueExp(QueryColumn calcColumn, QueryContext queryContext, string specialType = null)
        {
            // The accumulation type name must map to a function name; note this path raises
            // CalcValueTypeNotSupported while CreateCalcValueOverExp raises
            // AggregationTypeNotSupported.
            if (!CommonHelper.TypeMapping.TryGetValue(this.GetCalcValueFuncType(), out var type))
            {
                throw Exceptions.CalcValueTypeNotSupported();
            }
            var funcExp = this.BuildValueForCalcValueExp(calcColumn, specialType ?? type);

            var partitionByExpList = this.CreatePartitionByExpList(queryContext);

            var orderByExpList = this.GetAccumulationWindowFunctionOrderByFormula(queryContext);
            // With neither partitioning nor ordering available, the window is ordered by the value
            // column itself so that the row frame has an order to follow.
            if (partitionByExpList.Count == 0 && orderByExpList.Count == 0)
            {
                orderByExpList.Add(this.Helper.CreateColumnExp(calcColumn, true));
            }
            return this.BuildExcludingMovingCalcValueExp(funcExp, partitionByExpList, orderByExpList);
        }

        /// <summary>
        /// Same as the aggregate builder but counts rows with Count(1), giving the per-side row
        /// count that BuildExcludingMovingFinalExp checks.
        /// </summary>
        private List<ExpressionItem> BuildExcludingMovingConstantExp(QueryContext queryContext, QueryColumn calcColumn)
        {
            var constantExp = this.Helper.CreateCountExp(this.Helper.CreateConstantExp(1));

            var partitionByExpList = this.CreatePartitionByExpList(queryContext);

            var orderByExpList = this.GetAccumulationWindowFunctionOrderByFormula(queryContext);
            if (partitionByExpList.Count == 0 && orderByExpList.Count == 0)
            {
                orderByExpList.Add(this.Helper.CreateColumnExp(calcColumn, true));
            }
            return this.BuildExcludingMovingCalcValueExp(constantExp, partitionByExpList, orderByExpList);
        }

        /// <summary>
        /// Element 0 is the OVER expression with the before-frame and element 1 with the
        /// after-frame; callers rely on this order.
        /// </summary>
        private List<ExpressionItem> BuildExcludingMovingCalcValueExp(ExpressionItem calcValueFuncExp, List<ExpressionItem> partitionByExpList, List<ExpressionItem> orderByExpList)
        {
            var result = new List<ExpressionItem>();
            // The before-frame runs from the type-3 bound at offset Previous to the type-3 bound
            // at offset 1. When Previous is 0 its start becomes the type-0 bound, and
            // BuildExcludingValueTable then discards this side.
            var beforePart1 = GetCurrentRowOrFollowingOrPreceding(3, GetMovingCalcValuePrevious());
            var frameBefore = new ExpressionItem("WindowFrame", ExpressionType.Ident,
                new ExpressionItem(3, ExpressionType.Constant),
                new ExpressionItem(1, ExpressionType.Constant)
                );
            // The after-frame runs from the type-4 bound at offset 1 to the type-4 bound at offset
            // Next, so neither frame is built on the current row's own bound.
            var afterPart1 = GetCurrentRowOrFollowingOrPreceding(4, GetMovingCalcValueNext());
            var frameAfter = new ExpressionItem("WindowFrame", ExpressionType.Ident,
                new ExpressionItem(4, ExpressionType.Constant),
                new ExpressionItem(1, ExpressionType.Constant)
                );
            var rowsBefore = new ExpressionItem("Rows", ExpressionType.Ident, beforePart1, frameBefore);
            var rowsAfter = new ExpressionItem("Rows", ExpressionType.Ident, frameAfter, afterPart1);
            var finalCalcValueExpBefore = this.Helper.CreateOverExp(this.GetOverFuncExpList(calcValueFuncExp, partitionByExpList, orderByExpList, rowsBefore).ToArray());
            var finalCalcValueExpAfter = this.Helper.CreateOverExp(this.GetOverFuncExpList(calcValueFuncExp, partitionByExpList, orderByExpList, rowsAfter).ToArray());
            result.Add(finalCalcValueExpBefore);
            result.Add(finalCalcValueExpAfter);
            return result;
        }


        /// <summary>
        /// Returns a type-0 bound with no offset when value is 0, otherwise a bound of the given
        /// type carrying value as its offset.
        /// </summary>
        private ExpressionItem GetCurrentRowOrFollowingOrPreceding(int type, int value)
        {
            if (value != 0)
            {
                return new ExpressionItem("WindowFrame", ExpressionType.Ident,
                                    new ExpressionItem(type, ExpressionType.Constant),
                                    new ExpressionItem(value, ExpressionType.Constant));
            }
            else
            {
                return new ExpressionItem("WindowFrame", ExpressionType.Ident,
                                    new ExpressionItem(0, ExpressionType.Constant));

            }
        }


        /// <summary>
        /// In avg-on-avg the result is the windowed Sum of the first value column divided by the
        /// windowed Sum of the second. For a moving window, each side carries its own null guard.
        /// </summary>
        protected override ExpressionItem BuildCalcValueExp(List<QueryColumn> calcColumns, QueryContext queryContext)
        {
            if (this.IsAvgOnAvgCase())
            {
                var calcColumn1 = calcColumns[0] ?? throw Exceptions.QueryColumnNotFound();
                var calcColumn2 = calcColumns[1] ?? throw Exceptions.QueryColumnNotFound();
                return this.Helper.CreateBinaryOperatorExp("/"
                    , this.CreateCalcValueOverExp(calcColumn1, queryContext, "Sum")
                    , this.CreateCalcValueOverExp(calcColumn2, queryContext, "Sum"));
            }
            else
            {
                var calcColumn = calcColumns[0] ?? throw Exceptions.QueryColumnNotFound();
                return this.CreateCalcValueOverExp(calcColumn, queryContext);
            }
        }

        /// <summary>
        /// For a moving window returns If(Count(1) over the frame = Previous + 1 + Next, aggregate
        /// over the frame, null), so rows near a partition edge whose frame is short get null. For
        /// example, Previous 1 and Next 1 need 3 rows. A running window returns the plain OVER
        /// aggregate.
        /// </summary>
        protected override ExpressionItem CreateCalcValueOverExp(QueryColumn calcColumn, QueryContext queryContext, string specialType = null)
        {
            if (!CommonHelper.TypeMapping.TryGetValue(this.GetCalcValueFuncType(), out var type))
            {
                throw Exceptions.AggregationTypeNotSupported();
            }
            var calcValueFuncExp = this.BuildValueForCalcValueExp(calcColumn, specialType ?? type);

            var partitionByExpList = this.CreatePartitionByExpList(queryContext);

            var orderByExpList = this.GetAccumulationWindowFunctionOrderByFormula(queryContext);

            // The fallback ordering by the value column is added only for moving windows; a
            // running window with no ordering gets no ORDER BY.
            if (this.IsMovingCalcValue())
            {
                if (partitionByExpList.Count == 0 && orderByExpList.Count == 0)
                {
                    orderByExpList.Add(this.Helper.CreateColumnExp(calcColumn, true));
                }
                var part1 = GetCurrentRowOrFollowingOrPreceding(3, GetMovingCalcValuePrevious());
                var part2 = GetCurrentRowOrFollowingOrPreceding(4, GetMovingCalcValueNext());
                // The frame spans from the type-3 bound at Previous to the type-4 bound at Next;
                // the same frame is used for the count check and the aggregate so that both see
                // the same rows.
                var rows = new ExpressionItem("Rows", ExpressionType.Ident, part1, part2);


                var exp1 = this.Helper.CreateCountExp(this.Helper.CreateConstantExp(1));
                var wrapRows = this.Helper.CreateOverExp(this.GetOverFuncExpList(exp1, partitionByExpList, orderByExpList, rows).ToArray());
                var exp2 = this.Helper.CreateConstantExp(GetIncludingMovingCount());
                var condition = this.Helper.CreateBinaryOperatorExp("=", wrapRows, exp2);
                var finalExp = this.Helper.CreateOverExp(this.GetOverFuncExpList(calcValueFuncExp, partitionByExpList, orderByExpList, rows).ToArray());
                var nullValue = this.Helper.CreateNullValueExp();
                return this.Helper.CreateIfExp(condition, finalExp, nullValue);
            }
            else
            {
                return this.Helper.CreateOverExp(this.GetOverFuncExpList(calcValueFuncExp, partitionByExpList, orderByExpList).ToArray());
            }
        }

        /// <summary>
        /// Puts the function first, then PARTITION BY, then ORDER BY, then the frame, skipping any
        /// part that is empty or not applicable.
        /// </summary>
        protected override List<ExpressionItem> GetOverFuncExpList(ExpressionItem calcValueFuncExp, List<ExpressionItem> partitionByExpList, List<ExpressionItem> orderByExpList, params ExpressionItem[] otherExpList)
        {
            var list = new List<ExpressionItem>();
            list.Add(calcValueFuncExp);
            // Partitioning is emitted only in the PartitionAfter and PartitionBefore states, even
            // when partition expressions were supplied.
            if (this.CalcValueState == CalcValueStateEnum.PartitionAfter || this.CalcValueState == CalcValueStateEnum.PartitionBefore)
            {
                if (partitionByExpList != null && partitionByExpList.Count > 0)
                {
                    list.Add(this.Helper.CreatePartitionByExp(partitionByExpList.ToArray()));
                }
            }
            if (orderByExpList != null && orderByExpList.Count > 0)
            {
                list.Add(this.Helper.CreateOrderByExp(orderByExpList.ToArray()));
            }
            // Frame expressions are dropped for running windows, so the window keeps the default
            // frame of its ORDER BY.
            if (this.IsMovingCalcValue())
            {
                if (otherExpList != null && otherExpList.Length > 0)
                {
                    list.AddRange(otherExpList);
                }
            }
            return list;
        }
    }
}
