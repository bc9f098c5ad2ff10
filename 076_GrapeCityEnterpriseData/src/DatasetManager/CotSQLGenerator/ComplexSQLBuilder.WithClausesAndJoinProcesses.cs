/*
 * Builds a chain of WITH (CTE) subqueries for one composite SQL query, one stage per call. Most
 * process methods take the current context table, copy its columns as alias references qualified
 * by its alias, add columns from the join tables, set a raw FROM text that joins them, and
 * register the result as a new WITH clause tagged with a business type. JoinFilterTableProcess
 * instead starts from the filter table and joins the context table to it. GetCurrentContextTable
 * picks the next base from the shared _management.WithSubqueries list by a fixed priority of
 * business types, so the order in which the process methods run decides what each later stage
 * builds on.
 */
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
using System.Linq;
using System.Security.Principal;
using GrapeCity.Enterprise.AnalysisService.Facade;
using System.Text;
using System;
using Serilog;
using System.Collections.Generic;
using System.Data;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    internal partial class ComplexSQLBuilder
    {
        #region 私有   
        /// <summary>
        /// 计算过滤前、分组后的统计量
        /// </summary>
        /// <param name="calcValue"></param>
        /// <returns></returns>
        private (bool AfterCalcFilter, bool DivideByWholeTable) CheckAfterFilterAndGroup(ICalcValue calcValue)
        {
            bool afterFilter;
            bool divisionAll;
            // The `as` casts below rely on Type matching the runtime class, since each case reads
            // Options and DivideBy from the cast result.
            switch (calcValue.Type)
            {
                case CalculationTypeEnum.Accumulation:
                    afterFilter = (calcValue as AccumulationValue).Options.AfterCalcFilter;
                    // DivideByWholeTable is true only when the divisor type is BelongModel; any
                    // other DivideBy type gives false.
                    divisionAll = (calcValue as AccumulationValue).DivideBy.Type == DivideTypeEnum.BelongModel;
                    break;
                case CalculationTypeEnum.Aggregation:
                    afterFilter = (calcValue as AggregationValue).Options.AfterCalcFilter;
                    divisionAll = (calcValue as AggregationValue).DivideBy.Type == DivideTypeEnum.BelongModel;
                    break;
                case CalculationTypeEnum.Percent:
                    afterFilter = (calcValue as PercentValue).Options.AfterCalcFilter;
                    divisionAll = (calcValue as PercentValue).DivideBy.Type == DivideTypeEnum.BelongModel;
                    break;
                case CalculationTypeEnum.Rank:
                    afterFilter = (calcValue as RankValue).Options.AfterCalcFilter;
                    divisionAll = (calcValue as RankValue).DivideBy.Type == DivideTypeEnum.BelongModel;
                    break;
                case CalculationTypeEnum.Identity:
                    afterFilter = (calcValue as IdentityValue).Options.AfterCalcFilter;
                    divisionAll = (calcValue as IdentityValue).DivideBy.Type == DivideTypeEnum.BelongModel;
                    break;
                default:
                    // Any other calculation type, such as DateOffset, is rejected here rather than
                    // given default flags.
                    throw Exceptions.CalcValueTypeNotSupported();
            }
            return (
                 AfterCalcFilter: afterFilter,
                 DivideByWholeTable: divisionAll
                );
        }

        /// <summary>
        /// 在每个子查询的第一层封装一个整体
        /// </summary>
        /// <param name="query"></param>
        /// <param name="items"></param>
        /// <param name="tableName"></param>
        /// <param name="needAlias"></param>
        private void SelectItemsAddRange(SQLSelectQuery query, List<IItem> items, string tableName = null, bool needAlias = false)
        {
            // Each item is rebuilt as a plain Item in input order, flattening the four item kinds
            // into one shape; an item of none of these kinds, including a null entry, is skipped
            // without error.
            foreach (var item in items)
            {
                // ComplexItem is tested first, and unlike the other three branches its copy gets
                // no TableName.
                if (item is ComplexItem)
                {
                    var complexItem = item as ComplexItem;
                    // With needAlias the outer query refers to the inner column by its name, so
                    // Expr and QuotedExpr become the alias; without it the original expression is
                    // repeated in the new query.
                    if (needAlias)
                    {
                        query.SelectItems.Add(
                         new Item
                         {
                             RelatedInfo = complexItem.RelatedInfo,
                             CalcValueType = complexItem.CalcValueType,
                             DimensionType = complexItem.DimensionType,
                             AggregationValueType = complexItem.AggregationValueType,
                             Expr = complexItem.Alias,
                             Alias = complexItem.Alias,
                             QuotedExpr = complexItem.QuotedAlias,
                             QuotedAlias = complexItem.QuotedAlias
                         });
                    }
                    else
                    {
                        query.SelectItems.Add(
                           new Item
                           {
                               RelatedInfo = complexItem.RelatedInfo,
                               CalcValueType = complexItem.CalcValueType,
                               DimensionType = complexItem.DimensionType,
                               AggregationValueType = complexItem.AggregationValueType,
                               Expr = complexItem.Expr,
                               Alias = complexItem.Alias,
                               QuotedExpr = complexItem.QuotedExpr,
                               QuotedAlias = complexItem.QuotedAlias
                           });
                    }
                }
                else if (item is Item)
                {
                    // Here and in the two branches below, TableName is set to the passed
                    // tableName, which stays null when the caller omits it.
                    var sampleItem = item as Item;
                    if (needAlias)
                    {
                        query.SelectItems.Add(
                            new Item
                            {
                                RelatedInfo = sampleItem.RelatedInfo,
                                CalcValueType = sampleItem.CalcValueType,
                                DimensionType = sampleItem.DimensionType,
                                AggregationValueType = sampleItem.AggregationValueType,
                                TableName = tableName,
                                Expr = sampleItem.Alias,
                                Alias = sampleItem.Alias,
                                QuotedExpr = sampleItem.QuotedAlias,
                                QuotedAlias = sampleItem.QuotedAlias
                            });
                    }
                    else
                    {
                        query.SelectItems.Add(
                             new Item
                             {
                                 RelatedInfo = sampleItem.RelatedInfo,
                                 CalcValueType = sampleItem.CalcValueType,
                                 DimensionType = sampleItem.DimensionType,
                                 AggregationValueType = sampleItem.AggregationValueType,
                                 TableName = tableName,
                                 Expr = sampleItem.Expr,
                                 Alias = sampleItem.Alias,
                                 QuotedExpr = sampleItem.QuotedExpr,
                                 QuotedAlias = sampleItem.QuotedAlias
                             });
                    }
                }
                else if (item is FunctionItem)
                {
                    // FunctionItem copies follow the same alias-or-expression rule as plain items.
                    var funcItem = item as FunctionItem;

                    if (needAlias)
                    {
                        query.SelectItems.Add(
                            new Item
                            {
                                RelatedInfo = funcItem.RelatedInfo,
                                CalcValueType = funcItem.CalcValueType,
                                AggregationValueType = funcItem.AggregationValueType,
                                DimensionType = funcItem.DimensionType,
                                TableName = tableName,
                                Expr = funcItem.Alias,
                                Alias = funcItem.Alias,
                                QuotedExpr = funcItem.QuotedAlias,
                                QuotedAlias = funcItem.QuotedAlias
                            });
                    }
                    else
                    {
                        query.SelectItems.Add(
                            new Item
                            {
                                RelatedInfo = funcItem.RelatedInfo,
                                CalcValueType = funcItem.CalcValueType,
                                AggregationValueType = funcItem.AggregationValueType,
                                DimensionType = funcItem.DimensionType,
                                TableName = tableName,
                                Expr  = funcItem.Expr,
                                Alias = funcItem.Alias,
                                QuotedExpr = funcItem.QuotedExpr,
                                QuotedAlias = funcItem.QuotedAlias
                            });
                    }
                }
                else if (item is WindowItem)
                {
                    // WindowItem copies follow the same rule, so with needAlias an outer stage
                    // reads the computed window value by name instead of computing the window
                    // function again.
                    var windowItem = item as WindowItem;

                    if (needAlias)
                    {
                        query.SelectItems.Add(
                            new Item
                            {
                                RelatedInfo = windowItem.RelatedInfo,
                                CalcValueType = windowItem.CalcValueType,
                                AggregationValueType = windowItem.AggregationValueType,
                                DimensionType = windowItem.DimensionType,
                                TableName = tableName,
                                Expr = windowItem.Alias,
                                Alias = windowItem.Alias,
                                QuotedExpr = windowItem.QuotedAlias,
                                QuotedAlias = windowItem.QuotedAlias
                            });
                    }
                    else
                    {
                        query.SelectItems.Add(
                            new Item
                            {
                                RelatedInfo = windowItem.RelatedInfo,
                                CalcValueType = windowItem.CalcValueType,
                                AggregationValueType = windowItem.AggregationValueType,
                                DimensionType = windowItem.DimensionType,
                                TableName = tableName,
                                Expr = windowItem.Expr,
                                Alias = windowItem.Alias,
                                QuotedExpr = windowItem.QuotedExpr,
                                QuotedAlias = windowItem.QuotedAlias
                            });
                    }

                }
            }
        }
        /// <summary>
        /// 添加With子句
        /// </summary>
        /// <param name="query"></param>
        /// <param name="type"></param>
        private void AddWithClause(SQLSelectQuery query,BusinessType type, out SQLWithSubqueryClause table, string ohterInfo = null)
        {
            // The alias is a random temp name plus the optional suffix; a null suffix adds
            // nothing, so "T_OrderJoin_3f2a9c" stays as it is.
            var withSubqueryClasue = new SQLWithSubqueryClause();
            withSubqueryClasue.Alias = CreateTmpTableName(type)+ ohterInfo;
            withSubqueryClasue.WithClasue = query;   
            withSubqueryClasue.Type.SQLPartType=SQLPartType.CTE;
            withSubqueryClasue.Type.BusinessType = type;
            // This overload always appends, even if an identical query is already registered, and
            // returns the new clause through the out parameter.
            this._management.WithSubqueries.Add(withSubqueryClasue);
            table = withSubqueryClasue;
        }

        private void AddWithClause(SQLSelectQuery query, BusinessType type, string ohterInfo = null)
        {
            var withSubqueryClasue = new SQLWithSubqueryClause();
            withSubqueryClasue.Alias = CreateTmpTableName(type) + ohterInfo;
            withSubqueryClasue.WithClasue = query;
            withSubqueryClasue.Type.SQLPartType = SQLPartType.CTE;
            withSubqueryClasue.Type.BusinessType = type;
            // Duplicate check: the clause is dropped when an existing CTE renders to exactly the
            // same SQL text and no suffix was given. In that case no new stage appears, and
            // GetCurrentContextTable keeps returning the earlier clause.
            if(this._management.WithSubqueries.Any(x=>x.WithClasue.ToSQL().Equals(query.ToSQL()))==false || string.IsNullOrEmpty(ohterInfo) == false)
            {
                this._management.WithSubqueries.Add(withSubqueryClasue);
            }
           
        }

        /// <summary>
        /// 符号转换将view column转换为table column
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string Quote(string value)
        {
            // All double quotes are stripped before wrapping, so an already quoted name is not
            // quoted twice: sales becomes "sales", and "sales" also becomes "sales".
            return  "\""+value.Replace("\"", "")+ "\"";
        }

        private SQLWithSubqueryClause GetCurrentContextTable()
        {
            // A ContextHandle stage, when present, always wins over every other stage.
            SQLWithSubqueryClause currentContextTalbe = this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.ContextHandle).FirstOrDefault();
            if (currentContextTalbe == null)
            {
                // Otherwise the business types are tried from the latest stage to the earliest,
                // ending at the base Context. Within one type, FirstOrDefault returns the clause
                // added first. Null is returned when no stage of these types exists; FilterJoin is
                // not in this list and is never picked.
                currentContextTalbe = this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.GroupJoin_After).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.AppendCalcValue_After_Done).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.AppendCalcValue_After_Avg).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.AppendCalcValue_After_Original).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.ContextReduce).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.GroupFilterJoin).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.AppendCalcValue_Before_Done).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.AppendCalcValue_Before_Avg).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.AppendCalcValue_Before_Original).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.GroupJoin_Before).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.OffsetLeftJoin).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.OrderJoin).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.FirstJoin).FirstOrDefault() ??
                this._management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.Context).FirstOrDefault();

            }

            return currentContextTalbe;
        }

        /// <summary>
        /// 创建tmp表名
        /// </summary>
        /// <returns></returns>
        private string CreateTmpTableName(BusinessType type)
        {
            // The name is "T_" plus the enum name plus the first six characters of a new Guid,
            // which are hex digits, e.g. T_FirstJoin_a1b2c3; it stays unique only as far as those
            // six characters differ.
            return $"T_{ type.ToString()}_{Guid.NewGuid().ToString().Substring(0,6)}";
        }
        #endregion 私有
        #region Window函数作用之前
        private void JoinOrderTableProcess(List<SQLWithSubqueryClause> joinTables)
        {
            // Joins each order table to the current context so that the order columns become
            // available to later stages.
            var query = new SQLSelectQuery();
            var contextTable = GetCurrentContextTable();
            // Context columns are copied as alias references qualified by the context alias.
            SelectItemsAddRange(query, contextTable.WithClasue.SelectItems, contextTable.Alias, true);

            foreach (var joinTable in joinTables)
            {
                // Only the first WindowItem with Order type, and below the first with OrderDST
                // type, is taken from each join table. They are added unqualified, by alias; if
                // one is missing, the null entry is skipped by SelectItemsAddRange.
                var orderType = joinTable.WithClasue.SelectItems.Where(item => item is WindowItem ? (item as WindowItem).CalcValueType == CalcValueType.Order : false).FirstOrDefault();

                SelectItemsAddRange(query, new List<IItem> { orderType }, needAlias: true);

                var orderForDSTType = joinTable.WithClasue.SelectItems.Where(item => item is WindowItem ? (item as WindowItem).CalcValueType == CalcValueType.OrderDST : false).FirstOrDefault();

                SelectItemsAddRange(query, new List<IItem> { orderForDSTType }, needAlias: true);
            }

            // inner join，保证join到的ordertable是一定完成所有的排序的
            InnerJoinTables(query, contextTable, joinTables);

            // Registered with the always-append overload, so repeated calls add separate OrderJoin
            // stages; OrderJoin ranks above FirstJoin and Context in GetCurrentContextTable.
            AddWithClause(query, BusinessType.OrderJoin, out SQLWithSubqueryClause table);
        }

        /// <summary>
        /// CaclValue偏移作用前，如果说它偏移的是一个统计量它需要和整体表做笛卡尔积，如果它偏移的是一个计算量则直接从CaclValue偏移前整体表取值
        /// </summary>
        /// <param name="joinTables"></param>
        private void LeftJoinDateOffsetContextTableProcess(List<SQLWithSubqueryClause> joinTables)
        {
            // One result column per join table is computed by comparing the current value from the
            // context table with the offset value from the join table.
            var query = new SQLSelectQuery();
            var contextTable = GetCurrentContextTable();
            SelectItemsAddRange(query, contextTable.WithClasue.SelectItems, contextTable.Alias, true);

            // The FROM text starts with the context alias, and one left join clause per join table
            // is appended after it.
            var from = new StringBuilder();
            from.Append(contextTable.Alias);
            foreach (var joinTable in joinTables)
            {
                // dimensionCount counts the Offset dimensions in the join table; the item marked
                // ValueForCalcValue holds the offset value that is compared.
                var dimensionCount = joinTable.WithClasue.SelectItems.Where(item => item.DimensionType.Equals(DimensionType.Offset)).ToList().Count;
                var offsetValueForCalcValue = joinTable.WithClasue.SelectItems.Where(item => item.AggregationValueType.Equals(AggregationValueType.ValueForCalcValue)).FirstOrDefault();

                var offsetAlias = string.Empty;
                var offsetQuotedAlias = string.Empty;
                DateCalculationTypeEnum offsetMethod = DateCalculationTypeEnum.Alter;
                // With no Offset dimensions, a missing DateOffset definition falls back to Alter.
                // The else branch reads Options.Method directly and expects both the value item
                // and a matching definition to exist.
                if (dimensionCount == 0 && offsetValueForCalcValue != null)
                {
                    offsetQuotedAlias = (offsetValueForCalcValue as FunctionItem).QuotedAlias;
                    // offsetAlias names the context column with the same RelatedInfo (the current
                    // value); offsetQuotedAlias names the join table column (the offset value).
                    // The value item is expected to be a FunctionItem.
                    offsetAlias = contextTable.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(offsetValueForCalcValue.RelatedInfo)).FirstOrDefault().Alias;
                    var exceptOffsetCalcValue = this._model.CalcValues.Where(x => x.Type == CalculationTypeEnum.DateOffset).Select(x => x as DateOffsetValue).Where(x => this._complexHelper.GetCalcValueRelatedInfo(x).Equals(offsetValueForCalcValue.RelatedInfo)).FirstOrDefault();
                    offsetMethod = exceptOffsetCalcValue?.Options.Method ?? DateCalculationTypeEnum.Alter;
                }
                else
                {
                    if (offsetValueForCalcValue != null)
                    {
                        offsetAlias = contextTable.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(offsetValueForCalcValue.RelatedInfo)).FirstOrDefault().Alias;
                        offsetQuotedAlias = (offsetValueForCalcValue as FunctionItem).QuotedAlias;
                    }
                   
                    // The DateOffset calculation is matched to the value item by comparing the
                    // related info the helper returns.
                    var offsetCalcValue = this._model.CalcValues.Where(x => x.Type == CalculationTypeEnum.DateOffset).Select(x => x as DateOffsetValue).Where(x =>
                    {
                        var curRelatedInfo = this._complexHelper.GetCalcValueRelatedInfo(x);
                        return curRelatedInfo.Equals(offsetValueForCalcValue.RelatedInfo);
                    }).FirstOrDefault();
                    offsetMethod = offsetCalcValue.Options.Method;
                }

                string expr = string.Empty;
                // Example with current 120 and offset 100: Alter gives 100, OffsetPercent gives
                // 1.2, Sub gives 20.0, PercentSub gives 0.2. A zero offset gives NULL for both
                // ratio forms instead of a division by zero.
                switch (offsetMethod)
                {
                    case DateCalculationTypeEnum.Alter:
                        expr = $"{joinTable.Alias}.{offsetQuotedAlias}";
                        break;
                    case DateCalculationTypeEnum.OffsetPercent:
                        // Casting to DOUBLE keeps the ratio fractional in SQL engines where
                        // dividing integers truncates the result.
                        string valueA = $"CAST({contextTable.Alias}.{Quote(offsetAlias)} AS DOUBLE)";
                        string valueB = $"{joinTable.Alias}.{offsetQuotedAlias}";
                        expr = $"CASE WHEN {valueB} = 0 THEN NULL ELSE {valueA} / {valueB} END";
                        break;
                    case DateCalculationTypeEnum.Sub:
                        expr = $"CAST(({contextTable.Alias}.{Quote(offsetAlias)}-{joinTable.Alias}.{offsetQuotedAlias}) AS DOUBLE)";
                        break;
                    case DateCalculationTypeEnum.PercentSub:
                        string valueC = $"CAST(({contextTable.Alias}.{Quote(offsetAlias)}-{joinTable.Alias}.{offsetQuotedAlias}) AS DOUBLE)";
                        string valueD = $"{joinTable.Alias}.{offsetQuotedAlias}";
                        expr = $"CASE WHEN {valueD} = 0 THEN NULL ELSE {valueC} / {valueD} END";
                        break;
                    default:
                        throw Exceptions.DateCalculationTypeNotSupported();
                }

                // Only the quoted forms are set on this item. Its alias adds "_DateTimeOffset" and
                // a random number to the offset alias, and Quote strips the inner quotes. For
                // example, "sales" can become "sales_DateTimeOffset12345", which keeps columns
                // from several join tables apart.
                query.SelectItems.Add(new Item
                {
                    RelatedInfo = offsetValueForCalcValue.RelatedInfo,
                    CalcValueType = CalcValueType.DateOffsetValue,
                    QuotedExpr = expr,
                    QuotedAlias = Quote($"{offsetQuotedAlias}_DateTimeOffset"+new Random().Next())
                });
                // Each join clause is placed on its own line after the previous one.
                from.Append(this.GetLeftJoinClasue(contextTable, joinTable));
                from.AppendLine();
            }

            // FROM is stored as one raw text expression, not as separate table items.
            query.From = new Item
            {
                QuotedExpr = from.ToString()
            };


            // OffsetLeftJoin ranks just above OrderJoin, so later stages build on this result when
            // no later stage exists.
            this.AddWithClause(query, BusinessType.OffsetLeftJoin,out SQLWithSubqueryClause table);
        }
        //将维度信息带到所有的统计量中，而不做计算
        private void JoinGroupFilterTableToContextTableProcess(List<SQLWithSubqueryClause> joinTables)
        {
            // Only the context columns are selected; the join tables narrow or widen the rows
            // through the join but add no columns.
            var query = new SQLSelectQuery();
            var contextTable = GetCurrentContextTable();
            SelectItemsAddRange(query, contextTable.WithClasue.SelectItems, contextTable.Alias, true);

            InnerJoinTables(query, contextTable, joinTables);
            // Uses the duplicate-checking overload, so an identical GroupFilterJoin query is not
            // registered twice.
            AddWithClause(query, BusinessType.GroupFilterJoin);
        }

        private void JoinFilterTableProcess(SQLWithSubqueryClause filterTable)
        {
            // Unlike the other stages, the filter table is the base of the FROM and the context
            // table is the joined side.
            var query = new SQLSelectQuery();
            var contextTable = GetCurrentContextTable();

            // needAlias is false, so the filter table's original expressions are repeated, each
            // tagged with the filter table alias.
            SelectItemsAddRange(query, filterTable.WithClasue.SelectItems, filterTable.Alias, false);

            // Order columns are carried over from the context, again as original expressions
            // tagged with the context alias, so the ordering survives this stage.
            var orderItems = contextTable.WithClasue.SelectItems.Where(x => x.CalcValueType == CalcValueType.Order).ToList();
            if (orderItems != null && orderItems.Count > 0)
            {
                SelectItemsAddRange(query, orderItems, contextTable.Alias);
            }

            InnerJoinTables(query, filterTable, new List<SQLWithSubqueryClause> { contextTable });

            // FilterJoin is not among the types GetCurrentContextTable searches, so this stage
            // never becomes the base of a later stage.
            AddWithClause(query, BusinessType.FilterJoin);
        }
        #endregion
        #region Window函数作用之后
        private void JoinGroupTableProcess(List<SQLWithSubqueryClause> joinTables,bool afterFilter)
        {
            // Appends the dimension columns of each group table to the context columns and joins
            // them with the group-join flag set.
            var query = new SQLSelectQuery();
            var contextTable = GetCurrentContextTable();
            SelectItemsAddRange(query, contextTable.WithClasue.SelectItems, contextTable.Alias, true);

            foreach (var joinTable in joinTables)
            {
                // Every item with a dimension type is taken; each is referenced as
                // joinTable.Alias."alias", so equal aliases from different group tables stay apart
                // in SQL.
                var groupItems = joinTable.WithClasue.SelectItems.Where(item => item.DimensionType != DimensionType.None).ToList();


                foreach (var groupItem in groupItems)
                {
                    if (groupItem is Item)
                    {
                        query.SelectItems.Add(new Item
                        {
                            AggregationValueType = groupItem.AggregationValueType,
                            CalcValueType = groupItem.CalcValueType,
                            RelatedInfo = (groupItem as Item).RelatedInfo,
                            QuotedExpr = joinTable.Alias + "." + (groupItem as Item).QuotedAlias,
                            QuotedAlias = (groupItem as Item).QuotedAlias
                        });
                    }

                    // The kind checks are separate ifs, so an item of another kind adds nothing.
                    if (groupItem is WindowItem)
                    {
                        query.SelectItems.Add(new Item
                        {
                            AggregationValueType = groupItem.AggregationValueType,
                            CalcValueType = groupItem.CalcValueType,
                            RelatedInfo = (groupItem as WindowItem).RelatedInfo,
                            QuotedExpr = joinTable.Alias + "." + (groupItem as WindowItem).QuotedAlias,
                            QuotedAlias = (groupItem as WindowItem).QuotedAlias
                        });
                    }

                    if(groupItem is FunctionItem)
                    {
                        query.SelectItems.Add(new Item
                        {
                            AggregationValueType = groupItem.AggregationValueType,
                            CalcValueType = groupItem.CalcValueType,
                            RelatedInfo = (groupItem as FunctionItem).RelatedInfo,
                            QuotedExpr = joinTable.Alias + "." + (groupItem as FunctionItem).QuotedAlias,
                            QuotedAlias = (groupItem as FunctionItem).QuotedAlias
                        });
                    }
                }
            }

            InnerJoinTables(query, contextTable, joinTables, true);

            // The filter flag picks the stage type: GroupJoin_After ranks first in the
            // GetCurrentContextTable fallback, GroupJoin_Before ranks below all
            // AppendCalcValue_Before stages.
            var businessType = afterFilter ? BusinessType.GroupJoin_After : BusinessType.GroupJoin_Before;
            AddWithClause(query, businessType);
        }
        private void JoinAllCalcFieldsProcess(List<SQLWithSubqueryClause> joinTables, bool afterFilter)
        {
            // Adds at most one dimension column per join table to the context columns.
            var query = new SQLSelectQuery();
            var contextTable = GetCurrentContextTable();
            SelectItemsAddRange(query, contextTable.WithClasue.SelectItems, contextTable.Alias, true);

            foreach (var joinTable in joinTables)
            {
                // Only the first item with a dimension type is read, and only when it is a plain
                // Item; otherwise the `as` cast yields null and that table adds no column.
                var dimensionItem = joinTable.WithClasue.SelectItems.Where(item => item.DimensionType !=DimensionType.None).FirstOrDefault() as Item;
                if (dimensionItem != null)
                {
                    // The column is referenced by its bare quoted alias without a table prefix; a
                    // null alias becomes an empty string.
                    query.SelectItems.Add(new Item
                    {
                        CalcValueType = dimensionItem.CalcValueType,
                        RelatedInfo = dimensionItem.RelatedInfo,
                        QuotedExpr = dimensionItem.QuotedAlias??"",
                        QuotedAlias = dimensionItem.QuotedAlias ?? ""
                    });
                }

            }

            InnerJoinTables(query, contextTable, joinTables);

            // AppendCalcValue_After_Done and AppendCalcValue_Before_Done are the highest-ranked
            // stages on their side of the filter in the fallback order.
            var businessType = afterFilter ? BusinessType.AppendCalcValue_After_Done : BusinessType.AppendCalcValue_Before_Done ;
            AddWithClause(query, businessType);
        }
        #endregion
        #region joinMethod
        /// <summary>
        /// The query's existing From is replaced; the same query is returned so the call can be
        /// chained.
        /// </summary>
        private SQLSelectQuery InnerJoinTables(SQLSelectQuery query, SQLWithSubqueryClause contextTable, List<SQLWithSubqueryClause> joinTables, bool isGroupTableJoin = false)
        {
            // The FROM text is the context alias followed by one join clause per table, each on
            // its own line; an empty list leaves only the alias.
            var from = new StringBuilder();
            from.Append(contextTable.Alias);
            from.AppendLine();

            foreach (var joinTable in joinTables)
            {
                // isGroupTableJoin is passed through unchanged to GetJoinClasue.
                from.Append(this.GetJoinClasue(contextTable, joinTable, isGroupTableJoin));
                from.AppendLine();
            }

            query.From = new Item
            {
                QuotedExpr = from.ToString()
            };

            return query;
        }
        #endregion
    }
}
