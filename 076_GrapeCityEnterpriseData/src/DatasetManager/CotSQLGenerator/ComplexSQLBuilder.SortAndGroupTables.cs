/*
 * Builds the SELECT query nodes behind two kinds of intermediate tables: per-dimension sort tables
 * and per-calc-value group tables. Sort tables read from a WITH subquery already held in
 * _management, picked by business type: Extened when there is no sort, Filter for sort-by-value,
 * and Context for the other orderings. Group tables are added as new WITH clauses through
 * AddWithClause. For each qualifying calc value, CreateGroupTables first adds a context table, and
 * the value table is then built from that clause. An optional average-of-averages table is built
 * last from the value table. Because later steps look up earlier clauses by business type or take
 * them as input, the order in which tables are created matters.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    internal partial class ComplexSQLBuilder
    {
        /// <summary>
        /// Makes a sort table with no ORDER BY: one row per distinct converted dimension value,
        /// read from the first Extened subquery, which must already be registered.
        /// </summary>
        private SQLSelectQuery CreateSortTableNoSortCase(Dimension dimension)
        {
            SQLSelectQuery result = new SQLSelectQuery();
            SQLWithSubqueryClause sourceClause = _management.WithSubqueries.Where((SQLWithSubqueryClause x) => x.Type.BusinessType == BusinessType.Extened).FirstOrDefault();
            (string, string) columnTuple = _complexHelper.ConvertSubColumnType(dimension.Column.ColumnId, dimension.Column.SubColumnType, dimension.Column.TimezoneOffset, out var quotedColumnName, out var columnAlias, _extensionInfo);
            // Item1 of the tuple is the converted expression and Item2 its alias, while the out
            // values hold the quoted forms. DISTINCT goes on both the plain and the quoted
            // expression, so whichever one is rendered removes duplicate values.
            string expr = "DISTINCT " + columnTuple.Item1;
            string quotedExpr = "DISTINCT " + quotedColumnName;
            result.SelectItems.Add(new Item
            {
                DimensionType = DimensionType.Sort,
                Expr = expr,
                QuotedExpr = quotedExpr,
                Alias = columnTuple.Item2,
                QuotedAlias = columnAlias
            });
            // The source is referenced only by its WITH alias, so the outer query must emit the
            // Extened clause before this select.
            result.From = new Item
            {
                QuotedExpr = sourceClause.Alias
            };
            return result;
        }

        /// <summary>
        /// Makes a sort table that orders dimension values by an aggregate read from the Filter
        /// subquery. Count is handled with DISTINCT plus a windowed aggregate. Every other
        /// aggregation uses GROUP BY. In both branches the aggregate is the second select column,
        /// which the ORDER BY reaches by position.
        /// </summary>
        private SQLSelectQuery CreateSortTableSortByValueCase(Dimension dimension)
        {
            // The `as` cast assumes the caller only sends dimensions whose OrderBy is an
            // OrderByValue. Any other type would give null here.
            OrderByValue orderByValue = dimension.OrderBy as OrderByValue;
            SQLSelectQuery result = new SQLSelectQuery();
            SQLWithSubqueryClause sourceClause = _management.WithSubqueries.Where((SQLWithSubqueryClause x) => x.Type.BusinessType == BusinessType.Filter).FirstOrDefault();
            // The enum name is written verbatim into the ORDER BY text, so its member names must
            // be valid SQL sort directions.
            string order = orderByValue.Order.ToString();
            // For Count, each distinct dimension value gets its count from a window over its own
            // partition. The aggregate therefore sits beside DISTINCT without a GROUP BY.
            if (orderByValue.Value.AggregationType == AggregationMethodEnum.Count)
            {
                (string, string) columnTuple = _complexHelper.ConvertSubColumnType(dimension.Column.ColumnId, dimension.Column.SubColumnType, dimension.Column.TimezoneOffset, out var quotedColumnName, out var columnAlias, _extensionInfo);
                string expr = "DISTINCT " + columnTuple.Item1;
                string quotedExpr = "DISTINCT " + quotedColumnName;
                result.SelectItems.Add(new Item
                {
                    DimensionType = DimensionType.Sort,
                    Expr = expr,
                    QuotedExpr = quotedExpr,
                    Alias = columnTuple.Item2,
                    QuotedAlias = columnAlias
                });
                // The function is parsed with AggregationValueType.Sort, so it is tagged as a sort
                // value and not as an output measure.
                WindowItem windowItem = new WindowItem();
                windowItem.AggregationValueType = AggregationValueType.Sort;
                windowItem.FunctionItem = _complexHelper.ParseAggregationFunctionColumn(orderByValue.Value, AggregationValueType.Sort, _extensionInfo);
                // The window partitions by the converted column expression, so each distinct dimension value
                // gets its aggregate alongside DISTINCT; for Count this avoids a GROUP BY.
                windowItem.Expr = $" {"OVER"}({"PARTITION BY"} {columnTuple.Item1}) ";
                // This is the quoted twin of the window clause above, and it partitions by the
                // quoted column name.
                windowItem.QuotedExpr = $" {"OVER"}({"PARTITION BY"} {quotedColumnName}) ";
                // The alias joins the measure column id and the aggregation type. For example,
                // column "Sales" with Count gives "Sales_Count".
                string windowAlias = windowItem.Alias = $"{orderByValue.Value.Column.ColumnId}_{orderByValue.Value.AggregationType}";
                windowItem.QuotedAlias = Quote(windowAlias);
                // The only item already selected is the dimension column. The window is therefore
                // dropped only when the dimension's alias happens to equal this generated alias.
                if (!result.SelectItems.Any((IItem x) => x.Alias.Equals(windowItem.Alias)))
                {
                    // For text columns, when the metadata supports sort columns, the function's
                    // quoted expression is pointed at the companion column named after the
                    // function expression plus "_sort".
                    if (NeedToUseChineseCharacterOrder(orderByValue.Value.Column))
                    {
                        windowItem.FunctionItem.QuotedExpr = Quote(windowItem.FunctionItem.Expr + "_sort");
                    }
                    result.SelectItems.Add(windowItem);
                }
            }
            else
            {
                (string, string) columnTuple = _complexHelper.ConvertSubColumnType(dimension.Column.ColumnId, dimension.Column.SubColumnType, dimension.Column.TimezoneOffset, out var quotedColumnName2, out var columnAlias2, _extensionInfo);
                // For other aggregations, the plain converted column is grouped and the aggregate
                // is computed per group. GROUP BY uses the quoted alias instead of the expression.
                result.SelectItems.Add(new Item
                {
                    DimensionType = DimensionType.Sort,
                    Expr = columnTuple.Item1,
                    QuotedExpr = quotedColumnName2,
                    Alias = columnTuple.Item2,
                    QuotedAlias = columnAlias2
                });
                result.SelectItems.Add(_complexHelper.ParseAggregationFunctionColumn(orderByValue.Value, AggregationValueType.Sort, _extensionInfo));
                result.GroupByList.Add(new Item
                {
                    DimensionType = DimensionType.GroupBy,
                    QuotedExpr = columnAlias2
                });
            }
            result.From = new Item
            {
                QuotedExpr = sourceClause.Alias
            };
            // "2" is positional and means the second select item, which is the aggregate or window
            // value. A descending order yields something like "2 Desc".
            result.OrderByList.Add(new OrderItem
            {
                SqlExpr = $"2 {order}"
            });
            return result;
        }

        /// <summary>
        /// Makes a sort table from the Context subquery for Auto, Manual and Value orderings.
        /// Distinct values come from GROUP BY on the column alias. Auto and Value only supply a
        /// direction. Manual builds a CASE expression that maps each listed value to its position
        /// in the list.
        /// </summary>
        private SQLSelectQuery CreateSortTableOtherCase(Dimension dimension)
        {
            SQLSelectQuery result = new SQLSelectQuery();
            SQLWithSubqueryClause sourceClause = _management.WithSubqueries.Where((SQLWithSubqueryClause x) => x.Type.BusinessType == BusinessType.Context).FirstOrDefault();
            string orderExpr = string.Empty;
            switch (dimension.OrderBy.Type)
            {
                case OrderByTypeEnum.Auto:
                    // Only the direction is taken here. The column it applies to is chosen after
                    // the switch.
                    orderExpr = (dimension.OrderBy as OrderByAuto).Order.ToString();
                    break;
            case OrderByTypeEnum.Manual:
                    {
                        OrderByManual orderByManual = dimension.OrderBy as OrderByManual;
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append(" (CASE ");
                        // Only the alias is kept, because the CASE is evaluated against the
                        // Context subquery, where the column is exposed under its alias.
                        _complexHelper.ConvertSubColumnType(dimension.Column.ColumnId, dimension.Column.SubColumnType, dimension.Column.TimezoneOffset, out var _, out var columnAlias, _extensionInfo);
                        ColumnLogicalDataType cotColumnLogicalDataType = _commomHelper.GetCotColumnLogicalDataType(dimension.Column.ColumnId);
                        string caseColumn = columnAlias;
                        // Date and time columns without a sub-column are normalised before
                        // comparison. Sub-column values such as date parts are left as they are.
                        if (dimension.Column.SubColumnType == SubColumnTypeEnum.None)
                        {
                            if (cotColumnLogicalDataType == ColumnLogicalDataType.DateTime)
                            {
                                // The '-1-1-1' timestamp is turned into NULL first. The value then
                                // goes to a string and back with a format that has no fractional
                                // seconds, so it is compared at whole-second precision.
                                string converted = $" case when {columnAlias} = timestamp '-1-1-1' then null else {columnAlias} end ";
                                caseColumn = $"{"sys.str_to_timestamp"}({"sys.timestamp_to_str"}({converted}, '{"%Y-%m-%dT%H:%M:%S"}'), '{"%Y-%m-%dT%H:%M:%S"}')";

                            }
                            else if (cotColumnLogicalDataType == ColumnLogicalDataType.Date)
                            {
                                // This is the date counterpart of the timestamp handling above,
                                // using the same null mapping and a string round trip.
                                string converted2 = $" case when {columnAlias} = date '-1-1-1' then null else {columnAlias} end ";
                                caseColumn = $"{"sys.str_to_date"}({"sys.date_to_str"}({converted2}, '{"%Y-%m-%dT%H:%M:%S"}'), '{"%Y-%m-%dT%H:%M:%S"}')";
                            }
                        }
                        object[] manual = orderByManual.Manual;
                        // index is declared outside the loop so that, after the loop, it equals
                        // manual.Length and can serve as the ELSE rank. For example, manual
                        // ["B","A"] gives WHEN col = 'B' THEN 0 WHEN col = 'A' THEN 1 ELSE 2, so
                        // unlisted values sort last.
                        int index = 0;
                        for (index = 0; index < manual.Length; index++)
                        {
                            stringBuilder.Append(" WHEN ");
                            stringBuilder.Append(caseColumn);
                            object value = manual[index];
                            string comparison = " = ";
                            string literal = string.Empty;
                            // Text and Number columns store nulls as a marker value, so the marker
                            // is compared with "=". Every other type is matched with "IS NULL".
                            if (value == DBNull.Value || value == null)
                            {
                                string nullMarkerTextValue = LogicalDataTypeExtensions.GetNullMarkerTextValue(cotColumnLogicalDataType);
                                if (cotColumnLogicalDataType == ColumnLogicalDataType.Text || cotColumnLogicalDataType == ColumnLogicalDataType.Number)
                                {
                                    // The marker text is inserted without added quotes, so it must
                                    // already be a valid SQL literal for the column.
                                    literal = " " + nullMarkerTextValue + " ";
                                }
                                else
                                {
                                    comparison = " IS ";
                                    literal = " NULL ";
                                }
                            }
                            else
                            {
                                switch (cotColumnLogicalDataType)
                                {
                                    case ColumnLogicalDataType.Number:
                                        // Numbers are written as bare literals when they parse,
                                        // and as a quoted escaped string otherwise. See
                                        // FormatManualOrderNumberLiteral.
                                        literal = FormatManualOrderNumberLiteral(value);
                                        break;
                                    case ColumnLogicalDataType.Boolean:
                                        // Only a case-insensitive "true" maps to 1. Every other
                                        // value, such as "yes" or "1", maps to 0.
                                        value = (value.ToString().Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0);
                                        literal = $" {value} ";
                                        break;
                                    case ColumnLogicalDataType.DateTime:
                                        // Literals become timestamp literals only for whole
                                        // DateTime columns, taken either from a real DateTime or
                                        // from a string that DateTime.TryParse accepts. Sub-column
                                        // values and unparsable strings go through the numeric
                                        // formatter instead.
                                        if (dimension.Column.SubColumnType == SubColumnTypeEnum.None && value is DateTime dateTimeValue)
                                        {
                                            literal = ConvertToMySqlTimestampWithFormat(dateTimeValue);
                                        }
                                        else if (dimension.Column.SubColumnType == SubColumnTypeEnum.None && DateTime.TryParse(value.ToString(), out var parsedDateTime))
                                        {
                                            literal = ConvertToMySqlTimestampWithFormat(parsedDateTime);
                                        }
                                        else
                                        {
                                            literal = FormatManualOrderNumberLiteral(value);
                                        }
                                        break;
                                    case ColumnLogicalDataType.Date:
                                        // This mirrors the DateTime case, using date literals.
                                        if (dimension.Column.SubColumnType == SubColumnTypeEnum.None && value is DateTime dateValue)
                                        {
                                            literal = ConvertToMySqlDateWithFormat(dateValue);
                                        }
                                        else if (dimension.Column.SubColumnType == SubColumnTypeEnum.None && DateTime.TryParse(value.ToString(), out var parsedDate))
                                        {
                                            literal = ConvertToMySqlDateWithFormat(parsedDate);
                                        }
                                        else
                                        {
                                            literal = FormatManualOrderNumberLiteral(value);
                                        }
                                        break;
                                    case ColumnLogicalDataType.Text:
                                        {
                                            bool isChange;
                                            // Text values are escaped by the shared helper and
                                            // wrapped in single quotes before they are placed in
                                            // the CASE.
                                            literal = " '" + _commomHelper.ReplaceEscapeCharacters(value.ToString(), isLikeClause: false, out isChange, ColumnLogicalDataType.Number) + "' ";
                                            break;
                                        }
                                    // Types not listed above, such as GUID-like or unknown types,
                                    // are treated as text.
                                    default:
                                        {
                                            bool isChange;
                                            literal = " '" + _commomHelper.ReplaceEscapeCharacters(value.ToString(), isLikeClause: false, out isChange, ColumnLogicalDataType.Number) + "' ";
                                            break;
                                        }
                                }
                            }
                            stringBuilder.Append($"{comparison} {literal}");
                            stringBuilder.Append(" THEN ");
                            stringBuilder.Append(index);
                        }
                        // After the loop, index equals the number of manual values. An empty
                        // manual list therefore gives "CASE ELSE 0 END", which puts every row at
                        // the same rank.
                        stringBuilder.Append(" ELSE ");
                        stringBuilder.Append(index);
                        // The ranks already follow the list order, so the direction is always ASC,
                        // whatever the user asked for.
                        stringBuilder.Append(" END) ASC ");
                        orderExpr = stringBuilder.ToString();
                        break;
                    }
                case OrderByTypeEnum.Value:
                    orderExpr = (dimension.OrderBy as OrderByValue).Order.ToString();
                    break;
                default:
                    // Any OrderBy type other than Auto, Manual or Value is rejected before the
                    // query is built.
                    throw Exceptions.OrderByTypeNotSupported();
            }
            (string, string) columnTuple = _complexHelper.ConvertSubColumnType(dimension.Column.ColumnId, dimension.Column.SubColumnType, dimension.Column.TimezoneOffset, out var quotedColumnName, out var columnAlias2, _extensionInfo);
            // Expr and QuotedExpr are both the alias, because the Context subquery already exposes
            // the converted column under that name.
            result.SelectItems.Add(new Item
            {
                DimensionType = DimensionType.Sort,
                Expr = columnTuple.Item2,
                QuotedExpr = columnAlias2,
                Alias = columnTuple.Item2,
                QuotedAlias = columnAlias2
            });
            result.From = new Item
            {
                QuotedExpr = sourceClause.Alias
            };
            // Grouping by the alias makes the table hold one row per distinct value.
            result.GroupByList.Add(new Item
            {
                DimensionType = DimensionType.GroupBy,
                QuotedExpr = columnAlias2
            });
            // By default the ORDER BY uses position "1", which is the dimension column.
            string sortColumn = "1";
            // A text column with sort-column support is ordered by its companion column, ColumnId
            // plus "_sort". That column is also added to GROUP BY so it can be referenced in ORDER
            // BY on the grouped result.
            if (NeedToUseChineseCharacterOrder(dimension))
            {
                sortColumn = Quote(dimension.Column.ColumnId + "_sort");
                result.GroupByList.Add(new Item
                {
                    DimensionType = DimensionType.GroupBy,
                    QuotedExpr = sortColumn
                });
            }
            // The Manual CASE already holds both the ranking and ASC, so it is used alone. The
            // other orderings prefix the sort column, giving for example "1 Desc".
            string sqlExpr = (dimension.OrderBy.Type != OrderByTypeEnum.Manual) ? (sortColumn + " " + orderExpr) : orderExpr;
            result.OrderByList.Add(new OrderItem
            {
                SqlExpr = sqlExpr
            });
            return result;
        }

        /// <summary>
        /// Tries an invariant decimal first, then a finite double written in round-trip form, and
        /// otherwise falls back to a quoted escaped string. For example, "1e3" gives " 1000 ".
        /// "1e30" is too large for decimal, so it becomes " 1E+30 ". "NaN" is rejected by both
        /// numeric branches.
        /// </summary>
        private string FormatManualOrderNumberLiteral(object value)
        {
            // Convert.ToString turns a null value into an empty string. The ?? keeps text
            // non-null, so the parses below fail and the quoted branch is used.
            string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var decimalValue))
            {
                return " " + decimalValue.ToString(CultureInfo.InvariantCulture) + " ";
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var doubleValue) && !double.IsNaN(doubleValue) && !double.IsInfinity(doubleValue))
            {
                return " " + doubleValue.ToString("R", CultureInfo.InvariantCulture) + " ";
            }
            bool isChange;
            return " '" + _commomHelper.ReplaceEscapeCharacters(text, isLikeClause: false, out isChange, ColumnLogicalDataType.Number) + "' ";
        }

        /// <summary>
        /// Delegates to the Column overload for the dimension's column.
        /// </summary>
        private bool NeedToUseChineseCharacterOrder(Dimension dimension)
        {
            return NeedToUseChineseCharacterOrder(dimension.Column);
        }

        /// <summary>
        /// Returns true only if the metadata has a column with this id, that column is Text, and
        /// SupportSortColumns is true. An unknown column or a null SupportSortColumns gives false.
        /// </summary>
        private bool NeedToUseChineseCharacterOrder(Column column)
        {
            return _metaData.Columns.Where((ICotColumn x) => x.Name == column.ColumnId).FirstOrDefault()?.LogicalDataType == ColumnLogicalDataType.Text && _metaData.SupportSortColumns == true;
        }

        /// <summary>
        /// Runs once for each filter phase. It handles only non-Summary calc values whose
        /// CheckAfterFilterAndGroup result says they divide by group and whose after-filter flag
        /// matches this phase. It does nothing when the model has no calc values.
        /// </summary>
        private void CreateGroupTables(bool afterFilter = false)
        {
            if (_model.CalcValues == null)
            {
                return;
            }
            List<ICalcValue> calcValues = _model.CalcValues.Where((ICalcValue x) => x.Type != CalculationTypeEnum.Summary).ToList();
            foreach (ICalcValue calcValue in calcValues)
            {
                (bool, bool) check = CheckAfterFilterAndGroup(calcValue);
                bool isAfterFilter = check.Item1;
                bool isGroup = check.Item2;
                if (isAfterFilter == afterFilter && isGroup)
                {
                    // The excluding-moving check is made before any tables are added, so that the
                    // ConsiderIsExcludingMovingCalcValue check sees the state as it was before
                    // this calc value's context table existed.
                    bool isExcludingMoving = calcValue.Type == CalculationTypeEnum.Accumulation && calcValue is AccumulationValue value && ConsiderIsExcludingMovingCalcValue(value, afterFilter);
                    CreateGroupContextTable(calcValue, afterFilter, out var sqlWith);
                    if (isExcludingMoving)
                    {
                        // The excluding-moving path builds its own tables from the context clause.
                        // It skips both the normal value table and the average-of-averages step.
                        ProcessGroupExcludingMovingCalcValue(sqlWith, calcValue, afterFilter);
                        continue;
                    }
                    // The value table takes the context clause as its input, so it must be created
                    // after CreateGroupContextTable.
                    CreateGroupValueTable(sqlWith, calcValue, afterFilter, out var valueWith);
                    HandleGroupValueTableAvgOnAvgCase(calcValue, valueWith, afterFilter);
                }
            }
        }

        /// <summary>
        /// Builds the grouped context query and registers it as a WITH clause whose business type
        /// depends on the filter phase. The new clause is returned through sqlWith.
        /// </summary>
        private void CreateGroupContextTable(ICalcValue calcValue, bool afterFilter, out SQLWithSubqueryClause sqlWith)
        {
            SQLSelectQuery node = CreateGroupContextAggregationTableQuery(calcValue, afterFilter);
            BusinessType businessType = (afterFilter ? BusinessType.ContextAfterFilter : BusinessType.ContextBeforeFilter);
            AddWithClause(node, businessType, out sqlWith);
        }

        /// <summary>
        /// Builds the value query from the given context clause and registers it under the value
        /// business type for the current phase.
        /// </summary>
        private void CreateGroupValueTable(SQLWithSubqueryClause with, ICalcValue calcValue, bool afterFilter, out SQLWithSubqueryClause sqlWith)
        {
            SQLSelectQuery node = CreateGroupValueTableQuery(with, calcValue, afterFilter);
            BusinessType businessType = (afterFilter ? BusinessType.ValueAfterFilter : BusinessType.ValueBeforeFilter);
            AddWithClause(node, businessType, out sqlWith);
        }

        /// <summary>
        /// Scans the whole model, not one calc value. It is true if any Avg accumulation with
        /// AccumulationType None divides by the given type, or if any Avg aggregation whose options
        /// also average divides by that type.
        /// </summary>
        private bool HasAvgOnAvg(DivideTypeEnum type)
        {
            bool result = false;
            if (_model.CalcValues != null && _model.CalcValues.Any((ICalcValue x) => x.Value.AggregationType == ComputationalMethodEnum.Avg && x.Type == CalculationTypeEnum.Accumulation) && (from x in _model.CalcValues
                                                                                                                                                                        where x.Value.AggregationType == ComputationalMethodEnum.Avg && x.Type == CalculationTypeEnum.Accumulation
                                                                                                                                                                        select x as AccumulationValue).Any((AccumulationValue x) => x.Options.AccumulationType == AccumulationTypeEnum.None && x.DivideBy.Type == type))
            {
                result = true;
            }
            if (_model.CalcValues != null && _model.CalcValues.Any((ICalcValue x) => x.Value.AggregationType == ComputationalMethodEnum.Avg && x.Type == CalculationTypeEnum.Aggregation) && (from x in _model.CalcValues
                                                                                                                                                                         where x.Value.AggregationType == ComputationalMethodEnum.Avg && x.Type == CalculationTypeEnum.Aggregation
                                                                                                                                                                         select x as AggregationValue).Any((AggregationValue x) => x.Options.AggregationType == ComputationalMethodEnum.Avg && x.DivideBy.Type == type))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Because HasAvgOnAvg is model-wide, this can run for any group calc value. It finds the
        /// first implicit window column of Group type whose target has the same related info as
        /// calcValue. It then adds a table that copies the value table's columns and appends a
        /// NULL-safe average computed as sum divided by count.
        /// </summary>
        private void HandleGroupValueTableAvgOnAvgCase(ICalcValue calcValue, SQLWithSubqueryClause with, bool afterFilter)
        {
            if (!HasAvgOnAvg(DivideTypeEnum.Group))
            {
                return;
            }
            // isFirst limits each call to at most one average table, even when several implicit
            // columns match.
            bool isFirst = true;
            foreach (ImplicitColumn implicitWindowColumn in _management.ImplicitWindowColumns)
            {
                if (_complexHelper.GetCalcValueRelatedInfo(calcValue).Equals(_complexHelper.GetCalcValueRelatedInfo(implicitWindowColumn.Target)) && implicitWindowColumn.Type == DivideTypeEnum.Group && isFirst)
                {
                    isFirst = false;
                    bool isAccumulation = false;
                    bool isAggregation = false;
                    bool isRunning = false;
                    if (implicitWindowColumn.Target is AccumulationValue value)
                    {
                        isAccumulation = true;
                        isRunning = IsRunningCalcValue(value);
                    }
                    else if (implicitWindowColumn.Target is AggregationValue)
                    {
                        isAggregation = true;
                    }
                    CalcValueType type = CalcValueType.None;
                    string checkNullCondition = string.Empty;
                    if (isAggregation)
                    {
                        type = CalcValueType.AggregationValue_Group;
                    }
                    else if (isAccumulation)
                    {
                        if (isRunning)
                        {
                            type = CalcValueType.AccumulationValue_Running_Group;
                        }
                        else
                        {
                            type = CalcValueType.AccumulationValue_Moving_Group;
                            // Moving accumulations also return NULL when the check-null column
                            // differs from the expected CheckNullNumber. The trailing OR joins
                            // this condition to the zero-count test.
                            string checkNullAlias = (implicitWindowColumn.CheckNullExpr as Item).QuotedAlias ?? string.Empty;
                            checkNullCondition = $"{checkNullAlias} <> {implicitWindowColumn.CheckNullNumber} OR";
                        }
                    }
                    string relatedInfo = _complexHelper.GetCalcValueRelatedInfo(implicitWindowColumn.Target);
                    string calcValueRelatedInfo = _complexHelper.GetCalcValueRelatedInfo(calcValue);
                    if (!calcValueRelatedInfo.Equals(relatedInfo))
                    {
                        continue;
                    }
                    SQLSelectQuery query = new SQLSelectQuery();
                    SelectItemsAddRange(query, with.WithClasue.SelectItems, with.Alias, needAlias: true);
                    // The sum is cast to DOUBLE so the division is not done as integer division
                    // when the sum and the count are integral.
                    string sumExpr = $"{"CAST"}({(implicitWindowColumn.SumExpr as WindowItem).QuotedAlias} {"AS"} {"DOUBLE"})";
                    string countAlias = (implicitWindowColumn.CountExpr as WindowItem).QuotedAlias ?? string.Empty;
                    // With a moving check this gives "CASE WHEN chk <> 3 OR cnt = 0 THEN NULL ELSE
                    // CAST(sum AS DOUBLE) / cnt END". For other types the check is empty, so only
                    // a zero count produces NULL, which also avoids dividing by zero.
                    string caseExpr = $"CASE WHEN {checkNullCondition} {countAlias} = 0 THEN NULL ELSE {sumExpr} / {countAlias} END";
                    // A random non-negative integer is appended to the alias, so repeated tables
                    // for the same column, aggregation and type usually get different aliases.
                    query.SelectItems.Add(new Item
                    {
                        RelatedInfo = relatedInfo,
                        CalcValueType = type,
                        QuotedExpr = caseExpr,
                        QuotedAlias = Quote($"{implicitWindowColumn.Target.Value.Column.ColumnId}_{implicitWindowColumn.Target.Value.AggregationType}_{implicitWindowColumn.Target.Type}{new Random().Next()}")
                    });
                    query.From = new Item
                    {
                        QuotedExpr = with.Alias
                    };
                    // The business type tells later steps which phase the average table belongs
                    // to.
                    BusinessType businessType = (afterFilter ? BusinessType.ValueAfterFilterAndOnAvg : BusinessType.ValueBeforeFilterAndOnAvg);
                    AddWithClause(query, businessType);
                }
            }
        }

        /// <summary>
        /// Builds the grouped context query. It reads the Value subquery after filtering and the
        /// Dimension subquery before filtering. An identity value divided by group is grouped by
        /// its divide-by columns. Everything else is grouped by all model dimensions, and after
        /// filtering it also keeps a MAX of each order column. The calc value's own value columns
        /// are added last.
        /// </summary>
        private SQLSelectQuery CreateGroupContextAggregationTableQuery(ICalcValue calcValue, bool afterFilter)
        {
            Item orderItem = null;
            BusinessType type = (afterFilter ? BusinessType.Value : BusinessType.Dimension);
            SQLWithSubqueryClause sourceClause = _management.WithSubqueries.Where((SQLWithSubqueryClause subQuery) => subQuery.Type.BusinessType == type).FirstOrDefault();
            SQLSelectQuery query = new SQLSelectQuery();
            if (calcValue is IdentityValue identityValue && identityValue.DivideBy.Type == DivideTypeEnum.Group)
            {
                // When Columns is null, the lifted comparison with null is false, so the loop runs
                // zero times.
                for (int i = 0; i < identityValue.DivideBy.Columns?.Length; i++)
                {
                    Column column = identityValue.DivideBy.Columns[i];
                    (string, string) columnTuple = _complexHelper.ConvertSubColumnType(column.ColumnId, column.SubColumnType, column.TimezoneOffset, out var quotedColumnName, out var columnAlias, _extensionInfo);
                    query.SelectItems.Add(new Item
                    {
                        DimensionType = DimensionType.Dimension,
                        Expr = columnTuple.Item1,
                        QuotedExpr = quotedColumnName,
                        Alias = columnTuple.Item2,
                        QuotedAlias = columnAlias
                    });
                    query.GroupByList.Add(new Item
                    {
                        DimensionType = DimensionType.GroupBy,
                        QuotedExpr = columnAlias
                    });
                }
            }
            else
            {
                // When the model has no dimensions, the loop runs zero times. The query then has
                // no GROUP BY and aggregates the whole source.
                for (int j = 0; j < _model.Dimensions?.Length; j++)
                {
                    Column dimensionColumn = _model.Dimensions[j].Column;
                    (string, string) dimensionTuple = _complexHelper.ConvertSubColumnType(dimensionColumn.ColumnId, dimensionColumn.SubColumnType, dimensionColumn.TimezoneOffset, out var quotedColumnName2, out var columnAlias2, _extensionInfo);
                    query.SelectItems.Add(new Item
                    {
                        DimensionType = DimensionType.Dimension,
                        Expr = dimensionTuple.Item1,
                        QuotedExpr = quotedColumnName2,
                        Alias = dimensionTuple.Item2,
                        QuotedAlias = columnAlias2
                    });
                    query.GroupByList.Add(new Item
                    {
                        DimensionType = DimensionType.GroupBy,
                        QuotedExpr = columnAlias2
                    });
                }
                if (afterFilter && sourceClause != null)
                {
                    // Order items are the columns in the Value subquery that carry
                    // CalcValueType.Order.
                    List<IItem> orderItems = sourceClause.WithClasue.SelectItems.Where((IItem x) => x.CalcValueType == CalcValueType.Order).ToList();
                    foreach (IItem selectItem in orderItems)
                    {
                        if (selectItem != null && selectItem is Item it)
                        {
                            orderItem = it;
                            // MAX collapses each order column to one value per group so it can
                            // survive the GROUP BY. For example, an order item with alias "Rank"
                            // becomes "Rank_MAX". Each order item gets its own MAX column.
                            FunctionItem node = new FunctionItem
                            {
                                FunctionName = "MAX",
                                QuotedExpr = orderItem.QuotedAlias,
                                Alias = orderItem.Alias + "_MAX",
                                QuotedAlias = Quote(orderItem.Alias + "_MAX")
                            };
                            query.SelectItems.Add(node);
                        }
                    }
                }
            }
            // Value columns are added with DivideTypeEnum.Group, so they are computed within the
            // groups defined above.
            AddValueForCalcValue(calcValue, query, AggregationValueType.ValueForCalcValue, DivideTypeEnum.Group);
            query.From = new Item
            {
                QuotedExpr = sourceClause.Alias
            };
            return query;
        }
    }
}
