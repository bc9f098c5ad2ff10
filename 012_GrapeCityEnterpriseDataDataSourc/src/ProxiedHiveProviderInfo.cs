/*
 * Describes Hive to the proxied data source layer: names, category and capabilities. It also
 * supplies delegates for quoting parameters and table names, string concatenation and preview SQL.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System;
using System.Data.Common;
using static GrapeCity.Enterprise.Data.DataSource.Common.Provider.ProviderInfoDelegates;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.Hive
{
    public class ProxiedHiveProviderInfo : ProviderInfoBase
    {
        /// <summary>
        /// Yields "Hive": splitting "ProxiedHiveProviderInfo" on "ProviderInfo" gives
        /// "ProxiedHive", and dropping the seven characters of "Proxied" leaves "Hive".
        /// </summary>
        public override string ProviderName => nameof(ProxiedHiveProviderInfo).Split("ProviderInfo")[0].Substring("Proxied".Length);
        public override string DisplayName => "Hive";
        public override string Category => "RDBMS";

        public override bool AllowProcedure => false;
        public override bool IsProxied => true;
        public override bool SupportDirectQuery => true;

        public override IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        public override GetQuoteParameter FuncQuoteParameter => HiveQuoteParameter;

        private (string parameterName, string parameterNameInSql) HiveQuoteParameter(string parameterName)
        {
            // The first value carries the "@" prefix; the second is the bare form used in SQL
            // text, which GcProxiedHiveCommand reads.
            return ($"@{parameterName}", parameterName);
        }

        /// <summary>
        /// Backtick-quotes each part and doubles embedded backticks, so schema "db" with table
        /// "a`b" gives `db`.`a``b`. A null or empty schema yields only the table part.
        /// </summary>
        public override GetQuoteName FuncQuoteTableName => (schema, table, connection) =>
        {
            if(string.IsNullOrEmpty(schema))
            {
                return $"`{EscapeQuotationMark(table)}`";
            }
            return $"`{EscapeQuotationMark(schema)}`.`{EscapeQuotationMark(table)}`";
        };

        private string EscapeQuotationMark(string str)=>str?.Replace("`", "``");

        /// <summary>
        /// A null item list gives an empty string.
        /// </summary>
        public override GetStrConcate FuncStrConcate => (items) => string.Join(" || ", items ?? new string[0]);

        public override GetTablePreviewSql FuncGetTablePreviewSql => base.GetDefaultFunc_GetTablePreviewSql();

        /// <summary>
        /// Wraps the query as a subquery aliased TMP so the limit applies to it; rowLimit 100 gives
        /// "select * from (q) TMP limit 100".
        /// </summary>
        public override GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) => new string[]
        {
            $"select * from ({primitiveSql}) TMP limit {rowLimit}"
        };

        public override GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

        public override CanImportToLocalDb FuncCanImportToLocalDb => (connectionString) => false;

    }
}
