/*
 * Turns filter objects (exact values, hierarchical value trees, wildcard patterns and numeric or
 * date ranges) into SQL predicate text, using column metadata to choose how each value is
 * rendered. Exact filters on several columns are first built as a tree of WhereClauseAttribute
 * nodes by VisitTree and VisitChildren, merged into IN or OR groups by AggregateExpressions, and
 * then printed by VisitWhereClauseAttribute. Range and wildcard filters build their text directly.
 * Every path relies on GetCotColumnLogicalDataType, which reads the shared metadata, and on
 * ReplaceEscapeCharacters, FormatLiteral and Quote for literal and identifier escaping. Date
 * values pass through GetColumnQuotedName and ConvertUtcTimeToLocalTime, which shift them by the
 * column's timezone offset and map the '-1-1-1' literal to null.
 */
namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    using GrapeCity.Enterprise.AnalysisService.Facade;
    using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
    using System;
    using System.Globalization;
    using System.Text;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <summary>
    /// Holds no mutable state, so one instance can serve many calls for the same metadata and
    /// extension info.
    /// </summary>
    internal class CommomBuilderHelper
{
        /// <summary>
        /// Order matters: the backslash is replaced first, so the backslashes added for quotes are
        /// not doubled again. The % and _ entries escape with '/', which matches the ESCAPE '/'
        /// clause added to wildcard filters.
        /// </summary>
        private static readonly List<(string quote, string escapeCharacter)> EscapeCharaters = new List<(string quote, string escapeCharacter)>
        {
            new ("\\", "\\\\"),
            new ("'", "\\'"),
            new ("%", "/%"),
            new ("_", "/_"),
        };

        /// <summary>
        /// Column metadata used for every lookup of a logical type, matched by column name without
        /// regard to case.
        /// </summary>
        private readonly ICotMeta _metaData;

        /// <summary>
        /// Optional settings; only the week-type key is read here, and null is allowed.
        /// </summary>
        private readonly IReadOnlyDictionary<string, object> _extensionInfo;

        /// <summary>
        /// Both arguments are stored as given; extensionInfo may be null and is checked before use.
        /// </summary>
        public CommomBuilderHelper(ICotMeta metaData, IReadOnlyDictionary<string, object> extensionInfo)
        {
            _extensionInfo = extensionInfo;
            _metaData = metaData;
        }
        /// <summary>
        /// Builds a single comparison from only the first range item's value, for example "Active"
        /// = 1 for a Boolean column, or "Name" &lt;&gt; 'O\'Brien' when the filter excludes.
        /// </summary>
        public string ParseByExactFilter(Column columnFromModel, IItem column, FilterByExact filter, string offsetColumn = null)
        {
            var filterValues = filter.Range.Items;
            var exclude = filter.Exclude;

            var value = filterValues[0].Value;

            // An offset column is quoted, while the item's alias, or its expression when there is
            // no alias, is used as it stands.
            var columnName = offsetColumn == null ? string.IsNullOrEmpty(column.Alias) ? column.Expr : column.Alias : Quote(offsetColumn);
            var isNull = value == null;
            // A null value is compared with the column type's null-marker text instead of with SQL
            // NULL.
            var nullMakerTextValue = GetCotColumnLogicalDataType(columnFromModel.ColumnId).GetNullMarkerTextValue();
            var equalClause = exclude ? "<>" : "=";
            // Boolean values become 1 or 0 with no quotes; strings on String columns are escaped
            // and quoted; anything else is formatted by FormatLiteral.
            var replacedValue = isNull ? nullMakerTextValue : this.GetCotColumnLogicalDataType(columnFromModel.ColumnId) == ColumnLogicalDataType.Boolean
                ? this.ReplaceEscapeCharacters(value.ToString(), false, out var _, ColumnLogicalDataType.Boolean)
                : value is string && this.GetCotColumnLogicalDataType(columnFromModel.ColumnId) == ColumnLogicalDataType.String
                ? $"'{this.ReplaceEscapeCharacters(value.ToString(), false, out var _)}'"
                : this.FormatLiteral(value);

            return $"{columnName} {equalClause} {replacedValue}";
        }

        /// <summary>
        /// Multi-column exact filter: the range items form a tree in which depth n holds values for
        /// columns[n]. The tree is expanded into per-path AND rows.
        /// </summary>
        public string ParseByExactFilter(Column[] columns, FilterByExact filter, string offsetColumn = null)
        {
            var filterValues = filter.Range.Items;
            var exclude = filter.Exclude;

            return VisitTree(filterValues, columns, exclude, offsetColumn);
        }

