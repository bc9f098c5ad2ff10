/*
 * Describes the GBase8a SQL dialect for proxied connections: how parameters, table names and
 * concatenations are written and how previews are limited. Each rule is returned as a delegate for
 * callers to invoke.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.GBase8a
{
    public sealed class ProxiedGBase8aProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "GBase8a";

        public override string DisplayName => "GBase8a";

        public override string Category => "RDBMS";

        public override bool AllowProcedure => true;

        public override bool IsProxied => true;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired =>
            () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => Gbase8aQuoteParameter;

        (string, string) Gbase8aQuoteParameter(string parameterName)
        {
            // Returns the placeholder form and the bare name, so "id" gives ("@id", "id").
            return ("@" + parameterName, parameterName);
        }

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate =>
            (string[] items) =>
            {
                // A null or empty list gives "", and a single item is returned unchanged without
                // CONCAT.
                if (items == null || items.Length == 0) return "";
                if (items.Length == 1) return items[0];
                // For example, ["a", "b"] gives "CONCAT(a,b)".
                return $"CONCAT({string.Join(",", items)})";
            };

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => base.GetDefaultFunc_GetTablePreviewSql();

        /// <summary>
        /// Wraps the query as a derived table aliased TMP, so rowLimit 10 ends in "limit 10".
        /// </summary>
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (string primitiveSql, int rowLimit) =>
            new string[]
            {
                $"select * from ({primitiveSql}) TMP limit {rowLimit}"
            };

        /// <summary>
        /// The schema is added only when it is non-empty, so schema s and table t produce "s"."t".
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName =>
            (schema, table, connection) => string.IsNullOrEmpty(schema) ? $@"""{EscapeQuotationMark(table)}""" : $@"""{EscapeQuotationMark(schema)}"".""{EscapeQuotationMark(table)}""";

        string? EscapeQuotationMark(string? str)
        {
            // Doubles embedded quotes, so my"t becomes my""t, and null stays null.
            return str?.Replace("\"", "\"\"");
        }

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => (connectionString) => false;
    }
}
