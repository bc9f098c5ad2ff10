using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using Serilog;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Excel.Internal
{
    /// <summary>
    /// Declares an Excel workbook as a file-category provider, one table per sheet; stored
    /// procedures and indexed parameters are not supported.
    /// </summary>
    internal class ExcelProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "Excel";

        public override string DisplayName => "Excel";

        public override string Category => "File";

        public override bool AllowProcedure => false;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => this.GetDefaultFunc_GetQuoteParameter();

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => this.GetDefaultFunc_GetQuoteTableName();

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => this.GetDefaultFunc_GetStrConcate();

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => this.GetDefaultFunc_GetTablePreviewSql();

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => this.GetDefaultFunc_GetPreviewSql(new GcSqlParser(null));

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => "PostgresAdapter";

        /// <summary>
        /// Local import is allowed only for workbooks that are not loaded over the network.
        /// </summary>
        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb =>
            (string connectionString) => new NetSourceLoader().CouldLoad(connectionString, null) == false;

        public override ProviderInfoDelegates.HasDataSourceParameters FuncHasDataSourceParameters =>
            (string connectionString) =>
                SourceLoaderProvider.GetLoader(connectionString) is NetSourceLoader netSourceLoader
                && netSourceLoader.HasDataSourceParameters(connectionString);

        public override ProviderInfoDelegates.GetDataSourceParameters FuncGetDataSourceParameters =>
            (string connectionString) =>
                SourceLoaderProvider.GetLoader(connectionString) is NetSourceLoader netSourceLoader
                    ? netSourceLoader.GetDataSourceParameters(connectionString)
                    : new System.Collections.Generic.List<DataSourceParameterDefinition>();

        public override ProviderInfoDelegates.CheckUsedDataSourceParameters FuncCheckUsedDataSourceParameters =>
            (connectionString, sql) =>
                SourceLoaderProvider.GetLoader(connectionString) is NetSourceLoader netSourceLoader
                && netSourceLoader.HasDataSourceParameters(connectionString)
                    ? netSourceLoader.GetDataSourceParameters(connectionString).Select(p => (p.TableName, p.Name, p.DefaultValue)).ToList()
                    : new System.Collections.Generic.List<(string tableName, string paramName, string paramVlalue)>();
    }
}
