/*
 * Describes the MySql provider to shared provider code through fixed names and capability flags,
 * plus delegates that build MySql-specific SQL. Table names are quoted with backticks,
 * concatenation uses CONCAT, and previews wrap a query in a LIMIT subquery. Parameter quoting and
 * table previews use the base class defaults.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.MySql.Internal;
using System;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.MySql.Internal
{
    public class MySqlProviderInfo : ProviderInfoBase
    {
        public override string ProviderName { get { return "MySql"; } }
        public override string DisplayName { get { return "MySql"; } }
        public override string Category { get { return "RDBMS"; } }
        public override bool AllowProcedure { get { return true; } }
        public override bool SupportDirectQuery { get { return true; } }

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () =>
        {
            return false;
        };
        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => GetDefaultFunc_GetQuoteParameter();
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schema, table, connection) =>
        {
            // Example: schema "db" and table "a`b" give `db`.`a``b`, while a null or empty schema
            // gives only the quoted table.
            return string.IsNullOrEmpty(schema) ? $"`{EscapeQuotationMark(table)}`" : $"`{EscapeQuotationMark(schema)}`.`{EscapeQuotationMark(table)}`";
        };
        string EscapeQuotationMark(string str)
        {
            // Doubling each backtick keeps it inside the quoted identifier.
            return str?.Replace("`", "``");
        }

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => (string[] items) =>
            items == null || items.Length == 0 ? "" : "CONCAT(" + string.Join(",", items) + ")";
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (string primitiveSql, int rowLimit) =>
        {
            // Example: "select a from t" with rowLimit 10 gives select * from (select a from t)
            // TMP limit 10.
            return new string[1]
            {
                string.Format("select * from ({0}) TMP limit {1}", primitiveSql, rowLimit)
            };
        };
        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => GetDefaultFunc_GetTablePreviewSql();
        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () =>
        {
            return null;
        };

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => connectionString =>
        {
            return false;
        };
    }
}
