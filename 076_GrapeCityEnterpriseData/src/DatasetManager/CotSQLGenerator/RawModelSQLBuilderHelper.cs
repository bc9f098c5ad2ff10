/*
 * Builds SQL fragments for a raw, non-aggregated model query: date-part column expressions, WHERE
 * clauses from filter trees, and ORDER BY items. ConvertSubColumnType is the shared step:
 * ParseOrderBy, ParseSortByManual and ParseSortByValue call it to get each column's alias and
 * quoted forms. Filter leaves, type lookups and UTC-to-local conversion go to a
 * CommomBuilderHelper built from the same metadata and extension info. The column metadata is also
 * read directly to decide whether text columns sort by a separate "_sort" column.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    internal class RawModelSQLBuilderHelper
    {
        private readonly CommomBuilderHelper _commomHelper;

        private readonly IReadOnlyDictionary<string, object> _extensionInfo;

        private readonly ICotMeta _metaData;

        public RawModelSQLBuilderHelper(ICotMeta metaData,IReadOnlyDictionary<string, object> extensionInfo)
        {
            _extensionInfo = extensionInfo;
            _metaData = metaData;
            // The helper gets the same metadata and extension info as this class, so both resolve
            // columns against one model.
            _commomHelper = new CommomBuilderHelper(metaData, extensionInfo);
        }

        private string Quote(string value)
        {
            // Embedded double quotes are removed, not escaped, before wrapping; for example ab"c
            // becomes "abc".
            return "\"" + value.Replace("\"", "") + "\"";
        }

        /// <summary>
        /// Returns the unquoted expression and alias, and gives the double-quoted variants through
        /// the out parameters. Any sub-column type not listed below throws.
        /// </summary>
        public (string sqlExpr, string alias) ConvertSubColumnType(string columnId, SubColumnTypeEnum subColumnType, int timezoneOffset, out string quotedExpr, out string quotedAlias)
        {
            switch (subColumnType)
            {
                case SubColumnTypeEnum.expanded:
                    {
                        // For an expanded column the quoted expression is shifted to local time,
                        // but the returned pair is just the raw column id twice.
                        quotedExpr = _commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset);
                        quotedAlias = Quote(columnId);
                        return (columnId, columnId);
                    }
                case SubColumnTypeEnum.year:
                case SubColumnTypeEnum.halfYear:
                case SubColumnTypeEnum.quarter:
                case SubColumnTypeEnum.month:
                case SubColumnTypeEnum.day:
                case SubColumnTypeEnum.week:
                case SubColumnTypeEnum.hour:
                case SubColumnTypeEnum.minute:
                case SubColumnTypeEnum.second:
                case SubColumnTypeEnum.time:
                    {
                        var cotColumnLogicalDataType = _commomHelper.GetCotColumnLogicalDataType(columnId);
                        // The alias is the column id plus the enum name; for example column
                        // OrderDate with year gives OrderDate_year.
                        var alia = $"{columnId}_{subColumnType}";
                        // The literal's type follows the column: DateTime columns compare against
                        // a timestamp literal, and all other columns against a date literal.
                        var dataType = cotColumnLogicalDataType == ColumnLogicalDataType.DateTime ? "timestamp" : "date";
                        // A value equal to the literal becomes null before the timezone shift and
                        // EXTRACT, so it yields a null part rather than a number.
                        quotedExpr = $"EXTRACT({subColumnType} FROM case when {Quote(columnId)}={dataType}'-1-1-1' then null else {_commomHelper.ConvertUtcTimeToLocalTime(Quote(columnId), timezoneOffset)} end )";
                        quotedAlias = Quote(alia);
                        // This unquoted form is the same EXTRACT as quotedExpr, differing only
                        // in quoting.
                        return ($"EXTRACT({subColumnType} FROM case when {columnId}={dataType}'-1-1-1' then null else {_commomHelper.ConvertUtcTimeToLocalTime(columnId, timezoneOffset)} end )", alia);
                    }
                default:
                    throw Exceptions.SubColumnTypeNotSupported();
            }
        }

        /// <summary>
        /// Returns true when there is nothing to translate, meaning the tree is null or has no
        /// items; it returns false only when at least one item exists.
        /// </summary>
        private bool ValidateTree(FilterTree tree)
        {
            if (tree == null)
            {
                return true;
            }
            var items = tree.GetItems();
            if (((items != null) ? items.Any<IFilter>() : false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recursive: Filter leaves go to ParseFilter, and any other item is cast to FilterTree and
        /// parsed again. An empty or null tree yields an empty string rather than "()".
        /// </summary>
        public string ParseWhere(FilterTree tree)
        {
            if (ValidateTree(tree))
            {
                return string.Empty;
            }
            IList<string> sqlExprList = new List<string>();
            LogicalTypeEnum type = tree.Type;
            IFilter[] items = tree.GetItems();
            for (int i = 0; i < items?.Length; i++)
            {
                IFilter filter = items[i];
                if (filter is Filter)
                {
                    sqlExprList.Add(ParseFilter(filter as Filter));
                }
                else
                {
                    FilterTree tree2 = filter as FilterTree;
                    string childExpr = ParseWhere(tree2);
                    if (!string.IsNullOrEmpty(childExpr))
                    {
                        sqlExprList.Add(childExpr);
                    }
                }
            }
            // Children are joined with the tree's logical type, e.g. AND gives "(a AND b)". A
            // nested tree with no items contributes nothing to the joined text.
            return "(" + string.Join($" {type} ", sqlExprList) + ")";
        }


        /// <summary>
        /// Exact filters receive every column of the filter. Range, less-than, more-than and the
        /// wildcard family use only the first column.
        /// </summary>
        private string ParseFilter(Filter filter)
        {
            Column[] columns = filter.Columns;
            IFilterBy filterBy = filter.FilterBy;
            switch (filterBy.Type)
            {
                case FilterByTypeEnum.exact:
                    return _commomHelper.ParseByExactFilter(columns, filterBy as FilterByExact);

                case FilterByTypeEnum.range:
                case FilterByTypeEnum.lessThan:
                case FilterByTypeEnum.moreThan:
                    return _commomHelper.ParseByRangeFilter(columns[0], filterBy as FilterByRange);

                case FilterByTypeEnum.wildcard:
                case FilterByTypeEnum.prefix:
                case FilterByTypeEnum.suffix:
                case FilterByTypeEnum.contain:
                    return _commomHelper.ParseWildcardFilter(columns[0], filterBy as FilterByWildcard);
            }
            throw Exceptions.FilterByTypeNotSupported();
        }

        /// <summary>
        /// The auto and value orderings return a column name to sort by. Manual ordering instead
        /// returns a full CASE expression in SqlExpr, with no column name.
        /// </summary>
        public OrderItem ParseOrderBy(Column column, IOrderBy orderBy)
        {
            (string sqlExpr, string alias) = ConvertSubColumnType(column.ColumnId, column.SubColumnType, column.TimezoneOffset, out var quotedExpr, out var quotedAlias);
            switch (orderBy.Type)
            {
                case OrderByTypeEnum.auto:
                    {
                        var sortType = orderBy as OrderByAuto;
                        // A text column sorts by the companion column alias + "_sort" when the
                        // metadata supports sort columns. For example, Name_sort is used instead
                        // of Name.
                        bool useIndepentOrderColumn = NeedToUseChineseCharacterOrder(column);
                        return new OrderItem()
                        {
                            ColumnName = useIndepentOrderColumn ? alias + "_sort" : alias,
                            Order = sortType.Order.ToString(),
                            QuotedColumnName = useIndepentOrderColumn ? Quote(alias + "_sort") : quotedAlias
                        };
                    }
                case OrderByTypeEnum.manual:
                    var order = ParseSortByManual(column, orderBy as OrderByManual);
                    return new OrderItem() { SqlExpr = order };
                case OrderByTypeEnum.value:
                    {
                        return ParseSortByValue(orderBy as OrderByValue);
                    }
            }
            throw Exceptions.OrderByTypeNotSupported();
        }

        /// <summary>
        /// Only a plain column reference, with aggregation type none, can be ordered here; any
        /// aggregated value throws.
        /// </summary>
        private OrderItem ParseSortByValue(OrderByValue orderBy)
        {
            var measureAggregation = orderBy.Value;
            if (measureAggregation.AggregationType == AggregationMethodEnum.none)
            {
                var column = measureAggregation.Column;
                (string sqlExpr, string alias) = ConvertSubColumnType(column.ColumnId, column.SubColumnType, column.TimezoneOffset, out var quotedExpr, out var quotedAlias);
                return new OrderItem()
                {
                    ColumnName = alias,
                    Order = orderBy.Order.ToString(),
                    QuotedColumnName = quotedAlias
                };
            }
            throw new Exception();
        }

        /// <summary>
        /// Maps each listed value to its position, so rows sort in the listed order. Values not in
        /// the list get the list length and sort last.
        /// </summary>
        private string ParseSortByManual(Column column, OrderByManual orderBy)
        {
            (string sqlExpr, string alias) = ConvertSubColumnType(column.ColumnId, column.SubColumnType, column.TimezoneOffset, out var quotedExpr, out var quotedAlias);

            var stringBuilder = new StringBuilder();
            // The column's type decides the literal form: integer types emit bare numbers, and all
            // other types emit quoted strings.
            var type = _commomHelper.GetType(column);

            stringBuilder.Append("(CASE ");
            stringBuilder.Append(quotedAlias);
            stringBuilder.Append(" ");

            for (int i = 0; i < orderBy.Manual?.Length; i++)
            {
                string text = orderBy.Manual[i].ToString();
                if (type.Name.Equals("integer", StringComparison.OrdinalIgnoreCase))
                {
                    stringBuilder.Append(" WHEN ");
                    // int.Parse throws when a manual value is not an integer literal, so integer
                    // columns need numeric entries.
                    stringBuilder.Append(int.Parse(text));
                    stringBuilder.Append(" THEN ");
                    stringBuilder.Append(i);
                }
                else
                {
                    stringBuilder.Append(" WHEN ");
                    // Single quotes are doubled inside the literal; for example O'Neil becomes
                    // 'O''Neil'.
                    stringBuilder.Append($"'{text.Replace("'", "''")}'");
                    stringBuilder.Append(" THEN ");
                    stringBuilder.Append(i);
                }
            }
            // With Manual = ["b","a"] on a text column, the result is (CASE "col"  WHEN 'b' THEN 0
            // WHEN 'a' THEN 1 ELSE 2 END) ASC. A null list gives only ELSE 0.
            stringBuilder.Append($" ELSE {orderBy.Manual?.Length ?? 0} END) ASC");
            return stringBuilder.ToString();
        }

        private bool NeedToUseChineseCharacterOrder(Column column)
        {
            // The first metadata column whose name equals the column id is used; if none matches,
            // the result is false.
            var cotColumn = _metaData.Columns.Where(x => x.Name == column.ColumnId).FirstOrDefault();
            if (cotColumn != null && cotColumn.LogicalDataType == ColumnLogicalDataType.Text && _metaData.SupportSortColumns == true)
            {
                return true;
            }
            return false;
        }
    }
}
