/*
 * Describes the Snowflake provider to the shared provider framework by overriding ProviderInfoBase
 * members: identifying names, the RDBMS category, feature flags, and delegates that build SQL
 * fragments. Parameters get a colon prefix, identifiers are wrapped in double quotes with any
 * embedded double quote doubled, strings are joined with ||, and previews wrap a query in a
 * subselect with LIMIT.
 */
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.Snowflake.Internal
{
    public class SnowflakeProviderInfo: ProviderInfoBase
    {
        public override string ProviderName =>"Snowflake";
        public override string DisplayName => "Snowflake";
        public override string Category => "RDBMS";
        public override bool AllowProcedure => false;
        public override bool SupportDirectQuery { get; } = true;
        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired =>
            () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter =>
            SnowflakeQuoteParameter;

        /// <summary>
        /// The first item is the placeholder written into SQL and the second is the bare name, so
        /// "orderId" gives (":orderId", "orderId").
        /// </summary>
        private (string, string) SnowflakeQuoteParameter(string parameterName)
            => (":" + parameterName, parameterName);

        /// <summary>
        /// With schema my"s and table t the result is "my""s"."t"; with an empty schema only "t" is
        /// produced.
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schemaName, tableName, connection) =>
        {
            var queryString = string.IsNullOrEmpty(schemaName)
                ? "\"{0}\""
                : "\"{0}\".\"{1}\"";
            return string.IsNullOrEmpty(schemaName)
                ? string.Format(queryString, EscapeQuotationMark(tableName))
                : string.Format(queryString, EscapeQuotationMark(schemaName), EscapeQuotationMark(tableName));
        };

        private string EscapeQuotationMark(string str) => str?.Replace("\"", "\"\"");
        
        /// <summary>
        /// A null item list gives an empty string rather than throwing.
        /// </summary>
        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => items =>
            string.Join(" || ", items ?? new string[0]);

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql =>
            GetDefaultFunc_GetTablePreviewSql();

        /// <summary>
        /// With primitiveSql q and rowLimit 100 the single statement is select * from (q) TMP limit
        /// 100.
        /// </summary>
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) =>
            new[] { string.Format("select * from ({0}) TMP limit {1}", primitiveSql, rowLimit) };

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName
            => () => null;
        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb =>(connectionString) => false;
    }
}
