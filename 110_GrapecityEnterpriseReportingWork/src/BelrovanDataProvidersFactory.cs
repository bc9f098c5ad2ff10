/*
 * Tells the reporting data layer how to handle three provider names, and hands any other name to
 * the base factory. Names are compared without regard to case. For those three names the adapter
 * rewrites connection strings: it sets Host to the backend server URL, and it writes the user name
 * as AccessToken. Before setting the token, it folds every DataSourceParameter_ entry into a
 * single JSON Parameters entry.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Worker.Rendering;
using Grapecity.Enterprise.ReportingWorker.Controllers;
using Grapecity.Enterprise.WorkerApp;
using GrapeCity.Enterprise.Data.Streaming.Client;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.ReportingWorker
{
    //
    // Layeredreport Logic
    //
    // Private part
    //
    internal class BelrovanDataProvidersFactory : GrapeCity.BI.Data.DataProviders.DataProvidersFactory
    {
        public const string DataSourceProviderName = "BELROVAN_DATASOURCE";
        public const string DataSetProviderName = "BELROVAN_DATASET";
        public const string SemanticProviderName = "BELROVAN_SEMANTIC";
        
        private readonly IBackendServer _server;
        
        public BelrovanDataProvidersFactory(IBackendServer server)
        {
            _server = server;
        }

        public override System.Data.Common.DbProviderFactory GetFactory(string dataProviderName)
        {
            // The comparison ignores case, so "belrovan_datasource" also picks the data source
            // client factory.
            if (string.Equals(dataProviderName, DataSourceProviderName, StringComparison.OrdinalIgnoreCase))
            {
                return BelrovanDataSourceClientFactory.Instance;
            }

            if (string.Equals(dataProviderName, DataSetProviderName, StringComparison.OrdinalIgnoreCase))
            {
                return BelrovanDataSetClientFactory.Instance;
            }

            if (string.Equals(dataProviderName, SemanticProviderName, StringComparison.OrdinalIgnoreCase))
            {
                return BelrovanSemanticClientFactory.Instance;
            }

            // Any name that is not one of the three constants gets the base factory's normal
            // lookup.
            return base.GetFactory(dataProviderName);
        }

        /// <summary>
        /// All three provider names share one adapter type, and every call builds a new adapter
        /// bound to the same backend server.
        /// </summary>
        public override GrapeCity.BI.Data.DataProviders.IDbConnectionAdapter GetAdapter(string name) =>
            string.Equals(name, DataSourceProviderName, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(name, DataSetProviderName, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(name, SemanticProviderName, StringComparison.OrdinalIgnoreCase)
                ? new BelrovanStreamDataClientAdapter(_server)
                : base.GetAdapter(name);

        private sealed class BelrovanDataSourceClientFactory : DataSourceClientFactory
        {
            /// <summary>
            /// This is an expression-bodied property, so each access creates a new factory object.
            /// </summary>
            public static BelrovanDataSourceClientFactory Instance => new();
        }

        private sealed class BelrovanDataSetClientFactory : DatasetClientFactory
        {
            public static BelrovanDataSetClientFactory Instance => new();
        }
        
        private sealed class BelrovanSemanticClientFactory : SemanticDataClientFactory
        {
            public static BelrovanSemanticClientFactory Instance => new();
        }

        private sealed class BelrovanStreamDataClientAdapter :
            GrapeCity.BI.Data.DataProviders.IDbConnectionAdapter
        {
            private readonly IBackendServer _server;
            /// <summary>
            /// The prefix is matched case-sensitively: first to decide whether a rewrite is needed,
            /// then to pick the entries that get moved into Parameters.
            /// </summary>
            private static readonly string _parameterPrefix = "DataSourceParameter_";
            
            public BelrovanStreamDataClientAdapter(IBackendServer server)
            {
                _server = server;
            }
            
            /// <summary>
            /// The adapter accepts credentials and connection strings but not multi-value
            /// parameters, which is why SetMultiValueParameter below only throws.
            /// </summary>
            bool GrapeCity.BI.Data.DataProviders.IDbConnectionAdapter.IsCredentialsSupported =>
                true;

            bool GrapeCity.BI.Data.DataProviders.IDbConnectionAdapter.IsSetMultiValueParameterSupported => 
                false;

            bool GrapeCity.BI.Data.DataProviders.IDbConnectionAdapter.IsSetConnectionStringSupported =>
                true;

            void GrapeCity.BI.Data.DataProviders.IDbConnectionAdapter.SetMultiValueParameter(
                DbCommand command, string parameterName, object[] value)
            {
                throw new NotSupportedException();
            }

            void GrapeCity.BI.Data.DataProviders.IDbConnectionAdapter.SetCredentials(
                DbConnection connection, string userName, string password)
            {
                // A null connection string is treated as empty. The password is ignored; only the
                // user name is written, as AccessToken.
                var initialConStr = connection.ConnectionString ?? "";
                // WrapDataSourceParameterAsync contains no await, so its task has already
                // completed and .Result returns right away. Parameters are folded first, so the
                // AccessToken entry ends up last.
                initialConStr = WrapDataSourceParameterAsync(initialConStr).Result;

                connection.ConnectionString = SetConnectionStringProperty(
                    initialConStr,
                    "AccessToken",
                    userName
                );
            }

            void GrapeCity.BI.Data.DataProviders.IDbConnectionAdapter.SetConnectionString(
                DbConnection connection, string connectionString)
            {
                // Whatever Host the caller supplied is dropped and replaced with the backend
                // server's absolute URI.
                connection.ConnectionString = SetConnectionStringProperty(
                    connectionString ?? "",
                    "Host",
                    _server.Url.AbsoluteUri
                );
            }

            /// <summary>
            /// Removes every entry whose trimmed key matches propName, ignoring case, then appends
            /// propName=propValue at the end. For example, "Host=a; User=x" with "Host"/"b" becomes
            /// " User=x;Host=b". Kept entries are not trimmed, and because of the split limit,
            /// values that contain '=' survive intact.
            /// </summary>
            private static string SetConnectionStringProperty(string initialConStr, string propName, string propValue)
            {
                var newConStr = initialConStr.Split(";") // key=value;key=value
                    .Where(s => !string.IsNullOrWhiteSpace(s))
                    .Select(kv => kv.Split("=", 2)) // [key, value]
                    .Where(kv => !string.Equals(propName, kv[0].Trim(), StringComparison.OrdinalIgnoreCase))
                    .Concat(new[] { new[] { propName, propValue } }) // [key, value][]
                    .Select(kv => string.Join('=', kv)); // key=value;key=value

                return string.Join(';', newConStr);
            }
            
            private static bool HasDataSourceParameters(string connectionString)
            {
                // This is a substring search anywhere in the string, not only at the start of an
                // entry.
                return connectionString.IndexOf(_parameterPrefix) >= 0;
            }
            
            private async Task<string> WrapDataSourceParameterAsync(string connectionString)
            {
                // We don't need to modify connection string
                if (!HasDataSourceParameters(connectionString))
                {
                    return connectionString;
                }
                
                // Picks the raw entries that start with the prefix, with no trimming, so an entry
                // preceded by a space is not selected. Keys keep their prefix.
                var parameterPairs = connectionString.Split(";") // key=value;key=value
                    .Where(s => !string.IsNullOrWhiteSpace(s))
                    .Where(s => s.StartsWith(_parameterPrefix))
                    .Select(kv => kv.Split("=", 2)) // [key, value][]
                    .Select(kv => new[]{ kv[0], kv[1]})
                    .ToList();
                
                // Produces a JSON array of [key, value] pairs. For example,
                // "DataSourceParameter_A=1;Host=h" yields [["DataSourceParameter_A","1"]].
                var dataSourceParameters = JsonSerializer.Serialize(parameterPairs);
                
                // The remaining entries keep their order, and Parameters=<json> is appended last.
                // The example above becomes "Host=h;Parameters=[[...]]".
                var newConStr = connectionString.Split(";") // key=value;key=value
                    .Where(s => !string.IsNullOrWhiteSpace(s))
                    .Where(s => !s.StartsWith(_parameterPrefix))
                    .Select(kv => kv.Split("=", 2)) // [key, value]
                    .Concat(new[] { new[] { "Parameters", dataSourceParameters } })
                    .Select(kv => string.Join('=', kv)); // key=value;key=value
                
                return string.Join(';', newConStr);
            }
        }
    }
}
