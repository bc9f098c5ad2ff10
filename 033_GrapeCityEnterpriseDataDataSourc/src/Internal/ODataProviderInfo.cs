/*
 * Describes the OData provider to the shared data-source layer: it is named "OData", listed under
 * the "Web" category, allows no procedures, needs no indexed parameters and reports no underlying
 * provider. Quoting, string concatenation and preview-SQL building use the base class defaults.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;

namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    internal class ODataProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "OData";

        public override string DisplayName => "OData";

        public override string Category => "Web";

        public override bool AllowProcedure => false;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => GetDefaultFunc_GetQuoteParameter();

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => GetDefaultFunc_GetQuoteTableName();

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => GetDefaultFunc_GetStrConcate();

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => GetDefaultFunc_GetTablePreviewSql();

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => GetDefaultFunc_GetPreviewSql(new GcSqlParser(null));

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

        /// <summary>
        /// Every connection string is rejected for import into a local database.
        /// </summary>
        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => connectionString => false;

    }
}