        /// <summary>
        /// Column ids are quoted, for example Name becomes "Name".
        /// </summary>
        public string ParseWildcardFilter(Column column, FilterByWildcard filter)
        {
            var name = Quote(column.ColumnId);

            return GetWildcardFilterClause(name, filter);
        }

        /// <summary>
        /// Unlike the exact-filter overload, the alias or expression is passed through Quote here.
        /// </summary>
        public string ParseWildcardFilter(IItem column, FilterByWildcard filter)
        {
            var name = Quote(string.IsNullOrEmpty(column.Alias) ? column.Expr : column.Alias);

            return GetWildcardFilterClause(name, filter);
        }

        /// <summary>
        /// Example: Contains, not case sensitive, not excluded, pattern a_b gives  "Name" ILIKE
        /// '%a/_b%' ESCAPE '/' .
        /// </summary>
        private string GetWildcardFilterClause(string name, FilterByWildcard filter)
        {
            // ILIKE is used for matches that ignore case, LIKE for case-sensitive ones.
            var logicalClause = filter.Range.CaseSensitive ? "LIKE" : "ILIKE";

            logicalClause = filter.Exclude ? $" NOT {logicalClause} " : logicalClause;

            // The LIKE mode escapes % and _ with '/', so the user's pattern matches them
            // literally. needEscape is true only when one of them occurs.
            var pattern = this.ReplaceEscapeCharacters(filter.Range.Pattern, true, out var needEscape);

            var escapeClause = needEscape ? $"ESCAPE '/'" : string.Empty;

            // Only the four wildcard kinds are handled; any other filter type throws.
            switch (filter.Type)
            {
                case FilterByTypeEnum.StartsWith:
                    return $" {name} {logicalClause} '{pattern}%' {escapeClause} ";
                case FilterByTypeEnum.EndsWith:
                    return $" {name} {logicalClause} '%{pattern}' {escapeClause} ";
                case FilterByTypeEnum.Contains:
                    return $" {name} {logicalClause} '%{pattern}%' {escapeClause} ";
                case FilterByTypeEnum.WildcardEquals:
                    return $" {name} {logicalClause} '{pattern}' {escapeClause} ";
                default:
                    throw Exceptions.FilterByTypeNotSupported();
            }
        }

