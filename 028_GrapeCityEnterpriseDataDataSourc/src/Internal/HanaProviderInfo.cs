/*
 * Describes HANA to the shared provider layer: its identity and capability flags, plus delegates
 * for quoting parameters and identifiers, joining strings and building preview SQL. The command
 * wrapper uses FuncQuoteParameter to name its parameters.
 */
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using ValueTuple = System.ValueTuple;

namespace GrapeCity.Enterprise.Data.DataSource.Hana.Internal
{
    internal class HanaProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "Hana";

        public override string DisplayName => "Hana";

        public override string Category => "RDBMS";

        public override bool AllowProcedure => true;

        /// <summary>
        /// 是否支持直接执行SQL
        /// </summary>
        public override bool SupportDirectQuery => true;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        /// <summary>
        /// The first item is the colon-prefixed form used in SQL text and the second is the bare
        /// name; for example, "id" gives (":id", "id").
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => p => (":" + p, p);

        /// <summary>
        /// Example: schema "S" and table my"t give "S"."my""t"; a null or empty schema gives just
        /// the quoted table name.
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schemaName, tableName, connection) => string.IsNullOrEmpty(schemaName) ?
                    this.EscapeNameItem(tableName) :
                    this.EscapeNameItem(schemaName) + "." + this.EscapeNameItem(tableName);

        /// <summary>
        /// Embedded double quotes are doubled, and a null input yields an empty quoted name.
        /// </summary>
        private string EscapeNameItem(string str) => "\"" + str?.Replace("\"", "\"\"") + "\"";

        /// <summary>
        /// Example: ["a", "b"] becomes "a || b", and null gives an empty string.
        /// </summary>
        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => items => items == null ? "" : string.Join(" || ", items);

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => base.GetDefaultFunc_GetTablePreviewSql();

        /// <summary>
        /// Example: rowLimit 10 with "select * from T" gives the single statement "select top 10 *
        /// from (select * from T) TMP".
        /// </summary>
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) => new string[] { $"select top {rowLimit} * from ({primitiveSql}) TMP" };

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => connectionString => false;

        public override ProviderInfoDelegates.HasDataSourceParameters FuncHasDataSourceParameters => connectionString => false;
    }
}
