/*
 * Describes how SQL is built for MonetDB: identifier quoting, string concatenation, row-limited
 * preview queries, and capability flags such as procedure and direct-query support. The table
 * preview delegate reuses the table-quoting delegate, which in turn relies on EscapeQuotationMark.
 */
using System;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using static GrapeCity.Enterprise.Data.DataSource.Common.Provider.ProviderInfoDelegates;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB
{
    /// <inheritdoc/>
    public class MonetDBProviderInfo : ProviderInfoBase
    {
        /// <inheritdoc/>
        public override string ProviderName => "MonetDB";

        /// <inheritdoc/>
        public override string DisplayName => "MonetDB";

        /// <inheritdoc/>
        public override string Category => "RDBMS";

        /// <inheritdoc/>
        public override bool AllowProcedure => true;


        /// <inheritdoc/>
        public override bool SupportDirectQuery => true;

        /// <inheritdoc/>
        public override IndexedParametersRequired FuncIndexedParametersRequired => () => false; 
        /// <inheritdoc/>
        public override GetQuoteParameter FuncQuoteParameter => GetDefaultFunc_GetQuoteParameter();
        /// <inheritdoc/>
        public override GetStrConcate FuncStrConcate => items
            => items == null || items.Length == 0? "" : items.Length == 1? items[0] : "CONCAT(" + string.Join(",", items) + ")";
        /// <inheritdoc/>
        public override GetTablePreviewSql FuncGetTablePreviewSql => (schema, table, rowLimit, connection) =>
        {
            // For schema sys and table my"t the quoted name is "sys"."my""t", and with rowLimit 50
            // the query becomes select * from "sys"."my""t" TMP limit 50.
            string qTable = this.FuncQuoteTableName(schema, table, connection);
            string sql = string.Format("select * from {0} TMP limit {1}", qTable, rowLimit);
            return new[] { sql };
        };
        /// <inheritdoc/>
        public override GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) =>
        {
            // The caller's SQL is wrapped as a derived table aliased TMP so the limit applies to
            // its result; for example, select 1 with rowLimit 10 gives select * from (select 1)
            // TMP limit 10.
            string sql = string.Format("select * from ({0}) TMP limit {1}", primitiveSql, rowLimit);
            return new[] { sql };
        };

        /// <inheritdoc/>
        public override GetQuoteName FuncQuoteTableName => (schemaName, tableName, connection) =>
        {
            // A null or empty schema yields just the quoted table name.
            if(!string.IsNullOrEmpty(schemaName))
                return '"' + EscapeQuotationMark(schemaName) + "\".\"" + EscapeQuotationMark(tableName) + '"';
            else
                return '"' + EscapeQuotationMark(tableName) + '"';
        };

        /// <summary>
        /// Doubling each double quote keeps a name that contains one inside a single quoted
        /// identifier; a null input stays null.
        /// </summary>
        private string EscapeQuotationMark(string str) => str?.Replace("\"", "\"\"");

        /// <inheritdoc/>
        public override GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

        /// <inheritdoc/>
        public override CanImportToLocalDb FuncCanImportToLocalDb => connectionString => false;
    }
}
