using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.Internal
{
    /// <summary>
    /// Describes the Salesforce provider: a web source queried through SOQL, no procedures, no
    /// import into the local database.
    /// </summary>
    internal class SalesforceProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "Salesforce";

        public override string DisplayName => "Salesforce";

        public override string Category => "Web";

        public override bool AllowProcedure => false;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => GetDefaultFunc_GetQuoteParameter();

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => GetDefaultFunc_GetQuoteTableName();

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => GetDefaultFunc_GetStrConcate();

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => GetDefaultFunc_GetTablePreviewSql();

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => GetDefaultFunc_GetPreviewSql(new GcSqlParser(null));

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => connectionString => false;
    }
}
