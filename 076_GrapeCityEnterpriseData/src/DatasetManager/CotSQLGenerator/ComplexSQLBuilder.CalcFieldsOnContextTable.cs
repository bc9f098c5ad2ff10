/*
 * Adds calculated fields (accumulation, aggregation, percent, rank and identity values, plus rank
 * and identity calc filters) as new WITH-clause steps on top of the current context table, once
 * for the pass before calc filters and once for the pass after.
 * AppendCalcFieldOnContextTablePipeline drives it: it selects every context column, appends the
 * calc items, registers the step and may add an average-on-average step. When an all-rows
 * accumulation has a bounded window that excludes the current row, it also builds per-value union
 * steps and joins them back. Shared state is _model (calc values and filters), _management
 * (registered WITH subqueries and implicit window columns) and _complexHelper, whose RelatedInfo
 * lets later steps find the column that belongs to a calc value. The group-value and date-offset
 * helpers only look up registered subqueries by business type and hand them to the join routines.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using System.Collections.Generic;
using System.Linq;
using static GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations.Exceptions;
namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    partial class ComplexSQLBuilder
    {

        #region ContextTable阶段相关函数
        /// <summary>
        /// Dispatches on the calc value's type to the matching ProcessCalcValue overload and
        /// appends what it returns to query.SelectItems. When a source table is given, it finds
        /// that table's column whose RelatedInfo matches the calc value, so the new items keep the
        /// same RelatedInfo and later joins can trace them back. Types without a case add nothing.
        /// </summary>
        private void AddCalcValue(SQLSelectQuery query, ICalcValue calcValue, bool afterFilter, DivideTypeEnum type, SQLWithSubqueryClause table = null)
        {
            switch (calcValue.Type)
            {
                case CalculationTypeEnum.Accumulation:
                    // Accumulation items are produced only when a source table is passed; with a
                    // null table this case adds nothing.
                    List<IItem> calcValuesAccumulation = null;
                    if (table != null)
                    {
                        var item = table.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue))).FirstOrDefault();
                        calcValuesAccumulation = ProcessCalcValue(calcValue as AccumulationValue, afterFilter, type, table);
                        if (calcValuesAccumulation != null)
                        {
                            for (int i = 0; i < calcValuesAccumulation.Count; i++)
                            {
                                var tmp = calcValuesAccumulation[i];
                                // Each returned item takes the source column's RelatedInfo, not a
                                // freshly computed one.
                                tmp.RelatedInfo = item.RelatedInfo;
                            }
                        }
                    }
                    if (calcValuesAccumulation != null)
                        query.SelectItems.AddRange(calcValuesAccumulation);
                    break;
                case CalculationTypeEnum.Aggregation:
                    // Aggregation ignores the source table and uses only the phase and divide
                    // type.
                    var calcValuesAggregation = ProcessCalcValue(calcValue as AggregationValue, afterFilter, type);
                    if (calcValuesAggregation != null)
                        query.SelectItems.AddRange(calcValuesAggregation);
                    break;
                case CalculationTypeEnum.Percent:
                    IItem calcValuePercent = null;
                    if (table != null)
                    {
                        var item = table.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue))).FirstOrDefault();
                        // The matching column's alias is passed so the percent can reuse it. When
                        // no column matches, the alias is an empty string and RelatedInfo is left
                        // as ProcessCalcValue set it.
                        calcValuePercent = ProcessCalcValue(calcValue as PercentValue, afterFilter, type, item != null ? item.Alias : string.Empty);
                        if (calcValuePercent != null && item != null)
                            calcValuePercent.RelatedInfo = item.RelatedInfo;
                    }
                    else
                        calcValuePercent = ProcessCalcValue(calcValue as PercentValue, afterFilter, type);
                    if (calcValuePercent != null)
                        query.SelectItems.Add(calcValuePercent);
                    break;
                case CalculationTypeEnum.Rank:
                    IItem calcValueRank = null;
                    if (table != null)
                    {
                        var item = table.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue))).FirstOrDefault();
                        // For rank the fourth argument (the filter suffix) is null and the alias
                        // goes in the fifth position, unlike the percent overload.
                        calcValueRank = ProcessCalcValue(calcValue as RankValue, afterFilter, type, null, item != null ? item.Alias : string.Empty);
                        if (calcValueRank != null && item != null)
                            calcValueRank.RelatedInfo = item.RelatedInfo;
                    }
                    else
                        calcValueRank = ProcessCalcValue(calcValue as RankValue, afterFilter, type);
                    if (calcValueRank != null)
                        query.SelectItems.Add(calcValueRank);
                    break;
                case CalculationTypeEnum.Identity:
                    // Identity values, like aggregations, do not look at the source table.
                    var calcValueIdentity = ProcessCalcValue(calcValue as IdentityValue, afterFilter, type);
                    if (calcValueIdentity != null)
                        query.SelectItems.Add(calcValueIdentity);
                    break;
            }
        }
        #endregion

        #region GroupValue相关函数
        /// <summary>
        /// Builds an unregistered query over a group aggregation table. It copies every column
        /// under the table alias and marks identity columns in place. For other calc types it
        /// appends a Partition-divided calc value. The caller decides where the query goes.
        /// </summary>
        private SQLSelectQuery CreateGroupValueTableQuery(SQLWithSubqueryClause groupAggregationTable, ICalcValue calcValue, bool afterFilter)
        {
            var query = new SQLSelectQuery();
            SelectItemsAddRange(query, groupAggregationTable.WithClasue.SelectItems, groupAggregationTable.Alias, true);

            for (int i = 0; i < query.SelectItems.Count; i++)
            {
                var item = query.SelectItems[i];
                string aggregationType = string.Empty;
                // Maps the aggregation method to the suffix used in column aliases; DISTINCT
                // becomes "DST", and any other method leaves an empty suffix. The result does not
                // depend on the loop item.
                switch (calcValue.Value.AggregationType)
                {
                    case ComputationalMethodEnum.SUM:
                        aggregationType = "SUM";
                        break;
                    case ComputationalMethodEnum.COUNT:
                        aggregationType = "COUNT";
                        break;
                    case ComputationalMethodEnum.MAX:
                        aggregationType = "MAX";
                        break;
                    case ComputationalMethodEnum.MIN:
                        aggregationType = "MIN";
                        break;
                    case ComputationalMethodEnum.AVG:
                        aggregationType = "AVG";
                        break;
                    case ComputationalMethodEnum.DISTINCT:
                        aggregationType = "DST";
                        break;
                }

                // Example: ColumnId "Sales" with SUM gives "Sales_SUM"; any column alias beginning
                // with that text, such as one with a numeric tail, matches the StartsWith test
                // below.
                var aliasJudger = calcValue.Value.Column.ColumnId + "_" + aggregationType;
                if (item.AggregationValueType == AggregationValueType.ValueForCalcValue)
                {
                    // An identity value needs no new expression: the helper column that already
                    // holds the aggregated value is reclassified as the group identity result and
                    // stops being flagged as an input for a calc value.
                    if (calcValue.Type == CalculationTypeEnum.Identity && item.Alias.StartsWith(aliasJudger))
                    {
                        item.AggregationValueType = AggregationValueType.None;
                        item.CalcValueType = CalcValueType.IdentityValue_Group;
                    }
                }
            }

            // Identity was handled by reclassification above. Every other type gets a new column,
            // and the group table is passed so RelatedInfo can be copied from its matching column.
            if (!(calcValue.Type == CalculationTypeEnum.Identity))
                AddCalcValue(query, calcValue, afterFilter, DivideTypeEnum.Partition, groupAggregationTable);

            query.From = new Item()
            {
                QuotedExpr = groupAggregationTable.Alias
            };
            return query;
        }

        /// <summary>
        /// Returns the group-value subqueries for the given phase. It prefers the _AVG variant: if
        /// any GroupValue_After_AVG (or Before_AVG) subqueries exist, only those are returned;
        /// otherwise the plain GroupValue_After (or Before) ones. The result may be empty.
        /// </summary>
        private List<SQLWithSubqueryClause> GetGroupValueTableList(bool afterFilter)
        {
            if (afterFilter)
            {
                if (_management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.GroupValue_After_AVG).ToList().Count > 0)
                    return _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.GroupValue_After_AVG).ToList();
                else
                    return _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.GroupValue_After).ToList();
            }
            else
            {
                if (_management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.GroupValue_Before_AVG).ToList().Count > 0)
                    return _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.GroupValue_Before_AVG).ToList();
                else
                    return _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.GroupValue_Before).ToList();
            }
        }

        /// <summary>
        /// Does nothing when no group-value subquery is registered for the phase; otherwise
        /// JoinGroupTableProcess joins them all onto the context table.
        /// </summary>
        private void JoinGroupTablesToContextTable(bool afterFilter = false)
        {
            var groupValueTables = GetGroupValueTableList(afterFilter);
            if (groupValueTables.Count > 0)
                JoinGroupTableProcess(groupValueTables, afterFilter);
        }
        #endregion

        #region DateOffset相关函数
        /// <summary>
        /// Collects every ContextOffset subquery and left-joins them onto the context tables; does
        /// nothing when none is registered.
        /// </summary>
        private void LeftJoinOffsetTablesToContextTables()
        {
            var offsetTables = _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == BusinessType.ContextOffset).ToList();
            if (offsetTables.Count > 0)
                LeftJoinDateOffsetContextTableProcess(offsetTables);
        }
        #endregion

        #region SQL组装流水线
        /// <summary>
        /// Runs the calc-field stage for one phase. The extra union-and-join steps run only when
        /// the model has an accumulation over all rows that passes
        /// ConsiderIsExcludingMovingCalcValue for this phase.
        /// </summary>
        private void AppendCalcFieldOnContextTablePipeline(bool afterFilter = false)
        {
            var newAccumulationExists = false;
            if (_model.CalcValues != null)
            {
                if (_model.CalcValues.Any(x => x.Type == CalculationTypeEnum.Accumulation))
                {
                    // Accumulation entries are cast with as, so an entry whose Type tag is
                    // Accumulation must be an AccumulationValue for DivideBy to be read here.
                    newAccumulationExists = _model.CalcValues.Where(x => x.Type == CalculationTypeEnum.Accumulation).Select(x => x as AccumulationValue)
                    .Where(x => x.DivideBy.Type == DivideTypeEnum.AllRows)
                    .Any(x => ConsiderIsExcludingMovingCalcValue(x, afterFilter));
                }
            }

            if (newAccumulationExists)
            {
                // The base calc-field step is registered first, so the per-value moving steps
                // built next can work from it.
                AppendCalcFieldsOnContextTable(afterFilter);
                CreateUnionAppendPartitionMovingCalcValue(afterFilter, "Moving", AggregationValueType.ValueForCalcValue);
                // JoinAllCalcFields collects subqueries of this phase's JoinCalcValues business
                // type, so it has to follow the steps that may register them.
                JoinAllCalcFields(afterFilter);
            }
            else
            {
                AppendCalcFieldsOnContextTable(afterFilter);
            }
        }

        /// <summary>
        /// True only when the value belongs to this phase (AfterCalcFilter equals afterFilter),
        /// Include is false, and the window is bounded on at least one side. Example: Previous 2,
        /// Next 0, Include false gives true. Previous int.MinValue and Next int.MaxValue is a
        /// running window and gives false, as does Include true.
        /// </summary>
        private bool ConsiderIsExcludingMovingCalcValue(AccumulationValue value, bool afterFilter)
        {
            if (value.Options.AfterCalcFilter != afterFilter) return false;
            if (!value.Options.Include)
            {
                if (value.Options.Next == int.MaxValue && value.Options.Previous == int.MinValue)
                {
                    return false;
                }
                else return true;
            }
            else return false;
        }

        /// <summary>
        /// int.MinValue and int.MaxValue act as sentinels for an unbounded start and end, so only a
        /// window open on both sides counts as running.
        /// </summary>
        private bool IsRunningCalcValue(AccumulationValue value)
        {
            return value.Options.Next == int.MaxValue && value.Options.Previous == int.MinValue;
        }

        /// <summary>
        /// Adds the select item for one calc filter and tags it with the filter's RelatedInfo. The
        /// source column always comes from the current context table, whatever table the caller
        /// works on. When a group aggregation table also has a matching column, that table's alias
        /// or expression is used instead. Filter types other than Rank and Identity throw.
        /// </summary>
        private void AddCalcValueForCalcFilter(SQLSelectQuery query, ICalcFilter calcFilter, bool afterFilter, DivideTypeEnum type, string filter, SQLWithSubqueryClause groupAggregationTable = null)
        {
            SQLWithSubqueryClause table = GetCurrentContextTable();
            switch (calcFilter.Type)
            {
                case CalculationTypeEnum.Rank:
                    var rankValue = calcFilter as RankValueFilter;
                    // With Partition division the rank's own AfterCalcFilter option picks the
                    // phase; otherwise the caller's phase is used.
                    bool afterCalcFilter = type == DivideTypeEnum.Partition ? rankValue.Options.AfterCalcFilter : afterFilter;
                    var item = table.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(rankValue))).FirstOrDefault();
                    // The filter is copied into a plain RankValue so the ordinary rank generation
                    // applies, with the filter suffix and the context column alias.
                    var rankValue1 = ProcessCalcValue(new RankValue()
                    {
                        Type = rankValue.Type,
                        Value = rankValue.Value,
                        DivideBy = rankValue.DivideBy,
                        Options = rankValue.Options
                    }, afterCalcFilter, type, filter, item.Alias);
                    if (rankValue1 != null)
                    {
                        if (groupAggregationTable != null)
                        {
                            if (groupAggregationTable.WithClasue.SelectItems.Any(y => y.RelatedInfo != null && y.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(rankValue))))
                            {
                                var item1 = groupAggregationTable.WithClasue.SelectItems.Where(y => y.RelatedInfo != null && y.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(rankValue))).FirstOrDefault();
                                // The first result is used only as a non-null check. When the
                                // group table has the column, the rank is rebuilt against that
                                // table's alias and replaces it.
                                rankValue1 = ProcessCalcValue(new RankValue()
                                {
                                    Type = rankValue.Type,
                                    Value = rankValue.Value,
                                    DivideBy = rankValue.DivideBy,
                                    Options = rankValue.Options
                                }, afterCalcFilter, type, filter, item1.Alias);
                                rankValue1.RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(rankValue);
                                query.SelectItems.Add(rankValue1);
                            }
                            else
                            {
                                rankValue1.RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(rankValue);
                                query.SelectItems.Add(rankValue1);
                            }

                        }
                        else
                        {
                            rankValue1.RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(rankValue);
                            query.SelectItems.Add(rankValue1);
                        }
                    }
                    break;
                case CalculationTypeEnum.Identity:
                    var identity = calcFilter as IdentityValueFilter;
                    // An identity filter adds no computation: it re-selects an existing context
                    // column under a new alias. When no context column matches, nothing is added.
                    var item2 = table.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(identity))).FirstOrDefault();
                    if (item2 != null)
                    {
                        var tmp2 = item2 as Item;
                        var identityCreated = new Item();
                        // The alias is the source alias plus the filter suffix plus a random
                        // number. The random part makes repeated copies of the same column
                        // unlikely to share an alias.
                        identityCreated.QuotedAlias = Quote($"{tmp2.QuotedAlias}{filter}{new System.Random().Next()}");
                        identityCreated.QuotedExpr = tmp2.QuotedAlias;
                        identityCreated.RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(identity);
                        // Dividing by all rows marks the copy as a partition identity; any other
                        // divide type marks it as a group identity.
                        identityCreated.CalcValueType = calcFilter.DivideBy.Type == DivideTypeEnum.AllRows ?
                        CalcValueType.IdentityValue_Partition : CalcValueType.IdentityValue_Group;
                        if (groupAggregationTable != null)
                        {
                            if (groupAggregationTable.WithClasue.SelectItems.Any(y => y.RelatedInfo != null && y.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(identity))))
                            {
                                var item3 = groupAggregationTable.WithClasue.SelectItems.Where(y => y.RelatedInfo != null && y.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(identity))).FirstOrDefault();
                                var tmp = string.Empty;
                                var tmp1 = string.Empty;
                                var item3tmp = item3 as Item;
                                if (item3tmp != null)
                                {
                                    tmp1 = item3tmp.QuotedAlias;
                                    // With Partition division the group column keeps its own
                                    // alias. Otherwise it gets a suffixed random alias as above.
                                    // Item, FunctionItem and WindowItem are tried in turn; any
                                    // other kind leaves both expression and alias empty.
                                    tmp = calcFilter.DivideBy.Type == DivideTypeEnum.Partition ? tmp1 : Quote($"{tmp1}{filter}{new System.Random().Next()}");
                                }
                                else
                                {
                                    var item3tmp1 = item3 as FunctionItem;
                                    if (item3tmp1 != null)
                                    {
                                        tmp1 = item3tmp1.QuotedAlias;
                                        tmp = calcFilter.DivideBy.Type == DivideTypeEnum.Partition ? tmp1 : Quote($"{tmp1}{filter}{new System.Random().Next()}");
                                    }
                                    else
                                    {
                                        var item3tmp2 = item3 as WindowItem;
                                        if (item3tmp2 != null)
                                        {
                                            tmp1 = item3tmp2.QuotedAlias;
                                            tmp = calcFilter.DivideBy.Type == DivideTypeEnum.Partition ? tmp1 : Quote($"{tmp1}{filter}{new System.Random().Next()}");
                                        }
                                    }
                                }

                                var tmp5 = calcFilter.DivideBy.Type == DivideTypeEnum.AllRows ?
                                CalcValueType.IdentityValue_Partition : CalcValueType.IdentityValue_Group;
                                query.SelectItems.Add(new Item()
                                {
                                    CalcValueType = tmp5,
                                    RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(identity),
                                    QuotedExpr = tmp1,
                                    QuotedAlias = tmp
                                });
                            }
                            else
                            {
                                // Without a matching group column the context copy is added
                                // through SelectItemsAddRange with no table prefix.
                                SelectItemsAddRange(query, new List<IItem>() { identityCreated }, null, true);
                            }
                        }
                        else
                        {
                            query.SelectItems.Add(identityCreated);
                        }
                    }
                    break;
                default:
                    // Only rank and identity filters are supported at this stage.
                    throw CalcFilterTypeNotSupported();
            }
        }

        /// <summary>
        /// Builds one context calc-field step. It selects every context column, adds each calc
        /// value divided over all rows, and adds calc filters only in the before-filter pass. It
        /// reads FROM the context table and registers the query as ContextCalcField_Before or
        /// _After. An average-on-average step may then follow it.
        /// </summary>
        private void AppendCalcFieldsOnContextTable(bool afterFilter)
        {
            var table = GetCurrentContextTable();
            var query = new SQLSelectQuery();
            SelectItemsAddRange(query, table.WithClasue.SelectItems, table.Alias, true);

            //插入计算字段
            if (_model.CalcValues != null)
            {
                foreach (var calcValue in _model.CalcValues)
                {
                    AddCalcValue(query, calcValue, afterFilter, DivideTypeEnum.AllRows, table);
                }
            }

            // Calc filter columns are made only before filtering, under the "_FILTER" alias
            // suffix, so the filter stage can test them later.
            if (!afterFilter)
            {
                if (_model.CalcFilters != null)
                {
                    foreach (var calcFilter in _model.CalcFilters)
                    {
                        AddCalcValueForCalcFilter(query, calcFilter, afterFilter, DivideTypeEnum.AllRows, "_FILTER");
                    }
                }
            }

            query.From = new Item()
            {
                QuotedExpr = table.Alias ?? ""
            };

            var type = afterFilter ? BusinessType.ContextCalcField_After : BusinessType.ContextCalcField_Before;
            // AddWithClause returns the created clause, which the average-on-average step reads as
            // its source.
            AddWithClause(query, type, out SQLWithSubqueryClause with);

            HandleAppendCalcFieldOnContextAvgOnAvgCase(with, afterFilter);
        }

        /// <summary>
        /// Runs only when HasAvgOnAvg reports such a case for all-rows division. It adds a step
        /// over the previous clause that recomputes each affected average as sum divided by count
        /// from the implicit window columns. The step is registered as ContextCalcField_Before_AVG
        /// or _After_AVG.
        /// </summary>
        private void HandleAppendCalcFieldOnContextAvgOnAvgCase(SQLWithSubqueryClause with, bool afterFilter)
        {
            if (HasAvgOnAvg(DivideTypeEnum.AllRows))
            {
                var query = new SQLSelectQuery();
                SelectItemsAddRange(query, with.WithClasue.SelectItems, with.Alias, true);
                foreach (var implicitWindowColumn in _management.ImplicitWindowColumns)
                {
                    // A window column is used only if its target is one of the model's calc values
                    // and its phase matches. This expects _model.CalcValues to be non-null.
                    if (_model.CalcValues.Select(x => _complexHelper.GetCalcValueRelatedInfo(x)).Any(x => x.Equals(_complexHelper.GetCalcValueRelatedInfo(implicitWindowColumn.Target))) && CheckAfterFilterAndGroup(implicitWindowColumn.Target).AfterCalcFilter == afterFilter)
                    {
                        var isYearCalcFilter = false;
                        var isYearCalcValue = false;
                        var isMovingCalcValue = false;
                        // An accumulation target sets isYearCalcFilter and checks whether its
                        // window is running. An aggregation target sets isYearCalcValue. Any other
                        // target leaves the type as None.
                        var accumulationWindowColumn = implicitWindowColumn.Target as AccumulationValue;
                        if (accumulationWindowColumn != null)
                        {
                            isYearCalcFilter = true;
                            isMovingCalcValue = IsRunningCalcValue(accumulationWindowColumn);
                        }
                        else if (implicitWindowColumn.Target is AggregationValue)
                            isYearCalcValue = true;

                        var calcValueTypeTmp = CalcValueType.None;
                        var ordinaryColumnTmp = string.Empty;
                        var tmp = string.Empty;
                        // Only window columns divided over all rows produce a column here.
                        if (implicitWindowColumn.Type == DivideTypeEnum.AllRows)
                        {
                            if (isYearCalcValue)
                            {
                                calcValueTypeTmp = CalcValueType.AggregationValue_Partition;
                            }
                            else if (isYearCalcFilter)
                            {
                                if (isMovingCalcValue)
                                {
                                    calcValueTypeTmp = CalcValueType.AccumulationValue_Running_Partition;
                                }
                                else
                                {
                                    calcValueTypeTmp = CalcValueType.AccumulationValue_Moving_Partition;
                                    ordinaryColumnTmp = (implicitWindowColumn.CheckNullExpr as Item).QuotedAlias ?? "";
                                    // For a bounded window the CASE also yields NULL whenever the
                                    // null-check column differs from CheckNullNumber, by prefixing
                                    // that test joined with OR.
                                    tmp = $"{ordinaryColumnTmp} <> {implicitWindowColumn.CheckNullNumber} OR";
                                }
                            }

                            var relatedInfo = _complexHelper.GetCalcValueRelatedInfo(implicitWindowColumn.Target);
                            string tmp1 = $"CAST({(implicitWindowColumn.SumExpr as WindowItem).QuotedAlias} AS DOUBLE)";
                            var tmp2 = (implicitWindowColumn.CountExpr as WindowItem).QuotedAlias ?? "";
                            // Example: sum 10 and count 4 give 2.5; the cast to DOUBLE stops the
                            // division from being truncated as integers. Count 0 gives NULL
                            // instead of dividing by zero.
                            var tmp3 = $"CASE WHEN {tmp} {tmp2} = 0 THEN NULL ELSE {tmp1} / {tmp2} END";

                            query.SelectItems.Add(new Item()
                            {
                                RelatedInfo = relatedInfo,
                                CalcValueType = calcValueTypeTmp,
                                QuotedExpr = tmp3,
                                QuotedAlias = Quote($"{implicitWindowColumn.Target.Value.Column.ColumnId}_{implicitWindowColumn.Target.Value.AggregationType}_{implicitWindowColumn.Target.Type}{new System.Random().Next()}")
                            });
                        }
                    }
                }

                // The new step reads from the clause just registered by
                // AppendCalcFieldsOnContextTable.
                query.From = new Item()
                {
                    QuotedExpr = with.Alias ?? ""
                };

                var type = afterFilter ? BusinessType.ContextCalcField_After_AVG : BusinessType.ContextCalcField_Before_AVG;
                AddWithClause(query, type);
            }
        }

        /// <summary>
        /// Joins every JoinCalcValues subquery registered for this phase; the list is passed on
        /// even when empty.
        /// </summary>
        private void JoinAllCalcFields(bool afterFilter)
        {
            var type = afterFilter ? BusinessType.ContextCalcField_After_JoinCalcValues : BusinessType.ContextCalcField_Before_JoinCalcValues;
            var calcfieldTables = _management.WithSubqueries.Where(subQuery => subQuery.Type.BusinessType == type).ToList();
            JoinAllCalcFieldsProcess(calcfieldTables, afterFilter);
        }

        /// <summary>
        /// Uses the same selection as the pipeline's check: all-rows accumulations that exclude the
        /// current row in this phase. Each one gets its own partition step. It reads
        /// _model.CalcValues without a null check, which the pipeline guarantees by calling it only
        /// after finding such values.
        /// </summary>
        private void CreateUnionAppendPartitionMovingCalcValue(bool afterFilter, string moving, AggregationValueType valueType)
        {
            var values = _model.CalcValues.Where(x => x.Type == CalculationTypeEnum.Accumulation).Select(x => x as AccumulationValue)
                .Where(x => x.DivideBy.Type == DivideTypeEnum.AllRows)
                .Where(x => ConsiderIsExcludingMovingCalcValue(x, afterFilter)).ToList();
            foreach (var value in values)
            {
                // The null check skips entries whose as-cast to AccumulationValue failed.
                if (value != null)
                    ProcessPartitionExcludingMovingCalcValue(value, afterFilter, moving, valueType);
            }
        }
        #endregion
    }
}
