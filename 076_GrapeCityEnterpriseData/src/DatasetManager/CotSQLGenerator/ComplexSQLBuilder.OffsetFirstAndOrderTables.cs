/*
 * Builds the WITH subqueries that prepare a complex query before it is assembled. These are: one
 * ContextOffset table per DateOffset calculation, First tables that compute Count values as window
 * functions, a FirstJoin table that joins those onto the Context table, one Sort table per
 * dimension, and one Order table per Sort table that adds row numbers and row totals. Each step
 * finds earlier subqueries in _management.WithSubqueries by BusinessType and registers its own
 * through AddWithClause, so the calls must run in order. The value helpers add aggregation select
 * items, skip aliases already present, and record average-of-average splits in
 * _management.ImplicitAggregationColumns.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    /// <summary>
    /// 构建复杂查询SQL的对象
    /// </summary>
    internal partial class ComplexSQLBuilder
    {
        /// <summary>
        /// 创建上下文偏移量的临时表
        /// </summary>
        private void CreateContextOffsetTables()
        {
            // When CalcValues is null or holds no DateOffset entry, no ContextOffset table is
            // added.
            var needOffsetContextTable = _model.CalcValues != null && _model.CalcValues.Any(x => x.Type.Equals(CalculationTypeEnum.DateOffset));
            if (needOffsetContextTable)
            {
                //找到所有DateOffset，前面已经验证过只会有一个维
                var calcValues = _model.CalcValues.Where(x => x.Type.Equals(CalculationTypeEnum.DateOffset))
                    .Select(x => x as DateOffsetValue)
                    .ToList();

                //为每一个DateOffset创建Context偏移表
                for (var index = 0; index < calcValues.Count; index++)
                {
                    // Each DateOffset value gets its own ContextOffset subquery, registered in the
                    // order the values appear in CalcValues.
                    CreateContextOffsetTable(calcValues[index]);
                }
            }
        }


        /// <summary>
        /// 创建Context偏移表
        /// </summary>
        /// <param name="dateOffsetValue"></param>
        private void CreateContextOffsetTable(DateOffsetValue dateOffsetValue)
        {
            // Uses the FilterOffset subqueries that are already registered; one of them becomes
            // the FROM source of the new table.
            var filterSubqueryClauses = _management.WithSubqueries.Where(x => x.Type.BusinessType == BusinessType.FilterOffset).ToList();

            // Only the first Extened subquery is used. Its select items marked
            // DimensionType.Offset are the candidate offset columns.
            var contextSubquery = _management.WithSubqueries.Where(x => x.Type.BusinessType == BusinessType.Extened).FirstOrDefault();

            // The offset column is the one whose RelatedInfo equals this DateOffset's related
            // info. Its source table is chosen by the last underscore-separated part of that
            // column's alias. For example, alias "A_B_3" splits into "A", "B", "3", and the first
            // FilterOffset subquery whose alias contains "3" is picked.
            var allOffsetColumns = contextSubquery.WithClasue.SelectItems.Where(x => x.DimensionType.Equals(DimensionType.Offset)).ToList();

            //当前偏差列
            var currentOffsetColumn = allOffsetColumns.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(dateOffsetValue))).FirstOrDefault();

            //当前偏差列对于的偏差表
            var currentOffsetTable = filterSubqueryClauses.Where(x => x.Alias.Contains(currentOffsetColumn.Alias.Split('_')[currentOffsetColumn.Alias.Split('_').Length - 1])).FirstOrDefault();

            // This query becomes the ContextOffset table. It gets exactly one select item and one
            // GROUP BY item per dimension, so it aggregates per dimension combination.
            var offset = new SQLSelectQuery();

            //对于每一个维度都要创建一个列，Offset留给实际的列，其他的列就是该维度正常
            #region 1.1 非过滤和非排序表的列定义

            for (var index = 0; index < _model.Dimensions?.Length; index++)
            {
                // A dimension counts as the offset one when its ColumnId is contained in the
                // offset column's alias with "_OFFSET" removed. For example, "C1_OFFSET" becomes
                // "C1", which matches ColumnId "C1".
                var column = _model.Dimensions[index].Column;

                //真正的Offset
                if (currentOffsetColumn != null && currentOffsetColumn.Alias.Replace("_OFFSET", "").Contains(column.ColumnId))
                {
                    // For the offset dimension, the expression is built from the offset column's
                    // alias, which is read from the FilterOffset table, not from the raw column.
                    // The tuple holds the US-week-handled forms, and the out strings receive the
                    // plain forms.
                    var (actualInnerSelectedExprWithUSWeekHandle, actualQuotedInnerSelectedExprWithUSWeekHandle) =
                        _complexHelper.ConvertSubColumnTypeForContextTableWhenUsingUSWeek(currentOffsetColumn.Alias,
                            column.SubColumnType, column.TimezoneOffset, out string actualInnerSelectedExpr, out string actualQuotedInnerSelectedExpr, _extensionInfo);

                    // Only the quoted form of this conversion is used, stored as RelatedInfo to
                    // link the offset item back to the original dimension's expression.
                    var (realExpr, quotedRealExpr) = _complexHelper.ConvertSubColumnType(column.ColumnId,
                        column.SubColumnType, column.TimezoneOffset, out string expr, out string quotedExpr, _extensionInfo);
                    // A Year conversion of the same column supplies innerExpr1, which is used only
                    // as the test in the -1 case expression below.
                    _complexHelper.ConvertSubColumnType(column.ColumnId,
                        SubColumnTypeEnum.Year, column.TimezoneOffset, out string innerExpr1, out string quotedInnerExpr, _extensionInfo);
                    // For any SubColumnType other than Default, a row whose year part is -1 yields
                    // -1 instead of the converted value. Default columns use the plain expression
                    // unchanged.
                    var finalQuotedExpr = column.SubColumnType != SubColumnTypeEnum.Default ?
                        $"case when {innerExpr1} = -1 then -1 else  {actualInnerSelectedExpr} end"
                        : actualInnerSelectedExpr;

                    // Expr and Alias take the US-week-handled pair, and QuotedExpr takes the
                    // case-wrapped form. RelatedInfo is set only on this offset item.
                    offset.SelectItems.Add(new Item()
                    {
                        RelatedInfo = quotedRealExpr,
                        DimensionType = DimensionType.Offset,
                        Expr = actualInnerSelectedExprWithUSWeekHandle,
                        Alias = actualQuotedInnerSelectedExprWithUSWeekHandle,
                        QuotedExpr = finalQuotedExpr,
                        QuotedAlias = actualQuotedInnerSelectedExpr
                    });
                    // Grouping uses the plain quoted expression, not the case-wrapped one.
                    offset.GroupByList.Add(
                            new Item()
                            {
                                DimensionType = DimensionType.GroupBy,
                                QuotedExpr = actualQuotedInnerSelectedExpr
                            });

                    // Skips the normal branch so that the offset dimension is added once, not
                    // twice.
                    continue;
                }

                //转换维方式:根据  的SubColumnType进行不同的转换
                var (innerSelectedExprWithUSWeekHandle, quotedInnerSelectedExprWithUSWeekHandle) = _complexHelper.ConvertSubColumnTypeForContextTableWhenUsingUSWeek(column.ColumnId, column.SubColumnType, column.TimezoneOffset, out string innerSelectedExpr, out string quotedInnerSelectedExpr, _extensionInfo);

                // Same Year conversion as in the offset branch, here applied to the dimension's
                // own column; only innerExpr3 is used.
                _complexHelper.ConvertSubColumnType(column.ColumnId,
                        SubColumnTypeEnum.Year, column.TimezoneOffset, out string innerExpr3, out string quotedInnerExpr1, _extensionInfo);
                // Same -1 rule as the offset branch, applied to the non-offset dimension's
                // converted expression.
                var finalQuotedExpr1 = column.SubColumnType != SubColumnTypeEnum.Default ?
                        $"case when {innerExpr3} = -1 then -1 else  {innerSelectedExpr} end"
                        : innerSelectedExpr;

                // Non-offset dimensions are also tagged DimensionType.Offset, but they carry no
                // RelatedInfo, and that is how they differ from the real offset column.
                offset.SelectItems.Add(new Item()
                {
                    DimensionType = DimensionType.Offset,
                    Expr = innerSelectedExprWithUSWeekHandle,
                    Alias = quotedInnerSelectedExprWithUSWeekHandle,
                    QuotedExpr = finalQuotedExpr1,
                    QuotedAlias = quotedInnerSelectedExpr
                });
                // Every dimension is grouped, so the values added next are aggregated per full
                // dimension tuple.
                offset.GroupByList.Add(
                            new Item()
                            {
                                DimensionType = DimensionType.GroupBy,
                                QuotedExpr = quotedInnerSelectedExpr
                            });
            }

            #endregion

            // Passing dateOffsetValue restricts the added values to the calc values that share
            // this DateOffset's related info.
            AddValuesForCalcValues(offset, AggregationValueType.ValueForCalcValue, dateOffsetValue);


            // The table reads from the FilterOffset subquery matched above.
            offset.From = new Item()
            {
                QuotedExpr = currentOffsetTable.Alias,
            };

            // Registered as ContextOffset, after the FilterOffset and Extened subqueries it
            // depends on.
            this.AddWithClause(offset, BusinessType.ContextOffset);

        }


        /// <summary>
        /// 根据表格的一般数值或者透视表计算使用的数值,将数值放入查询模型中
        /// </summary>
        /// <param name="query">选择的模型</param>
        /// <param name="valueType">数值的数据集表的结果</param>
        private void AddValues(SQLSelectQuery query, AggregationValueType valueType)
        {
            // A null Values array adds nothing.
            if (_model.Values != null)
            {
                foreach (var value in _model.Values)
                {
                    //以下内容每个都创建一个数值项目
                    if (!value.AggregationType.Equals(AggregationMethodEnum.Count))
                    {
                        // Count values are skipped here; CreateFirstTables computes them as window
                        // functions instead.
                        query.SelectItems.Add(_complexHelper.ParseAggregationFunctionColumn(value, valueType, _extensionInfo));
                    }
                }
            }
        }


        /// <summary>
        /// 根据透视表计算使用的数值,将数值放入查询模型中
        /// </summary>
        private void AddValuesForCalcValues(SQLSelectQuery query, AggregationValueType valueType, DateOffsetValue dateOffsetValue = null)
        {
            // A null CalcValues array adds nothing.
            if (_model.CalcValues != null)
            {
                foreach (var calcValue in _model.CalcValues)
                {
                    // With a filter value given, only DateOffset calc values whose related info
                    // matches it are added. All others hit the continue, including other
                    // DateOffsets.
                    if (dateOffsetValue != null)
                    {
                        if (calcValue.Type == CalculationTypeEnum.DateOffset && _complexHelper.GetCalcValueRelatedInfo(dateOffsetValue).Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue)))
                        {
                            AddValueForCalcValue(calcValue, query, valueType, DivideTypeEnum.First);
                        }
                        continue;
                    }

                    // Without a filter, every calc value is added with divide type First.
                    AddValueForCalcValue(calcValue, query, valueType, DivideTypeEnum.First);
                }
            }
        }

        /// <summary>
        /// 计算单个计算值需要被用到的值
        /// </summary>
        /// <param name="calcValue"></param>
        /// <param name="query"></param>
        /// <param name="valueType"></param>
        /// <param name="type"></param>
        private void AddValueForCalcValue(ICalcValue calcValue, SQLSelectQuery query, AggregationValueType valueType, DivideTypeEnum type)
        {
            //如果是月累计平均或者年累计平均
            var isAvgOnAccOrAvg = ((calcValue.Type == CalculationTypeEnum.ACC_VAL && (calcValue.Value.AggregationType == ComputationalMethodEnum.Average) && (calcValue as AccumulationValue).Options.AccumulationType == AccumulationTypeEnum.Cum)
                                || (calcValue.Value.AggregationType == ComputationalMethodEnum.Average && calcValue.Type == CalculationTypeEnum.AGG_VAL && (calcValue as AggregationValue).Options.AggregationType == ComputationalMethodEnum.Average));

            // This branch covers ACC_VAL with an Average value and Cum accumulation, or AGG_VAL
            // with Average both as its value aggregation and as its option. These are split into
            // Sum and Count items, and all other values go through the normal path.
            if (isAvgOnAccOrAvg)
            {
                AddAvgOnAvgValueForCalcValue(calcValue, query, valueType, type);
            }
            else
            {
                AddNormalValueForCalcValue(calcValue, query, valueType, type);
            }
        }

        /// <summary>
        /// 生成过滤值
        /// </summary>
        /// <param name="query"></param>
        /// <param name="valueType"></param>
        private void AddValuesForCalcFilter(SQLSelectQuery query, AggregationValueType valueType)
        {
            // A null CalcFilters array makes the comparison false, so the loop does not run.
            for (var index = 0; index < _model.CalcFilters?.Length; index++)
            {
                var filter = _model.CalcFilters[index];
                var value = filter.Value;
                // The filter's value is parsed into an aggregation item of the requested value
                // type.
                var funcItem = _complexHelper.ParseAggregationFunctionColumn(value, valueType, _extensionInfo);

                // Items are de-duplicated by alias. If the alias already exists, the existing item
                // keeps its own RelatedInfo.
                if (!query.SelectItems.Any(x => x.Alias.Equals(funcItem.Alias)))
                {
                    funcItem.RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(filter);

                    query.SelectItems.Add(funcItem);
                }
            }
        }

        private void AddAvgOnAvgValueForCalcValue(ICalcValue calcValue, SQLSelectQuery query, AggregationValueType valueType, DivideTypeEnum divideType)
        {
            // t starts as First, but it is overwritten from the value's DivideBy setting for each
            // supported type.
            var t = DivideTypeEnum.First;
            switch (calcValue.Type)
            {
                case CalculationTypeEnum.ACC_VAL:
                    t = (calcValue as AccumulationValue).DivideBy.Type;
                    break;
                case CalculationTypeEnum.AGG_VAL:
                    t = (calcValue as AggregationValue).DivideBy.Type;
                    break;
                case CalculationTypeEnum.PERCENT_VAL:
                    t = (calcValue as PercentValue).DivideBy.Type;
                    break;
                case CalculationTypeEnum.RANK_VAL:
                    t = (calcValue as RankValue).DivideBy.Type;
                    break;
                case CalculationTypeEnum.IDENTITY_VAL:
                    t = (calcValue as IdentityValue).DivideBy.Type;
                    break;
                default:
                    // Calculation types without a DivideBy setting, including DateOffset, are
                    // rejected on this average path.
                    throw Implmentations.Exceptions.CalcValueTypeNotSupported();
            }

            //如果另外一个没有添加上 并且满足条件，那么就跳过这个值的计算
            var has1 = _management.ImplicitAggregationColumns.Any(x => _complexHelper.GetCalcValueRelatedInfo(x.Target).Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue)));

            //如果在这里拆分中出现分母就会断链导致后面消失
            if (!has1 && t == divideType)
            {
                // Reached only when no implicit column already targets a calc value with the same
                // related info, and the value's divide type matches the one requested. In that
                // case the column is aggregated as both a Sum and a Count instead of a single
                // Average.
                var computationalValue = new ComputationalValue()
                {
                    Column = calcValue.Value.Column,
                    AggregationType = ComputationalMethodEnum.Sum
                };
                var computationalValue2 = new ComputationalValue()
                {
                    Column = calcValue.Value.Column,
                    AggregationType = ComputationalMethodEnum.Count
                };

                // Both items are parsed with the same value type, so they land in the same layer
                // of the query.
                var sumExpr = _complexHelper.ParseAggregationFunctionColumn(computationalValue, valueType, _extensionInfo);
                var cntExpr = _complexHelper.ParseAggregationFunctionColumn(computationalValue2, valueType, _extensionInfo);

                // The Sum item is added only when its alias is new; the RelatedInfo tag goes only
                // on a newly added item.
                if (!query.SelectItems.Any(x => x.Alias.Equals(sumExpr.Alias)))
                {
                    sumExpr.RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(calcValue);

                    query.SelectItems.Add(sumExpr);
                }

                // The Count item gets the same alias check and tag as the Sum item.
                if (!query.SelectItems.Any(x => x.Alias.Equals(cntExpr.Alias)))
                {
                    // The ImplicitColumn recorded after this makes has1 true on later calls for
                    // the same related info, so each calc value is split only once.
                    cntExpr.RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(calcValue);
                    query.SelectItems.Add(cntExpr);
                }

                //声明这个计算值的表达式存在拆分的情况
                _management.ImplicitAggregationColumns.Add(new ImplicitColumn()
                {
                    Type = t,
                    CountExpr = cntExpr,
                    SumExpr = sumExpr,
                    Target = calcValue
                });
            }
        }

        private void AddNormalValueForCalcValue(ICalcValue calcValue, SQLSelectQuery query, AggregationValueType valueType, DivideTypeEnum divideType)
        {
            // Unlike the average path, types not listed here keep t as First instead of throwing.
            // DateOffset is set to First explicitly.
            var t = DivideTypeEnum.First;
            switch (calcValue.Type)
            {
                case CalculationTypeEnum.ACC_VAL:
                    t = (calcValue as AccumulationValue).DivideBy.Type;
                    break;
                case CalculationTypeEnum.AGG_VAL:
                    t = (calcValue as AggregationValue).DivideBy.Type;
                    break;
                case CalculationTypeEnum.PERCENT_VAL:
                    t = (calcValue as PercentValue).DivideBy.Type;
                    break;
                case CalculationTypeEnum.RANK_VAL:
                    t = (calcValue as RankValue).DivideBy.Type;
                    break;
                case CalculationTypeEnum.IDENTITY_VAL:
                    t = (calcValue as IdentityValue).DivideBy.Type;
                    break;
                case CalculationTypeEnum.DateOffset:
                    t = DivideTypeEnum.First;
                    break;
            }

            //如果另外一个没有添加上 并且满足条件，那么就跳过这个值的计算
            if (divideType == t)
            {
                // When the divide types match, the calc value's base Value is parsed into an
                // aggregation column.
                var funcItem = _complexHelper.ParseAggregationFunctionColumn(calcValue.Value, valueType, _extensionInfo);

                // This is the same de-duplication by alias as elsewhere, so two calc values on the
                // same base value share one item, tagged by whichever was added first.
                if (!query.SelectItems.Any(x => x.Alias.Equals(funcItem.Alias)))
                {
                    funcItem.RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(calcValue);

                    query.SelectItems.Add(funcItem);
                }
            }
        }

        /// <summary>
        /// 创建第一次聚合的临时表
        /// </summary>
        private void CreateFirstTables()
        {
            // The Filter subquery is the row source for the First table.
            var contextTable = _management.WithSubqueries.Where(x => x.Type.BusinessType == BusinessType.Filter).FirstOrDefault();

            // A First table is built only when at least one Value uses Count aggregation.
            var needToTransform = _model.Values != null && _model.Values.Any(value => value.AggregationType == AggregationMethodEnum.Count);

            if (needToTransform)
            {
                // One DISTINCT query holds every dimension column plus one window column per Count
                // value.
                var allDimensionColumns = new SQLSelectQuery();

                //1 增加维列
                for (var index = 0; index < _model.Dimensions?.Length; index++)
                {
                    //1.1 非过滤表和非排序表的列定义
                    {
                        var column = _model.Dimensions[index].Column;
                        // Null converted expressions are stored as empty strings in Expr and
                        // QuotedExpr.
                        var (selectedColumnExpr, selectedColumnQuotedExpr) = _complexHelper.ConvertSubColumnType(column.ColumnId,
                            column.SubColumnType, column.TimezoneOffset, out string expr, out string quotedExpr, _extensionInfo);
                        //1.2 增加维表达式字段列

                        allDimensionColumns.SelectItems.Add(new Item()
                        {
                            DimensionType = DimensionType.First,
                            Expr = selectedColumnExpr ?? "",
                            QuotedExpr = expr ?? "",
                            Alias = selectedColumnQuotedExpr,
                            QuotedAlias = quotedExpr
                        });
                    }
                }

                // Only Count values produce window columns; all other values are ignored here.
                for (int index = 0; index < _model.Values?.Length; index++)
                {
                    //1.对于每一个Value添加一个列
                    var value = _model.Values[index];

                    //当前字段没有去重
                    if (value.AggregationType == AggregationMethodEnum.Count)
                    {
                        // The window item wraps the aggregation function parsed with the Inner
                        // value type.
                        var window = new WindowItem();

                        //1.1 函数部分
                        window.FunctionItem = _complexHelper.ParseAggregationFunctionColumn(value, AggregationValueType.Inner, _extensionInfo);

                        //1.2 窗口部分
                        var partitionBy = _model.Dimensions == null || _model.Dimensions.Select(x => x.Column.ColumnId).ToList().Count == 0 ? string.Empty :
                            "PARTITION " + "BY " + string.Join(", ", _model.Dimensions.Select(x =>
                        {
                            // Partition expressions use the first element of the conversion tuple.
                            // For example, two dimensions give "PARTITION BY x, y", and no
                            // dimensions give an empty string and so "OVER()".
                            var (selectedColumnExpr, _) = _complexHelper.ConvertSubColumnType(x.Column.ColumnId,
                            x.Column.SubColumnType, x.Column.TimezoneOffset, out string expr, out string quotedExpr, _extensionInfo);

                            return selectedColumnExpr;
                        }).ToList());
                        window.Expr = $" {MySQLWindowsPartition.Over}({partitionBy}) ";

                        var partitionBy2 = _model.Dimensions == null || _model.Dimensions.Select(x => x.Column.ColumnId).ToList().Count == 0 ? string.Empty :
                            "PARTITION " + "BY " + string.Join(" , ", _model.Dimensions.Select(x =>
                        {
                            // The quoted window form partitions by the out expr instead, joined
                            // with " , ".
                            _complexHelper.ConvertSubColumnType(x.Column.ColumnId,
                            x.Column.SubColumnType, x.Column.TimezoneOffset, out string expr, out string quotedExpr, _extensionInfo);

                            return expr;
                        }).ToList());
                        // The function is evaluated over rows that share the same dimension
                        // values.
                        window.QuotedExpr = $" {MySQLWindowsPartition.Over}({partitionBy2}) ";
                        //1.3 定义值的别名
                        var alias = $"{value.Column.ColumnId}_{value.AggregationType.ToString().ToUpper()}" + new Random().Next();

                        // The alias is the column id plus the upper-case aggregation name plus a
                        // non-negative random integer. For example, ColumnId "C1" gives something
                        // like "C1_COUNT123".
                        window.Alias = alias;
                        window.QuotedAlias = Quote(alias);
                        //1.4 标记这个数值为First
                        window.AggregationValueType = AggregationValueType.First;

                        // The window column is added only when no item already has its alias.
                        if (!allDimensionColumns.SelectItems.Any(x => x.Alias.Equals(window.Alias)))
                        {
                            allDimensionColumns.SelectItems.Add(window);
                        }
                    }
                }

                // Reads from the Filter subquery found above; this assumes it exists.
                allDimensionColumns.From = new Item()
                {
                    QuotedExpr = contextTable.Alias
                };

                // All rows of one partition carry the same window value, so DISTINCT reduces the
                // output to one row per dimension combination.
                allDimensionColumns.Distinct = "DISTINCT";

                // Registered as First so that JoinFirstTablesToContextTable can find it.
                this.AddWithClause(allDimensionColumns, BusinessType.First);
            }
        }

        /// <summary>
        /// 根据第一步骤第二步骤的表生成新的表
        /// </summary>
        private void JoinFirstTablesToContextTable()
        {
            // Needs the Context subquery and any First subqueries registered earlier.
            var contextTable = _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.Context).FirstOrDefault();
            var allFirstTables = _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.First).ToList();

            // With no First tables, no FirstJoin subquery is created.
            if (allFirstTables.Count > 0)
            {
                var query = new SQLSelectQuery();

                //维的值就是第一步的值
                if (contextTable.WithClasue.SelectItems.Count != 1 || !contextTable.WithClasue.SelectItems.Any(x => x.Expr == "1"))
                {
                    // The Context columns are copied, qualified by the Context alias. This is
                    // skipped only when Context selects exactly one item and that item's Expr is
                    // "1".
                    SelectItemsAddRange(query, contextTable.WithClasue.SelectItems, contextTable.Alias, true);
                }

                for (var index = 0; index < allFirstTables.Count; index++)
                {
                    // Takes each First table's window columns, found by the First aggregation
                    // value type.
                    var column = allFirstTables[index];

                    //需要被计算的第一步的值的列
                    var valueColumns = column.WithClasue.SelectItems.Where(item => item.AggregationValueType.Equals(AggregationValueType.First))
                        .Select(x => x as WindowItem).ToList();

                    foreach (var valueColumn in valueColumns)
                    {
                        // Each window result is selected by its alias from the First table,
                        // keeping the First marker so that later steps can find it.
                        query.SelectItems.Add(new Item()
                        {
                            AggregationValueType = AggregationValueType.First,
                            TableName = column.Alias,
                            Expr = valueColumn.Alias,
                            Alias = valueColumn.Alias,
                            QuotedExpr = Quote(valueColumn.Alias),
                            QuotedAlias = Quote(valueColumn.Alias)
                        });
                    }
                }
                // The FROM text comes from InnerJoinForFirstTable, which combines the Context
                // table with the First tables.
                query.From = new Item()
                {
                    QuotedExpr = InnerJoinForFirstTable(contextTable, allFirstTables)
                };

                // Registered as FirstJoin.
                this.AddWithClause(query, BusinessType.FirstJoin);
            }
        }



        /// <summary>
        /// 构建所有用于排序的临时表
        /// </summary>
        private void CreateSortTables()
        {
            // Adds one Sort subquery per dimension, in dimension order; a null Dimensions array
            // adds none.
            for (var index = 0; index < _model.Dimensions?.Length; index++)
            {
                var dimension = _model.Dimensions[index];
                var order = dimension.OrderBy;

                SQLSelectQuery query;

                if (order == null)
                {
                    // A dimension with no OrderBy still gets a Sort table, built by the no-sort
                    // case.
                    query = CreateSortTableNoSortCase(dimension);
                }
                else if (order.Type == OrderByTypeEnum.Value)
                {
                    // Value ordering and all other ordering types each have their own builder.
                    query = CreateSortTableSortByValueCase(dimension);
                }
                else
                {
                    query = CreateSortTableOtherCase(dimension);
                }

                this.AddWithClause(query, BusinessType.Sort);
            }
        }

        /// <summary>
        /// 构建真正用于排序的总表
        /// </summary>
        private void CreateOrderTables()
        {
            // One Order table is produced for each Sort table registered so far.
            var allSortTables = _management.WithSubqueries.Where(x => x.Type.BusinessType == BusinessType.Sort).ToList();

            foreach (var sortTable in allSortTables)
            {
                var query = new SQLSelectQuery();

                // The Sort table's first item marked DimensionType.Sort names the ordering column
                // and its alias.
                var dimColumn = sortTable.WithClasue.SelectItems.Where(x => x.DimensionType.Equals(DimensionType.Sort)).FirstOrDefault();

                //用于排序的临时字段的别名
                var orderAlias = $"{dimColumn.Alias}_ORDER";

                //创建排序字段
                var orderColumn = new WindowItem()
                {
                    CalcValueType = CalcValueType.Order,
                    FunctionItem = new FunctionItem()
                    {
                        FunctionName = MySQLWindowsPartition.RowNumber
                    },
                    Alias = orderAlias,
                    QuotedAlias = Quote(orderAlias),
                    QuotedExpr = $" {MySQLWindowsPartition.Over}() "
                };

                //创建排序制定排序列总数字段字段
                var orderDstColumn = new WindowItem()
                {
                    CalcValueType = CalcValueType.OrderDST,
                    FunctionItem = new FunctionItem()
                    {
                        FunctionName = MySQLWindowsPartition.Count,
                        QuotedExpr = "*"
                    },
                    Alias = orderAlias + "_DST",
                    QuotedAlias = Quote(orderAlias + "_DST"),
                    QuotedExpr = $" {MySQLWindowsPartition.Over}() "
                };

                //创建这个表格需要使用的列
                SelectItemsAddRange(query, new List<IItem> { dimColumn }, null, true);
                // ROW_NUMBER() OVER() with an empty window numbers rows as the Sort table yields
                // them, and COUNT(*) OVER() repeats the total row count on every row. For example,
                // three rows get orders 1, 2, 3 and each gets a _DST value of 3.
                query.SelectItems.Add(orderColumn);
                query.SelectItems.Add(orderDstColumn);
                // Each Order table reads directly from its own Sort table.
                query.From = new Item()
                {
                    QuotedExpr = sortTable.Alias
                };

                // Registered as Order for JoinOrderTablesToContextTable.
                this.AddWithClause(query, BusinessType.Order);
            }
        }

        /// <summary>
        /// 按照每一个维排序表维度进行不同方式的联多表
        /// </summary>
        /// <returns></returns>
        private void JoinOrderTablesToContextTable()
        {
            // Collects every Order subquery and passes them all to JoinOrderTableProcess, which
            // performs the joins.
            var orderTables = _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.Order).ToList();
            JoinOrderTableProcess(orderTables);
        }
    }
}
