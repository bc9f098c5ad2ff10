/*
 * Builds per-user data source bridges and per-provider utility objects from one shared provider
 * manager factory. GetBridge wraps the caller's claims in a user context and passes a new provider
 * manager, the logger factory and the database operation service to a new DataProviderService, so
 * no user-specific state is kept here. GetUtility looks the provider up among the factory's loaded
 * providers and wraps its provider info in a nested utility that builds preview SQL and quotes
 * identifiers. The "Json" provider's identifiers are quoted locally with double quotes, while
 * other providers use the provider's own quoting function.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Claims;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.AnalysisModel.Provider;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Grapecity.Enterprise.Server.Services;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Server.Dataset.Services.Interactions
{
    internal sealed class DataProviderServiceFactory : IDataSourceBridgeFactory
    {
        private readonly IProviderManagerFactory _providerMgrFactory;
        private readonly DataExtractionConfig _extractionConfig;
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger _logger;
        private readonly IDatabaseOperationService _databaseOperationService;

        public DataProviderServiceFactory(IProviderManagerFactory providerManagerFactory, DataExtractionConfig extractionConfig, ILoggerFactory loggerFactory, IDatabaseOperationService databaseOperationService)
        {
            _providerMgrFactory = providerManagerFactory;
            _extractionConfig = extractionConfig;
            _loggerFactory = loggerFactory;
            _logger = _loggerFactory.CreateLogger<DataProviderServiceFactory>();
            _databaseOperationService = databaseOperationService;
        }

        /// <summary>
        /// Each call builds a new chain of objects. The claims go both into the user context and
        /// directly into the service.
        /// </summary>
        public IDataSourceBridge GetBridge(IEnumerable<Claim> userClaims)
        {
            var userContextProvider = new UserContextProvider(userClaims);
            var providerManager = new DataProviderManager(_providerMgrFactory, _extractionConfig, userContextProvider);
            var dataProvider = new DataProviderService(providerManager, _loggerFactory, userClaims, _providerMgrFactory, _databaseOperationService);

            return dataProvider;
        }

		public IDataSourceUtility GetUtility(string providerName)
        {
			// A null or empty name fails with 93005 before any lookup is tried.
			if (string.IsNullOrEmpty(providerName)) throw new DataProviderServiceException(93005, null);
			// An unknown name and a registered name with a null entry both fail the same way, with
			// 93003 and the name.
			if (!_providerMgrFactory.LoadedProviders.TryGetValue(providerName, out var providerLoaded) || providerLoaded == null) throw new DataProviderServiceException(93003, "provider", providerName, null);

			var providerInfo = providerLoaded.ProviderInfo;
            return new DataSourceUtility(providerInfo);
        }

        private class DataSourceUtility : IDataSourceUtility
        {
            private readonly ProviderInfoBase _providerInfo;

            public DataSourceUtility(ProviderInfoBase providerInfo)
            {
                _providerInfo = providerInfo;
            }

            public string[] GeneratePreviewSQLs(string sql, int rowLimit)
            {
                return _providerInfo.FuncGetPreviewSql(sql, rowLimit);
            }

            /// <summary>
            /// With an empty column, schema and table are quoted as a table name. With an empty
            /// schema, table and column go into the schema and table slots, so the table acts as
            /// the qualifier. Otherwise each part is quoted on its own and the parts are joined
            /// with dots.
            /// </summary>
            public string GetFullyQualifiedName(string schema, string table, string column)
            {
                if (string.IsNullOrEmpty(column))
                {
                    if (_providerInfo.ProviderName == "Json")
                    {
                        return WebJsonFuncQuoteTableName(schema, table);
                    }
                    else
                        return _providerInfo.FuncQuoteTableName(schema, table, null);
                }
                else if (string.IsNullOrEmpty(schema))
                {
                    if (_providerInfo.ProviderName == "Json")
                    {
                        return WebJsonFuncQuoteTableName(table, column);
                    }
                    else
                        return _providerInfo.FuncQuoteTableName(table, column, null);
                }
                // For the Json provider, ("dbo", "Orders", "Id") gives "dbo"."Orders"."Id", with
                // each part in double quotes.
                return $"{QuoteName(schema)}.{QuoteName(table)}.{QuoteName(column)}";
            }

            public bool IsProxied()
            {
                return _providerInfo.IsProxied;
            }

            /// <summary>
            /// A single name goes into the table slot with a null schema, so the result has only
            /// one quoted part.
            /// </summary>
            public string QuoteName(string name)
            {
                if (_providerInfo.ProviderName == "Json")
                {
                    return WebJsonFuncQuoteTableName(null, name);
                }
                else
                    return _providerInfo.FuncQuoteTableName(null, name, null);
            }

            internal string WebJsonFuncQuoteTableName(string schemaName, string tableName)
            {
                // Index 0 is the two-part form and index 1 is the single-part form. For example,
                // schema a and table b"c give "a"."b""c".
                string[] JsonIdentities = new string[] { "\"{0}\".\"{1}\"", "\"{0}\"" };
                if (string.IsNullOrEmpty(schemaName))
                {
                    return string.Format(JsonIdentities[1], EscapeQuotationMark(tableName));
                }
                else
                    return string.Format(JsonIdentities[0], EscapeQuotationMark(schemaName), EscapeQuotationMark(tableName));
            }
            /// <summary>
            /// Embedded quotes are doubled. A null name stays null, and string.Format renders it as
            /// empty, which gives a pair of quotes with nothing between them.
            /// </summary>
            private string EscapeQuotationMark(string str) => str?.Replace("\"", "\"\"");
        }
    }
}
