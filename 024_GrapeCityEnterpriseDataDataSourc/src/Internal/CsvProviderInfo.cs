/*
 * Describes a CSV source to the data source framework: fixed provider and display names, the
 * "File" category, no stored procedures, the framework's default quoting, concatenation and
 * preview-SQL builders, and a fixed underlying provider name. The three parameter delegates look
 * up a loader for the connection string and answer from it only when it is a NetSourceLoader; for
 * any other loader they return false or an empty list. Import to a local database is allowed only
 * when a fresh NetSourceLoader reports it cannot load the connection string.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using Serilog;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Csv.Internal
{
    internal class CsvProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "Csv";

        public override string DisplayName => "Csv";

        public override string Category => "File";

        public override bool AllowProcedure => false;

        /// <summary>
        /// Parameters are never required to be indexed.
        /// </summary>
        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => this.GetDefaultFunc_GetQuoteParameter();

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => this.GetDefaultFunc_GetQuoteTableName();

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => this.GetDefaultFunc_GetStrConcate();

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => this.GetDefaultFunc_GetTablePreviewSql();

        /// <summary>
        /// Each read of this property builds a new GcSqlParser and a new delegate.
        /// </summary>
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => this.GetDefaultFunc_GetPreviewSql(new GcSqlParser(null));

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName =>()=> "PostgresAdapter";

        /// <summary>
        /// A connection string that NetSourceLoader can load is reported as not importable.
        /// </summary>
        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb =>
            (string connectionString) => new NetSourceLoader().CouldLoad(connectionString, null) == false;

        public override ProviderInfoDelegates.HasDataSourceParameters FuncHasDataSourceParameters =>
            (string connectionString) =>
                {
                    var loader = SourceLoaderProvider.GetLoader(connectionString);
                    if (loader is NetSourceLoader netSourceLoader)
                    {
                        return netSourceLoader.HasDataSourceParameters(connectionString);
                    }
                    return false;
                };

        public override ProviderInfoDelegates.GetDataSourceParameters FuncGetDataSourceParameters =>
            (string connectionString) => 
                {
                    var loader = SourceLoaderProvider.GetLoader(connectionString);
                    if (loader is NetSourceLoader netSourceLoader)
                    {
                        return netSourceLoader.GetDataSourceParameters(connectionString);
                    }
                    return new System.Collections.Generic.List<DataSourceParameterDefinition>();
                };

        public override ProviderInfoDelegates.CheckUsedDataSourceParameters FuncCheckUsedDataSourceParameters =>
            (connectionString, sql) =>
                {
                    var loader = SourceLoaderProvider.GetLoader(connectionString);
                    if ((loader is NetSourceLoader netSourceLoader) && netSourceLoader != null)
                    {
                        if (netSourceLoader.HasDataSourceParameters(connectionString))
                        {
                            // Projects each definition into a (table name, parameter name, default
                            // value) tuple.
                            return netSourceLoader.GetDataSourceParameters(connectionString).Select(p =>(p.TableName,p.Name,p.DefaultValue))
                            .ToList();
                        }

                    }
                    // Reached when the loader is not a NetSourceLoader or reports no parameters.
                    return new System.Collections.Generic.List<(string tableName, string paramName, string paramVlalue)>();
                };


    }
}
