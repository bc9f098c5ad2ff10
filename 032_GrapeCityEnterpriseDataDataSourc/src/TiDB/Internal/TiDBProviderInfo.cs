/*
 * Describes the TiDB provider: its names, no stored procedures, backtick quoting of table names,
 * CONCAT for string joins and LIMIT-based preview queries.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.TiDB.Internal
{
    public class TiDBProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "TiDB";
        public override string DisplayName => "TiDB";
        public override string Category => "RDBMS";
        public override bool AllowProcedure => false;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;
        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => base.GetDefaultFunc_GetQuoteParameter();
        /// <summary>
        /// Backticks inside names are doubled, so schema "s" with table "a`b" gives `s`.`a``b`; a
        /// null or empty schema yields the table part alone.
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schema, table, connection) =>
            string.IsNullOrEmpty(schema)
                ? string.Format("`{0}`", EscapeQuotationMark(table))
                : string.Format("`{0}`.`{1}`", EscapeQuotationMark(schema), EscapeQuotationMark(table));

        private string EscapeQuotationMark(string str) => str?.Replace("`", "``");

        /// <summary>
        /// Null or empty input gives the empty literal ''. Otherwise items are joined as given, so
        /// a and b become CONCAT(a,b).
        /// </summary>
        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => items =>
            items == null || items.Length == 0 ? "''" : "CONCAT(" + string.Join(",", items) + ")";
        /// <summary>
        /// The query becomes a subquery aliased TMP, so rowLimit 100 gives "select * from (...) TMP
        /// limit 100".
        /// </summary>
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) =>
            new string[] { string.Format("select * from ({0}) TMP limit {1}", primitiveSql, rowLimit) };
        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => base.GetDefaultFunc_GetTablePreviewSql();

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;
        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => connectionString => false;
    }
}
