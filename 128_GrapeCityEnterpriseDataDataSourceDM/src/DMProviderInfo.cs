using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.DM
{
    /// <summary>
    /// DM follows Oracle's dialect: ":name" parameters, double-quoted names, "||" concatenation;
    /// it also takes LIMIT.
    /// </summary>
    public class DMProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "DM";

        public override string DisplayName => "DM";

        public override string Category => "RDBMS";

        public override bool AllowProcedure => false;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => p => (":" + p, p);

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schema, table, connection) =>
            string.IsNullOrEmpty(schema)
                ? $"\"{EscapeQuotationMark(table)}\""
                : $"\"{EscapeQuotationMark(schema)}\".\"{EscapeQuotationMark(table)}\"";

        private string EscapeQuotationMark(string str) => str?.Replace("\"", "\"\"");

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => items => string.Join(" || ", items ?? new string[] { });

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => GetDefaultFunc_GetTablePreviewSql();

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) => new[] { $"select * from ({primitiveSql}) TMP limit {rowLimit}" };

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => _ => false;
    }
}
