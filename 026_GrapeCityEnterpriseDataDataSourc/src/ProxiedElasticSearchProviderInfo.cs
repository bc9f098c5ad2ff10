/*
 * Describes the proxied ElasticSearch source to the data layer as a NoSQL provider with no
 * procedures and named parameters. It supplies SQL builders for concatenation, quoting and
 * previews. A table preview is built from the table's column schema, while a SQL preview just gets
 * a LIMIT appended when it has none.
 */
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.ElasticSearch
{
    public class ProxiedElasticSearchProviderInfo : ProviderInfoBase
    {
        /// <summary>
        /// Finds a LIMIT clause anywhere in the text, in any case, when it follows whitespace and
        /// is followed by one whitespace character and digits.
        /// </summary>
        private static readonly Regex matchSqlLimit = new Regex(@"\slimit\s(\d+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public override string ProviderName => "ElasticSearch";

        public override string DisplayName => "ElasticSearch";

        public override string Category => "NoSqlDB";

        public override bool AllowProcedure => false;

        public override bool IsProxied => true;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        /// <summary>
        /// Null or empty input yields an empty string, and ["a","b"] yields CONCAT(a,b) with the
        /// items used exactly as given.
        /// </summary>
        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => (items) => items == null || items.Length == 0 ? "" : "CONCAT(" + string.Join(",", items) + ")";

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => (schemaName, tableName, rowLimit, dbConnection) =>
        {
            if (dbConnection.State != System.Data.ConnectionState.Open)
            {
                dbConnection.Open();
            }
            // Only the table-name slot is restricted, and the returned column rows become the
            // select list.
            var columnsInfo = dbConnection.GetSchema("columns", new string[] { null, null, tableName, null });
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("select");
            for (int i = 0; i < columnsInfo.Rows.Count; i++)
            {
                var columnName = columnsInfo.Rows[i]["ColumnName"] as string;
                // Each name is double-quoted with inner quotes doubled and followed by a comma, so
                // my"col is written as "my""col",.
                sbSql.Append($" \"{columnName?.Replace("\"", "\"\"")}\",");
            }
            // Drops the comma after the last column.
            sbSql.Remove(sbSql.Length - 1, 1);
            sbSql.Append($" from \"{tableName?.Replace("\"", "\"\"")}\" limit {rowLimit}");
            return new[] { sbSql.ToString() };
        };

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) =>
        {
            // An existing limit is kept, so "select * from t limit 5" is unchanged, while "select
            // * from t" with rowLimit 100 becomes "select * from t LIMIT 100".
            string previewSql = matchSqlLimit.IsMatch(primitiveSql) ? primitiveSql : primitiveSql + $" LIMIT {rowLimit}";
            return new[] { previewSql };
        };

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => (connectionString) => false;

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => (parameterName) => (parameterName: "@" + parameterName, quotedParameter: parameterName);

        /// <summary>
        /// Schema and connection are ignored, and only the table name is double-quoted with inner
        /// quotes doubled.
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schema, table, connection) => $"\"{table?.Replace("\"", "\"\"")}\"";
    }
}
