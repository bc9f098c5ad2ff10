using Belrovan.Data.Extraction.Adapter.Base;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.SqlServer
{
    internal class SqlServerAdapterProviderInfo : AdapterProviderInfoBase
    {
        public override string ProviderName => "SqlServerAdapter";

        public override string DisplayName => "SqlServerAdapter";

        /// <summary>
        /// SQL Server has no LIMIT: the query is wrapped and capped with TOP.
        /// </summary>
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) =>
            new[] { $"select top {rowLimit} * from ({primitiveSql}) TMP" };

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schema, table, connection) =>
            string.IsNullOrEmpty(schema)
                ? $"[{table?.Replace("]", "]]")}]"
                : $"[{schema.Replace("]", "]]")}].[{table?.Replace("]", "]]")}]";
    }
}
