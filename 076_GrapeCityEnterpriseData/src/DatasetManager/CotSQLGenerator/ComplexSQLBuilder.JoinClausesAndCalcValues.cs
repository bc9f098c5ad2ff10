/*
 * Builds SQL text fragments for a composite query over named subquery tables. It makes the join
 * clauses between those tables and the window-function select items for percent, rank and
 * moving-accumulation calculated values. The join methods read each table's Dimension-typed select
 * items and choose a CROSS JOIN, an INNER JOIN on shared aliases, or, when the left table is a
 * filter table, an INNER JOIN on the model's dimension columns. Each ProcessCalcValue overload
 * returns null unless the value's AfterCalcFilter flag and DivideBy type match the requested pass,
 * so a caller can try every value in every pass and keep only the non-null results. Moving values
 * whose frames exclude rows, and average-of-average values, write into shared state: new WITH
 * clauses through AddWithClause, or entries in _management.ImplicitWindowColumns.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Constants;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    internal partial class ComplexSQLBuilder
    {
        /// <summary>
        /// If it is group, then only left-hand columns exist in the right table will be added as join condition.
        /// </summary>
        private string GetJoinClasue(SQLWithSubqueryClause leftTable, SQLWithSubqueryClause rightTable, bool isGroupTableJoin = false)
        {
            var sb = new StringBuilder();
            // Only Dimension-typed select items can become join keys; measures and other item
            // kinds are ignored on both sides.
            var leftColumns = leftTable.WithClasue.SelectItems.Where(x => x.DimensionType == DimensionType.Dimension).ToList();
            var rightColumns = rightTable.WithClasue.SelectItems.Where(x => x.DimensionType == DimensionType.Dimension).ToList();
            // A left table with no dimensions is cross joined, except a filter table, which is
            // always joined on the model dimensions whatever its own select items are.
            var isCross = leftColumns.Count == 0 && leftTable.Type.BusinessType != BusinessType.Filter;


            if (isGroupTableJoin)
            {
                // In a group join, a right table with no dimensions forces a cross join even when
                // the left table has dimensions.
                if (rightColumns.Count == 0)
                {
                    isCross = true;
                }
                else
                {
                    // Every right dimension alias must also be a left dimension alias. For
                    // example, right [Region] with left [Region, Year] passes, while right [City]
                    // with the same left table throws.
                    var allFound = rightColumns.All(dimension => leftColumns.Any(col => col.Alias.Equals(dimension.Alias)));
                    if (!allFound)
                    {
                        throw Exceptions.ModelException();
                    }
                }
            }
            var joinTableAlias = rightTable.Alias;

            if (isCross)
            {
                //cross join;
                sb.Append($" CROSS JOIN {rightTable.Alias} ");
            }
            else if (leftTable.Type.BusinessType == BusinessType.Filter)
            {
                //from filter join as inner join
                var dimensionColumns = _model.Dimensions.Select(x => x.Column).ToList();
                // Filter-table branch: one equality is built per model dimension, not per select
                // item of either table.
                sb.Append($" INNER JOIN {(joinTableAlias)} ON (");
                var temp = new List<string>();
                foreach (var col in dimensionColumns)
                {
                    // ConvertSubColumnType returns the left-side expression and, through v2, the
                    // column name to compare on the joined table.
                    var text = _complexHelper.ConvertSubColumnType(col.ColumnId, col.SubColumnType, leftTable.Alias, out var v2);
                    if (col.SubColumnType == SubColumnTypeEnum.Raw)
                    {
                        // For Raw sub-columns the returned text is a bare column name, so it is
                        // qualified with the left alias here; other sub-column types are used as
                        // returned.
                        text = leftTable.Alias + "." + text;
                    }
                    var cond = $"{(text)} = {(rightTable.Alias)}.{(v2)}";
                    temp.Add(cond);
                }
                sb.Append($"{string.Join(" AND ", temp)}");
                sb.Append(") ");
            }
            else
            {
                sb.Append($" INNER JOIN {(joinTableAlias)} ON (");
                // In a group join the right dimensions are already known to be a subset of the
                // left ones, so they serve directly as keys; otherwise the left dimensions are
                // used.
                var joinColumns = isGroupTableJoin ? rightColumns : leftColumns;
                //Join condition on any non-metric columns;
                var columns = joinColumns.Where(x => x.DimensionType == DimensionType.Dimension).Where(
                    x => rightTable.WithClasue.SelectItems.Any(y => y.Alias.Equals(x.Alias))).ToList();
                // Keys are kept only when the alias also appears on the right. For example, left
                // [Region, Year] and right [Region] give "L.Region = R.Region" with both aliases
                // quoted.
                var clauses = columns
                    .Select(column => $"{leftTable.Alias}.{Quote(column.Alias)} = {rightTable.Alias}.{Quote(column.Alias)} ").ToList();
                sb.Append($"{string.Join(" AND ", clauses)}");
                sb.Append(") ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Left-joins the context table to another table on its Offset-typed columns, so context
        /// rows without a match are kept. When the model has no dimensions it emits a CROSS JOIN
        /// instead.
        /// </summary>
        private string GetLeftJoinClasue(SQLWithSubqueryClause contextTable, SQLWithSubqueryClause joinTable)
        {
            var sb = new StringBuilder();
            if (_model.Dimensions.Length == 0)
            {
                var joinTableAlias = joinTable.Alias;
                sb.Append($" CROSS JOIN {joinTableAlias} ");
            }
            else
            {
                var joinTableAlias = joinTable.Alias;
                sb.Append($" LEFT JOIN {joinTableAlias} ON (");


                // Only Offset-typed items of the joined table define the join. Its other select
                // items take no part.
                var rightColumns = joinTable.WithClasue.SelectItems.Where(x =>x.DimensionType == DimensionType.Offset).ToList();

                var clauses = new List<string>();
                foreach (var c in rightColumns)
                {
                    var rightColumnPart=c == null ? string.Empty : c.Alias;
                    // The context-side column is named by RelatedInfo when that is set, otherwise
                    // by the same alias as on the joined table.
                    var leftColumnPart = c == null ? string.Empty : c.RelatedInfo ?? c.Alias;
                    var clause = $" {contextTable.Alias}.{Quote(leftColumnPart)} = {joinTable.Alias}.{Quote(rightColumnPart)} ";
                    // Each equality is wrapped in parentheses and the list is joined with AND
                    // inside the ON (...) opened above.
                    clauses.Add("(" + clause + ")");
                }
                sb.Append(string.Join(" AND ", clauses));
                sb.Append(") ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Starts the FROM text with the context table's alias, then appends one join per table in
        /// joinTables. Every join is keyed against the context table and not against the table
        /// before it.
        /// </summary>
        private string InnerJoinForFirstTable(SQLWithSubqueryClause contextTable, List<SQLWithSubqueryClause> joinTables)
        {
            var sb = new StringBuilder();
            var leftColumns = contextTable.WithClasue.SelectItems.Where(x => x.DimensionType == DimensionType.Dimension).ToList();
            // The cross-join decision is made once from the context table, so it applies to every
            // table in joinTables alike.
            var isCross = leftColumns.Count == 0 && contextTable.Type.BusinessType != BusinessType.Filter;

            sb.Append(contextTable.Alias);
            foreach (var joinTable in joinTables)
            {
                var joinTableAlias = joinTable.Alias;
                if (isCross)
                {
                    //cross join;
                    sb.Append($" CROSS JOIN {joinTable.Alias} ");
                }
                else if (contextTable.Type.BusinessType == BusinessType.Filter) {
                    //from filter join as inner join;
                    var dimensionColumns = _model.Dimensions.Select(x => x.Column).ToList();
                    sb.Append($" INNER JOIN {(joinTableAlias)} ON (");
                    var temp = new List<string>();
                    foreach (var col in dimensionColumns) { 
                        // Here v1 is used as returned for every sub-column type and each condition
                        // is parenthesized.
                        var v1 = _complexHelper.ConvertSubColumnType(col.ColumnId, col.SubColumnType, contextTable.Alias, out var v2);
                        temp.Add($"({v1} = {joinTable.Alias}.{v2} )");
                    }
                    sb.Append($"{string.Join(" AND ", temp)}");
                    sb.Append(") ");
                }
                else
                {
                    sb.Append($" INNER JOIN {(joinTableAlias)} ON (");

                    //Join condition on any non-metric columns;
                    sb.Append($"{string.Join(" AND ", leftColumns.Where(x => x.DimensionType == DimensionType.Dimension).Where(x => joinTable.WithClasue.SelectItems.Any(y => y.Alias.Equals(x.Alias))).Select(column => $"({contextTable.Alias}.{Quote(column.Alias)} = {joinTable.Alias}.{Quote(column.Alias)})").ToList())}");

                    sb.Append(") ");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a percent-of-total item: the value divided by the SUM of the value over its
        /// partition. It returns null when the value belongs to a different filter pass or divide
        /// type.
        /// </summary>
        private IItem? ProcessCalcValue(PercentValue calcValue, bool afterFilter, DivideTypeEnum type, string? ohterName = null)
        {
            if (calcValue.Options.AfterCalcFilter != afterFilter || calcValue.DivideBy.Type != type) return null;
            var c = _complexHelper.ParseAggregationFunctionColumn(calcValue.Value, AggregationValueType.Inner, _extensionInfo);
            // When a name is passed in, it replaces the aggregated column's own alias as the value
            // being summed and divided.
            var qAlias = Quote(ohterName ?? c.QuotedAlias);
            var alias = _complexHelper.ParseAggregationFunctionColumn(calcValue.Value, AggregationValueType.Inner, _extensionInfo).Alias;
            var over = string.Empty;
            // Specific division partitions by the DivideBy columns. Grand leaves OVER() empty, so
            // the total covers all rows of the result.
            if (calcValue.DivideBy.Type == DivideTypeEnum.Specific)
            {
                var dirs = string.Join(" , ",
                    calcValue.DivideBy.Columns.Select(x =>
                    {
                        _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset,
                            out var _, out var text, _extensionInfo);
                        return text;
                    }).ToList());
                over = string.IsNullOrEmpty(dirs) ? over : "PARTITION BY " + dirs;
            }
            // The alias combines the unquoted column alias, the calc-value type and a random
            // integer, so two percent values on the same column are unlikely to share an alias.
            var calcValueAlias = $"{alias}_{calcValue.Type}{new Random().Next()}";
            // Grand division is tagged as percent of the column total, and any other division as
            // percent of the row total.
            var type1 = type == DivideTypeEnum.Grand ? CalcValueType.PercentTotalColumns : CalcValueType.PercentTotalRows;
            string sum1;
            if (calcValue.Value.AggregationType == ComputationalMethodEnum.DistinctCount)
            {
                sum1 = $" {Constants.AggregationFunctionSum}({qAlias})";
            }
            else
            {
                sum1 = $" {Constants.AggregationFunctionSum}({qAlias})";
            }
            // The numerator is cast to the double type, so the division gives a fraction rather
            // than an integer quotient.
            var cast = $"{Constants.AggregationFunctionCast}({qAlias} {Constants.KeywordAs} {Constants.DoubleDataType})";
            var exprOver = $"{sum1} {Constants.KeywordOver}({over})";
            // Example: the values 2, 3 and 5 in one partition sum to 10 and give 0.2, 0.3 and 0.5.
            // A zero partition sum gives NULL, so no division by zero occurs.
            return new ComplexItem()
            {
                DimensionType = DimensionType.ComplexField,
                CalcValueType = type1,
                QuotedExpr =  $"CASE WHEN {exprOver} = 0 THEN NULL ELSE {cast} / {exprOver} END",
                Alias = calcValueAlias,
                QuotedAlias = Quote(calcValueAlias)
            };
        }

        /// <summary>
        /// Maps the duplicate-handling option to the window function name emitted in SQL. Any
        /// option outside the four listed throws.
        /// </summary>
        private string ConvertTreatDuplicateAsToString(TreatDuplicateAsEnum treatDuplicateAsType)
        {
            switch (treatDuplicateAsType)
            {
                case TreatDuplicateAsEnum.Competition:
                    return "RANK";
                case TreatDuplicateAsEnum.Count:
                    return "COUNT";
                case TreatDuplicateAsEnum.DenseRank:
                    return "DENSE_RANK";
                case TreatDuplicateAsEnum.RowNumber:
                    return "ROW_NUMBER";
                default:
                    throw Exceptions.TreatDuplicateAsNotSupported();
            }
        }
        /// <summary>
        /// Builds a rank item over the aggregated value, ordered in the direction given by
        /// Options.Order and optionally partitioned by the DivideBy columns. With UsePercentage it
        /// returns a percent-rank expression instead of a plain window item.
        /// </summary>
        private IItem? ProcessCalcValue(RankValue calcValue, bool afterFilter, DivideTypeEnum type, string? filter = null, string? ohterName = null)
        {
            if (calcValue.Options.AfterCalcFilter != afterFilter || calcValue.DivideBy.Type != type) return null;
            var c = _complexHelper.ParseAggregationFunctionColumn(calcValue.Value, AggregationValueType.Inner, _extensionInfo);
            var alias = c.Alias;
            var qAlias = c.QuotedAlias;
            // A supplied name replaces the aggregated column as the ORDER BY key.
            var qNewAlias = ohterName == null ? qAlias : Quote(ohterName);
            var orderBy = $"{Constants.KeywordOrderBy} {qNewAlias} {calcValue.Options.Order}";
            var over = string.Empty;
            if (calcValue.DivideBy.Type == DivideTypeEnum.Specific)
            {
                var dirs = string.Join(" , ",
                    calcValue.DivideBy.Columns.Select(x =>
                    {
                        _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset,
                            out var _, out var text, _extensionInfo);
                        return text;
                    }).ToList());
                over = string.IsNullOrEmpty(dirs) ? over : "PARTITION BY " + dirs;
            }
            // The filter text is part of the alias, so a rank computed after filters gets a
            // different name from one on the same column without filters.
            var calcValueAlias = $"{alias}_{calcValue.Type}{filter}{new Random().Next()}";
            // The tag depends on two choices: whether a filter is given (plain rank or rank after
            // filters) and whether division is Grand (columns) or not (rows).
            var type1 = filter == null ? // Rank value
                (type == DivideTypeEnum.Grand ? CalcValueType.RankTotalColumns : CalcValueType.RankTotalRows) : // Rank value after filters
                (type == DivideTypeEnum.Grand ? CalcValueType.RankAfterFiltersTotalColumns : CalcValueType.RankAfterFiltersTotalRows);
            // In Count mode the function is COUNT(*) over RANGE UNBOUNDED PRECEDING, so each row
            // counts every row up to and including its ties. For example, ascending values 10, 20,
            // 20, 30 give 1, 3, 3, 4.
            var unboundedPreceding = calcValue.Options.TreatDuplicateAs == TreatDuplicateAsEnum.Count
                ? "RANGE UNBOUNDED PRECEDING"
                : string.Empty;
            var allColumns = calcValue.Options.TreatDuplicateAs == TreatDuplicateAsEnum.Count
                ? "*"
                : string.Empty;

            // The percent form is (rank - 1) / (rows in partition - 1). For example, rank 3 of 5
            // rows gives 2/4 = 0.5. A single-row partition has a denominator of 0 and yields NULL.
            if (calcValue.Options.UsePercentage)
            {
                var percentQuery = $"{Constants.AggregationFunctionCast}({ConvertTreatDuplicateAsToString(calcValue.Options.TreatDuplicateAs)}({allColumns}) {Constants.KeywordOver} ({over} {orderBy} {unboundedPreceding}) -1 {Constants.KeywordAs} {Constants.DoubleDataType})";
                var percentForAllQuery = $"(COUNT(*) OVER({over}) - 1)";
                return new ComplexItem()
                {
                    DimensionType = DimensionType.ComplexField,
                    CalcValueType = type1,
                    QuotedExpr = $"CASE WHEN {percentForAllQuery} = 0 THEN NULL ELSE {percentQuery} / {percentForAllQuery} END",
                    QuotedAlias = Quote(calcValueAlias),
                    Alias = calcValueAlias
                };
            }
            // Without a percentage, the function name and its argument text ("*" or empty) go into
            // FunctionItem, and the OVER(...) clause is kept separately in QuotedExpr.
            return new WindowItem()
            {
                CalcValueType = type1,
                FunctionItem = new FunctionItem()
                {
                    FunctionName = ConvertTreatDuplicateAsToString(calcValue.Options.TreatDuplicateAs),
                    QuotedExpr = allColumns
                },
                Alias = calcValueAlias,
                QuotedAlias = Quote(calcValueAlias),
                QuotedExpr = $" {Constants.KeywordOver}({over} {orderBy} {unboundedPreceding}) "
            };
        }

        /// <summary>
        /// Orders an accumulation window by the model dimensions that are not among the DivideBy
        /// columns, deduplicated and kept in model order. For example, dimensions Year and Month
        /// divided by Year give the single key "Month_ORDER" ASC, or "Month_ORDER_MAX" when
        /// needToAddGroupOrder is set.
        /// </summary>
        private List<string> GetAccumulationWindowFunctionOrderByList(AccumulationValue calcValue, bool needToAddGroupOrder = false)
        {
            var columnsName = calcValue.DivideBy.Columns.Select(x => _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out var _, out var _, _extensionInfo).Item2).ToList();
            var dif = _model.Dimensions.Select(x => _complexHelper.ConvertSubColumnType(x.Column.ColumnId, x.Column.SubColumnType, x.Column.TimezoneOffset, out var _, out var _, _extensionInfo).Item2).Except(columnsName).Distinct().ToList();
            var postfix = needToAddGroupOrder ? "_ORDER_MAX" : "_ORDER";
            return dif.Select(x => Quote(x + postfix) + " ASC").ToList();
        }

        /// <summary>
        /// Builds one numeric sort key from the same non-DivideBy dimensions. The list is reversed
        /// first, so in PorcessOrderList the last model dimension is unscaled and earlier ones are
        /// multiplied by the _ORDER_DST columns of the dimensions after them. It returns an empty
        /// string when no such dimension exists.
        /// </summary>
        private string GetAccumulationWindowFunctionOrderByFormula(AccumulationValue calcValue)
        {
            var columnsName = calcValue.DivideBy.Columns.Select(x => _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out var _, out var _, _extensionInfo).Item2).ToList();

            var columns = _model.Dimensions.Select(x => _complexHelper.ConvertSubColumnType(x.Column.ColumnId, x.Column.SubColumnType, x.Column.TimezoneOffset, out var _, out var _, _extensionInfo).Item2).Except(columnsName).Distinct().Select(x => (Quote(x + "_ORDER"), Quote(x + "_ORDER_DST"))).ToList();

            columns.Reverse();

            var orders = PorcessOrderList(columns);

            return string.IsNullOrEmpty(orders) ? string.Empty : $"{KeywordOrderBy} {orders} {KeywordAsc}";
        }

        /// <summary>
        /// Sums the order columns, scaling each one by the product of the columnPost values of all
        /// entries before it. For example, [(a,da),(b,db),(c,dc)] gives "a + b * da + c * da*db",
        /// and a single entry gives just "a".
        /// </summary>
        private string PorcessOrderList(List<(string column, string columnPost)> orderColumnNames)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < orderColumnNames.Count; i++)
            {
                if (i == 0)
                {
                    sb.Append($"{orderColumnNames[i].column}");
                }
                else
                {
                    sb.Append($" + ");
                    var extraColumns = new List<string>();
                    for (int j = 0; j < i; j++)
                    {
                        extraColumns.Add(orderColumnNames[j].columnPost ?? "");
                    }
                    sb.Append($"{orderColumnNames[i].column} * {string.Join("*", extraColumns)}");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Running values and moving values follow separate paths. Either path may return null, and
        /// so may a pass mismatch here.
        /// </summary>
        private List<IItem>? ProcessCalcValue(AccumulationValue calcValue, bool afterFilter, DivideTypeEnum type, SQLWithSubqueryClause table)
        {
            if (calcValue.Options.AfterCalcFilter != afterFilter || calcValue.DivideBy.Type != type) return null;
            if(IsRunningCalcValue(calcValue))
            {
                return ProcessRunningCalcValue(calcValue, Constants.Running, table);
            }
            else
            {
                return ProcessMovingCalcValue(calcValue, Constants.Moving, table);
            }
        }

        private List<IItem>? ProcessMovingCalcValue(AccumulationValue calcValue, string moving, SQLWithSubqueryClause table)
        {
            // Only frames that include the surrounding rows are built here; otherwise null tells
            // the caller to produce nothing for this value in this call.
            if (calcValue.Options.Include)
            {
                return ProcessMovingCalcValueInclude(calcValue, moving, table);
            }
            //exclude场景在外部做。
            return null;
        }

        private List<IItem> ProcessMovingCalcValueInclude(AccumulationValue calcValue, string moving, SQLWithSubqueryClause table)
        {
            // An average taken over averages is not turned into a single AVG window. It gets
            // separate sum, count and null-check window expressions built from the matching
            // implicit aggregation column.
            if (calcValue.Value.AggregationType == ComputationalMethodEnum.Average && calcValue.Options.AccumulationType == AccumulationTypeEnum.Average)
            {
                return ProcessMovingCalcValueIncludeAvgOnAvgCase(calcValue, moving);
            }
            return ProcessMovingCalcValueIncludeNormalCase(calcValue, moving, table);

        }

        private List<IItem> ProcessMovingCalcValueIncludeAvgOnAvgCase(AccumulationValue calcValue, string moving)
        {
            var newItems = new List<IItem>();
            // Finds the implicit aggregation column whose target has the same related info as this
            // calc value. That column supplies the inputs of the sum and count expressions.
            var target = _management.ImplicitAggregationColumns.Where(x => _complexHelper.GetCalcValueRelatedInfo(x.Target).Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue))).FirstOrDefault();
            // Example: Previous 2 and Next 1 give "ROWS BETWEEN 2 PRECEDING AND 1 FOLLOWING", a
            // frame of four rows.
            var windowOptions = $" ROWS {Constants.KeywordBetween} {calcValue.Options.Previous} {Constants.KeywordPreceding} {Constants.KeywordAnd} {calcValue.Options.Next} {Constants.KeywordFollowing}";
            var sumExpr = CreateSumExprForAvgOnAvg(calcValue, target, moving, true, windowOptions, false,false);
            var cntExpr = CreateCountExprForAvgOnAvg(calcValue, target, moving, true, windowOptions, false,false);
            var checkNullExpr = CreateCountExprForCheckNullAvgOnAvg(calcValue, target, moving, true, windowOptions, false,false);

            // The full frame size, Previous + current row + Next. The null check is compared
            // against it.
            var checkNullNumber = calcValue.Options.Previous + 1 + calcValue.Options.Next;

            // The three expressions are recorded in shared state under the target and divide type,
            // as well as returned as select items.
            _management.ImplicitWindowColumns.Add(new ImplicitColumn()
            {
                Type = calcValue.DivideBy.Type,
                Target = target.Target,
                SumExpr = sumExpr,
                CountExpr = cntExpr,
                CheckNullExpr = checkNullExpr,
                CheckNullNumber = checkNullNumber
            });
            newItems.Add(checkNullExpr);
            newItems.Add(sumExpr);
            newItems.Add(cntExpr);
            return newItems;
        }

        /// <summary>
        /// Builds a moving aggregate over the ValueForCalcValue column of the given table, using
        /// the ORDER BY list from the non-DivideBy dimensions and a ROWS frame of Previous/Next
        /// rows.
        /// </summary>
        private List<IItem> ProcessMovingCalcValueIncludeNormalCase(AccumulationValue calcValue, string moving, SQLWithSubqueryClause table)
        {
            // The table is expected to already contain a ValueForCalcValue item whose RelatedInfo
            // matches this calc value; its alias is the column that gets aggregated.
            var columnName = table.WithClasue.SelectItems.Where(x => x.AggregationValueType == AggregationValueType.ValueForCalcValue).
                     Where(x => x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue))).FirstOrDefault()!.Alias;

            var over = string.Empty;
            if (calcValue.DivideBy.Type == DivideTypeEnum.Specific)
            {
                var _dirs = string.Join(" , ",
                calcValue.DivideBy.Columns.Select(x => { _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out var _, out var text, _extensionInfo); return text; }).ToList());
                over = string.IsNullOrEmpty(_dirs) ? over : "PARTITION BY " + _dirs;
            }
            var orderBy = GetAccumulationWindowFunctionOrderByList(calcValue).Count > 0 ? "ORDER BY " + string.Join(" , ", GetAccumulationWindowFunctionOrderByList(calcValue)) : string.Empty;
            var windowOptions = $" ROWS {Constants.KeywordBetween} {calcValue.Options.Previous} {Constants.KeywordPreceding} {Constants.KeywordAnd} {calcValue.Options.Next} {Constants.KeywordFollowing}";
            // Moving values are tagged as sum items, by column total for Grand division and by row
            // total otherwise.
            var type1 = calcValue.DivideBy.Type == DivideTypeEnum.Grand ? CalcValueType.SumTotalColumns : CalcValueType.SumTotalRows;
            // The alias joins the source column, the calc-value type, the moving marker and a
            // random integer.
            var calcAlias = $"{columnName}_{calcValue.Type}_{moving}{new Random().Next()}";
            var checkNullNumber = calcValue.Options.Previous + 1 + calcValue.Options.Next;
            var accType = _complexHelper.ConvertAccumulationType(calcValue.Options.AccumulationType);

            var clunmQName = Quote(columnName);
            var overClause = $" {Constants.KeywordOver}({over} {orderBy} {windowOptions}) ";
            var cntOver = "COUNT(*) " + overClause;
            var valueOver = $"{accType}({clunmQName}) {overClause}";

            // The value is returned only when the window holds exactly Previous + 1 + Next rows,
            // so rows near a partition edge get NULL. For example, with Previous 1 and Next 1 the
            // first row sees 2 rows instead of 3.
            var calcValueSelectItem = new ComplexItem()
            {
                DimensionType = DimensionType.ComplexField,
                CalcValueType = type1,
                QuotedExpr = $"CASE WHEN {cntOver} = {checkNullNumber} THEN {valueOver} ELSE NULL END",
                QuotedAlias = Quote(calcAlias),
                Alias = calcAlias,
            };
            return new List<IItem>() { calcValueSelectItem };
        }

        /// <summary>
        /// Handles an excluding moving value for a partition in two steps. First it registers a
        /// WITH table built from the moving tables, then it derives a second table from it that
        /// holds the calc-value items.
        /// </summary>
        private void ProcessPartitionExcludingMovingCalcValue(AccumulationValue calcValue, bool afterFilter,
            string moving, AggregationValueType valueType)
        {
            //创建脱离moving的聚合表
            CreateExcludingMovingUnionTable(calcValue, afterFilter, moving, valueType, out var tempWith);
            //基于脱离原table的聚合表派生新聚合表添加项目。
            CreateAppendExcludingMovingCalcValueTable(tempWith.WithClasue, calcValue, afterFilter, tempWith);
        }

        /// <summary>
        /// The group variant passes the existing aggregation table in and marks both steps as
        /// group. Only accumulation values are accepted; any other calc value throws.
        /// </summary>
        private void ProcessGroupExcludingMovingCalcValue(SQLWithSubqueryClause aggregationTable, ICalcValue calcValue, bool afterFilter)
        {
            if (calcValue is AccumulationValue c)
            {
                CreateExcludingMovingUnionTable(c, afterFilter, Constants.Moving,
                    AggregationValueType.ValueForCalcValue, out var tempWith, aggregationTable, true);
                //创建一个新的joinSQLTable，里面包含脱离move，group数据的calcValuem table;
                CreateAppendExcludingMovingCalcValueTable(tempWith.WithClasue, c, afterFilter, tempWith, true);
            }
            else
            {
                throw Exceptions.AccumulationTypeNotSupported();
            }
        }

        /// <summary>
        /// Builds the moving table twice: first without excluding, rendered to SQL, then the
        /// excluding variant, which receives that SQL text. Only the second is registered, with the
        /// ExcludingMovingGroup or ExcludingMoving business type, and the created clause is handed
        /// back through outWith.
        /// </summary>
        private void CreateExcludingMovingUnionTable(AccumulationValue calcValue, bool afterFilter,
            string moving, AggregationValueType valueType, out SQLWithSubqueryClause outWith, SQLWithSubqueryClause aggregationTable = null, bool isGroup = false)
        {
            var originalSql =
                CreateMovingTable(calcValue, false, moving, valueType, isGroup, null, aggregationTable).ToSQL();
            var excludeMoving = CreateMovingTable(calcValue, true, moving, valueType, isGroup,
                originalSql, aggregationTable);
            AddWithClause(excludeMoving, isGroup ? BusinessType.ExcludingMovingGroup : BusinessType.ExcludingMoving, out var temp);
            outWith = temp;
        }

    }
}