        /// <summary>
        /// Maps a column to a CLR type: Number columns with no sub-column give int, all other
        /// logical types give string, and any date-part sub-column gives int.
        /// </summary>
        public Type GetType(Column column)
        {
            var columnInfo = _metaData.Columns.Where(x => x.Name.Equals(column.ColumnId, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            var logicalDataTpye = columnInfo.LogicalDataType;

            Type type = null;

            // A sub-column such as Year or Month is an extracted number, whatever the base
            // column's type.
            if (column.SubColumnType == SubColumnTypeEnum.None)
            {
                switch (logicalDataTpye)
                {
                    case ColumnLogicalDataType.Number:
                        type = typeof(int);
                        break;
                    case ColumnLogicalDataType.Boolean:
                    case ColumnLogicalDataType.Date:
                    case ColumnLogicalDataType.DateTime:
                    case ColumnLogicalDataType.String:
                    case ColumnLogicalDataType.OlapDateTime:
                    default:
                        type = typeof(string);
                        break;
                }
            }
            else
            {
                type = typeof(int);
            }

            return type;
        }

        /// <summary>
        /// The column's logical type name (empty for Number) decides how the bounds are converted.
        /// Exclusion wraps the whole range in NOT (...).
        /// </summary>
        public string ParseByRangeFilter(Column column, FilterByRange filter, string offsetColumn = null, bool usePercentage = false)
        {
            var type = this.GetCotColumnLogicalDataTypeToString(column);

            var clauseStr = BuildRangeStr(column, filter, type, offsetColumn, usePercentage);

            // Example: an excluded range gives  NOT ( "Price" >= 10 AND "Price" < 20 ).
            return filter.Exclude ? $" NOT ({clauseStr})" : " (" + clauseStr + ") ";
        }

        /// <summary>
        /// Range filter on a query item: the bounds go through FormatLiteral with no date
        /// conversion, since no metadata type is looked up.
        /// </summary>
        public string ParseByRangeFilter(IItem column, FilterByRange filter, bool usePercentage = false)
        {
            var columnName = string.IsNullOrEmpty(column.Alias) ? column.Expr : column.Alias;
            // When both alias and expression are empty, the quoted alias of the known item kinds
            // is used instead.
            if (string.IsNullOrEmpty(columnName))
            {
                if (column is Item item)
                {
                    columnName = item.QuotedAlias;
                }
                else if (column is WindowItem windowItem)
                {
                    columnName = windowItem.QuotedAlias;
                }
                else if (column is FunctionItem functionItem)
                {
                    columnName = functionItem.QuotedAlias;
                }
            }

            // Quote strips existing double quotes before wrapping, so an alias that is already
            // quoted is not quoted twice.
            var quotedColumnName = Quote(columnName);

            var clauseStr = BuildRangeStr(quotedColumnName, filter, usePercentage);

            return filter.Exclude ? $" NOT ({clauseStr})" : " (" + clauseStr + ") ";
        }

        /// <summary>
        /// Each top-level entry yields one clause: a single comparison on columns[0], or an OR or
        /// IN over every leaf path of its children. The per-entry clauses are then merged again.
        /// Example with columns [Region, City] and entry East with children NY and Boston:
        /// ("Region" = 'East' AND "City" = 'NY') OR ("Region" = 'East' AND "City" = 'Boston').
        /// </summary>
        private string VisitTree(Entry[] entries, Column[] columns, bool exclude, string offsetColumn = null)
        {
            var clauseList = new List<WhereClauseAttribute>();

            for (var i = 0; i < entries.Length; i++)
            {
                var groupClause = new List<WhereClauseAttribute>();

                var dataList = new List<(Column column, bool exclude, object value)>();

                var entry = entries[i];

                WhereClauseAttribute cluase = null;

                // Every path starts with the top-level value for the first column; VisitChildren
                // copies this prefix for deeper levels.
                dataList.Add((columns[0], exclude, entry.Value));

                // Leaf rows are gathered into groupClause and merged per entry, so rows from
                // different top-level entries are not mixed before the outer merge.
                if (entry?.Children?.Length > 0)
                {
                    this.VisitChildren(1, dataList, entry?.Children, columns, exclude, groupClause, offsetColumn);

                    cluase = AggregateExpressions(groupClause);
                }
                else
                {
                    // entries.Length is passed so that a null date value among several entries
                    // renders as NULL and can join the IS NULL branch of an IN.
                    var exps = dataList.Select(x => this.BuildExpression(x.column, x.exclude, x.value, entries.Length, offsetColumn)).ToList();

                    cluase = AggregateExpressions(exps);
                }

                clauseList.Add(cluase);
            }

            // Two or more single comparisons on the same column collapse into an IN list here.
            var clauseAttribute = AggregateExpressions(clauseList);

            var resultCluase = exclude ? new WhereClauseAttribute("NOT", AttributeType.UnaryOperator, clauseAttribute) : clauseAttribute;

            // When excluding, rows holding the null marker are added back with OR, unless one of
            // the excluded entries is itself null.
            var result = !entries.Any(x => x.Value == null) && exclude ? new WhereClauseAttribute("OR", AttributeType.BinaryOperator, resultCluase, this.CreateNullExpression(columns[0])) : resultCluase;

            return VisitWhereClauseAttribute(result).ToString();
        }

        /// <summary>
        /// Builds the comparison "column" = null-marker text used to keep null-marker rows under an
        /// exclusion.
        /// </summary>
        private WhereClauseAttribute CreateNullExpression(Column column)
        {
            var left = new WhereClauseAttribute(this.GetCotColumnLogicalDataType(column.ColumnId).GetNullMarkerTextValue(), AttributeType.Other);

            var right = new WhereClauseAttribute(Quote(column.ColumnId), AttributeType.Other);

            var cluase = new WhereClauseAttribute("=", AttributeType.BinaryOperator, right, left);

            return cluase;
        }

        /// <summary>
        /// Depth-first walk: depth is the index into columns for this level, and list is the path
        /// so far. Each leaf appends one AND row to rowList, which is shared across the whole
        /// recursion.
        /// </summary>
        private void VisitChildren(int depth, List<(Column column, bool exclude, object value)> list, Entry[] entries, Column[] columns, bool exclude, List<WhereClauseAttribute> rowList, string offsetColumn)
        {
            for (int i = 0; i < entries.Length; i++)
            {
                var entry = entries[i];

                // A fresh copy of the path per sibling keeps one branch's values out of the next.
                var data = new List<(Column column, bool exclude, object value)>();

                foreach (var item in list)
                {
                    data.Add(item);
                }

                // The tree is assumed to be no deeper than the columns array; depth indexes
                // columns directly.
                data.Add((columns[depth], exclude, entry.Value));

                if (entry.Children != null && entry.Children.Length != 0)
                {
                    var dep = depth + 1;

                    this.VisitChildren(dep, data, entry.Children, columns, exclude, rowList, offsetColumn);
                }
                else
                {
                    // The sibling count at this level, not the tree size, decides how null date
                    // values are rendered.
                    var exps = data.Select(x => this.BuildExpression(x.column, x.exclude, x.value, entries.Length, offsetColumn)).ToList();

                    // A single-column path stays a bare comparison; longer paths are chained with
                    // AND.
                    var row = exps.Count() > 1 ? exps.Aggregate((expr1, expr2) =>
                        new WhereClauseAttribute("AND", AttributeType.BinaryOperator, expr1, expr2)) : exps[0];

                    rowList.Add(row);
                }
            }
        }

        /// <summary>
        /// Merges comparisons: two or more plain "=" nodes become one IN, and anything else is
        /// chained with OR. A single node is returned unchanged by Aggregate.
        /// </summary>
        private WhereClauseAttribute AggregateExpressions(List<WhereClauseAttribute> exps)
        {
            WhereClauseAttribute cluase = null;

            // AND rows from multi-column paths have value AND, so they always fall through to the
            // OR chain.
            if (exps != null && exps.Any() && exps.Count > 1 && exps.All(x => x.Value.Equals("=")))
            {
                var arugments = new List<WhereClauseAttribute>();

                // If any left operand contains the '-1-1-1' literal, that expression becomes the
                // IN subject in place of the first one.
                var nullExp = exps.Select(x => x.Arguments[0]).FirstOrDefault(x => x.Value.ToString().ToUpper().Contains("'-1-1-1'"));

                var leftOne = nullExp != null ? nullExp : exps[0].Arguments[0];

                var rightList = exps.Select(x => x.Arguments[1]);

                arugments.Add(leftOne);

                arugments.AddRange(rightList);

                cluase = new WhereClauseAttribute("IN", AttributeType.Function, arugments);

                // A NULL among the right-hand values cannot match inside IN, so when the
                // marker-mapped left operand was found an OR ... IS NULL branch is added.
                var existNull = exps.Select(x => x.Arguments[1]).Any(x => x.Value.ToString().ToUpper().Equals("NULL"));

                if (nullExp != null && existNull)
                {
                    var right = new WhereClauseAttribute("NULL", AttributeType.Other);

                    var nullCluase = new WhereClauseAttribute("IS", AttributeType.BinaryOperator, leftOne, right);

                    return new WhereClauseAttribute("OR", AttributeType.BinaryOperator, cluase, nullCluase);
                }
                else
                {
                    return cluase;
                }
            }
            else
            {
                // Example: three AND rows r1, r2, r3 fold left into ((r1 OR r2) OR r3).
                cluase = exps.Aggregate((expr1, expr2) =>
                        new WhereClauseAttribute("OR", AttributeType.BinaryOperator, expr1, expr2));

                return cluase;
            }
        }

        /// <summary>
        /// Prints a clause tree recursively, adding parentheses around every operand so the
        /// grouping of the tree is kept in the SQL text.
        /// </summary>
        private string VisitWhereClauseAttribute(WhereClauseAttribute attribute)
        {
            var sb = new StringBuilder();

            switch (attribute.Type)
            {
                case AttributeType.Function:
                    // Function nodes print as (subject IN (v1,v2,...)); the values are joined
                    // exactly as stored, with no further quoting.
                    sb.Append($"({VisitWhereClauseAttribute(attribute.Arguments[0])} {attribute.Value} ({string.Join(",", attribute.Arguments.Skip(1).Select(f => f.Value.ToString()))})) ");
                    break;
                case AttributeType.BinaryOperator:
                    var left = "(" + VisitWhereClauseAttribute(attribute.Arguments[0]) + ")";

                    var opertor = attribute.Value.ToString();

                    // A right operand that prints as NULL is left without parentheses, so IS NULL
                    // stays valid SQL.
                    var right = VisitWhereClauseAttribute(attribute.Arguments[1]).ToString().ToUpper().Equals("NULL") ? VisitWhereClauseAttribute(attribute.Arguments[1]) : "(" + VisitWhereClauseAttribute(attribute.Arguments[1]) + ")";

                    sb.Append($" ({left} {opertor} {right}) ");
                    break;
                case AttributeType.UnaryOperator:
                    sb.Append($" ({attribute.Value} {VisitWhereClauseAttribute(attribute.Arguments[0])} ) ");
                    break;
                case AttributeType.Other:
                    sb.Append($"{attribute.Value}");
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the SQL expression to compare against: the quoted column with the '-1-1-1'
        /// marker mapped to null and a timezone shift applied, optionally reformatted or with a
        /// date part extracted.
        /// </summary>
        private string GetColumnQuotedName(Column column, string offsetColumn, string dateType, bool isForRange)
        {
            string quotedName = string.Empty;

            var columnName = Quote(offsetColumn ?? column.ColumnId);

            // Picks the literal keyword used to match the marker: timestamp for DateTime columns,
            // date for all others.
            var emptySign = dateType.Equals("DateTime", StringComparison.OrdinalIgnoreCase) ? "timestamp" : "date";

            // Marker rows become null before the timezone shift, so the shift never acts on the
            // marker.
            var checkColumnName = $"case when {columnName}={emptySign}'-1-1-1' then null else {ConvertUtcTimeToLocalTime(columnName, column.TimezoneOffset)} end";

            switch (column.SubColumnType)
            {
                // A plain column is only transformed when its type is Date or DateTime; other
                // types, and Number with its empty name, use the quoted name.
                case SubColumnTypeEnum.None:
                    if (!string.IsNullOrEmpty(dateType))
                    {
                        if (dateType.Equals("Date", StringComparison.OrdinalIgnoreCase))
                        {
                            if (isForRange)
                            {
                                quotedName = checkColumnName;
                            }
                            else
                            {
                                // For exact matches the value is printed and parsed back with the
                                // same format CreateFormatStrByDate uses, so both sides of the
                                // comparison go through the same format.
                                quotedName = $"sys.str_to_date(sys.date_to_str({checkColumnName}, '%Y-%m-%dT%H:%M:%S'), '%Y-%m-%dT%H:%M:%S')";
                            }
                        }
                        else if (dateType.Equals("DateTime", StringComparison.OrdinalIgnoreCase))
                        {
                            if (isForRange)
                            {
                                quotedName = checkColumnName;
                            }
                            else
                            {
                                quotedName = $"sys.str_to_timestamp(sys.timestamp_to_str({checkColumnName}, '%Y-%m-%dT%H:%M:%S'), '%Y-%m-%dT%H:%M:%S')";
                            }
                        }
                        else
                        {
                            quotedName = columnName;
                        }
                    }
                    else
                    {
                        quotedName = columnName;
                    }

                    break;
                case SubColumnTypeEnum.Year:
                case SubColumnTypeEnum.Month:
                case SubColumnTypeEnum.Day:
                case SubColumnTypeEnum.DayOfYear:
                case SubColumnTypeEnum.Hour:
                case SubColumnTypeEnum.Minute:
                case SubColumnTypeEnum.Second:
                case SubColumnTypeEnum.DayOfWeek:
                case SubColumnTypeEnum.All:
                    // The enum name is placed as written, for example EXTRACT(Year FROM ...).
                    quotedName = $"EXTRACT({column.SubColumnType} FROM {checkColumnName}) ";
                    break;
                // Week numbering depends on the WeekType entry in extension info. A missing
                // dictionary, missing key, null value or unparsable text all fall back to
                // DefaultWeekOfYear.
                case SubColumnTypeEnum.WeekOfYear:
                    WeekType actualWeekType;
                    if (this._extensionInfo != null)
                    {
                        if (this._extensionInfo.TryGetValue(nameof(ExtensionInfo.WeekType), out var value))
                        {
                            if (value != null)
                            {
                                if (!Enum.TryParse(value.ToString(), out actualWeekType))
                                {
                                    actualWeekType = WeekType.DefaultWeekOfYear;
                                }
                            }
                            else
                            {
                                actualWeekType = WeekType.DefaultWeekOfYear;
                            }
                        }
                        else
                        {
                            actualWeekType = WeekType.DefaultWeekOfYear;
                        }
                    }
                    else
                    {
                        actualWeekType = WeekType.DefaultWeekOfYear;
                    }

                    // The default mode uses the database's own EXTRACT for the week.
                    if (actualWeekType == WeekType.DefaultWeekOfYear)
                    {
                        quotedName = $"EXTRACT({column.SubColumnType} FROM {checkColumnName}) ";
                    }
                    else if (actualWeekType == WeekType.WeekOfYear)
                    {
                        // Shifts the value by a number of days derived from its day of week, then
                        // divides its day of year plus 6 by 7.
                        quotedName = $"(dayofyear(sql_add({checkColumnName}, cast(3600*24*(-dayofweek({checkColumnName})%7+6) as bigint) * (interval '1' second)))+6)/7";
                    }
                    else
                        throw Exceptions.SubColumnTypeNotSupported();
                    break;
                default:
                    throw Exceptions.SubColumnTypeNotSupported();
            }

            return quotedName;
        }

        /// <summary>
        /// Builds one column = value node for the exact-match tree. Both operands are stored as
        /// already-rendered text inside Other nodes.
        /// </summary>
        private WhereClauseAttribute BuildExpression(Column column, bool exclude, object value, int entitiesCount, string offsetColumn = null)
        {
            var columnType = this.GetType(column);

            var isNull = value == null;

            var type = this.GetCotColumnLogicalDataTypeToString(column);

            var isDateOrDateTimeType = type.Equals("DateTime", StringComparison.OrdinalIgnoreCase) || type.Equals("Date", StringComparison.OrdinalIgnoreCase);

            // Null comparisons use the plain quoted column, because the marker would already be
            // null after the case expression in GetColumnQuotedName.
            var leftOperand = isNull ? Quote(column.ColumnId) : this.GetColumnQuotedName(column, offsetColumn, type, false);

            var attributeTypeClause = "=";

            var nullMakerTextValue = GetCotColumnLogicalDataType(column.ColumnId).GetNullMarkerTextValue();
            // Null gives NULL for date columns among several entries, else the marker text. Plain
            // columns use ConvertValue, date sub-columns use FormatLiteral, and other sub-columns
            // go through ReplaceEscapeCharacters.
            var replacedValue = isNull ? entitiesCount > 1 & isDateOrDateTimeType ? "NULL" : nullMakerTextValue
                : column.SubColumnType == SubColumnTypeEnum.None ? this.ConvertValue(type, value, false) :
                isDateOrDateTimeType ? this.FormatLiteral(value) :
                this.ReplaceEscapeCharacters(value.ToString(), false, out var _, this.GetCotColumnLogicalDataType(column.ColumnId));

            // Date values are already SQL literals or function calls, and null values are already
            // final, so neither is wrapped in single quotes.
            var rightOperand = columnType.Name.Equals("integer", StringComparison.OrdinalIgnoreCase) | isDateOrDateTimeType ?
                replacedValue : isNull ? replacedValue : $"'{replacedValue}'";

            var left = new WhereClauseAttribute(leftOperand, AttributeType.Other);

            var right = new WhereClauseAttribute(rightOperand, AttributeType.Other);

            return new WhereClauseAttribute(attributeTypeClause, AttributeType.BinaryOperator, left, right);
        }

        /// <summary>
        /// Converts both bounds with the column's type, for example a DateTime bound becomes
        /// timestamp 'yyyy-MM-dd HH:mm:ss'. Sub-column bounds are plain literals.
        /// </summary>
        private string BuildRangeStr(Column column, FilterByRange filter, string type, string offsetColumn = null, bool usePercentage = false)
        {
            var name = this.GetColumnQuotedName(column, offsetColumn, type, true);

            var min = column.SubColumnType == SubColumnTypeEnum.None ? this.ConvertValue(type, filter.Range.Min, true) : (object)this.FormatLiteral(filter.Range.Min);

            // With usePercentage a bound of 25 becomes 0.25; an open bound is kept as the string
            // NULL.
            var left = min.Equals("NULL") ? min : usePercentage ? Convert.ToDouble(min) / 100 : min;

            var max = column.SubColumnType == SubColumnTypeEnum.None ? this.ConvertValue(type, filter.Range.Max, true) : (object)this.FormatLiteral(filter.Range.Max);

            var right = max.Equals("NULL") ? max : usePercentage ? Convert.ToDouble(max) / 100 : max;

            return this.GetRangeSwitchStr(filter, name, left, right);
        }

        /// <summary>
        /// Overload for query items: a null bound becomes NULL, marking that side as open.
        /// </summary>
        private string BuildRangeStr(string left, FilterByRange filter, bool usePercentage = false)
        {
            var min = filter.Range.Min == null ? "NULL" : usePercentage ? Convert.ToDouble(filter.Range.Min) / 100 : (object)this.FormatLiteral(filter.Range.Min);

            var max = filter.Range.Max == null ? "NULL" : usePercentage ? Convert.ToDouble(filter.Range.Max) / 100 : (object)this.FormatLiteral(filter.Range.Max);

            return this.GetRangeSwitchStr(filter, left, min, max);
        }

        /// <summary>
        /// Maps inclusion flags to operators. Example: InBetween, MinIncluded true, MaxIncluded
        /// false, 10 and 20 gives  x &gt;= 10 AND x &lt; 20 .
        /// </summary>
        private string GetRangeSwitchStr(FilterByRange filter, string left, object minValue, object maxValue)
        {
            var opreator1 = ">";
            var opreator2 = ">=";
            var opreator3 = "<";
            var opreator4 = "<=";

            var min = filter.Range.MinIncluded ? opreator2 : opreator1;

            var max = filter.Range.MaxIncluded ? opreator4 : opreator3;

            switch (filter.Type)
            {
                case FilterByTypeEnum.InBetween:
                    // An InBetween with one open side reduces to a single comparison on the other
                    // side.
                    if (minValue.Equals("NULL"))
                    {
                        return $"{left} {max} {maxValue} ";
                    }
                    else if (maxValue.Equals("NULL"))
                    {
                        return $" {left} {min} {minValue} ";
                    }
                    else
                        return $" {left} {min} {minValue} {nameof(LogicOperator.AND)} {left} {max} {maxValue} ";
                case FilterByTypeEnum.GreaterThan:
                    return $" {left} {min} {minValue}";
                case FilterByTypeEnum.LessThan:
                    return $"{left} {max} {maxValue} ";
                default:
                    throw Exceptions.FilterByTypeNotSupported();
            }
        }

        /// <summary>
        /// Renders a value for SQL by column type name: null gives NULL; Date and DateTime values,
        /// including strings that parse as dates, become date function calls or literals. Other
        /// values are formatted or escaped.
        /// </summary>
        private string ConvertValue(string type, object value, bool isForRange)
        {
            DateTime dateTime = default;

            if (value == null)
            {
                return "NULL";
            }

            if (value is DateTime dateTimeValue)
            {
                dateTime = dateTimeValue;

                if (type.Equals("Date", StringComparison.OrdinalIgnoreCase))
                {
                    return CreateFormatStrByDate(dateTime, isForRange);
                }
                else if (type.Equals("DateTime", StringComparison.OrdinalIgnoreCase))
                {
                    return CreateFormatStrByDateTime(dateTime, isForRange);
                }
            }

            // A string that fails to parse as a date drops through to the generic handling below.
            if (type.Equals("Date", StringComparison.OrdinalIgnoreCase) && DateTime.TryParse(value.ToString(), out var dateValue))
            {
                return CreateFormatStrByDate(dateValue, isForRange);
            }
            else if (type.Equals("DateTime", StringComparison.OrdinalIgnoreCase) && DateTime.TryParse(value.ToString(), out var parsedDateTimeValue))
            {
                return CreateFormatStrByDateTime(parsedDateTimeValue, isForRange);
            }

            // The empty type name used for Number maps back to Number; any other name must be a
            // ColumnLogicalDataType member name.
            var logicalDataType = string.IsNullOrEmpty(type) ? ColumnLogicalDataType.Number : (ColumnLogicalDataType)Enum.Parse(typeof(ColumnLogicalDataType), type);

            // Range bounds of non-Boolean types are formatted as numbers or quoted strings,
            // because they stand alone after a comparison operator.
            if (logicalDataType != ColumnLogicalDataType.Boolean
                && (isForRange || type.Equals("Date", StringComparison.OrdinalIgnoreCase) || type.Equals("DateTime", StringComparison.OrdinalIgnoreCase)))
            {
                return this.FormatLiteral(value);
            }

            // Exact-match values are escaped but not quoted here; BuildExpression adds the quotes.
            // A Boolean becomes 1 or 0.
            return this.ReplaceEscapeCharacters(value.ToString(), false, out var _, logicalDataType);
        }

        /// <summary>
        /// Numbers use invariant culture, so 1.5 prints as 1.5 in every locale. Booleans print as
        /// true or false.
        /// </summary>
        private string FormatLiteral(object value)
        {
            switch (value)
            {
                case null:
                    return "NULL";
                case bool boolValue:
                    return boolValue ? "true" : "false";
                // Numeric primitives skip the string checks and are never quoted.
                case sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            var text = value.ToString();

            // Text that parses as a decimal is emitted bare, so "3.5" gives 3.5 while abc gives
            // 'abc'.
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _)
                ? text
                : $"'{this.ReplaceEscapeCharacters(text, false, out var _)}'";
        }

        /// <summary>
        /// Removes embedded double quotes and wraps the value, so a"b becomes "ab".
        /// </summary>
        private string Quote(string value)
        {
            return "\"" + value.Replace("\"", "") + "\"";
        }

        /// <summary>
        /// Number maps to an empty string, which the date checks treat as not a date and
        /// ConvertValue maps back to Number.
        /// </summary>
        private string GetCotColumnLogicalDataTypeToString(Column column)
        {
            var type = this.GetCotColumnLogicalDataType(column.ColumnId);

            return type == ColumnLogicalDataType.Number ? string.Empty : type.ToString();
        }

        /// <summary>
        /// Matches the metadata column name without regard to case.
        /// </summary>
        public bool ContainsThisColumn(Column column)
        {
            return _metaData.Columns.Any(x => x.Name.Equals(column.ColumnId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A zero offset returns the expression unchanged; otherwise the negated offset is added in
        /// minutes, so an offset of -480 adds INTERVAL '480' MINUTE.
        /// </summary>
        public string ConvertUtcTimeToLocalTime(string columnExpr, int timezoneOffset)
        {
            if (timezoneOffset == 0)
            {
                return columnExpr;
            }

            // Values equal to the '-1-1-1' timestamp are kept as they are instead of being
            // shifted.
            return string.Format(@"(case when {0} = timestamp '-1-1-1' then {0} else ({0} + INTERVAL '{1}' {2}) end)", columnExpr, -timezoneOffset, "MINUTE");
        }

        /// <summary>
        /// Returns Number when no metadata column matches the id without regard to case.
        /// </summary>
        public ColumnLogicalDataType GetCotColumnLogicalDataType(string columnId)
        {
            ColumnLogicalDataType dataType = ColumnLogicalDataType.Number;

            if (this._metaData.Columns.Any(x => x.Name.Equals(columnId, StringComparison.OrdinalIgnoreCase)))
            {
                dataType = this._metaData.Columns.Where(x => x.Name.Equals(columnId, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().LogicalDataType;
            }

            return dataType;
        }

        /// <summary>
        /// Escapes text for a SQL string literal or LIKE pattern, or maps a Boolean to 1 or 0.
        /// Example: O'Brien gives O\'Brien, and 50%_off with isLikeClause gives 50/%/_off.
        /// </summary>
        public string ReplaceEscapeCharacters(string str, bool isLikeClause, out bool needEscapeClause, ColumnLogicalDataType columnLogicalDataType = ColumnLogicalDataType.Number)
        {
            // Set before any replacement, from the raw text, and only for LIKE patterns.
            needEscapeClause = isLikeClause && (str.Contains("%") || str.Contains("_"));

            // Boolean mode returns 1 only for true, ignoring case; any other text gives 0.
            if (columnLogicalDataType == ColumnLogicalDataType.Boolean)
            {
                return Convert.ToInt32(str.ToString().Equals("true", StringComparison.OrdinalIgnoreCase)).ToString();
            }

            // Outside LIKE patterns % and _ are ordinary characters and are left unescaped.
            for (int i = 0; i < EscapeCharaters.Count; i++)
            {
                var item = EscapeCharaters[i];

                if (!isLikeClause)
                {
                    if (!item.quote.Equals("%") && !item.quote.Equals("_"))
                    {
                        str = str.Replace(item.quote, item.escapeCharacter);
                    }
                }
                else
                {
                    str = str.Replace(item.quote, item.escapeCharacter);
                }
            }

            return str;
        }

        /// <summary>
        /// Range bounds become a timestamp literal; exact values become a parse call using the same
        /// format as the column side in GetColumnQuotedName.
        /// </summary>
        internal static string CreateFormatStrByDateTime(DateTime dt, bool isForRange)
        {
            var newValue = isForRange ? dt.ToString("yyyy-MM-dd HH:mm:ss") : dt.ToString("yyyy-MM-ddTHH:mm:ss");

            return isForRange ? "timestamp '" + newValue + "'" : $"sys.str_to_timestamp('{newValue}', '%Y-%m-%dT%H:%M:%S')";
        }

        /// <summary>
        /// Same as the DateTime version, but uses a Date literal and the date parse function, still
        /// keeping the time part in the text.
        /// </summary>
        internal static string CreateFormatStrByDate(DateTime dt, bool isForRange)
        {
            var newValue = isForRange ? dt.ToString("yyyy-MM-dd HH:mm:ss") : dt.ToString("yyyy-MM-ddTHH:mm:ss");

            return isForRange ? "Date '" + newValue + "'" : $"sys.str_to_date('{newValue}', '%Y-%m-%dT%H:%M:%S')";
        }
    }
}
