/*
 * Static helpers for model generation: flattening union field maps and join/union table trees,
 * parsing names of the form name(datasourceId)[alias], making short random temp names, and finding
 * or renaming @parameters in custom SQL. Both parameter methods share one regex, so replacements
 * follow the same order in which ReadParametersInCustomSqlTable yields names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using GrapeCity.Enterprise.Data.Abstraction;
using System.Security.Cryptography;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public static class GenerationHelper
    {
        private const string OUTPUTNAME = "outputName";
        /// <summary>
        /// Each unionMap row maps member table names to columns, plus outputName to the output
        /// field; this yields (member column, output field) pairs for one member table.
        /// </summary>
        internal static IEnumerable<(string ColumnName, string FieldName)> FlattenUnionFields(string innerTableName, List<Dictionary<string, string>> unionMap)
        {
            return unionMap.Select(s => (s[innerTableName], s[OUTPUTNAME]));
        }
        internal static (string TableName, string ColumnName, string FieldName) FlattenUnionField(string outerFieldName, string innerTableName, List<Dictionary<string, string>> unionMap)
        {
            var s = unionMap.FirstOrDefault(s => s[OUTPUTNAME] == outerFieldName);
            var t = s[innerTableName];
            return (innerTableName, t, outerFieldName);
        }

        internal static IEnumerable<TableQuery> FlattenTables(TableQuery firstTable, List<JoinQuery> JoinQuerys)
        {
            // Yields the first table, then each join's right table, each followed by its union
            // members one level deep; a null join list counts as empty.
            return Enumerable.Repeat(firstTable, 1).Concat(JoinQuerys?.Select(s => s.RightTable)??Enumerable.Empty<TableQuery>())
                .Select(s => Enumerable.Repeat(s, 1).Concat(s.UnionType != UnionType.None ? s.Tables : Enumerable.Empty<TableQuery>())).SelectMany(s => s);
        }

        private static Regex _tableNameRegex =
             new Regex(@"^(?<displayName>.+?)\((?<datasourceId>[a-zA-Z0-9-]+)\)(\[(?<alias>[^\[\]\(\)\{\}]+)\])?$", RegexOptions.Compiled | RegexOptions.Singleline);

        public static bool TryParseModelTableName(string modelName, out string displayName, out string datasourceId,
            out string alias)
        {
            // "Orders(ds-1)[o]" gives "Orders", "ds-1" and "o"; without the bracket part, alias is
            // the empty string, not null.
            var match = _tableNameRegex.Match(modelName);
            if (!match.Success || !match.Groups["displayName"].Success || !match.Groups["datasourceId"].Success)
            {
                displayName = null;
                datasourceId = null;
                alias = null;
                return false;
            }
            displayName = match.Groups["displayName"].Value;
            datasourceId = match.Groups["datasourceId"].Value;
            alias = match.Groups["alias"].Value;
            return true;
        }
        internal static string GetUniqueTempTableName()
        {
            // The name is "t" plus 6 hex digits of a new GUID, so it never starts with a digit.
            return "t" + Guid.NewGuid().ToString("N").Substring(0, 6);
        }
        internal static string GetUniqueTempColumnName()
        {
            return "c" + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        private static readonly Regex _parameterReg =
            new Regex(@"\B@[a-zA-Z_一-龥][0-9A-Za-z_一-龥]{0,31}",
                RegexOptions.Compiled);
        internal static IEnumerable<string> ReadParametersInCustomSqlTable(string sql)
        {
            //返回参数定义
            var match = _parameterReg.Match(sql);
            while (match.Success)
            {
                yield return match.Value;

                match = match.NextMatch();
            }
        }

        /// <summary>
        /// 返回参数替换过的CustomSql
        /// </summary>
        internal static string RepalceParametersInCustomSqlTable(string sql, string[] newParameterNames)
        {
            var index = 0;
            // Matches are replaced left to right by successive entries, so newParameterNames needs
            // one entry per match.
            var newSql = _parameterReg.Replace(sql, s => newParameterNames[index++]);
            return newSql;
        }
    }   
}
