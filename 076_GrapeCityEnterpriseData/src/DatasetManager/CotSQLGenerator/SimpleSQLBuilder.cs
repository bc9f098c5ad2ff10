/*
 * Produces the SQL for a raw table in two layers. CreateInnerTable selects every dimension plus a
 * ROW_NUMBER ordering column, filtered by the model, global and context conditions.
 * CreateWithClause registers that query in _management as a CTE with a random T_ name. The outer
 * query then either counts the CTE rows or returns one page of them by comparing the ordering
 * column with Index and Capacity. CreateInnerTable sets orderName and GenerateRawTableSQL reads
 * it, so the inner table must be built first; _management accumulates CTEs, so each instance
 * serves one query.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    class SimpleSQLBuilder
    {
        /// <summary>
        /// Quoted name of the ROW_NUMBER column, written by CreateInnerTable and used in the paging
        /// predicate.
        /// </summary>
        private string orderName;
        private WithSubQueryManagement _management = new WithSubQueryManagement();
        public string GenerateSimpleSQL(RawModel model, ICotMeta metaData, FilterTree globalFilters, string contextWhere = null, IReadOnlyDictionary<string, object> extensionInfo = null)
        {
            var withClause = CreateWithClause(CreateInnerTable(model, metaData, globalFilters, contextWhere, extensionInfo));
            // Only true selects the count query; any other value returns a page of rows.
            if (model.CountOnly == true)
            {
                return GenerateRawTableCountSQL(withClause);
            }
            else
            {
                return GenerateRawTableSQL(model, withClause);
            }
            
            
        }

        private string GenerateRawTableSQL(RawModel model, SQLWithSubqueryClause innerQuery)
        {
            SQLSelectQuery query = new SQLSelectQuery();

            // The ordering column is the last select item of the CTE, so SkipLast(1) leaves only
            // the dimension columns. needAlias makes the outer select name them by alias instead
            // of repeating their expressions.
            var innerSelectItems = innerQuery.WithClasue.SelectItems.SkipLast(1).ToList();
            SelectItemsAddRange(query, innerSelectItems, needAlias: true);
            query.From = new Item { QuotedExpr = innerQuery.Alias };
            // ROW_NUMBER starts at 1. With Index 2 and Capacity 100, start is 200 and end is 300,
            // so the predicate keeps rows 201 through 300; Index 0 gives rows 1 to 100.
            long startIndex = model.Options.Index * model.Options.Capacity;
            long endIndex = startIndex + model.Options.Capacity;
            // between does not take effect on order name, use > and < instead.
            query.Where = new Item
            {
                QuotedExpr = $"({orderName} > {startIndex} and {orderName} <= {endIndex})"
            };

            // _management already holds the CTE from CreateWithClause; Query must be set before
            // ToSQL.
            _management.Query = query;
            return _management.ToSQL();
        }

        private string GenerateRawTableCountSQL(SQLWithSubqueryClause innerQuery)
        {
            SQLSelectQuery query = new SQLSelectQuery();
            // Counts every CTE row, that is all rows passing the filters, in one column quoted as
            // rawcount.
            var expr = "count(1)";
            var alias = "rawcount";
            query.SelectItems.Add(new Item
            {
                Expr= expr,
                Alias=alias,
                QuotedExpr= expr,
                QuotedAlias= Quote(alias)
            });
            query.From = new Item { QuotedExpr = innerQuery.Alias };
            _management.Query = query;
            return _management.ToSQL();
        }


        private SQLSelectQuery CreateInnerTable(RawModel model, ICotMeta metaData, FilterTree globalFilters, string contextWhere, IReadOnlyDictionary<string, object> extensionInfo)
        {
            // The helper is bound to this table's metadata and extension info and translates
            // columns, orderings and filters.
            var _rawHelper = new RawModelSQLBuilderHelper(metaData, extensionInfo);
            SQLSelectQuery query = new SQLSelectQuery();

            WindowItem orderExpr = null;

            // The null-conditional Length makes the comparison false when Dimensions is null, so
            // the loop is skipped.
            for (int i = 0; i < model.Dimensions?.Length; i++)
            {
                var column = model.Dimensions[i].Column;
                var order = model.Dimensions[i].OrderBy;

                var (processedExpr, aliasName) = _rawHelper.ConvertSubColumnType(column.ColumnId, column.SubColumnType, column.TimezoneOffset, out var quotedProcessedExpr, out var quotedAlias);
                query.SelectItems.Add(new Item
                {
                    Expr = processedExpr,
                    Alias = aliasName,
                    QuotedExpr = quotedProcessedExpr,
                    QuotedAlias = quotedAlias
                });

                // column is named order, which is a keyword that inside the mysql32. use $id$_order instead of order.
                if (order != null)
                {
                    var orderBy = _rawHelper.ParseOrderBy(column, order);
                    if (orderBy != null)
                    {
                        // When several dimensions carry an OrderBy, each one overwrites orderName
                        // and orderExpr, so the last ordered dimension decides the row numbering.
                        var orderItem = orderBy.ColumnName + "_ORDER";
                        orderName = Quote(orderItem);
                        // Value sub-columns use the helper's own ORDER BY text; other sub-column
                        // types order by the converted expression in the parsed direction.
                        var over = column.SubColumnType == SubColumnTypeEnum.Value
                                   ? "ORDER BY " + orderBy.ToSQL()
                                   : $"{LogicalTerms.ORDER_BY} {quotedProcessedExpr} {orderBy.Order}";
                        orderExpr = new WindowItem
                        {
                            CalcValueType = CalcValueType.Order,
                            FunctionItem = new FunctionItem { FunctionName = "ROW_NUMBER" },
                            Alias = orderItem,
                            QuotedAlias = Quote(orderItem),
                            QuotedExpr = $" { LogicalTerms.OVER}({over}) "
                        };
                    }
                }
            }
            // When no dimension is ordered, the first dimension gets an automatic descending TopN
            // rule; this needs Dimensions to hold at least one element.
            if (orderExpr == null)
            {
                var dim = model.Dimensions[0].Column;
                var (_, dimAlias) = _rawHelper.ConvertSubColumnType(dim.ColumnId, dim.SubColumnType, dim.TimezoneOffset, out var quotedProcessedExpr, out var _);
                var orderby = new OrderByAuto
                {
                    Order = OrderEnum.DESC,
                    Type = OrderByTypeEnum.TopN
                };
                var orderType = _rawHelper.ParseOrderBy(dim, orderby);
                {
                    // If ParseOrderBy returns null, the dimension alias names the column and
                    // ordering falls back to the converted expression with the auto rule's DESC.
                    var orderItem = (orderType != null ? orderType.ColumnName : dimAlias) + "_ORDER";
                    orderName = Quote(orderItem);
                    var over = dim.SubColumnType == SubColumnTypeEnum.Value && orderType != null
                               ? "ORDER BY " + orderType.ToSQL()
                               : $"{LogicalTerms.ORDER_BY} {quotedProcessedExpr} {(orderType != null ? orderType.Order.ToString() : orderby.Order.ToString())}";
                    orderExpr = new WindowItem
                    {
                        CalcValueType = CalcValueType.Order,
                        FunctionItem = new FunctionItem { FunctionName = "ROW_NUMBER" },
                        Alias = orderItem,
                        QuotedAlias = Quote(orderItem),
                        QuotedExpr = $" { LogicalTerms.OVER}({over}) "
                    };
                }
            }

            // This must stay the last select item, because GenerateRawTableSQL removes it with
            // SkipLast(1).
            query.SelectItems.Add(orderExpr);
            query.From = new Item { QuotedExpr = metaData.QuotedSchemaAndName };

            var wheres = _rawHelper.ParseWhere(model.Filters);
            var globalWheres = _rawHelper.ParseWhere(globalFilters);
            // Context text is wrapped in parentheses so any OR inside it binds before the AND
            // join.
            var contextWheres = string.IsNullOrEmpty(contextWhere) ? string.Empty : " (" + contextWhere + ") ";

            // Empty parts are dropped before joining. For example, model 'a=1', no global filter
            // and context 'b=2' give 'a=1 AND  (b=2) '. When all three are empty the query gets no
            // WHERE.
            var wheresList = new List<string>() { wheres, globalWheres, contextWheres };
            if (wheresList.Any(x => !string.IsNullOrEmpty(x)))
            {
                query.Where = new Item { QuotedExpr = string.Join(" AND ", wheresList.Where(x => !string.IsNullOrEmpty(x)).ToList()) };
            }

            return query;
        }

        /// <summary>
        /// Copies Item and WindowItem entries into plain Items tagged with tableName, keeping their
        /// metadata. needAlias replaces the expression with the alias so an outer query reads the
        /// column by name. Other IItem kinds are not copied.
        /// </summary>
        private void SelectItemsAddRange(SQLSelectQuery query, List<IItem> items, string tableName = null, bool needAlias = false)
        {
            foreach (var item in items)
            {
                if (item is Item item1)
                {
                    if (needAlias)
                    {
                        query.SelectItems.Add(new Item
                        {
                            RelatedInfo = item1.RelatedInfo,
                            CalcValueType = item1.CalcValueType,
                            DimensionType = item1.DimensionType,
                            AggregationValueType = item1.AggregationValueType,
                            TableName = tableName,
                            Expr = item1.Alias,
                            Alias = item1.Alias,
                            QuotedExpr = item1.QuotedAlias,
                            QuotedAlias = item1.QuotedAlias
                        });
                    }
                    else
                    {
                        query.SelectItems.Add(new Item
                        {
                            RelatedInfo = item1.RelatedInfo,
                            CalcValueType = item1.CalcValueType,
                            DimensionType = item1.DimensionType,
                            AggregationValueType = item1.AggregationValueType,
                            TableName = tableName,
                            Expr = item1.Expr,
                            Alias = item1.Alias,
                            QuotedExpr = item1.QuotedExpr,
                            QuotedAlias = item1.QuotedAlias
                        });
                    }
                }
                else if (item is WindowItem item2)
                {
                    if (needAlias)
                    {
                        query.SelectItems.Add(new Item
                        {
                            RelatedInfo = item2.RelatedInfo,
                            CalcValueType = item2.CalcValueType,
                            AggregationValueType = item2.AggregationValueType,
                            DimensionType = item2.DimensionType,
                            TableName = tableName,
                            Expr = item2.Alias,
                            Alias = item2.Alias,
                            QuotedExpr = item2.QuotedAlias,
                            QuotedAlias = item2.QuotedAlias
                        });
                    }
                    else
                    {
                        query.SelectItems.Add(new Item
                        {
                            RelatedInfo = item2.RelatedInfo,
                            CalcValueType = item2.CalcValueType,
                            AggregationValueType = item2.AggregationValueType,
                            DimensionType = item2.DimensionType,
                            TableName = tableName,
                            Expr = item2.Expr,
                            Alias = item2.Alias,
                            QuotedExpr = item2.QuotedExpr,
                            QuotedAlias = item2.QuotedAlias
                        });
                    }
                }
            }
        }
        private string Quote(
            string value)
        {
            // Embedded double quotes are removed rather than escaped, so the value a"b becomes
            // "ab".
            return "\"" + value.Replace("\"", "") + "\"";
        }
        private SQLWithSubqueryClause CreateWithClause(SQLSelectQuery query)
        {
            var withClause = new SQLWithSubqueryClause();

            withClause.Alias = CreateTmpTableName();
            withClause.WithClasue = query;
            withClause.Type.SQLPartType = SQLPartType.CTE;
            // Each call adds another CTE to _management.
            _management.WithSubqueries.Add(withClause);
            return withClause;
        }

        private string CreateTmpTableName()
        {
            // The name is T_ plus the first six characters of a new Guid's default string form,
            // which are hex digits.
            return "T_" + Guid.NewGuid().ToString().Substring(0, 6);
        }
    }
}
