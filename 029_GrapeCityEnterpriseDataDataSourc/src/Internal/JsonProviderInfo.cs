/*
 * Describes the Json data source to the common provider layer: its fixed names and capabilities,
 * plus delegates for quoting, preview SQL and data source parameters. The parameter delegates
 * first try to read a multi-base-URI web configuration, stored as JSON under the
 * WebConfigWithMultiBaseURI key of the connection string. If that marker is absent, they fall back
 * to the parameters reported by NetSourceLoader. TryParseWebConfigWithBaseURI is the shared
 * parsing step and turns any parse failure into a GcException.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.Abstraction.WebConfig;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using Newtonsoft.Json;
using ProviderInfoDelegates = GrapeCity.Enterprise.Data.DataSource.Common.Provider.ProviderInfoDelegates;

namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    internal class JsonProviderInfo : ProviderInfoBase
    {
        /// <summary>
        /// The connection string key whose value holds the serialized multi-base-URI web
        /// configuration.
        /// </summary>
        private const string WEB_CONFIG_WITH_MULTI_BASEURI = "WebConfigWithMultiBaseURI";

        public override string ProviderName => "Json";
        public override string DisplayName => "Json";
        public override string Category => "File";

        public override bool AllowProcedure => false;
        public override bool SupportDirectQuery => true;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired =>
            () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter =>
            GetDefaultFunc_GetQuoteParameter();

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName =>
            GetDefaultFunc_GetQuoteTableName();

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate =>
            GetDefaultFunc_GetStrConcate();

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql =>
            GetDefaultFunc_GetTablePreviewSql();

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql =>
            GetDefaultFunc_GetPreviewSql(new GcSqlParser());

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName =>
            () => "PostgresAdapter";

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb =>
            (connectionString) => !GcMultiBaseURINetworkJsonConnection.ContainsWebConfigWithMultiBaseURI(connectionString) && !new NetSourceLoader().CouldLoad(connectionString, null);

        public override ProviderInfoDelegates.HasDataSourceParameters FuncHasDataSourceParameters =>
            (connectionString) =>
            {
                if (TryParseWebConfigWithBaseURI(connectionString, out var baseURIWebConfig))
                {
                    if (baseURIWebConfig.BaseURIs.Any(b => b.Parameters.Count > 0)
                    || baseURIWebConfig.Endpoints.Any(e => e.Parameters.Count > 0))
                    {
                        return true;
                    }
                }
                //backward compatibility
                if (SourceLoaderProvider.GetLoader(connectionString) is NetSourceLoader netSource)
                {
                    return netSource is not null && netSource.HasDataSourceParameters(connectionString);
                }
                return false;
            };

        public override ProviderInfoDelegates.GetDataSourceParameters FuncGetDataSourceParameters =>
            (connectionString) =>
            {
                if (TryParseWebConfigWithBaseURI(connectionString, out var baseURIWebConfig))
                {
                    var paraList = baseURIWebConfig.ParameterDefinition;
                    if (paraList is not null)
                    {
                        return paraList
                            .Select(pd => new DataSourceParameterDefinition
                            {
                                Name = pd.Name,
                                DataType = pd.DataType,
                                DefaultValue = pd.DefaultValue,
                                IsMultivalued = pd.IsMultivalued,
                                Delimiter = pd.Delimiter,
                                TableName = pd.TableName
                            })
                            .ToList();
                    }

                    return new List<DataSourceParameterDefinition>();
                }

                //backward compatibility
                if (SourceLoaderProvider.GetLoader(connectionString) is NetSourceLoader netSource &&
                    netSource is not null && netSource.HasDataSourceParameters(connectionString))
                {
                    return netSource.GetDataSourceParameters(connectionString);
                }

                return new List<DataSourceParameterDefinition>();
            };

        public override ProviderInfoDelegates.CheckUsedDataSourceParameters FuncCheckUsedDataSourceParameters =>
            (connectionString, sql) =>
            {
                if (TryParseWebConfigWithBaseURI(connectionString, out var baseURIWebConfig))
                {
                    var parameterDefinitions = baseURIWebConfig.ParameterDefinition;
                    if (parameterDefinitions is not null)
                    {
                        // SQL that does not parse as a SELECT yields an empty table set, so no
                        // parameter is reported as used.
                        var statement = new GcSqlParser().Parse(sql) as SelectStatement;
                        var referencedEndpoints = new HashSet<string>(statement?.GetReferencedSourceTableNames() ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);

                        return parameterDefinitions
                            .Where(pd => referencedEndpoints.Contains(pd.TableName))
                            .Select(pd => (sourceTable: pd.TableName, name: pd.Name, defaultValue: pd.DefaultValue))
                            .ToList();
                    }
                }
                else if (SourceLoaderProvider.GetLoader(connectionString) is NetSourceLoader netSource &&
                    netSource is not null && netSource.HasDataSourceParameters(connectionString))
                {
                    return netSource.GetDataSourceParameters(connectionString)
                        .Select(p => (sourceTable: p.TableName, name: p.Name, defaultValue: p.DefaultValue))
                        .ToList();
                }
                // Also reached when a config is present but has no ParameterDefinition list.
                return new List<(string sourceTable, string name, string defaultValue)>();
            };

        /// <summary>
        /// Returns false when the connection string has no multi-base-URI marker. Otherwise it
        /// returns true even if the key is missing or empty, in which case the out value stays
        /// null. Errors from parsing the connection string or deserializing the JSON become a
        /// GcException with ConfigWithBaseURIDeserializeError, and the original exception is not
        /// kept.
        /// </summary>
        private static bool TryParseWebConfigWithBaseURI(string connectionString, out WebConfigWithMultiBaseURI baseURIWebConfig)
        {
            baseURIWebConfig = null;

            if (GcMultiBaseURINetworkJsonConnection.ContainsWebConfigWithMultiBaseURI(connectionString))
            {
                try
                {
                    var connBuilder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                    if (connBuilder.TryGetValue(WEB_CONFIG_WITH_MULTI_BASEURI, out var configString)
                        && !string.IsNullOrEmpty(configString as string))
                    {
                        baseURIWebConfig = JsonConvert.DeserializeObject<WebConfigWithMultiBaseURI>(configString as string);
                    }

                    return true;
                }
                catch
                {
                    throw new GcException(GcErrorCode.ConfigWithBaseURIDeserializeError);
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the base URI an endpoint refers to. A BaseURIName equal to the name of
        /// NullValue.None or NullValue.Null, ignoring case, means no base URI and returns false.
        /// Otherwise the first BaseURIs entry with exactly the same Name is returned, or false if
        /// none matches.
        /// </summary>
        private static bool TeyGetReferenceseBaseURI(WebConfigWithMultiBaseURI baseURIWebConfig, WebConfigEndpointWithBaseURI endpoint, out BaseURIItem baseURI)
        {
            baseURI = null;
            if (string.Equals(endpoint.BaseURIName, NullValue.None.ToString(), StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(endpoint.BaseURIName, NullValue.Null.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            baseURI = baseURIWebConfig.BaseURIs.FirstOrDefault(uri => uri.Name == endpoint.BaseURIName);
            if (baseURI != null)
            {
                return true;
            }

            return false;
        }
    }
}
