/*
 * Describes the proxied GBase8s provider: names, category, capability flags and the delegates used
 * to build parameter markers, concatenations, preview queries and table names; local-db import is
 * never offered.
 */
using System;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.GBase8s;

public sealed class ProxiedGBase8sProviderInfo : ProviderInfoBase
{
    public override string ProviderName => "GBase8s";

    public override string DisplayName => "GBase8s";

    public override string Category => "RDBMS";

    public override bool AllowProcedure => true;

    public override bool IsProxied => true;

    public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired
        => () => false;
    public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => Gbase8sQuoteParameter;

    private (string exp, string name) Gbase8sQuoteParameter(string parameterName) => ($"@{parameterName}", parameterName);
    /// <summary>
    /// A null list joins to an empty string; a and b give a || b.
    /// </summary>
    public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => items => string.Join(" || ", items ?? Array.Empty<string>());
    public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => GetDefaultFunc_GetTablePreviewSql();
    /// <summary>
    /// For limit 10 the query becomes select * from (query) TMP limit 10.
    /// </summary>
    public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) => new[] { $"select * from ({primitiveSql}) TMP limit {rowLimit}" };
    public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schema, table, connection) =>
    {
        return string.IsNullOrEmpty(schema)
            ? string.Format("{0}", EscapeQuotationMark(table))
            : string.Format("{0}.{1}", EscapeQuotationMark(schema), EscapeQuotationMark(table));
    };

    /// <summary>
    /// Double quotes are removed rather than escaped; null stays null.
    /// </summary>
    private string EscapeQuotationMark(string str) => str?.Replace("\"", "");
    public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

    public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => _ => false;
}
