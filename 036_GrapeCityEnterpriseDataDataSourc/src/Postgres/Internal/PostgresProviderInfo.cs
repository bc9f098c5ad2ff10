/*
 * Describes a PostgreSQL data source to the shared provider framework. It gives fixed identity and
 * capability values, plus delegates that quote table names, join string expressions and build
 * row-limited preview SQL. The preview delegate holds the only real logic: it rewrites a trailing
 * LIMIT/OFFSET clause using three static compiled regexes, or falls back to wrapping the query in
 * a subquery.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace GrapeCity.Enterprise.Data.DataSource.Postgres.Internal
{
    public class PostgresProviderInfo : ProviderInfoBase
    {
        #region PROPERTY

        public override string ProviderName { get => "Postgres"; }

        public override string DisplayName { get => "Postgres"; }

        public override string Category { get => "RDBMS"; }

        public override bool AllowProcedure { get => true; }

        #endregion

        #region POSTGRES API
        public override bool SupportDirectQuery { get => true; }

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired
        {
            get => () => false;
        }

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter { get => GetDefaultFunc_GetQuoteParameter(); }

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName
        {
            // Wraps names in double quotes so their case and special characters survive. A null or
            // empty schema gives just "table"; otherwise the result is "schema"."table". For
            // example, schema pub and table my"t give "pub"."my""t".
            get => (schemaName, tableName, connection) =>
            {
                if (String.IsNullOrEmpty(schemaName))
                {
                    return String.Format("\"{0}\"", EscapeQuotationMark(tableName));
                }
                else
                {
                    return String.Format("\"{0}\".\"{1}\"", EscapeQuotationMark(schemaName), EscapeQuotationMark(tableName));
                }
            };
        }

        /// <summary>
        /// Doubles each embedded double quote, which is how SQL escapes a quote inside a quoted
        /// identifier. Null input returns null, and String.Format renders that as empty text.
        /// </summary>
        private string EscapeQuotationMark(string str)
        {
            return str?.Replace("\"", "\"\"");
        }

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate
        {
            get => (items) =>
            {
                // A null item list yields an empty string instead of throwing.
                return String.Join(" || ", items ?? new string[0]);
            };
        }

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql
        {
            get => GetDefaultFunc_GetTablePreviewSql();
        }

        /// <summary>
        /// The three patterns are tried in order: LIMIT with OFFSET, then LIMIT alone, then OFFSET
        /// alone. Each is anchored to the end of the text, so only a trailing clause is rewritten.
        /// </summary>
        private static readonly Regex _reg1 = new Regex(@"\blimit\b\s+(?<limit>.+)offset(?<offset>.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex _reg2 = new Regex(@"\blimit\b\s+(?<limit>.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex _reg3 = new Regex(@"\boffset\b\s+(?<offset>.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql
        {
            get => (primitiveSql, rowLimit) =>
            {
                // Trailing semicolons are stripped because the text is either nested as a subquery
                // or extended with a clause, and both fail after a semicolon.
                primitiveSql = primitiveSql.TrimEnd(';');
                // The fallback wraps the query as a derived table, which limits rows whatever the
                // inner clauses are. For example, rowLimit 100 gives select * from (q) TMP limit
                // 100.
                var simpleSql = new string[] { String.Format("select * from ({0}) TMP limit {1}", primitiveSql, rowLimit) };
                // 1. Can't handle 'union+limit/offset'
                if (primitiveSql.IndexOf("union", StringComparison.InvariantCultureIgnoreCase) != -1) return simpleSql;
                string sql = primitiveSql;
                // 2. Replace limit|offset
                var m = _reg1.Match(sql);
                if (m.Success)
                {
                    string limit = m.Groups["limit"].Value;
                    string offset = m.Groups["offset"].Value;
                    // More closing than opening parentheses in the captured offset means the match
                    // ran out of a subquery, so the query is wrapped instead.
                    if (offset.Count(c => c == ')') > offset.Count(c => c == '(')) return simpleSql;
                    if (int.TryParse(limit, out int limitNum1) && limitNum1 > 0)
                    {
                        // The smaller of the query's own limit and the preview limit wins. LIMIT
                        // 50 with rowLimit 100 stays 50, while LIMIT 500 becomes 100. A limit that
                        // is not a positive integer literal takes the wrapped form.
                        int rowLimit1 = (rowLimit > limitNum1 ? limitNum1 : rowLimit);
                        string wh = String.Format("limit {0} offset {1}", rowLimit1, offset.Trim());
                        string res = _reg1.Replace(sql, wh);
                        return new string[] { res };
                    }
                    else
                    {
                        return simpleSql;
                    }
                }
                // 3. Replace limit
                m = _reg2.Match(sql);
                if (m.Success)
                {
                    // Uses the same min-of-limits rule as above; no OFFSET follows here, because
                    // the combined pattern already failed.
                    if (int.TryParse(m.Groups["limit"].Value, out int limitNum2) && limitNum2 > 0)
                    {
                        int rowLimit2 = (rowLimit > limitNum2 ? limitNum2 : rowLimit);
                        string wh = String.Format("limit {0}", rowLimit2);
                        string res = _reg2.Replace(sql, wh);
                        return new string[] { res };
                    }
                    else
                    {
                        return simpleSql;
                    }
                }
                // 4. Replace offset
                m = _reg3.Match(sql);
                if (m.Success)
                {
                    string offset = m.Groups["offset"].Value;
                    // An OFFSET closed by an unmatched parenthesis belongs to a subquery, so the
                    // whole query is wrapped instead.
                    if (offset.Count(c => c == ')') > offset.Count(c => c == '(')) return simpleSql;
                    // With only an OFFSET, the preview limit is placed before it. For example,
                    // offset 10 with rowLimit 100 gives limit 100 offset 10.
                    string wh = String.Format("limit {0} offset {1}", rowLimit, offset.Trim());
                    string res = _reg3.Replace(sql, wh);
                    return new string[] { res };
                }
                // 5. append sql
                return new string[] { String.Format("{0} limit {1}", primitiveSql, rowLimit) };
            };
        }

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName
        {
            get => () => { return null; };
        }


        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb
        {
            // Reports that import to a local database is never possible, whatever the connection
            // string.
            get => (connectionString) => false;
        }

        #endregion
    }
}
