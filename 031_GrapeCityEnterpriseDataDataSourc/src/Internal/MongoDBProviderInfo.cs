/*
 * Describes the MongoDB data provider to the common provider layer. It supports native queries but
 * not procedures, indexed parameters or import to a local database, and it uses base-class
 * defaults for quoting, string concatenation and preview SQL.
 */
namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
  using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
  using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
  using ProviderInfoDelegates = GrapeCity.Enterprise.Data.DataSource.Common.Provider.ProviderInfoDelegates;

  internal class MongoDBProviderInfo : ProviderInfoBase
  {
    public override string ProviderName => "MongoDB";

    public override string DisplayName => "MongoDB";

    public override string Category => "NoSqlDB";

    /// <summary>
    /// Unlike the expression-bodied members, this value is set once per instance; the others are
    /// evaluated on every read, so FuncGetPreviewSql builds a new GcSqlParser each time it is
    /// accessed.
    /// </summary>
    public override bool AllowProcedure { get; } = false;

    public override bool SupportNativeQuery => true;

    public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

    public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => GetDefaultFunc_GetQuoteParameter();

    public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => GetDefaultFunc_GetQuoteTableName();

    public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => GetDefaultFunc_GetStrConcate();

    public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => GetDefaultFunc_GetTablePreviewSql();

    public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => GetDefaultFunc_GetPreviewSql(new GcSqlParser(null));

    public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

    /// <summary>
    /// Ignores the connection string and reports false for every input.
    /// </summary>
    public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => connectionString => false;
  }
}
