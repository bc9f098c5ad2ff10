/*
 * Describes the SQLite provider to the shared data-source layer. It supplies fixed names and a
 * category, feature flags, and delegates that build provider-specific SQL text. Parameter quoting,
 * table-name quoting and table preview come from the base class defaults.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System.Linq;
using System.Data.SQLite;

namespace GrapeCity.Enterprise.Data.DataSource.SQLite.Internal
{
    class SqliteProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "SQLite";

        public override string DisplayName => "SQLite";

        public override string Category => "RDBMS";

        public override bool AllowProcedure => true;

        public override bool SupportDirectQuery => true;

        /// <summary>
        /// Reports that indexed parameters are not required for this provider.
        /// </summary>
        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => base.GetDefaultFunc_GetQuoteParameter();
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => base.GetDefaultFunc_GetQuoteTableName();

        /// <summary>
        /// Joins the items with SQL's || operator, so a and b become "a || b". A null list gives an
        /// empty string.
        /// </summary>
        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => (items) => string.Join(" || ", items ?? (new string[] { }));

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => base.GetDefaultFunc_GetTablePreviewSql();

        /// <summary>
        /// Wraps the query as a subquery aliased TMP and returns it as a one-element array. For
        /// example, with a row limit of 100 the result is "select * from (...) TMP limit 100".
        /// </summary>
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) => new[] { $"select * from ({primitiveSql}) TMP limit {rowLimit}" };

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => null;

        /// <summary>
        /// Reports that no connection string can be imported into a local database.
        /// </summary>
        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => (connectionString) => false;

    }
}
