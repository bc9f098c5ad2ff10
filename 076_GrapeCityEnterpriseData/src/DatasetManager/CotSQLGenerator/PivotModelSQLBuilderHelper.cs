/*
 * Builds SQL text fragments for a pivot model query: date-part expressions for columns, aggregate
 * function items, WHERE clauses from filter trees, and signature strings that describe calculated
 * values and filters. Column sub-types such as Year or Week become EXTRACT-style expressions in
 * two forms: an unquoted form, and a quoted form whose column first passes through the shared
 * helper's UTC-to-local conversion. Aggregate items combine those expressions with a function name
 * mapped from the aggregation enums. Filter trees are walked recursively, and each leaf filter
 * goes to the shared CommomBuilderHelper, which also supplies column metadata. The WeekType entry
 * in the constructor's extension info decides how week numbers are computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    /// <summary>
    /// Keeps one CommomBuilderHelper and one extension dictionary for its lifetime and never
    /// reassigns them, so equal inputs give equal text, except for the random suffix added to
    /// aggregate aliases.
    /// </summary>
    internal class PivotModelSQLBuilderHelper
    {
        /// <summary>
        /// Shared helper that does the time-zone conversion, logical type lookup, null-marker
        /// checks and the actual text of each leaf filter.
        /// </summary>
        private readonly CommomBuilderHelper _commomHelper;
        /// <summary>
        /// Read only for its "WeekType" entry, which selects the week-number formula in both
        /// sub-column converters that take a time-zone offset.
        /// </summary>
        private readonly IReadOnlyDictionary<string, object> _extensionInfo;
        /// <summary>
        /// The helper and this class get the same extension dictionary, so both see the same
        /// settings.
        /// </summary>
        public PivotModelSQLBuilderHelper(ICotMeta metaData, IReadOnlyDictionary<string, object> extensionInfo)
        {
            _extensionInfo = extensionInfo;
            _commomHelper = new CommomBuilderHelper(metaData, extensionInfo);
        }
        /// <summary>
        /// Wraps a name in double quotes after deleting any double quotes inside it, so a"b becomes
        /// "ab". Embedded quotes are removed, not doubled.
        /// </summary>
        private string Quote(string value)
        {
            return "\"" + value.Replace("\"", "") + "\"";
        }

        /// <summary>
        /// Returns the unquoted expression and alias as a tuple. The out parameters carry the
        /// quoted forms, and in those the column is read through ConvertUtcTimeToLocalTime with
        /// timezoneOffset. The week mode comes from the dictionary given to the constructor.
        /// </summary>
        public (string, string) ConvertSubColumnType(string columnId, SubColumnTypeEnum subColumnType, int timezoneOffset, out string quotedExpr, out string quotedAlias, IReadOnlyDictionary<string, object> extensionInfo)
        {
            switch (subColumnType)
            {
                // Origin keeps the raw value: both tuple items are the bare column id, and only
                // the quoted expression is time-converted.
                case SubColumnTypeEnum.Origin:
                    quotedExpr = _commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset);
                    quotedAlias = Quote(columnId);
                    return (columnId, columnId);
                case SubColumnTypeEnum.Week:
                    // Falls back to UnitedState when the dictionary is null, has no "WeekType"
                    // key, holds null, or holds text that Enum.TryParse rejects. TryParse is
                    // case-sensitive here and also accepts a member's numeric value written as
                    // text.
                    var weekType = _extensionInfo != null
                        && _extensionInfo.TryGetValue("WeekType", out var typeValue)
                        && typeValue != null
                        && Enum.TryParse<WeekType>(typeValue.ToString(), out var weekTypeEnum)
                        ? weekTypeEnum
                        : WeekType.UnitedState;
                    if (weekType == WeekType.UnitedState)
                    {
                        // The enum member name goes into the SQL as written, so this produces
                        // EXTRACT(Week FROM d) for column d and the alias d_Week.
                        var subExpression = $"EXTRACT({subColumnType} FROM {columnId})";
                        quotedExpr = $"EXTRACT({subColumnType} FROM {_commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset)})";
                        var subAlias = $"{columnId}_{subColumnType}";
                        quotedAlias = Quote($"{columnId}_{subColumnType}");
                        return (subExpression, subAlias);
                    }
                    else if (weekType == WeekType.EuropeStandard)
                    {
                        // The expression moves the date forward by (-dayofweek % 7 + 6) days, then
                        // takes (dayofyear + 6) / 7. That is the ceiling of dayofyear/7 when /
                        // truncates. If % keeps the dividend's sign, dayofweek 1 adds 5 days, 6
                        // adds 0 days and 7 adds 6 days. These are the same shifts that
                        // CaseWhenBasedOnWeekDay hard-codes.
                        var subExpression = $"(dayofyear(sql_add({columnId}, cast(3600*24*(-dayofweek({columnId})%7+6) as bigint) * (interval '1' second)))+6)/7";
                        // The quoted form calls the time conversion twice, so the converted column
                        // text appears in both the date argument and the dayofweek argument.
                        quotedExpr = $"(dayofyear(sql_add({_commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset)}, cast(3600*24*(-dayofweek({_commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset)})%7+6) as bigint ) * (interval '1' second) ))+6)/7";
                        var subAlias = $"{columnId}_{subColumnType}";
                        quotedAlias = Quote($"{columnId}_{subColumnType}");
                        return (subExpression, subAlias);
                    }
                    else
                    {
                        // Any WeekType other than the two handled above is rejected with the same
                        // exception as an unknown sub-column type.
                        throw Exceptions.SubColumnTypeNotSupported();
                    }
                case SubColumnTypeEnum.Second:
                case SubColumnTypeEnum.Minute:
                case SubColumnTypeEnum.Hour:
                case SubColumnTypeEnum.Day:
                case SubColumnTypeEnum.WeekDay:
                case SubColumnTypeEnum.WeekOfMonth:
                case SubColumnTypeEnum.DayOfYear:
                case SubColumnTypeEnum.Month:
                case SubColumnTypeEnum.Year:
                    {
                        // Every listed member becomes an EXTRACT field by its enum name. For
                        // example, Year on column d gives EXTRACT(Year FROM d) with the alias
                        // d_Year. WeekDay, WeekOfMonth and DayOfYear are passed through verbatim
                        // too, so the target SQL dialect has to accept those field names.
                        string expr = $"EXTRACT({subColumnType} FROM {columnId})";
                        quotedExpr = $"EXTRACT({subColumnType} FROM {_commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset)})";
                        var alias = $"{columnId}_{subColumnType}";
                        quotedAlias = Quote($"{columnId}_{subColumnType}");
                        return (expr, alias);
                    }
                default:
                    throw Exceptions.SubColumnTypeNotSupported();
            }
        }

        /// <summary>
        /// Same contract as the timezone-aware ConvertSubColumnType above. The only difference is
        /// the EuropeStandard week, which uses the CASE expression from CaseWhenBasedOnWeekDay
        /// instead of the modulo arithmetic.
        /// </summary>
        public (string, string) ConvertSubColumnTypeForContextTableWhenUsingUSWeek(string columnId, SubColumnTypeEnum subColumnType, int timezoneOffset, out string quotedExpr, out string quotedAlias, IReadOnlyDictionary<string, object> extensionInfo)
        {
            switch (subColumnType)
            {
                case SubColumnTypeEnum.Origin:
                    quotedExpr = _commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset);
                    quotedAlias = Quote(columnId);
                    return (columnId, columnId);
                case SubColumnTypeEnum.Week:
                    var weekType = _extensionInfo != null
                        && _extensionInfo.TryGetValue("WeekType", out var typeValue)
                        && typeValue != null
                        && Enum.TryParse<WeekType>(typeValue.ToString(), out var weekTypeEnum)
                        ? weekTypeEnum
                        : WeekType.UnitedState;
                    if (weekType == WeekType.UnitedState)
                    {
                        var subExpression = $"EXTRACT({subColumnType} FROM {columnId})";
                        quotedExpr = $"EXTRACT({subColumnType} FROM {_commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset)})";
                        var subAlias = $"{columnId}_{subColumnType}";
                        quotedAlias = Quote($"{columnId}_{subColumnType}");
                        return (subExpression, subAlias);
                    }
                    else if (weekType == WeekType.EuropeStandard)
                    {
                        var subExpression = CaseWhenBasedOnWeekDay(columnId);
                        // The column is converted once, and that converted text is then repeated
                        // inside every CASE branch.
                        quotedExpr = CaseWhenBasedOnWeekDay(_commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset));
                        var subAlias = $"{columnId}_{subColumnType}";
                        quotedAlias = Quote($"{columnId}_{subColumnType}");
                        return (subExpression, subAlias);
                    }
                    else
                    {
                        throw Exceptions.SubColumnTypeNotSupported();
                    }
                case SubColumnTypeEnum.Second:
                case SubColumnTypeEnum.Minute:
                case SubColumnTypeEnum.Hour:
                case SubColumnTypeEnum.Day:
                case SubColumnTypeEnum.WeekDay:
                case SubColumnTypeEnum.WeekOfMonth:
                case SubColumnTypeEnum.DayOfYear:
                case SubColumnTypeEnum.Month:
                case SubColumnTypeEnum.Year:
                    {
                        string expr = $"EXTRACT({subColumnType} FROM {columnId})";
                        quotedExpr = $"EXTRACT({subColumnType} FROM {_commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset)})";
                        var alias = $"{columnId}_{subColumnType}";
                        quotedAlias = Quote($"{columnId}_{subColumnType}");
                        return (expr, alias);
                    }
                default:
                    throw Exceptions.SubColumnTypeNotSupported();
            }
        }

        /// <summary>
        /// Table-qualified form. It does no time-zone conversion and no WeekType lookup, so Week
        /// always maps to plain EXTRACT. For table t, column d and Month it returns EXTRACT(Month
        /// FROM t."d") with the alias "d_Month". tableName is inserted without quoting.
        /// </summary>
        public string ConvertSubColumnType(string columnId, SubColumnTypeEnum subColumnType, string tableName, out string alias)
        {
            switch (subColumnType)
            {
                // Origin returns the quoted column without the table prefix.
                case SubColumnTypeEnum.Origin:
                    alias = Quote(columnId);
                    return Quote(columnId);
                case SubColumnTypeEnum.Second:
                case SubColumnTypeEnum.Minute:
                case SubColumnTypeEnum.Hour:
                case SubColumnTypeEnum.Day:
                case SubColumnTypeEnum.Week:
                case SubColumnTypeEnum.WeekDay:
                case SubColumnTypeEnum.WeekOfMonth:
                case SubColumnTypeEnum.DayOfYear:
                case SubColumnTypeEnum.Month:
                case SubColumnTypeEnum.Year:
                    alias = Quote($"{columnId}_{subColumnType}");
                    var column = tableName + "." + Quote(columnId);
                    return $"EXTRACT({subColumnType} FROM {column})";
                default:
                    throw Exceptions.SubColumnTypeNotSupported();
            }
        }

        /// <summary>
        /// Builds an underscore-joined text signature of every setting that shapes a calculated
        /// filter. Equal settings therefore give equal strings. Only Rank and Identity filters are
        /// accepted.
        /// </summary>
        public string GetCalcValueRelatedInfo(ICalcFilter calcFilter)
        {
            switch (calcFilter.Type)
            {
                case CalculationTypeEnum.Rank:
                    {
                        // The as-cast relies on Type matching the concrete class; the members
                        // below are read without a null check.
                        var value = calcFilter as RankValueFilter;
                        var filterInfo = $"{value.Value.AggregationType}_{value.Value.Column.ColumnId}_{value.Value.Column.SubColumnType}";
                        // Each divide-by column is its id followed directly by its sub-type name,
                        // and the columns are separated by commas. For example, columns a/Year and
                        // b/Origin give "aYear,bOrigin". An empty column list gives an empty
                        // segment.
                        var dividebyInfo = string.Join(",", value.DivideBy.Columns.Select(x => x.ColumnId + x.SubColumnType.ToString()).ToList());
                        var divideByInfo = $"{value.DivideBy.Type}_{dividebyInfo}";
                        // Unlike the RankValue signature below, the rank filter signature has no
                        // AfterCalcFilter part.
                        var extraOptionsInfo = $"{value.Options.UsePercentage}_{value.Options.Order}_{value.Options.TreatDuplicateAs}";
                        return $"{value.Type}_{filterInfo}_{divideByInfo}_{extraOptionsInfo}";
                    }

                case CalculationTypeEnum.Identity:
                    {
                        var value = calcFilter as IdentityValueFilter;
                        var filterInfo = $"{value.Value.AggregationType}_{value.Value.Column.ColumnId}_{value.Value.Column.SubColumnType}";
                        var dividebyInfo = string.Join(",", value.DivideBy.Columns.Select(x => x.ColumnId + x.SubColumnType.ToString()).ToList());
                        var divideByInfo = $"{value.DivideBy.Type}_{dividebyInfo}";
                        return $"{value.Type}_{filterInfo}_{divideByInfo}";
                    }

                default: throw Exceptions.CalcFilterTypeNotSupported();
            }
        }

        /// <summary>
        /// Same signature scheme for calculated values, covering six calculation types. Each
        /// signature is the type, the value's aggregation/column/sub-column, the divide-by part
        /// where present, and the type-specific options.
        /// </summary>
        public string GetCalcValueRelatedInfo(ICalcValue calcValue)
        {
            switch (calcValue.Type)
            {
                case CalculationTypeEnum.Accumulation:
                    {
                        var value = calcValue as AccumulationValue;
                        var valueInfo = $"{value.Value.AggregationType}_{value.Value.Column.ColumnId}_{value.Value.Column.SubColumnType}";
                        var dividebyInfo = string.Join(",", value.DivideBy.Columns.Select(x => x.ColumnId + x.SubColumnType.ToString()).ToList());
                        var divideByInfo = $"{value.DivideBy.Type}_{dividebyInfo}";
                        // The accumulation options add the accumulation kind, the Include flag,
                        // the Next and Previous window settings, and AfterCalcFilter.
                        var extraOptionsInfo = $"{value.Options.AccumulationType}_{value.Options.Include}_{value.Options.Next}_{value.Options.Previous}_{value.Options.AfterCalcFilter}";
                        return $"{value.Type}_{valueInfo}_{divideByInfo}_{extraOptionsInfo}";
                    }

                case CalculationTypeEnum.Aggregation:
                    {
                        var value = calcValue as AggregationValue;
                        var valueInfo = $"{value.Value.AggregationType}_{value.Value.Column.ColumnId}_{value.Value.Column.SubColumnType}";
                        var dividebyInfo = string.Join(",", value.DivideBy.Columns.Select(x => x.ColumnId + x.SubColumnType.ToString()).ToList());
                        var divideByInfo = $"{value.DivideBy.Type}_{dividebyInfo}";
                        // An aggregation value records two aggregation types: the one on its
                        // source value and the one in its options.
                        var extraOptionsInfo = $"{value.Options.AggregationType}_{value.Options.AfterCalcFilter}";
                        return $"{value.Type}_{valueInfo}_{divideByInfo}_{extraOptionsInfo}";
                    }

                case CalculationTypeEnum.Percent:
                    {
                        var value = calcValue as PercentValue;
                        var valueInfo = $"{value.Value.AggregationType}_{value.Value.Column.ColumnId}_{value.Value.Column.SubColumnType}";
                        var dividebyInfo = string.Join(",", value.DivideBy.Columns.Select(x => x.ColumnId + x.SubColumnType.ToString()).ToList());
                        var divideByInfo = $"{value.DivideBy.Type}_{dividebyInfo}";                        
                        var extraOptionsInfo = $"{value.Options.AfterCalcFilter}";
                        return $"{value.Type}_{valueInfo}_{divideByInfo}_{extraOptionsInfo}";
                    }

                case CalculationTypeEnum.Rank:
                    {
                        var value = calcValue as RankValue;
                        var valueInfo = $"{value.Value.AggregationType}_{value.Value.Column.ColumnId}_{value.Value.Column.SubColumnType}";
                        var dividebyInfo = string.Join(",", value.DivideBy.Columns.Select(x => x.ColumnId + x.SubColumnType.ToString()).ToList());
                        var divideByInfo = $"{value.DivideBy.Type}_{dividebyInfo}";                        
                        var extraOptionsInfo = $"{value.Options.UsePercentage}_{value.Options.Order}_{value.Options.TreatDuplicateAs}_{value.Options.AfterCalcFilter}";
                        return $"{value.Type}_{valueInfo}_{divideByInfo}_{extraOptionsInfo}";
                    }

                // DateOffset has no divide-by part. Its signature instead records the offset, the
                // sub-date column and its sub-type, the method, and AfterCalcFilter.
                case CalculationTypeEnum.DateOffset:
                    {
                        var value = calcValue as DateOffsetValue;
                        var valueInfo = $"{value.Value.AggregationType}_{value.Value.Column.ColumnId}_{value.Value.Column.SubColumnType}";
                        var extraOptionsInfo = $"{value.Options.Offset}_{value.Options.Subdate.ColumnId}_{value.Options.Subdate.SubColumnType}_{value.Options.Method}_{value.Options.AfterCalcFilter}";
                        return $"{value.Type}_{valueInfo}_{extraOptionsInfo}";
                    }

                case CalculationTypeEnum.Identity:
                    {
                        var value = calcValue as IdentityValue;
                        var valueInfo = $"{value.Value.AggregationType}_{value.Value.Column.ColumnId}_{value.Value.Column.SubColumnType}";
                        var dividebyInfo = string.Join(",", value.DivideBy.Columns.Select(x => x.ColumnId + x.SubColumnType.ToString()).ToList());
                        var divideByInfo = $"{value.DivideBy.Type}_{dividebyInfo}";
                        var extraOptionsInfo = $"{value.Options.AfterCalcFilter}";
                        return $"{value.Type}_{valueInfo}_{divideByInfo}_{extraOptionsInfo}";
                    }

                default: throw Exceptions.CalcValueTypeNotSupported();
            }
        }

        /// <summary>
        /// Maps an accumulation kind to the SQL aggregate name. Average becomes AVG, and any other
        /// member throws.
        /// </summary>
        public string ConvertAccumulationType(AccumulationTypeEnum accumulationType)
        {
            switch (accumulationType)
            {
                case AccumulationTypeEnum.Sum: return "SUM";
                case AccumulationTypeEnum.Count: return "COUNT";
                case AccumulationTypeEnum.Max: return "MAX";
                case AccumulationTypeEnum.Min: return "MIN";
                case AccumulationTypeEnum.Average: return "AVG";
                default: throw Exceptions.AccumulationTypeNotSupported();
            }
        }

        /// <summary>
        /// Distinct maps to the literal "DST", which is then used as a function name. This enum has
        /// no First member.
        /// </summary>
        public string ConvertAggregationType(ComputationalMethodEnum computationalMethodType)
        {
            switch (computationalMethodType)
            {
                case ComputationalMethodEnum.Sum: return "SUM";
                case ComputationalMethodEnum.Count: return "COUNT";
                case ComputationalMethodEnum.Max: return "MAX";
                case ComputationalMethodEnum.Min: return "MIN";
                case ComputationalMethodEnum.Average: return "AVG";
                case ComputationalMethodEnum.Distinct: return "DST";
                default: throw Exceptions.ComputationalMethodTypeNotSupported();
            }
        }

        public string ConvertAggregationType(AggregationMethodEnum aggregationMethodType)
        {
            switch (aggregationMethodType)
            {
                case AggregationMethodEnum.Sum: return "SUM";
                case AggregationMethodEnum.Count: return "COUNT";
                case AggregationMethodEnum.Max: return "MAX";
                case AggregationMethodEnum.Min: return "MIN";
                case AggregationMethodEnum.Average: return "AVG";
                case AggregationMethodEnum.Distinct: return "DST";
                // First maps to the schema-qualified function name sys.first_value, which is used
                // in the same position as the plain aggregate names.
                case AggregationMethodEnum.First: return "sys.first_value";
                default: throw Exceptions.AggregationMethodTypeNotSupported();
            }
        }

        /// <summary>
        /// Turns the value's aggregation type into a function name through whichever
        /// ConvertAggregationType overload matches its type, then builds the item for its column.
        /// </summary>
        public FunctionItem ParseAggregationFunctionColumn(Value value, AggregationValueType valueType, IReadOnlyDictionary<string, object> extentionInfo)
        {
            return ParseAggregationFunctionColumn(value.Column, ConvertAggregationType(value.AggregationType), valueType, extentionInfo);
        }

        /// <summary>
        /// Same as the overload above, but an optional filter text is carried into the alias.
        /// </summary>
        public FunctionItem ParseAggregationFunctionColumn(ComputationalValue value, AggregationValueType valueType, IReadOnlyDictionary<string, object> extentionInfo, string filter = null)
        {
            return ParseAggregationFunctionColumn(value.Column, ConvertAggregationType(value.AggregationType), valueType, extentionInfo, filter);
        }

        /// <summary>
        /// Builds one aggregate FunctionItem. Expr holds the unquoted sub-column expression,
        /// QuotedExpr holds the time-converted and null-mapped one, and Alias is unique per call.
        /// </summary>
        private FunctionItem ParseAggregationFunctionColumn(Column column, string FunType, AggregationValueType valueType, IReadOnlyDictionary<string, object> extentionInfo, string filter = null)
        {
            var item = ConvertSubColumnType(column.ColumnId, column.SubColumnType, column.TimezoneOffset, out var expr, out var alias, extentionInfo);
            var col = new FunctionItem();

            col.AggregationValueType = valueType;
            col.FunctionName = FunType;

            // The column's logical type supplies the null-marker text used in the CASE below.
            var logicalType = _commomHelper.GetCotColumnLogicalDataType(column.ColumnId);
            var columnName = item.Item1;
            // Expr takes the unquoted expression from the tuple, without time-zone conversion.
            col.Expr = columnName;

            // When the helper knows the column, rows equal to the logical type's null-marker text
            // become SQL null, and all other rows use the time-converted sub-column expression.
            // Otherwise QuotedExpr is the bare, unquoted column id, with no sub-column extraction
            // or conversion.
            col.QuotedExpr = _commomHelper.ContainsThisColumn(column) ? $"case when {Quote(column.ColumnId)}={logicalType.GetNullMarkerTextValue()} "
                                                                        + $"then null else {expr} "
                                                                        + $"end "
                          : column.ColumnId;

            // The alias is the column id, the function name, the filter text and a random
            // non-negative integer. For example, column sales with SUM and no filter gives
            // something like sales_SUM123456. Repeated calls on the same column get different
            // aliases.
            var _alias = $"{column.ColumnId}_{col.FunctionName}{filter}{new Random().Next()}";
            col.Alias = _alias;
            col.QuotedAlias = Quote(_alias);
            return col;
        }

        /// <summary>
        /// Returns true when there is nothing to filter, so callers emit no clause.
        /// </summary>
        private bool ValidateTree(FilterTree tree)
        {
            if (tree == null)
            {
                return true;
            }
            var filters = tree.GetItems();
            // [统计分析与图表-19] PivotModel中不叫用级联过滤器的情况下，应该判空，而不是仅仅判null，否则级联过滤器过滤不起作用
            if (filters?.Any() != true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns a filter tree into a parenthesised boolean expression. offsetColumn is used only
        /// when dateOffsetValue is given and a leaf filter's first column is the offset's sub-date
        /// column.
        /// </summary>
        public string ParseWhere(FilterTree tree, string offsetColumn = null, DateOffsetValue dateOffsetValue = null)
        {
            if (ValidateTree(tree))
            {
                return string.Empty;
            }

            var itemWhere = new List<string>();
            var logicalType = tree.Type;

            var filters = tree.GetItems();
            for (int i = 0; i < filters.Length; i++)
            {
                var item = filters[i];
                if (item.ItemType.Equals(ItemTypeEnum.Filter))
                {
                    // A nested tree is parsed without the offset arguments, so the offset column
                    // substitution applies only to filters that sit directly in this tree.
                    if (item is FilterTree)
                    {
                        itemWhere.Add(ParseWhere(item as FilterTree));
                        continue;
                    }

                    var filter = item as Filter;
                    var columns = filter.Columns;
                    var filterBy = filter.FilterBy;

                    if (dateOffsetValue is not null)
                    {
                        var offsetFilterColumn = dateOffsetValue.Options.Subdate.ColumnId;

                        // 此处处理的假设前提时本过滤器中仅仅传入了一个列，因此数组中只有第 0 项是存在的。
                        if (columns.Length != 0 && offsetFilterColumn.Equals(columns[0].ColumnId))
                        {
                            // The matching filter is built against offsetColumn instead of its own
                            // column.
                            itemWhere.Add(ParseFilterBy(filterBy, columns, offsetColumn));
                            continue;
                        }
                        else
                        {
                            itemWhere.Add(ParseFilterBy(filterBy, columns));
                            continue;
                        }
                    }
                    else
                    {
                        itemWhere.Add(ParseFilterBy(filterBy, columns));
                        continue;
                    }
                }

                // Any item that is not a filter is treated as a subtree. If the cast yields null,
                // ParseWhere returns an empty string, which the join below drops.
                itemWhere.Add(ParseWhere(item as FilterTree));
            }
            // Empty pieces are dropped, and the rest are joined with the tree's Type text between
            // them. For example, leaves x and y under an And tree give "(x And y)".
            return "(" + string.Join($" {logicalType} ", itemWhere.Where(w => !string.IsNullOrEmpty(w))) + ")";
        }

        /// <summary>
        /// Applies one filter condition to every item in columns and joins the pieces with AND. An
        /// empty list gives an empty string. Only Exact filters also receive columnFromModel.
        /// </summary>
        public string ParseFilterBy(IFilterBy filterBy, Column columnFromModel, List<IItem> columns, bool usePercentage = false)
        {
            var result = new List<string>();

            foreach (var column in columns)
            {
                switch (filterBy.Type)
                {
                    case FilterByTypeEnum.Exact:
                        result.Add(_commomHelper.ParseByExactFilter(columnFromModel, column, filterBy as FilterByExact));
                        break;
                    case FilterByTypeEnum.AbsoluteRange:
                    case FilterByTypeEnum.AbsoluteLeftRange:
                    case FilterByTypeEnum.AbsoluteRightRange:
                        // Range filters pass usePercentage through, so the helper can compare
                        // against percentage values.
                        result.Add(_commomHelper.ParseByRangeFilter(column, filterBy as FilterByRange, usePercentage));
                        break;
                    case FilterByTypeEnum.Wildcard:
                    case FilterByTypeEnum.WildcardKeepCase:
                    case FilterByTypeEnum.WildcardIgnoreCase:
                    case FilterByTypeEnum.WildcardInvertedKeepCase:
                        result.Add(_commomHelper.ParseWildcardFilter(column, filterBy as FilterByWildcard));
                        break;
                    default:
                        throw Exceptions.FilterByTypeNotSupported();
                }
            }
            return string.Join(" AND ", result);
        }

        /// <summary>
        /// Single-filter form over a column array. Exact gets the whole array and offsetColumn.
        /// Range and wildcard read only columns[0], so for those types the array must hold at least
        /// one column. Wildcard does not receive offsetColumn.
        /// </summary>
        public string ParseFilterBy(IFilterBy filterBy, Column[] columns, string offsetColumn = null, bool usePercentage = false)
        {
            switch (filterBy.Type)
            {
                case FilterByTypeEnum.Exact:
                    return _commomHelper.ParseByExactFilter(columns, filterBy as FilterByExact, offsetColumn);
                case FilterByTypeEnum.AbsoluteRange:
                case FilterByTypeEnum.AbsoluteLeftRange:
                case FilterByTypeEnum.AbsoluteRightRange:
                    return _commomHelper.ParseByRangeFilter(columns[0], filterBy as FilterByRange, offsetColumn, usePercentage);
                case FilterByTypeEnum.Wildcard:
                case FilterByTypeEnum.WildcardKeepCase:
                case FilterByTypeEnum.WildcardIgnoreCase:
                case FilterByTypeEnum.WildcardInvertedKeepCase:
                    return _commomHelper.ParseWildcardFilter(columns[0], filterBy as FilterByWildcard);

                default:
                    throw Exceptions.FilterByTypeNotSupported();
            }
        }

        /// <summary>
        /// Returns a CASE expression giving the week number. It shifts the date forward by a fixed
        /// number of whole days chosen by dayofweek (86400 seconds per day: 1→5, 2→4, 3→3, 4→2,
        /// 5→1, 6→0, 7→6), then applies (dayofyear + 6) / 7. For example, a shifted day of year 8
        /// gives 14/7 = 2. columnName is inserted verbatim 14 times.
        /// </summary>
        internal static string CaseWhenBasedOnWeekDay(string columnName)
        {
            var sqlText = new System.Text.StringBuilder();
            sqlText.Append(@$" case when dayofweek({columnName})=1  then (dayofyear(sql_add({columnName},  interval '432000' second))+6)/7 ");
            sqlText.Append(@$" when dayofweek({columnName})=2 then (dayofyear(sql_add({columnName},  interval '345600' second))+6)/7 ");
            sqlText.Append(@$" when dayofweek({columnName})=3 then (dayofyear(sql_add({columnName},  interval '259200' second))+6)/7 ");
            sqlText.Append(@$" when dayofweek({columnName})=4 then (dayofyear(sql_add({columnName},  interval '172800' second))+6)/7 ");
            sqlText.Append(@$" when dayofweek({columnName})=5 then (dayofyear(sql_add({columnName},  interval '86400' second))+6)/7 ");
            sqlText.Append(@$" when dayofweek({columnName})=6 then (dayofyear(sql_add({columnName},  interval '0' second))+6)/7 ");
            sqlText.Append(@$" when dayofweek({columnName})=7 then (dayofyear(sql_add({columnName},  interval '518400' second))+6)/7 ");
            sqlText.Append(@$" end ");
            return sqlText.ToString();
        }
    }
}
