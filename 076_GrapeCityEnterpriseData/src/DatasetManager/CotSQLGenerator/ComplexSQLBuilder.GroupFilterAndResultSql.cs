/*
 * Builds the WITH subqueries and the final SELECT that handle calculated-value filters, rank
 * values and the output column list. For each calc filter divided by Group, three chained
 * subqueries are registered: an aggregation over the Filter subquery, a value table over that
 * aggregation, and a filtered table over the value table. Partition-divided filters are instead
 * applied as a WHERE on a copy of the current context table. Every step reads and appends to the
 * shared `_management.WithSubqueries` list, so later steps depend on earlier ones: the Filter
 * subquery must already be registered before group tables are built, and GroupFilter subqueries
 * must exist before they are joined. Steps that call GetCurrentContextTable build on whatever
 * context subquery it returns, and CreateResultSQL stores the finished outer query in
 * `_management.Query`.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    /// <summary>
    /// 使用面向对象的方式构建复杂SQL
    /// </summary>
    internal partial class ComplexSQLBuilder
    {
        /// <summary>
        /// Joins the Filter subquery into the context only when at least one non-RelativeValue calc
        /// value reports both afterFilter and afterGroup from CheckAfterFilterAndGroup. The scan
        /// stops at the first such value, and nothing happens when CalcValues is null.
        /// </summary>
        void CreateConextTableInnerJoinFilterTable()
        {
            if (_model.CalcValues != null)
            {
                var typicalCalcValues = _model.CalcValues.Where(x => x.Type != CalculationTypeEnum.RelativeValue).ToList();
                bool joinFilterTable = false;
                foreach (var calcValue in typicalCalcValues)
                {
                    var (afterFilter, afterGroup) = CheckAfterFilterAndGroup(calcValue);
                    if (afterFilter && afterGroup)
                    {
                        joinFilterTable = true;
                        break;
                    }
                }
                if (joinFilterTable)
                {
                    var filter = _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.Filter).FirstOrDefault();
                    JoinFilterTableProcess(filter);
                }
            }
        }

        /// <summary>
        /// Each Group-divided calc filter adds three WITH clauses in sequence (aggregation, then
        /// value, then filter), each using the previous one's alias as its FROM source.
        /// Partition-divided filters are skipped here and handled in ReduceRowsOnContextTable.
        /// </summary>
        void CreateGroupFilterTable()
        {
            if (_model.CalcFilters != null)
            {
                var groupCalcValueFilters = _model.CalcFilters.Where(filter => filter.DivideBy.Type == DivideTypeEnum.Group).ToList();
                foreach (var groupCalcValueFilter in groupCalcValueFilters)
                {
                    var groupContextAggregationTableQuery = CreateGroupContextAggregationTableQuery(groupCalcValueFilter);
                    // The registered subquery comes back through the out parameter, and its Alias
                    // is the source name for the next query.
                    AddWithClause(groupContextAggregationTableQuery, BusinessType.GroupAggregation, out var groupAggregationTable);
                    var groupValueTableQuery = CreateGroupValueTableQuery(groupAggregationTable.Alias, groupCalcValueFilter);
                    AddWithClause(groupValueTableQuery, BusinessType.GroupValue, out var groupValueTable);
                    // The value table is passed twice: by alias for the FROM clause, and as a
                    // query object so its select items can be copied.
                    var groupFilterTableQuery = ProcessGroupFilterTableQuery(groupValueTable.Alias, groupValueTableQuery, groupCalcValueFilter);
                    AddWithClause(groupFilterTableQuery, BusinessType.GroupFilter);
                }
            }
        }

        /// <summary>
        /// Does nothing when no GroupFilter subqueries exist, for example when CalcFilters is null
        /// or every filter is Partition-divided.
        /// </summary>
        void JoinGroupFilterTableToContextTable()
        {
            var groupFilterTables = _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.GroupFilter).ToList();
            if (groupFilterTables.Count > 0)
            {
                JoinGroupFilterTableToContextTableProcess(groupFilterTables);
            }
        }

        /// <summary>
        /// Groups the Filter subquery by each divide-by column, converted by its sub-column type
        /// and timezone offset, and adds the aggregated calc-filter value. Each column is both
        /// selected as a Dimension and grouped by its quoted alias.
        /// </summary>
        SQLSelectQuery CreateGroupContextAggregationTableQuery(ICalcFilter groupCalcValueFilter)
        {
            var filter = _management.WithSubqueries.Where(x => x.Type.BusinessType == BusinessType.Filter).FirstOrDefault();
            var sqlSelectQuery = new SQLSelectQuery();
            foreach (var column in groupCalcValueFilter.DivideBy.Columns)
            {
                var (expr, alias) = _complexHelper.ConvertSubColumnType(column.ColumnId, column.SubColumnType, column.TimezoneOffset, out var quotedExpr, out var quotedAlias, _extensionInfo);
                sqlSelectQuery.SelectItems.Add(new Item { DimensionType = DimensionType.Dimension, Expr = expr, Alias = alias, QuotedAlias = quotedAlias, QuotedExpr = quotedExpr });
                sqlSelectQuery.GroupByList.Add(new Item { QuotedExpr = quotedAlias });
            }
            var calcFilter = groupCalcValueFilter;
            var calcValue = calcFilter.Value;
            var parsedFunctionColumn = _complexHelper.ParseAggregationFunctionColumn(calcValue, AggregationValueType.ValueForCalcFilter, _extensionInfo);
            // The aggregation column is added only when its alias differs from every divide-by
            // alias, so the select list never holds two columns with the same alias. RelatedInfo
            // lets later steps find this column through GetCalcValueRelatedInfo.
            if (!sqlSelectQuery.SelectItems.Any(x => x.Alias.Equals(parsedFunctionColumn.Alias)))
            {
                var relatedInfo = _complexHelper.GetCalcValueRelatedInfo(calcFilter);
                parsedFunctionColumn.RelatedInfo = relatedInfo;
                sqlSelectQuery.SelectItems.Add(parsedFunctionColumn);
            }
            sqlSelectQuery.From = new Item { QuotedExpr = filter.Alias };
            return sqlSelectQuery;
        }

        /// <summary>
        /// Re-selects the value table's columns by name so the WHERE built from the filter can
        /// refer to them. Window and complex items become plain references to their quoted alias,
        /// while other items are added as the same objects.
        /// </summary>
        SQLSelectQuery ProcessGroupFilterTableQuery(string groupContextTableName, SQLSelectQuery groupContextTable, ICalcFilter calcFilter)
        {
            var filterTableQuery = new SQLSelectQuery();
            var tmpSelectItems = groupContextTable.SelectItems.ToList();
            foreach (var item in tmpSelectItems)
            {
                if (item is WindowItem winItem)
                {
                    // A window result becomes a plain column reference tagged ValueForCalcFilter,
                    // because the outer query reads the already computed value.
                    filterTableQuery.SelectItems.Add(new Item { QuotedExpr = winItem.QuotedAlias, ItemType = ItemType.Item, AggregationValueType = AggregationValueType.ValueForCalcFilter });
                }
                else if (item is ComplexItem complexItem)
                {
                    filterTableQuery.SelectItems.Add(new Item { CalcValueType = complexItem.CalcValueType, Alias = complexItem.Alias, QuotedExpr = complexItem.QuotedAlias, RelatedInfo = complexItem.RelatedInfo });
                }
                else
                {
                    filterTableQuery.SelectItems.Add(item);
                }
            }
            filterTableQuery.From = new Item { QuotedExpr = groupContextTableName };

            // These are the columns the filter condition may refer to: window, function,
            // complex-field and IdentityValue_Group_Filter items. Since && binds tighter than ||,
            // the ComplexField test applies only to ItemType.Item entries.
            var tmpColumns = groupContextTable.SelectItems.Where(x => x.ItemType.Equals(ItemType.Window) || x.ItemType.Equals(ItemType.Function) || x.ItemType.Equals(ItemType.Item) && x.DimensionType == DimensionType.ComplexField || x.CalcValueType == CalcValueType.IdentityValue_Group_Filter).ToList();

            bool rankValueFilterUsePercentEnabled = false;
            // Only a RankValueFilter can turn on percentage ranking, and every other filter type
            // passes false.
            if (calcFilter is RankValueFilter rankValueFilter)
            {
                rankValueFilterUsePercentEnabled = rankValueFilter.Options.UsePercentage;
            }
            var where = _complexHelper.ParseFilterBy(calcFilter.FilterBy, calcFilter.Value.Column, tmpColumns, rankValueFilterUsePercentEnabled);
            // When ParseFilterBy returns null or empty, no WHERE is set and the filter table keeps
            // every row of the value table.
            if (!string.IsNullOrEmpty(where))
                filterTableQuery.Where = new Item { QuotedExpr = where + "" };
            return filterTableQuery;
        }

        /// <summary>
        /// Finds the GroupAggregation subquery registered under the given alias. Divide-by columns
        /// are selected by their quoted alias because the aggregation table already exposes them
        /// under that name.
        /// </summary>
        SQLSelectQuery CreateGroupValueTableQuery(string groupAggregationTableName, ICalcFilter calcFilter)
        {
            var groupAggregationTable = _management.WithSubqueries.Where(x => x.Type.BusinessType == BusinessType.GroupAggregation && x.Alias.Equals(groupAggregationTableName)).FirstOrDefault();
            var valueTable = new SQLSelectQuery();
            foreach (var col in calcFilter.DivideBy.Columns)
            {
                var (expr, alias) = _complexHelper.ConvertSubColumnType(col.ColumnId, col.SubColumnType, col.TimezoneOffset, out var quotedExpr, out var quotedAlias, _extensionInfo);
                valueTable.SelectItems.Add(new Item { DimensionType = DimensionType.Dimension, Alias = alias, Expr = expr, QuotedAlias = quotedAlias, QuotedExpr = quotedAlias });
            }
            // Adds the calc-filter value columns computed against the aggregation table with Group
            // division.
            AddCalcValueForCalcFilter(valueTable, calcFilter, false, DivideTypeEnum.Group, null, groupAggregationTable);
            valueTable.From = new Item { QuotedExpr = groupAggregationTable.Alias };
            return valueTable;
        }

        /// <summary>
        /// Copies every column of the current context table into a new ContextReduce subquery and
        /// ANDs together one condition per Partition-divided calc filter. This subquery is
        /// registered even when there are no conditions, so a plain pass-through copy is still
        /// added.
        /// </summary>
        void ReduceRowsOnContextTable()
        {
            var contextTable = GetCurrentContextTable();
            var reduceTableQuery = new SQLSelectQuery();
            SelectItemsAddRange(reduceTableQuery, contextTable.WithClasue.SelectItems, contextTable.Alias, true);
            reduceTableQuery.From = new Item { QuotedExpr = contextTable.Alias };
            if (_model.CalcFilters != null)
            {
                var partitionCalcFilters = _model.CalcFilters.Where(filter => filter.DivideBy.Type == DivideTypeEnum.Partition).ToList();
                if (partitionCalcFilters.Count > 0)
                {
                    List<string> reduceConditions = new List<string>();
                    foreach (var partitionCalcFilter in partitionCalcFilters)
                    {
                        var filterBy = partitionCalcFilter.FilterBy;
                        bool rankValueFilterUsePercentEnabled = false;
                        if (partitionCalcFilter is RankValueFilter rankValueFilter)
                        {
                            rankValueFilterUsePercentEnabled = rankValueFilter.Options.UsePercentage;
                        }
                        // Finds the context column that holds this filter's computed value by
                        // matching RelatedInfo and requiring a non-None CalcValueType. Its
                        // QuotedAlias is preferred, otherwise the Alias is quoted.
                        var tmpItem = contextTable.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(partitionCalcFilter)) && x.CalcValueType != CalcValueType.None).FirstOrDefault();
                        var quotedAlias = string.Empty;
                        if (tmpItem is Item item)
                        {
                            quotedAlias = string.IsNullOrWhiteSpace(item.QuotedAlias) ? Quote(item.Alias) : item.QuotedAlias;
                        }
                       else if (tmpItem is FunctionItem funcItem)
                        {
                            quotedAlias = string.IsNullOrWhiteSpace(funcItem.QuotedAlias) ? Quote(funcItem.Alias) : funcItem.QuotedAlias;
                        }
                        else if (tmpItem is WindowItem winItem)
                        {
                            quotedAlias = string.IsNullOrWhiteSpace(winItem.QuotedAlias) ? Quote(winItem.Alias) : winItem.QuotedAlias;
                        }
                        // The condition is written against that single column, passed as a Column
                        // whose ColumnId is the quoted alias, with no extra candidate columns.
                        var singleColumnArray = new Column[] { new Column { ColumnId = quotedAlias } };
                        var filterExpr = _complexHelper.ParseFilterBy(filterBy, singleColumnArray, null, rankValueFilterUsePercentEnabled);
                        reduceConditions.Add(filterExpr);
                    }
                    if (reduceConditions.Count > 0)
                        reduceTableQuery.Where = new Item { QuotedExpr = string.Join(" AND ", reduceConditions) + " " };
                }

            }

            AddWithClause(reduceTableQuery, BusinessType.ContextReduce);
        }

        /// <summary>
        /// When RankValue calc values exist, adds one ContextHandle subquery that copies the
        /// context columns. For each rank it appends a column that is NULL wherever the rank's
        /// dimension column is NULL, and the rank value otherwise.
        /// </summary>
        void HandleSpecialCases()
        {
            var contextTable = GetCurrentContextTable();
            if (_model.CalcValues != null)
            {
                var rankValues = _model.CalcValues.Where(x => x.Type == CalculationTypeEnum.RankValue).Select(x => x as RankValue).ToList();
                if (rankValues.Count > 0)
                {
                    var rankValueWithClause = new SQLSelectQuery();
                    SelectItemsAddRange(rankValueWithClause, contextTable.WithClasue.SelectItems, contextTable.Alias, true);
                    for (int i = 0; i < rankValues.Count; i++)
                    {
                        var rankCalcValue = rankValues[i];
                        // The dimension is the plain Item sharing the rank's RelatedInfo. The rank
                        // value is the first related item not tagged ValueForCalcValue.
                        var dimension = contextTable.WithClasue.SelectItems.Where(x => x.ItemType.Equals(ItemType.Item) && x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(rankCalcValue))).FirstOrDefault();
                        var rankValue = contextTable.WithClasue.SelectItems
                            .Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(rankCalcValue)))
                            .Where(x => x.AggregationValueType != AggregationValueType.ValueForCalcValue)
                            .FirstOrDefault();
                        // The copied rank column is reset to CalcValueType.None. CreateResultSQL
                        // only picks non-None calc columns (apart from complex fields), so the
                        // CASE column added below takes its place in the output.
                        var iItem = rankValueWithClause.SelectItems.Where(x => x.Alias.Equals(rankValue.Alias)).FirstOrDefault();
                        iItem.CalcValueType = CalcValueType.None;
                        //找到窗口函数中被作为分组字段的列名
                        var dimensionAlias = string.Empty;
                        // In this method Alias is preferred over QuotedAlias, and the chosen name
                        // is then passed through Quote.
                        if (dimension is Item dimensionItem)
                        {
                            dimensionAlias = string.IsNullOrEmpty(dimensionItem.Alias) ? dimensionItem.QuotedAlias : dimensionItem.Alias;
                        }
                        if (dimension is WindowItem dimensionWindowItem)
                        {
                            dimensionAlias = string.IsNullOrEmpty(dimensionWindowItem.Alias) ? dimensionWindowItem.QuotedAlias : dimensionWindowItem.Alias;
                        }
                        var rankValueAlias = string.Empty;
                        if (rankValue is Item rankValueItem)
                        {
                            rankValueAlias = string.IsNullOrEmpty(rankValueItem.Alias) ? rankValueItem.QuotedAlias : rankValueItem.Alias;
                        }
                        if (rankValue is WindowItem rankValueWindowItem)
                        {
                            rankValueAlias = string.IsNullOrEmpty(rankValueWindowItem.Alias) ? rankValueWindowItem.QuotedAlias : rankValueWindowItem.Alias;
                        }
                        // For example, dimension alias d and rank alias r give: CASE WHEN Quote(d)
                        // IS NULL THEN NULL ELSE Quote(r) END.
                        var quotedExpr = $"CASE WHEN {Quote(dimensionAlias)} IS NULL THEN NULL ELSE {Quote(rankValueAlias)} END ";

                        // The new column keeps the rank's RelatedInfo and original CalcValueType
                        // so result selection can match it to its model CalcValue.
                        rankValueWithClause.SelectItems.Add(new Item
                        {
                            RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(rankCalcValue),
                            CalcValueType = rankValue.CalcValueType,
                            QuotedExpr = quotedExpr + "",
                            QuotedAlias = Quote($"{rankCalcValue.Value.Column.ColumnId}_{rankCalcValue.Value.AggregationType}_{rankCalcValue.Type}{new Random().Next()}"),
                        });
                    }
                    rankValueWithClause.From = new Item { QuotedExpr = contextTable.Alias + "" };
                    AddWithClause(rankValueWithClause, BusinessType.ContextHandle);
                }
            }
        }

        /// <summary>
        /// Builds the outer SELECT over the current context table. Columns appear in this order:
        /// each dimension followed by its order column, then model Values in model order, then calc
        /// values in model CalcValues order.
        /// </summary>
        void CreateResultSQL()
        {
            var finalTable = GetCurrentContextTable();
            var outputQuery = new SQLSelectQuery();

            var dimensions = finalTable.WithClasue.SelectItems.Where(x => x.DimensionType == DimensionType.Dimension).Select(x => CreateSimpleItem(x)).ToList();
            var orders = finalTable.WithClasue.SelectItems.Where(x => x.CalcValueType == CalcValueType.Order).Select(x => CreateSimpleItem(x)).ToList();
            var orderedDimensions = new List<Item>();
            // Pairs dimensions and Order items by position in the select list: the i-th dimension
            // is followed by the i-th order column.
            for (int i = 0; i < dimensions.Count; i++)
            {
                orderedDimensions.Add(dimensions[i]);
                orderedDimensions.Add(orders[i]);
            }
            outputQuery.SelectItems.AddRange(orderedDimensions);
            // Only Value and First aggregation columns are candidates for the model's Values.
            var values = finalTable.WithClasue.SelectItems.Where(x => (x.AggregationValueType == AggregationValueType.Value || x.AggregationValueType == AggregationValueType.First)).Select(x => CreateSimpleItem(x)).ToList();
            if (_model.Values != null)
            {
                foreach (var value in _model.Values)
                {
                    var functionName = string.Empty;
                    // Maps the aggregation method to the token used in value aliases; methods not
                    // listed leave the token empty.
                    switch (value.AggregationType)
                    {
                        case AggregationMethodEnum.Sum:
                            functionName = "SUM";
                            break;
                        case AggregationMethodEnum.Count:
                            functionName = "COUNT";
                            break;
                        case AggregationMethodEnum.Max:
                            functionName = "MAX";
                            break;
                        case AggregationMethodEnum.Min:
                            functionName = "MIN";
                            break;
                        case AggregationMethodEnum.Avg:
                            functionName = "AVG";
                            break;
                        case AggregationMethodEnum.DST:
                            functionName = "DST";
                            break;
                        case AggregationMethodEnum.FST:
                            functionName = "FST";
                            break;
                        default:
                            break;
                    }
                    var aliasName = $"{value.Column.ColumnId}_{functionName}";
                    // For example, column id Sales with Sum gives the prefix Sales_SUM. It is
                    // matched against QuotedExpr, which CreateSimpleItem set to the alias, after
                    // removing double quotes. The first match wins, and a Value with no match adds
                    // nothing.
                    var findItem = values.Where(x => x.QuotedExpr.Replace("\"","").StartsWith(aliasName)).FirstOrDefault();
                    if ( findItem != null)
                        outputQuery.SelectItems.Add(findItem);
                }
            }
            // Keeps calc-value columns and complex fields but drops Order and OrderDST columns,
            // the rank and identity helpers used only for filtering, and the Sum and Count helper
            // columns used for AvgOnAvg.
            var tmpCalcValues = finalTable.WithClasue.SelectItems
                .Where(x => ((x.DimensionType == DimensionType.None) && (x.AggregationValueType == AggregationValueType.None) && (x.CalcValueType != CalcValueType.None) && (x.CalcValueType != CalcValueType.Order)) || x.DimensionType == DimensionType.ComplexField)
                .Where(x => !x.CalcValueType.Equals(CalcValueType.RankValue_Partition_Filter))
                .Where(x => !x.CalcValueType.Equals(CalcValueType.RankValue_Group_Filter))
                .Where(x => !x.CalcValueType.Equals(CalcValueType.IdentityValue_Group_Filter))
                .Where(x => !x.CalcValueType.Equals(CalcValueType.IdentityValue_Partition_Filter))
                .Where(x => x.CalcValueType != CalcValueType.AccumulationValue_Running_Group_CountForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AccumulationValue_Running_Group_SumForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AccumulationValue_Running_Partition_CountForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AccumulationValue_Running_Partition_SumForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AccumulationValue_Moving_Group_CountForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AccumulationValue_Moving_Group_SumForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AccumulationValue_Moving_Partition_CountForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AccumulationValue_Moving_Partition_SumForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AggregationValue_Group_CountForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AggregationValue_Group_SumForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AggregationValue_Partition_CountForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.AggregationValue_Partition_SumForAvgOnAvg)
                .Where(x => x.CalcValueType != CalcValueType.OrderDST)
                .ToList();
            if (tmpCalcValues != null && tmpCalcValues.Count > 0)
            {
                // Builds one entry per model CalcValue, in model order, from the first kept column
                // whose RelatedInfo matches.
                var calcValues = _model.CalcValues.Select(x => tmpCalcValues.Where(y => y.RelatedInfo != null && y.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(x))).FirstOrDefault()).Select(x => CreateSimpleItem(x)).ToList();
                if (calcValues.Count > 0)
                {
                    outputQuery.SelectItems.AddRange(calcValues);
                }
            }
            outputQuery.From = new Item { QuotedExpr = GetCurrentContextTable().Alias };
            _management.Query = outputQuery;
        }

        /// <summary>
        /// Reduces a column to a reference by its quoted alias for the outer SELECT. Items go
        /// through CheckNeedToUseCaseWhen, and any other item type yields null.
        /// </summary>
        Item CreateSimpleItem(IItem iItem)
        {
            if (iItem is Item item)
                return CheckNeedToUseCaseWhen(item);
            else if (iItem is FunctionItem functionItem)
                return new Item { QuotedExpr = functionItem.QuotedAlias };
            else if (iItem is WindowItem winItem)
                return new Item { QuotedExpr= winItem.QuotedAlias };
            else return null;
        }

        /// <summary>
        /// 日期类型子列维度的值为-1时输出NULL
        /// </summary>
        Item CheckNeedToUseCaseWhen(Item item)
        {
            // Only Dimension items are checked. The item matches a model dimension with a
            // sub-column type whose converted alias equals the item's alias, and that source
            // column's logical type is then read from _metaData.
            if (item.DimensionType == DimensionType.Dimension)
            {
                var columnName = _model.Dimensions.Select(x => x.Column).Where(dimension =>
                {
                    return dimension.SubColumnType != SubColumnTypeEnum.None && _complexHelper.ConvertSubColumnType(dimension.ColumnId, dimension.SubColumnType, dimension.TimezoneOffset, out _, out _, _extensionInfo).Item2.Equals(item.Alias);
                }
                ).Select(x => x.ColumnId).FirstOrDefault();
                if (!string.IsNullOrEmpty(columnName))
                {
                    var columnLogicalDataType = _metaData.Columns.Where(x => columnName.Equals(x.Name)).Select(x => x.LogicalDataType).FirstOrDefault();
                    bool isDateTime = (columnLogicalDataType == ColumnLogicalDataType.DateTime || columnLogicalDataType == ColumnLogicalDataType.Date);
                    if (isDateTime)
                    {
                        // The QuotedAlias is kept on the returned item so the output column name
                        // stays the same while the value is wrapped.
                        var caseWhenExpr = $"case when {item.QuotedAlias} = -1 then null else {item.QuotedAlias} end";
                        return new Item { QuotedAlias = item.QuotedAlias, QuotedExpr = caseWhenExpr };
                    }
                }
            }
            // Plain dimensions, non-date sub-columns and non-dimension items are output as a bare
            // reference to their quoted alias.
            return new Item { QuotedExpr = item.QuotedAlias };
        }
    }
}
