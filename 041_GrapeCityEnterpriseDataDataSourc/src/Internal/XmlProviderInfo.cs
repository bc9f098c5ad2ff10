/*
 * Describes the XML provider to the shared framework: its names, the File category, no stored
 * procedures, no indexed parameters, default quoting, concatenation and preview SQL, and a fixed
 * underlying provider name. The remaining delegates work from the connection string alone. They
 * decide whether data can be imported locally and which data source parameters exist, consulting
 * NetSourceLoader.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using Serilog;

namespace GrapeCity.Enterprise.Data.DataSource.Xml.Internal
{
    internal class XmlProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "Xml";
        public override string DisplayName => "Xml";
        public override string Category => "File";
        public override bool AllowProcedure => false;
        /// <summary>
        /// Parameters are never required in indexed form.
        /// </summary>
        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired
        => () => { return false; };
        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => GetDefaultFunc_GetQuoteParameter();
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => GetDefaultFunc_GetQuoteTableName();
        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => GetDefaultFunc_GetStrConcate();
        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => GetDefaultFunc_GetTablePreviewSql();
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => GetDefaultFunc_GetPreviewSql(new GcSqlParser(null));
        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName
            => () => { return "PostgresAdapter"; };

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => (string connectionString) =>
        {
            SourceLoaderBase provider = new NetSourceLoader();
            // Import to the local database is allowed only when NetSourceLoader cannot load the
            // connection string.
            return !provider.CouldLoad(connectionString, null);
        };
        public override ProviderInfoDelegates.HasDataSourceParameters FuncHasDataSourceParameters => (string connectionString) =>
        {
            var loader = SourceLoaderProvider.GetLoader(connectionString);
            // Parameters exist only when the loader chosen for the connection string is a
            // NetSourceLoader that reports some. Any other loader, or none, gives false.
            return loader != null && loader is NetSourceLoader provider && provider.HasDataSourceParameters(connectionString);
        };
        public override ProviderInfoDelegates.GetDataSourceParameters FuncGetDataSourceParameters => (string connectionString) =>
        {
            var loader = SourceLoaderProvider.GetLoader(connectionString);
            // Any other loader, or no loader, yields an empty parameter list.
            return loader != null && loader is NetSourceLoader provider 
                ? provider.GetDataSourceParameters(connectionString) 
                : new System.Collections.Generic.List<DataSourceParameterDefinition>();
        };
        public override ProviderInfoDelegates.CheckUsedDataSourceParameters FuncCheckUsedDataSourceParameters => (string connectionString, string sql) =>
        {
            var provider = SourceLoaderProvider.GetLoader(connectionString) as NetSourceLoader;
            // Each parameter the NetSourceLoader defines is returned as a (table, name, default
            // value) tuple. Without such a loader, or without parameters, the list is empty.
            if (null != provider && provider != null && provider.HasDataSourceParameters(connectionString))
            {

                return new System.Collections.Generic.List<System.ValueTuple<string, string, string>>(
                    provider.GetDataSourceParameters(connectionString).Select(p => { return (p.TableName, p.Name, p.DefaultValue); }));
            }
            return new System.Collections.Generic.List<(string tbl, string col, string value)>();
        };
    }
}
