/*
 * Describes the ElasticSearchDSL data provider to the shared provider framework. It is a no-SQL
 * category provider that runs native queries, has no stored procedures, uses unindexed parameters
 * and cannot import into a local database. Quoting, string concatenation and preview-SQL behaviour
 * come from the base class defaults.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using Serilog;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL
{
    public class ElasticSearchProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "ElasticSearchDSL";

        public override string DisplayName => "ElasticSearchDSL";
        public override string Category => "NoSqlDB";
        public override bool AllowProcedure => false;

        public override bool SupportNativeQuery => true;

        /// <summary>
        /// Returns false, so parameters are matched by name rather than by position.
        /// </summary>
        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => GetDefaultFunc_GetQuoteParameter();

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => GetDefaultFunc_GetQuoteTableName();

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => GetDefaultFunc_GetStrConcate();

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => GetDefaultFunc_GetTablePreviewSql();

        /// <summary>
        /// Each read of this property builds a new GcSqlParser and a fresh default delegate,
        /// because the expression body runs on every access.
        /// </summary>
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => GetDefaultFunc_GetPreviewSql(new GcSqlParser(null));

        /// <summary>
        /// The data source argument is ignored, so every source reports that it cannot be imported
        /// into a local database.
        /// </summary>
        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => _ => false;

        /// <summary>
        /// Reports this provider's own name as the underlying provider, since no other engine sits
        /// beneath it.
        /// </summary>
        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => ProviderName;
    }
}
