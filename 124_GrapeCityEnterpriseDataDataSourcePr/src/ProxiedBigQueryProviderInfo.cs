using System;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.BigQuery;

public sealed class ProxiedBigQueryProviderInfo : ProviderInfoBase
{
    public override string ProviderName => "BigQuery";

    public override string DisplayName => "BigQuery";

    public override string Category => "RDBMS";

    public override bool AllowProcedure => false;

    public override bool IsProxied => true;

    public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired
        => () => false;
    public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => QuoteParameter;

    private (string exp, string name) QuoteParameter(string parameterName) => ($"@{parameterName}", parameterName);
    public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => items => "concat(" + string.Join(",", items ?? Array.Empty<string>()) + ")";
    public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => GetDefaultFunc_GetTablePreviewSql();
    public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) => new[] { $"select * from ({primitiveSql}) TMP limit {rowLimit}" };
    /// <summary>
    /// Quotes each part with `, doubling the quote inside a name; a null or empty schema gives
    /// the table alone.
    /// </summary>
    public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schema, table, connection) =>
        string.IsNullOrEmpty(schema)
            ? $"`{EscapeQuotationMark(table)}`"
            : $"`{EscapeQuotationMark(schema)}`.`{EscapeQuotationMark(table)}`";

    private string EscapeQuotationMark(string str) => str?.Replace("`", "``");
    public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

    public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => _ => false;
}
