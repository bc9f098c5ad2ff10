/*
 * Finds which table columns the grouping and aggregation SQL expressions refer to, and later
 * rewrites those references as quoted aliases. ParseAllReferences builds one regex per table from
 * its alias or display name. It collects the distinct table-and-column pairs from all such
 * expressions and returns both the pairs and the regexes. ReviseGroupExpression takes those
 * regexes plus an alias for each pair and replaces each reference it matches with the quoted
 * alias. Bare [column] references with no table prefix are resolved only when exactly one table is
 * involved.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GrapeCity.Enterprise.Data.DatasetManager.SqlGeneration
{
    internal class GroupByExpressionHelper
    {
        #region Static Match
        /// <summary>
        /// Matches a bracketed, dot-free name that has no dot just before or after it, which is an
        /// unqualified column. In "SUM([Qty]) + [T].[Price]" only [Qty] matches, since [T] is
        /// followed by a dot and [Price] is preceded by one.
        /// </summary>
        private static readonly Regex _noTableNameColumnRegex = new Regex(@"(?<!\.)\[([^\.]*?)\](?![\.])", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Group numbers in the per-table regexes: 1 is the table name and 2 is the column name;
        /// NoTableNameColumnIndex is the column group of the unqualified regex.
        /// </summary>
        private const int TableDisplayNameGroupIndex = 1;
        private const int ColumnNameGroupIndex = 2;
        private const int NoTableNameColumnIndex = 1;
        #endregion

        /// <summary>
        /// Only fields whose FieldType is AggregationSqlExpression or GroupBySqlExpression are
        /// scanned, and identical expression strings are parsed once. The resulting pairs are
        /// deduplicated with ReferencedFieldsComparer. A NotSupportedException from parsing
        /// propagates when an expression has a bare column and there are several tables.
        /// </summary>
        public static (IList<ColumnIdentity> implictReferenceColumns, Dictionary<string, Regex> columnOfTablesRegexDict) ParseAllReferences(
            Dictionary<string, TableMetaInfo> tableFullNameInfoDict,
            List<DataSetField> selectedFields, List<DataSetField> groupFields)
        {
            IEnumerable<string> groupExpressions = selectedFields.Concat(groupFields)
                .Where(s => s.FieldType == "AggregationSqlExpression" || s.FieldType == "GroupBySqlExpression")
                .Select(s=>s.DataField)
                .Distinct();


            Dictionary<string, Regex> columnOfTablesRegexDict = GetColumnOfTablesRegexDict(tableFullNameInfoDict);

            List<ReferencedFields> implictRefColumns = groupExpressions.Select(s => ParseReferenceFields(s, columnOfTablesRegexDict))
                .SelectMany(s => s)
                .ToList();

            List<ReferencedFields> distinctImplictRefColumns = implictRefColumns.Distinct(new ReferencedFieldsComparer())
                .ToList();
            List<ColumnIdentity> implictReferenceColumns = distinctImplictRefColumns.Select(s =>
            {
                return new ColumnIdentity { TableName = s.TableFullName, ColumnName = s.ColumnName };
            }).ToList();

            return (implictReferenceColumns, columnOfTablesRegexDict);
        }



        /// <summary>
        /// Keys stay the table full names, and each pattern uses the alias when it is set, else the
        /// display name. A bracketed name such as "[Orders]" gives ({escaped})\.\[(.*?)\], so group
        /// 1 captures "[Orders]". A plain "Orders" gives \[(Orders)\]\.\[(.*?)\], so group 1
        /// captures Orders. Either way, group 1 equals the name that ReviseGroupExpression compares
        /// against.
        /// </summary>
        private static Dictionary<string, Regex> GetColumnOfTablesRegexDict(Dictionary<string, TableMetaInfo> tableFullNameInfoDict)
        {
            return tableFullNameInfoDict.ToDictionary(s => s.Key, s =>
            {
                TableMetaInfo tableMetaInfo = s.Value;
                string tableAliasOrDisplayName = string.IsNullOrEmpty(tableMetaInfo.TableAlias)
                    ? tableMetaInfo.DisplayTableName
                    : tableMetaInfo.TableAlias;

                bool isBracketed = tableAliasOrDisplayName.StartsWith("[") && tableAliasOrDisplayName.EndsWith("]");
                string tableDisplayNameEscaped = Regex.Escape(tableAliasOrDisplayName);
                string regexStr = isBracketed
                    ? $@"({tableDisplayNameEscaped})\.\[(.*?)\]"
                    : $@"\[({tableDisplayNameEscaped})\]\.\[(.*?)\]";

                Regex columnOfTableDisplayNameRegex = new Regex(regexStr, RegexOptions.Compiled | RegexOptions.Singleline);
                return columnOfTableDisplayNameRegex;
            });
        }

        private static List<ReferencedColumns> ParseReferenceColumns(string expression, Dictionary<string, Regex> columnOfTableDisplayNameRegexDict)
        {
            // Every table gets an entry even when nothing matches, so the count check below equals
            // the number of tables.
            Dictionary<string, HashSet<string>> tableColumnsDict = new Dictionary<string, HashSet<string>>();

            foreach (var kv in columnOfTableDisplayNameRegexDict)
            {
                MatchCollection matches = kv.Value.Matches(expression);

                var columns = matches.OfType<Match>().Select(s => s.Groups[ColumnNameGroupIndex].Value);

                // Column names go into a case-insensitive set, so [Orders].[qty] and
                // [Orders].[Qty] yield one column.
                tableColumnsDict[kv.Key] = new HashSet<string>(columns, StringComparer.InvariantCultureIgnoreCase);
            }

            MatchCollection noTableNameColumnMatches = _noTableNameColumnRegex.Matches(expression);
            if (noTableNameColumnMatches.Count > 0)
            {
                // A bare column can be attributed only when there is exactly one table. With two
                // or more tables, or with none, the method throws.
                if (tableColumnsDict.Count == 1)
                {
                    IEnumerable<string> columns = noTableNameColumnMatches.OfType<Match>().Select(s => s.Groups[NoTableNameColumnIndex].Value);
                    HashSet<string> columnsFromTable = tableColumnsDict.First().Value;
                    foreach (string column in columns)
                    {
                        columnsFromTable.Add(column);
                    }
                }
                else
                {
                    throw new NotSupportedException("Could not support only column names without table names when using more than 1 tables.");
                }
            }

            var columnIdentities = tableColumnsDict.Select(s => new ReferencedColumns { TableFullName = s.Key, Columns = s.Value.ToList() }).ToList();
            return columnIdentities;
        }

        /// <summary>
        /// Expects implictReferenceColumnsAliasDict to hold an alias for every reference the
        /// expression contains. With one table, bare [column] references are replaced first; then
        /// each table regex replaces its [table].[column] references. For example, if (Orders, Qty)
        /// maps to a1 and quoteFunc wraps text in double quotes, "SUM([Orders].[Qty])" becomes
        /// SUM("a1").
        /// </summary>
        public static string ReviseGroupExpression(string expression,
            Dictionary<string, TableMetaInfo> tableFullNameInfoDict,
            Dictionary<string, Regex> columnOfTableDisplayNameRegexDict,
            Dictionary<ColumnIdentity, string> implictReferenceColumnsAliasDict, Func<string, string> quoteFunc)
        {
            string checkedExpression = expression;
            if (tableFullNameInfoDict.Count == 1)
            {
                string tableFullName = tableFullNameInfoDict.Keys.First();
                checkedExpression = _noTableNameColumnRegex.Replace(checkedExpression, s =>
                {
                    string columnName = s.Groups[NoTableNameColumnIndex].Value;
                    ColumnIdentity columnIdentity = new ColumnIdentity
                    {
                        ColumnName = columnName,
                        TableName = tableFullName
                    };
                    return GetQuotedTargetAlias(columnIdentity, implictReferenceColumnsAliasDict, quoteFunc);
                });
            }
            

            foreach (var kv in columnOfTableDisplayNameRegexDict)
            {
                checkedExpression = kv.Value.Replace(checkedExpression, s =>
                {
                    string tableDisplayName = s.Groups[TableDisplayNameGroupIndex].Value;
                    string columnName = s.Groups[ColumnNameGroupIndex].Value;

                    // Maps the matched table name back to its full-name key by comparing it,
                    // ignoring case, with each table's alias or display name; when nothing
                    // matches, the key is null.
                    string tableFullName = tableFullNameInfoDict.FirstOrDefault(v => 
                        StringComparer.InvariantCultureIgnoreCase.Equals(string.IsNullOrEmpty(v.Value.TableAlias) ? v.Value.DisplayTableName : v.Value.TableAlias, tableDisplayName)).Key;

                    ColumnIdentity columnIdentity = new ColumnIdentity { ColumnName = columnName, TableName = tableFullName };
                    return GetQuotedTargetAlias(columnIdentity, implictReferenceColumnsAliasDict, quoteFunc);
                });
            }

            return checkedExpression;
        }

        private static string GetQuotedTargetAlias(ColumnIdentity columnIdentity, Dictionary<ColumnIdentity, string> implictReferenceColumnsAliasDict, Func<string, string> quoteFunc)
        {
            // The dictionary indexer throws KeyNotFoundException when no alias exists for the
            // column identity.
            var alias = implictReferenceColumnsAliasDict[columnIdentity];
            string targetName = quoteFunc(alias);
            return targetName;
        }

        /// <summary>
        /// Flattens the per-table column lists into one record per table-and-column reference;
        /// tables with no references add nothing.
        /// </summary>
        private static IEnumerable<ReferencedFields> ParseReferenceFields(string expression, Dictionary<string, Regex> columnOfTableDisplayNameRegexDict)
        {
            var groupedReferenceColumns = ParseReferenceColumns(expression, columnOfTableDisplayNameRegexDict);
            List<ReferencedFields> results = new List<ReferencedFields>();

            foreach (ReferencedColumns reference in groupedReferenceColumns)
            {
                var referenceFields = reference.Columns.Select(s => new ReferencedFields { ColumnName = s, TableFullName = reference.TableFullName });
                results.AddRange(referenceFields);
            }

            return results;
        }

    }

    internal class ReferencedColumns
    {
        public string TableFullName { get; set; }

        public List<string> Columns { get; set; }
    }

    internal class ReferencedFields
    {
        public string ColumnName { get; set; }

        public string TableFullName { get; set; }

        /// <summary>
        /// Both overrides defer to object, so two instances with the same names are still unequal;
        /// comparisons by name go through ReferencedFieldsComparer.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    internal class ReferencedFieldsComparer : IEqualityComparer<ReferencedFields>
    {
        public bool Equals(ReferencedFields x, ReferencedFields y)
        {
            return SqlGeneratorConstants.IdentifierComparer.Equals(x?.TableFullName, y?.TableFullName) &&
                SqlGeneratorConstants.IdentifierComparer.Equals(x?.ColumnName, y?.ColumnName);
        }

        public int GetHashCode(ReferencedFields obj)
        {
            // Hashes the two names joined together. A null record hashes like an empty string, and
            // pairs such as (ab, c) and (a, bc) share a hash, which leaves Equals to tell them
            // apart.
            return (obj?.TableFullName + obj?.ColumnName).GetHashCode();
        }
    }
}
