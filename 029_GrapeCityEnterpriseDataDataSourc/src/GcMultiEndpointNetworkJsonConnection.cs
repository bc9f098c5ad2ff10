/*
 * Exposes several HTTP JSON endpoints as one ADO.NET connection whose tables are named after the
 * endpoints, so a single SQL SELECT can query or join them. Setting the connection string parses a
 * JSON WebConfig value into one sub-connection string per endpoint, and each becomes a
 * GcNetworkJsonConnection held in a case-insensitive dictionary. At execution, the nested command
 * loads only the endpoints the SQL names, in parallel. It renames each loaded table to its
 * endpoint name and runs the parsed statement in memory. Open, Close, Dispose and schema queries
 * fan out over the same dictionary, so the connection string must be set before any of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.WebConfig;

namespace GrapeCity.Enterprise.Data.DataSource.Json
{
    /// <summary>
    /// 多端点 JSON 连接：通过包含 WebConfig 键的复合连接串配置多个数据端点，
    /// 每个端点独立调用网络接口取回 JSON 数据，最终可按端点名进行 JOIN 等 SQL 查询
    /// </summary>
    class GcMultiEndpointNetworkJsonConnection : DbConnection, IGetUnifiedSchema
    {
        /// <summary>
        /// Command bound to one parent connection; it parses its SQL on assignment and executes by
        /// downloading the referenced endpoints and evaluating the query in memory.
        /// </summary>
        private sealed class GcMultiEndpointNetworkJsonCommand : DbCommand
        {
            private readonly GcMultiEndpointNetworkJsonConnection _parentConnection;
            private GCDbParameterCollection _parameterCollection = new GCDbParameterCollection();
            private bool _inExecuting;
            private string _commandText;
            private SelectStatement _selectStatement;
            /// <summary>
            /// Table names used by the current SELECT, compared case-insensitively; only these
            /// endpoints are fetched on execution.
            /// </summary>
            private HashSet<string> _referencedEndpoints;

            public GcMultiEndpointNetworkJsonCommand(GcMultiEndpointNetworkJsonConnection parentConnection)
            {
                _parentConnection = parentConnection;
                // The default timeout comes from the first sub-connection's RequestTimeout in
                // whole seconds, or 0 when there are no endpoints or no timeout is set.
                CommandTimeout = (int)(_parentConnection._connectionDict.Values.FirstOrDefault()?.RequestTimeout?.TotalSeconds ?? 0);
            }

            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
            {
                // Rejects re-entry on the same command while an execution is still in progress.
                if (_inExecuting)
                {
                    throw new GcException(GcErrorCode.ConnectionIsExecuting);
                }

                _inExecuting = true;

                try
                {
                    // One task per referenced endpoint, each producing a single SourceTable.
                    var queryTasks = new List<Task<SourceTable>>();

                    foreach (var entry in _parentConnection._connectionDict)
                    {
                        string endpointName = entry.Key;
                        GcNetworkJsonConnection connection = entry.Value;

                        // Endpoints not named in the SQL are skipped, so unused endpoints cause no
                        // network request.
                        if (!_referencedEndpoints.Contains(endpointName))
                        {
                            continue;
                        }

                        // Each endpoint is loaded on its own thread-pool task; the lambda captures
                        // the per-iteration locals endpointName and connection.
                        queryTasks.Add(Task.Run(() =>
                        {
                            // Only network loaders are accepted; any other loader type for this
                            // sub-connection string is an error.
                            var loader = SourceLoaderProvider.GetLoader(connection.ConnectionString) as NetSourceLoader;
                            if (loader == null)
                            {
                                throw new GcException(GcErrorCode.InvalidNetSourceLoader);
                            }

                            // A CommandTimeout of 0 or less passes no timeout to the loader.
                            TimeSpan? networkTimeout = CommandTimeout > 0 ? TimeSpan.FromSeconds(CommandTimeout) : (TimeSpan?)null;

                            var curDataSourceParams = new Dictionary<string, string>();
                            // Data source parameters are collected only when the sub-connection
                            // string declares them, with the leading '@' stripped from each name.
                            if (loader.HasDataSourceParameters(connection.ConnectionString))
                            {
                                foreach (var parameter in this.Parameters)
                                {
                                    if (parameter is GCDbParameter gcDbParameter && gcDbParameter.IsDataSourceParameter)
                                    {
                                        try
                                        {
                                            // Dictionary.Add throws on a repeated name, for
                                            // example both "@id" and "id". The catch turns that
                                            // into a DataSourceParameterNameDuplicated error
                                            // naming the parameter; a null value becomes an empty
                                            // string.
                                            curDataSourceParams.Add(gcDbParameter.ParameterName.TrimStart('@'), gcDbParameter.Value?.ToString() ?? "");
                                        }
                                        catch
                                        {
                                            throw new GcException(GcErrorCode.DataSourceParameterNameDuplicated).AddInfo("DuplicateDataSourceParameterName", gcDbParameter.ParameterName.TrimStart('@'));
                                        }
                                    }
                                }
                            }

                            using (var dataStream = loader.LoadWithParameters(connection.ConnectionString, curDataSourceParams, networkTimeout))
                            using (var memStream = new System.IO.MemoryStream())
                            {
                                // The response is buffered into memory and rewound so
                                // PrepareQuerySourceData reads it from the start.
                                dataStream.CopyTo(memStream);
                                memStream.Position = 0;

                                var sourceTableList = connection.PrepareQuerySourceData(memStream).ToList();

                                // Each endpoint must resolve to at most one table, and that table
                                // must have columns.
                                if (sourceTableList.Count() > 1)
                                {
                                    throw new GcException(GcErrorCode.JsonDataSourceSingleTableError);
                                }

                                if (sourceTableList.Any(r => !r.Columns.Any()))
                                {
                                    throw new GcException(GcErrorCode.GetJsonDataSourceSchemaError);
                                }

                                var sourceTable = sourceTableList.First();
                                // The table takes the endpoint name, which is how the SQL's table
                                // references bind to endpoints.
                                sourceTable.TableName = endpointName;
                                return sourceTable;
                            }
                        }));
                    }

                    var allTasks = queryTasks.ToArray();
                    // Blocks until every download finishes; a failing task surfaces here as an
                    // AggregateException.
                    Task.WaitAll(allTasks);

                    IEnumerable<SourceTable> sourceTables = queryTasks.Select(t => t.Result);

                    // The in-memory executor receives only the loaded tables, and the command's
                    // parameters are passed on for the statement itself.
                    var executor = new MemorySqlExecutor(sourceTables, false);
                    var paramList = this.Parameters.Cast<DbParameter>().ToList();
                    var resultProvider = executor.Execute(_selectStatement, paramList);

                    return resultProvider.ToDbDataReader();
                }
                finally
                {
                    // The flag is cleared when this method returns or throws, not when the
                    // returned reader is closed.
                    _inExecuting = false;
                }
            }

            protected override DbParameterCollection DbParameterCollection => _parameterCollection;

            protected override DbParameter CreateDbParameter()
            {
                return new GCDbParameter();
            }

            public override int CommandTimeout { get; set; }

            /// <summary>
            /// Returns the parent connection through the DbConnection override below.
            /// </summary>
            public DbConnection Connection => DbConnection;

            /// <summary>
            /// The setter ignores assignments, so the command always stays bound to the connection
            /// that created it.
            /// </summary>
            protected override DbConnection DbConnection { get => _parentConnection; set { } }

            public override void Cancel()
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Only text SQL is supported; assigned values are ignored.
            /// </summary>
            public override CommandType CommandType { get => CommandType.Text; set { } }

            public override bool DesignTimeVisible { get => false; set { } }

            /// <summary>
            /// Nothing to prepare, because parsing already happens when CommandText is set.
            /// </summary>
            public override void Prepare()
            {
            }

            public override string CommandText
            {
                get => _commandText;
                set
                {
                    _commandText = value;
                    // Text that does not parse to a SELECT leaves _selectStatement null.
                    _selectStatement = new GcSqlParser(null).Parse(value) as SelectStatement;
                    // The set compares case-insensitively, as the connection dictionary does, so
                    // "Orders" in SQL matches an endpoint named "orders".
                    _referencedEndpoints = new HashSet<string>(_selectStatement?.GetReferencedSourceTableNames(), StringComparer.OrdinalIgnoreCase);
                }
            }

            protected override DbTransaction DbTransaction { get => null; set { } }

            public override UpdateRowSource UpdatedRowSource { get => UpdateRowSource.None; set { } }

            /// <summary>
            /// Returns the first column of the first row.
            /// </summary>
            public override object ExecuteScalar()
            {
                using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
                {
                    // An empty result set returns null.
                    return reader.Read() ? reader[0] : null;
                }
            }

            public override int ExecuteNonQuery()
            {
                throw new NotSupportedException();
            }
        }

        private const string WEBCONFIG = "WebConfig";
        private const string DEFAULT_TABLE_NAME = "DefaultTable";

        /// <summary>
        /// Endpoint name to sub-connection, keyed case-insensitively; rebuilt each time
        /// ConnectionString is set.
        /// </summary>
        private Dictionary<string, GcNetworkJsonConnection> _connectionDict;
        private string _compositeConnectionString;
        private ConnectionState _state;

        /// <summary>
        /// Goes through the ConnectionString setter so validation and endpoint parsing run at
        /// construction.
        /// </summary>
        public GcMultiEndpointNetworkJsonConnection(string compositeConnectionString)
        {
            _connectionDict = new Dictionary<string, GcNetworkJsonConnection>(StringComparer.InvariantCultureIgnoreCase);
            ConnectionString = compositeConnectionString;
        }

        /// <summary>
        /// True when the string has a WebConfig key in any letter case; a malformed connection
        /// string makes the builder throw instead.
        /// </summary>
        public static bool ContainsWebConfig(string connectionString)
        {
            var connectionStringBuilder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            return connectionStringBuilder.Keys.Cast<string>().Any(key => key.Equals(WEBCONFIG, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// For an empty collection name or the "tables" and "columns" collections, renames rows
        /// whose TableName is DefaultTable (any case) to the given group name. Other collections
        /// are left unchanged.
        /// </summary>
        private static void RemapSchema(DataTable origin, string collectionName, string configGroupName)
        {
            if (string.IsNullOrEmpty(collectionName) || collectionName.Equals("tables", StringComparison.OrdinalIgnoreCase) || collectionName.Equals("columns", StringComparison.OrdinalIgnoreCase))
            {
                foreach (DataRow row in origin.Rows)
                {
                    if (row["TableName"] is string tableName && tableName.Equals(DEFAULT_TABLE_NAME, StringComparison.OrdinalIgnoreCase))
                    {
                        row["TableName"] = configGroupName;
                    }
                }
            }
        }

        /// <summary>
        /// 解析复合连接串并构建各端点独立的连接串字典
        /// </summary>
        private static Dictionary<string, string> ParseSubConnectionStrings(string connectionString)
        {
            var connectionStringBuilder = new DbConnectionStringBuilder();
            connectionStringBuilder.ConnectionString = connectionString;
            // The WebConfig value is a JSON document deserialized into the endpoint,
            // authorization, header and parameter settings; it is then removed so it is not copied
            // into sub-connection strings.
            connectionStringBuilder.TryGetValue(WEBCONFIG, out var webconfig);
            var webConfig = JsonConvert.DeserializeObject<WebConfig>(webconfig as string);
            connectionStringBuilder.Remove(WEBCONFIG);

            var result = new Dictionary<string, string>();

            // connBase keeps every remaining key except SchemaDefinition, which is filtered per
            // endpoint below.
            var connBase = new DbConnectionStringBuilder();
            foreach (string key in connectionStringBuilder.Keys)
            {
                if (!string.Equals(key, "SchemaDefinition", StringComparison.InvariantCultureIgnoreCase))
                {
                    connBase.Add(key, connectionStringBuilder[key]);
                }
            }

            connectionStringBuilder.TryGetValue("SchemaDefinition", out var rawSchemaDefinition);

            foreach (WebConfigEndpoint endpointConfig in webConfig.Endpoints)
            {
                if (!string.IsNullOrEmpty(rawSchemaDefinition?.ToString()))
                {
                    // Keeps only the schema tables whose "name" equals this endpoint's name,
                    // ignoring case. For example, a definition with tables A and B gives endpoint
                    // A the value {"tables": [A's entry]}.
                    var tokenToShow = JsonPathHelper
                        .SelectJsonTokensFromJsonString(rawSchemaDefinition?.ToString(), "$.tables[*]")
                        .Where(tableToken => string.Equals(tableToken.Value<string>("name"), endpointConfig.Name, StringComparison.InvariantCultureIgnoreCase));
                    // DbConnectionStringBuilder.Add overwrites an existing key, so each endpoint
                    // replaces the previous endpoint's filtered definition in connBase.
                    connBase.Add("SchemaDefinition", "{\"tables\": " + JsonConvert.SerializeObject(tokenToShow) + "}");
                }

                string endpointName = endpointConfig.Name;
                string connectionStringByEndpoint = BuildSubConnectionString(connBase, endpointConfig, webConfig);
                // A repeated endpoint name makes Add throw.
                result.Add(endpointName, connectionStringByEndpoint);
            }

            return result;
        }

        /// <summary>
        /// Builds one endpoint's connection string: shared keys first, then URI, request settings,
        /// authorization, headers, parameters, data locator and content type.
        /// </summary>
        private static string BuildSubConnectionString(DbConnectionStringBuilder baseBuilder, WebConfigEndpoint endpointConfig, WebConfig webConfig)
        {
            var builder = new DbConnectionStringBuilder();
            foreach (string key in baseBuilder.Keys)
            {
                builder.Add(key, baseBuilder[key]);
            }

            // The endpoint URI is resolved against the shared base URI.
            builder.Add("URI", CombineURI(webConfig.BaseURI, endpointConfig.URI));
            builder.Add("RequestMethod", endpointConfig.RequestMethod);
            builder.Add("Payload", endpointConfig.Payload);

            // An empty or "None" authorization means no authentication. Any other value is looked
            // up by exact, case-sensitive name among the shared authorizations.
            WebConfigAuthorization auth = !string.IsNullOrEmpty(endpointConfig.Authorization)
                && !string.Equals(endpointConfig.Authorization, "None")
                ? webConfig.Authorizations.FirstOrDefault(a => a.Name == endpointConfig.Authorization)
                : new WebConfigAuthorization { AuthMode = "None" };

            builder.Add("AuthMode", auth.AuthMode);
            // OAuth2 passes all seven token settings, Basic passes only user name and password,
            // and other modes add nothing beyond AuthMode.
            if (auth.AuthMode.Equals("OAuth2", StringComparison.OrdinalIgnoreCase))
            {
                builder.Add("TokenEndpoint", auth.TokenEndpoint);
                builder.Add("ClientId", auth.ClientId);
                builder.Add("ClientSecret", auth.ClientSecret);
                builder.Add("UserName", auth.UserName);
                builder.Add("Password", auth.Password);
                builder.Add("Scope", auth.Scope);
                builder.Add("GrantType", auth.GrantType);
            }
            else if (auth.AuthMode.Equals("Basic", StringComparison.OrdinalIgnoreCase))
            {
                builder.Add("UserName", auth.UserName);
                builder.Add("Password", auth.Password);
            }

            var mixedHeaders = GetMixedHeader(endpointConfig, webConfig);
            // HttpHeaders is written only when the merged list has at least one header.
            if (mixedHeaders.Any())
            {
                builder.Add("HttpHeaders", JsonConvert.SerializeObject(mixedHeaders));
            }

            // Shared data source parameters are serialized onto every endpoint, which is what
            // HasDataSourceParameters later inspects.
            if (webConfig.Parameters?.Any() == true)
            {
                builder.Add("DataSourceParameters", JsonConvert.SerializeObject(webConfig.Parameters));
            }

            // The locator's Type is used as the key name and its Value as the value.
            builder.Add(endpointConfig.DataLocator.Type, endpointConfig.DataLocator.Value);
            builder.Add("ContentType", endpointConfig.ContentType);

            return builder.ToString();
        }

        /// <summary>
        /// Joins base and relative URIs with exactly one slash between them: "a/b/" with "c" and
        /// "a/b" with "/c" both give "a/b/c". If either part is empty, the other is returned
        /// unchanged.
        /// </summary>
        private static string CombineURI(string baseURI, string uri)
        {
            if (string.IsNullOrEmpty(baseURI))
            {
                return uri;
            }
            if (string.IsNullOrEmpty(uri))
            {
                return baseURI;
            }
            if (uri.StartsWith("/"))
            {
                return baseURI.TrimEnd('/') + uri;
            }
            return baseURI.TrimEnd('/') + "/" + uri;
        }

        /// <summary>
        /// Starts from copies of the shared headers, then applies endpoint overrides by exact,
        /// case-sensitive key. Example: shared {X:1, Y:2} with endpoint {Y:"", Z:3} gives {X:1,
        /// Z:3}.
        /// </summary>
        private static List<WebConfigHeader> GetMixedHeader(WebConfigEndpoint endpointConfig, WebConfig webConfig)
        {
            var headers = new List<WebConfigHeader>();
            foreach (WebConfigHeader baseHeader in webConfig.Headers)
            {
                // Copies are made so that editing a value below leaves the shared WebConfig
                // headers unchanged.
                headers.Add(new WebConfigHeader { Key = baseHeader.Key, Value = baseHeader.Value });
            }

            foreach (WebConfigHeader overrideHeader in endpointConfig.Headers)
            {
                if (string.IsNullOrEmpty(overrideHeader.Value))
                {
                    // An endpoint header with an empty value removes every shared header with that
                    // key.
                    headers.RemoveAll(h => h.Key == overrideHeader.Key);
                }
                else
                {
                    // Only the first header with a matching key is updated.
                    var existing = headers.Find(h => h.Key == overrideHeader.Key);
                    if (existing != null)
                    {
                        existing.Value = overrideHeader.Value;
                    }
                    else
                    {
                        headers.Add(new WebConfigHeader { Key = overrideHeader.Key, Value = overrideHeader.Value });
                    }
                }
            }

            return headers;
        }

        public sealed override string ConnectionString
        {
            get => _compositeConnectionString;
            set
            {
                // Validation runs before any state changes, so a string without WebConfig leaves
                // the current endpoints in place.
                if (!ContainsWebConfig(value))
                {
                    throw new GcException(GcErrorCode.ConnectionStringInvalid);
                }

                // Existing sub-connections are closed and discarded before the new set is built.
                foreach (var connection in _connectionDict)
                {
                    connection.Value.Close();
                }
                _connectionDict.Clear();

                var subConnectionStrings = ParseSubConnectionStrings(value);
                foreach (var kvp in subConnectionStrings)
                {
                    var connection = new GcNetworkJsonConnection(kvp.Value);
                    _connectionDict.Add(kvp.Key, connection);
                }

                _compositeConnectionString = value;
                // The connection always returns to Closed after a new string is applied, even if
                // it was open.
                _state = ConnectionState.Closed;
            }
        }

        protected sealed override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException();
        }

        protected sealed override bool CanRaiseEvents => throw new NotSupportedException();

        public sealed override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reports no connection timeout; request timeouts live in each sub-connection string.
        /// </summary>
        public sealed override int ConnectionTimeout => 0;

        public sealed override string Database => throw new NotSupportedException();

        public sealed override string DataSource => throw new NotSupportedException();

        protected sealed override DbProviderFactory DbProviderFactory => throw new NotSupportedException();

        public sealed override void EnlistTransaction(System.Transactions.Transaction transaction)
        {
            throw new NotSupportedException();
        }

        public sealed override int GetHashCode()
        {
            return base.GetHashCode();
        }

        protected sealed override object GetService(Type service)
        {
            return base.GetService(service);
        }

        public sealed override object InitializeLifetimeService()
        {
            return base.InitializeLifetimeService();
        }

        public sealed override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        protected sealed override void OnStateChange(StateChangeEventArgs stateChange)
        {
            base.OnStateChange(stateChange);
        }

        public sealed override string ToString()
        {
            return base.ToString();
        }

        public sealed override string ServerVersion => null;

        public sealed override System.ComponentModel.ISite Site { get => base.Site; set => base.Site = value; }

        public sealed override ConnectionState State => _state;

        /// <summary>
        /// Open and Close here update _state directly without raising this event.
        /// </summary>
        public sealed override event StateChangeEventHandler StateChange;

        /// <summary>
        /// Delegates to the base implementation, which runs Open synchronously.
        /// </summary>
        public sealed override Task OpenAsync(System.Threading.CancellationToken cancellationToken)
        {
            return base.OpenAsync(cancellationToken);
        }

        public sealed override void Open()
        {
            // Without a connection string there are no endpoints to open.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new GcException(GcErrorCode.GetUnifiedSchemaNeedConnectionString);
            }

            foreach (var connection in _connectionDict)
            {
                // Opens every endpoint, including ones a later query may not reference.
                connection.Value.Open();
            }

            _state = ConnectionState.Open;
        }

        public sealed override void Close()
        {
            // The state is marked Closed before the sub-connections are closed.
            _state = ConnectionState.Closed;

            foreach (var connection in _connectionDict)
            {
                connection.Value.Close();
            }
        }

        protected sealed override DbCommand CreateDbCommand()
        {
            return new GcMultiEndpointNetworkJsonCommand(this);
        }

        protected sealed override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing closes and drops all sub-connections; the composite string is kept.
                foreach (var connection in _connectionDict)
                {
                    connection.Value.Close();
                }
                _connectionDict.Clear();
            }

            base.Dispose(disposing);
        }

        public override DataTable GetSchema()
        {
            // The parameterless overload returns the tables collection.
            return GetSchema("tables");
        }

        public override DataTable GetSchema(string collectionName)
        {
            return GetSchema(collectionName, null);
        }

        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            // Schema queries open the connection automatically when it is not already open.
            if (_state != ConnectionState.Open)
            {
                this.Open();
            }

            // Matching ignores case; collections with no data here return empty schemas, and
            // unknown names throw CollectionNameError.
            switch (collectionName.ToLower())
            {
                case "tables":
                    return FillTableSchema(restrictionValues);
                case "columns":
                    return FillColumnSchema(collectionName, restrictionValues);
                case "views":
                case "procedures":
                case "procedure parameters":
                case "foreignkeys":
                case "uniquecolumns":
                    return SchemaUnifierBase.CreateEmptySchema(collectionName);
                default:
                    throw new GcException(GcErrorCode.CollectionNameError);
            }
        }

        /// <summary>
        /// Column schema for one endpoint or for all of them, with TableName set to the endpoint
        /// name.
        /// </summary>
        private DataTable FillColumnSchema(string collectionName, string[] restrictionValues)
        {
            // The table name is the third restriction value, as in the standard ADO.NET column
            // restrictions.
            string tableName = restrictionValues?[2];
            if (!string.IsNullOrEmpty(tableName))
            {
                // A known endpoint returns only its columns; an unknown name returns an empty
                // column schema instead of an error.
                if (_connectionDict.TryGetValue(tableName, out var connection))
                {
                    var result = ((IGetUnifiedSchema)connection).GetSchema("columns");
                    foreach (DataRow row in result.Rows)
                    {
                        row["TableName"] = tableName;
                    }
                    return result;
                }
                return SchemaUnifierBase.CreateEmptyColumnCollectionSchema();
            }

            // Without a table restriction, every endpoint's column schema is fetched in parallel.
            var columnTasks = _connectionDict
                .Select(p => (tableName: p.Key, task: Task.Run(() => ((IGetUnifiedSchema)p.Value).GetSchema("columns"))))
                .ToArray();

            try
            {
                var tasks = columnTasks.Select(tup => tup.task).ToArray();
                Task.WaitAll(tasks);

                DataTable mergedResult = null;
                // Results are merged in endpoint-name order, so output is stable whatever order
                // the tasks finish in.
                foreach (var (key, task) in columnTasks.OrderBy(t => t.tableName))
                {
                    var oneResult = task.Result;
                    foreach (DataRow row in oneResult.Rows)
                    {
                        row["TableName"] = key;
                    }

                    // The first table becomes the container and later rows are copied in by value;
                    // with no endpoints the result is null.
                    if (mergedResult == null)
                    {
                        mergedResult = oneResult;
                    }
                    else
                    {
                        foreach (DataRow row in oneResult.Rows)
                        {
                            mergedResult.Rows.Add(row.ItemArray);
                        }
                    }
                }

                return mergedResult;
            }
            catch (GcException gcEx)
            {
                throw gcEx;
            }
            catch (Exception e)
            {
                // Task.WaitAll wraps task failures, so a GcException inside is rethrown directly
                // and anything else becomes FetchSchemaError.
                if (e.InnerException is GcException gcEx)
                {
                    throw gcEx;
                }
                throw new GcException(GcErrorCode.FetchSchemaError, e);
            }
        }

        /// <summary>
        /// Lists endpoints as tables, one row per endpoint with only TableName filled in.
        /// </summary>
        private DataTable FillTableSchema(string[] restrictionValues)
        {
            var result = SchemaUnifierBase.CreateEmptyTableCollectionSchema();
            string tableName = restrictionValues?[2];

            // With a table restriction the result has one row if that endpoint exists, otherwise
            // none.
            if (!string.IsNullOrEmpty(tableName))
            {
                if (_connectionDict.ContainsKey(tableName))
                {
                    DataRow indexRow = result.NewRow();
                    indexRow["TableName"] = tableName;
                    result.Rows.Add(indexRow);
                }
                return result;
            }

            foreach (string name in _connectionDict.Keys)
            {
                DataRow indexRow = result.NewRow();
                indexRow["TableName"] = name;
                result.Rows.Add(indexRow);
            }

            return result;
        }

        /// <summary>
        /// The explicit IGetUnifiedSchema members forward to the public overloads, so auto-open and
        /// collection dispatch apply to them as well.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema()
        {
            return this.GetSchema();
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            return this.GetSchema(collectionName);
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            return this.GetSchema(collectionName, restrictionValues);
        }
    }
}
