/*
 * Describes the Oracle provider to the data-source layer: its names and category, that stored
 * procedures and direct queries are allowed, and delegates that build Oracle-specific SQL
 * fragments. Parameters are named with a colon prefix, and identifiers are double-quoted with
 * inner quotes doubled. Preview queries are produced as two alternative row-limited statements.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Oracle.Internal
{
    public class OracleProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "Oracle";
        public override string DisplayName => "Oracle";
        public override string Category => "RDBMS";

        public override bool AllowProcedure => true;

        public override bool SupportDirectQuery => true;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        /// <summary>
        /// Returns the placeholder and the bare name, e.g. "id" gives (":id", "id").
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => (p) => (":" + p, p);

        /// <summary>
        /// Example: schema "HR" and table my"tab give "HR"."my""tab"; a null or empty schema yields
        /// only the quoted table name.
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schemaName, tableName, connection) =>
        {
            var quoteNames = new[] { @"""{0}"".""{1}""", @"""{0}""" };
            if (string.IsNullOrEmpty(schemaName))
                return string.Format(quoteNames[1], EscapeQuotationMark(tableName));
            else
                return string.Format(quoteNames[0], EscapeQuotationMark(schemaName), EscapeQuotationMark(tableName));
        };

        string EscapeQuotationMark(string str)
        {
            return str?.Replace(@"""", @"""""");
        }

        /// <summary>
        /// ["a", "b"] becomes "a || b"; null items join an empty array and give an empty string.
        /// </summary>
        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => (items) => string.Join(" || ", items ?? new string[] { });

        /// <summary>
        /// Returns two candidates for the same preview. With rowLimit 100, the first wraps the
        /// table and filters ROWNUM&lt;=100, and the second uses FETCH FIRST 100 ROWS ONLY.
        /// </summary>
        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => (schema, table, rowLimit, connection) =>
        {
            var tableName = FuncQuoteTableName(schema, table, connection);
            return new[]
            {
                $@"select * from (select * from {tableName}) where ROWNUM<={rowLimit}",
                $@"select * from {tableName} FETCH FIRST {rowLimit} ROWS ONLY",
            };
        };

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) => 
              new[]
              {
                $@"select * from ({primitiveSql}) where ROWNUM<={rowLimit}",
                $@"select * from ({primitiveSql}) FETCH FIRST {rowLimit} ROWS ONLY"
              };

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;
        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => (_) => false;
    }
}
