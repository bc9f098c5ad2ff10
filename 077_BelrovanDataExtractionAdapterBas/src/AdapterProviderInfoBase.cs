/*
 * Supplies the provider-info defaults shared by adapter data sources: category Adapter, no
 * procedures, no indexed parameters, no import to a local database and no underlying provider
 * name. Quoting, concatenation and table preview come from the base defaults. The one custom piece
 * is preview SQL, which caps an existing LIMIT at the requested row count or adds one instead of
 * always wrapping the query.
 */
using GrapeCity.Data.DataSource.Common.DataType;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System;
using System.Text.RegularExpressions;

namespace Belrovan.Data.Extraction.Adapter.Base
{
    public abstract class AdapterProviderInfoBase : ProviderInfoBase
    {
        public override string Category => "Adapter";

        public override bool AllowProcedure => false;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => GetDefaultFunc_GetQuoteParameter();

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => GetDefaultFunc_GetQuoteTableName();

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => GetDefaultFunc_GetStrConcate();

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => GetDefaultFunc_GetTablePreviewSql();

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) =>
        {
            // This is the fallback for UNION queries, unparsable limits and queries without LIMIT
            // or OFFSET: the query is wrapped in a subquery aliased TMP, and the limit is applied
            // to that.
            var defaultReturn = new[] { $"select * from ({primitiveSql}) TMP limit {rowLimit}" };

            // Any occurrence of union, even inside a name or a literal, sends the query to the
            // wrapped form.
            if (primitiveSql.IndexOf("union", StringComparison.InvariantCultureIgnoreCase) != -1)
                return defaultReturn;

            // primitiveSql的样子 像这样 "SELECT a FROM a WHERE (1 = 1) LIMIT 5 OFFSET 10";

            // 处理limit
            string old = primitiveSql;
            // Tried first because _limitRegex2 would also match a string that has both clauses.
            // For 'SELECT a FROM a WHERE (1 = 1) LIMIT 5 OFFSET 10' the groups are '5 ' and ' 10'.
            // With rowLimit 3 this gives 'limit 3 offset 10', and with rowLimit 100 it keeps
            // 'limit 5 offset 10'.
            Match match = _limitRegex1.Match(old);
            if (match.Success)
            {
                // 定义了 limit 和 offset

                string limit = match.Groups["limit"].Value;
                string offset = match.Groups["offset"].Value;

                // int.TryParse accepts the trailing space that the greedy group leaves. Zero,
                // negative and non-numeric limits fall back to wrapping.
                if (int.TryParse(limit, out int sqlLimit) && sqlLimit > 0)
                {
                    int newLimit = rowLimit > sqlLimit ? sqlLimit : rowLimit;
                    string newLimitStr = $"limit {newLimit} offset {offset.Trim()}";

                    // Replace rewrites the whole matched tail, so everything from limit to the end
                    // of the string becomes the new clause.
                    string newSql = _limitRegex1.Replace(old, newLimitStr);
                    return new[] { newSql };
                }
                else
                    return defaultReturn;
            }

            match = _limitRegex2.Match(old);
            if (match.Success)
            {
                // 只定义了 limit

                string limit = match.Groups["limit"].Value;

                if (int.TryParse(limit, out int sqlLimit) && sqlLimit > 0)
                {
                    int newLimit = rowLimit > sqlLimit ? sqlLimit : rowLimit;
                    string newLimitStr = $"limit {newLimit}";

                    string newSql = _limitRegex2.Replace(old, newLimitStr);
                    return new[] { newSql };
                }
                else
                    return defaultReturn;
            }

            match = _limitRegex3.Match(old);
            if (match.Success)
            {
                // 只定义了 offset

                string offset = match.Groups["offset"].Value;
                // An offset on its own is kept if it parses as a non-negative long, and rowLimit
                // becomes the limit. For example, 'OFFSET 10' with rowLimit 50 becomes 'limit 50
                // offset 10'.
                if (!long.TryParse(offset, out long sqlOffset) || sqlOffset < 0)
                    return defaultReturn;
                string newLimitStr = $"limit {rowLimit} offset {offset.Trim()}";

                string newSql = _limitRegex3.Replace(old, newLimitStr);
                return new[] { newSql };
            }

            return defaultReturn;
        };

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => (string connectionString) => false;

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

        /// <summary>
        /// All three patterns are anchored at the end of the string and ignore case. The offset
        /// keyword in this first pattern has no word boundary.
        /// </summary>
        private static readonly Regex _limitRegex1 = new Regex("\\blimit\\b\\s+(?<limit>.+)offset(?<offset>.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex _limitRegex2 = new Regex("\\blimit\\b\\s+(?<limit>.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex _limitRegex3 = new Regex("\\boffset\\b\\s+(?<offset>.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }
}
