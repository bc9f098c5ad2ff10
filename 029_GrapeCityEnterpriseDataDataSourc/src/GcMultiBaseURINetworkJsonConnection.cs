/*
 * Presents several JSON web endpoints as one read-only ADO.NET connection whose tables are the
 * endpoints. The composite connection string carries a WebConfigWithMultiBaseURI JSON value.
 * Setting that string splits it into one sub-connection string per endpoint, merging base URI,
 * authorization, headers, parameters and the endpoint's own slice of SchemaDefinition. A
 * GcNetworkJsonConnection is kept for each endpoint, keyed by endpoint name ignoring case. Open,
 * Close and Dispose fan out to those sub-connections, and GetSchema reports endpoint names as
 * tables and gathers their column schemas. The nested command parses its SQL when CommandText is
 * set, downloads in parallel only the endpoints that SQL names, and runs the query in memory over
 * the resulting tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.Abstraction.WebConfig;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Json;

/// <summary>
/// Transactions, database switching, cancellation and non-query commands are rejected with
/// NotSupportedException. The connection state lives only in _state.
/// </summary>
internal class GcMultiBaseURINetworkJsonConnection : DbConnection, IGetUnifiedSchema
{
    /// <summary>
    /// Connection-string key whose value is the JSON deserialized into WebConfigWithMultiBaseURI;
    /// its presence decides whether ConnectionString accepts a string at all.
    /// </summary>
    private const string WEB_CONFIG_WITH_MULTI_BASEURI = "WebConfigWithMultiBaseURI";
    private const string DEFAULT_TABLE_NAME = "DefaultTable";

    // 每个连接字符串对应一个 GcNetworkJsonConnection
    private Dictionary<string, GcNetworkJsonConnection> _connectionDict;

    // 继承自 DbConnection 的 ConnectionString
    private string _compositeConnectionString;

    // 连接状态
    private ConnectionState _state;

    public GcMultiBaseURINetworkJsonConnection(string compositeConnectionString)
    {
        // Created before ConnectionString is assigned because the setter closes and clears this
        // dictionary. Ignoring case lets schema restrictions and SQL table names find an endpoint
        // regardless of casing.
        _connectionDict = new Dictionary<string, GcNetworkJsonConnection>(StringComparer.InvariantCultureIgnoreCase);
        ConnectionString = compositeConnectionString;
    }

    /// <summary>
    /// 判断是否包含WebConfigWithMultiBaseURI连接属性
    /// </summary>
    /// <param name="connectionString"></param>
    /// <returns></returns>
    public static bool ContainsWebConfigWithMultiBaseURI(string connectionString)
    {
        // Parsing through DbConnectionStringBuilder means malformed connection-string syntax
        // throws here instead of returning false.
        var keys = new DbConnectionStringBuilder { ConnectionString = connectionString }.Keys.Cast<string>();
        return keys
            .Any(key => key.Equals(WEB_CONFIG_WITH_MULTI_BASEURI, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// 解析通用的JSON数据源连接字符串，生成子连接字符串
    /// </summary>
    /// <param name="connectionString">通用的JSON数据源连接字符串</param>
    /// <returns>Dictionary[EndpointName, SubConnectionString]</returns>
    private static Dictionary<string, string> ParseSubConnectionStrings(string connectionString)
    {
        var builder = new DbConnectionStringBuilder();
        builder.ConnectionString = connectionString;
        // webConfigValue would be null if the key were absent; the only caller, the
        // ConnectionString setter, has already checked that it is present.
        builder.TryGetValue(WEB_CONFIG_WITH_MULTI_BASEURI, out var webConfigValue);
        var webConfigWithMultiBaseURI = JsonConvert.DeserializeObject<WebConfigWithMultiBaseURI>(webConfigValue as string);
        // Removed so the raw multi-endpoint JSON is not copied into every sub-connection string.
        builder.Remove(WEB_CONFIG_WITH_MULTI_BASEURI);

        var connectionStringDict = new Dictionary<string, string>();
        var baseBuilder = new DbConnectionStringBuilder();
        // Every remaining key is shared by all endpoints except SchemaDefinition, which is
        // filtered per endpoint below, and ParameterDefinition, which is dropped; endpoints get
        // DataSourceParameters instead.
        foreach (string key in builder.Keys)
        {
            if (!string.Equals(key, "SchemaDefinition", StringComparison.InvariantCultureIgnoreCase) &&
                !string.Equals(key, "ParameterDefinition", StringComparison.InvariantCultureIgnoreCase))
            {
                baseBuilder.Add(key, builder[key]);
            }
        }

        builder.TryGetValue("SchemaDefinition", out var schemaDefinitionObject);
        foreach (var endpointConfig in webConfigWithMultiBaseURI.Endpoints)
        {
            // Keeps only table entries whose "name" equals the endpoint name ignoring case, e.g.
            // tables named Orders and Users with endpoint "orders" yield {"tables": [the Orders
            // entry]}.
            if (!string.IsNullOrEmpty(schemaDefinitionObject?.ToString()))
            {
                var filteredSchemaDefinition = JsonPathHelper
                    .SelectJsonTokensFromJsonString(schemaDefinitionObject?.ToString(), $"$.tables[*]")
                    .Where(tableToken => string.Equals(tableToken.Value<string>("name"), endpointConfig.Name, StringComparison.InvariantCultureIgnoreCase));
                // Set on the shared baseBuilder just before BuildSubConnectionString copies it, so
                // each sub-connection carries only its own entries. When SchemaDefinition is
                // absent or empty, no endpoint gets one.
                baseBuilder.Add("SchemaDefinition", "{\"tables\": " + JsonConvert.SerializeObject(filteredSchemaDefinition) + "}");
            }
            var endpointName = endpointConfig.Name;
            var subConnectionString = BuildSubConnectionString(baseBuilder, endpointConfig, webConfigWithMultiBaseURI);
            // Dictionary.Add throws ArgumentException if two endpoints share a name with identical
            // casing.
            connectionStringDict.Add(endpointName, subConnectionString);
        }

        return connectionStringDict;
    }

    private static string BuildSubConnectionString(DbConnectionStringBuilder baseBuilder,
        WebConfigEndpointWithBaseURI endpointConfig, WebConfigWithMultiBaseURI webConfigWithMultiBaseURI)
    {
        // A fresh builder per endpoint keeps the endpoint-specific keys added below out of
        // baseBuilder and so out of later endpoints.
        var builder = new DbConnectionStringBuilder();

        foreach (string key in baseBuilder.Keys)
        {
            builder.Add(key, baseBuilder[key]);
        }

        // Url handling.
        var baseURIItem = new BaseURIItem();

        // An empty BaseURIName or "None" (ignoring case) means the endpoint URI stands alone. Any
        // other name must match a BaseURIs entry ignoring case, or BaseURINotFound is thrown.
        if (string.IsNullOrEmpty(endpointConfig.BaseURIName) ||
            string.Equals(endpointConfig.BaseURIName, "None", StringComparison.InvariantCultureIgnoreCase))
        {
            baseURIItem.URI = "";
        }
        else
        {
            baseURIItem = webConfigWithMultiBaseURI.BaseURIs.FirstOrDefault(u =>
                string.Equals(endpointConfig.BaseURIName, u.Name, StringComparison.InvariantCultureIgnoreCase));
            if (baseURIItem == null)
            {
                // 端点指向的BaseURI在配置中找不到
                throw new GcException(GcErrorCode.BaseURINotFound);
            }
        }

        // See CombineURI; with no base URI the endpoint URI is used unchanged.
        builder.Add("URI", CombineURI(baseURIItem.URI, endpointConfig.URI));
        builder.Add("RequestMethod", endpointConfig.RequestMethod);
        builder.Add("Payload", endpointConfig.Payload);

        // Authorization.
        var config = !string.IsNullOrEmpty(endpointConfig.Authorization)
            && !string.Equals(endpointConfig.Authorization, "None")
            ? webConfigWithMultiBaseURI.Authorizations.FirstOrDefault(a => a.Name == endpointConfig.Authorization)
            : new WebConfigAuthorization
            {
                AuthMode = "None"
            };

        builder.Add("AuthMode", config.AuthMode);
        // Only OAuth2 and Basic, compared ignoring case, add credential keys; any other mode
        // writes just AuthMode.
        if (config.AuthMode.Equals("OAuth2", StringComparison.OrdinalIgnoreCase))
        {
            builder.Add("TokenEndpoint", config.TokenEndpoint);
            builder.Add("ClientId", config.ClientId);
            builder.Add("ClientSecret", config.ClientSecret);
            builder.Add("UserName", config.UserName);
            builder.Add("Password", config.Password);
            builder.Add("Scope", config.Scope);
            builder.Add("GrantType", config.GrantType);
        }
        else if (config.AuthMode.Equals("Basic", StringComparison.OrdinalIgnoreCase))
        {
            builder.Add("UserName", config.UserName);
            builder.Add("Password", config.Password);
        }

        // Header handling.
        var mixedHeaders = GetMixedHeader(endpointConfig, baseURIItem);
        // HttpHeaders is written only when the merged list is non-empty, serialized to JSON.
        if (mixedHeaders.Any())
        {
            builder.Add("HttpHeaders", JsonConvert.SerializeObject(mixedHeaders));
        }

        // Parameter handling.
        var mixedParameters = GetMixedParameter(endpointConfig, baseURIItem);
        // Always written, as "[]" when neither the endpoint nor its base URI defines parameters.
        builder.Add("DataSourceParameters", JsonConvert.SerializeObject(mixedParameters));

        // DataLocator handling.
        builder.Add(endpointConfig.DataLocator.Type, endpointConfig.DataLocator.Value);

        // ContentType handling.
        builder.Add("ContentType", endpointConfig.ContentType);

        // The builder's connection-string form; the ConnectionString setter hands it to a new
        // GcNetworkJsonConnection.
        return builder.ToString();
    }

    /// <summary>
    /// Joins with exactly one slash when uri starts with at most one: "base/v1/" with "items" or
    /// "/items" both give "base/v1/items". An empty side returns the other unchanged.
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

        // Only trailing slashes of baseURI are trimmed; a uri starting with "//" keeps both
        // slashes.
        if (uri.StartsWith("/"))
        {
            return baseURI.TrimEnd('/') + uri;
        }
        else
        {
            return baseURI.TrimEnd('/') + "/" + uri;
        }
    }

    private static List<WebConfigHeader> GetMixedHeader(WebConfigEndpointWithBaseURI endpointConfig,
        BaseURIItem baseURIItem)
    {
        // Base URI headers are copied into new objects, so the overrides below change the copies.
        // The BaseURIItem's own headers are left untouched, and other endpoints sharing that base
        // URI read them unchanged.
        var headers = new List<WebConfigHeader>();
        foreach (var baseURIItemHeader in baseURIItem.Headers)
        {
            headers.Add(new WebConfigHeader
            {
                Key = baseURIItemHeader.Key,
                Value = baseURIItemHeader.Value
            });
        }

        // Endpoint headers override by key, compared with case: an empty value deletes, an
        // existing key is updated, a new key is appended. E.g. base {A:1, B:2} with endpoint
        // {A:"", B:3, C:4} gives {B:3, C:4}.
        foreach (var overrideHeader in endpointConfig.Headers)
        {
            if (string.IsNullOrEmpty(overrideHeader.Value))
            {
                // 删除操作.
                headers.RemoveAll(h => h.Key == overrideHeader.Key);
            }
            else
            {
                // Find returns the first match, so if the base URI repeats a key only that first
                // copy gets the new value.
                var newValueHeader = headers.Find(h => h.Key == overrideHeader.Key);
                if (newValueHeader != null)
                {
                    // 修改值操作.
                    newValueHeader.Value = overrideHeader.Value;
                }
                else
                {
                    // 添加操作.
                    headers.Add(new WebConfigHeader
                    {
                        Key = overrideHeader.Key,
                        Value = overrideHeader.Value
                    });
                }
            }
        }

        return headers;
    }

    private static List<WebConfigParameter> GetMixedParameter(WebConfigEndpointWithBaseURI endpointConfig,
        BaseURIItem baseURIItem)
    {
        var parameters = new List<WebConfigParameter>();
        // Endpoint parameters go first and win. A base URI parameter is appended only when no
        // endpoint parameter has the same case-sensitive name, e.g. endpoint {p1} with base {p1,
        // p2} gives [endpoint p1, base p2].
        foreach (var endpointParameter in endpointConfig.Parameters)
        {
            parameters.Add(new WebConfigParameter_51
            {
                Name = endpointParameter.Name,
                DataType = endpointParameter.DataType,
                DefaultValue = endpointParameter.DefaultValue,
                IsMultivalued = endpointParameter.IsMultivalued,
                Delimiter = endpointParameter.Delimiter
            });
        }

        foreach (var baseURIItemParameter in baseURIItem.Parameters)
        {
            var parameterToChange =
                parameters.Find(p => p.Name == baseURIItemParameter.Name);
            // 默认为添加操作。
            if (parameterToChange == null)
            {
                parameters.Add(new WebConfigParameter_51
                {
                    Name = baseURIItemParameter.Name,
                    DataType = baseURIItemParameter.DataType,
                    DefaultValue = baseURIItemParameter.DefaultValue,
                    IsMultivalued = baseURIItemParameter.IsMultivalued,
                    Delimiter = baseURIItemParameter.Delimiter
                });
            }
        }

        return parameters;
    }

    #region Overridden DbConnection methods

    public sealed override string ConnectionString
    {
        get => _compositeConnectionString;
        set
        {
            // A string without WebConfigWithMultiBaseURI is rejected with BaseURINotFound before
            // any existing sub-connection is touched.
            if(!ContainsWebConfigWithMultiBaseURI(value))
                throw new GcException(GcErrorCode.BaseURINotFound);
            
            // 关闭原有全部连接
            foreach (var keyValuePair in _connectionDict)
            {
                // Old sub-connections are closed before being dropped, so replacing the string
                // does not leave them open.
                keyValuePair.Value.Close();
            }
            // 清空原有述语连接
            _connectionDict.Clear();
            // 创建新述语连接
            foreach (var keyValuePair in ParseSubConnectionStrings(value))
            {
                var endpointName = keyValuePair.Key;
                var subConnectionString = keyValuePair.Value;
                // Sub-connections are only constructed here; they stay unopened until Open,
                // matching the Closed state set below.
                GcNetworkJsonConnection networkJsonConnection = new GcNetworkJsonConnection(subConnectionString);
                // This dictionary ignores case, so endpoint names differing only in case get past
                // ParseSubConnectionStrings but make this Add throw.
                _connectionDict.Add(endpointName, networkJsonConnection);
            }

            _compositeConnectionString = value;
            // Assigning a connection string always leaves the connection Closed, even if it was
            // open before.
            _state = ConnectionState.Closed;
        }
    }

    //----------------------------- DbConnection-------------------------------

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
    /// No connect timeout is reported; the request timeout reaches commands through each
    /// sub-connection's RequestTimeout.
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

    public sealed override System.ComponentModel.ISite Site
    {
        get => base.Site;
        set => base.Site = value;
    }

    /// <summary>
    /// Reflects only _state, which Open, Close and the ConnectionString setter set; it is not read
    /// back from the sub-connections.
    /// </summary>
    public sealed override ConnectionState State => _state;

    public sealed override event StateChangeEventHandler StateChange;

    public sealed override System.Threading.Tasks.Task OpenAsync(CancellationToken cancellationToken)
    {
        // The base implementation calls Open synchronously and returns a completed or faulted
        // task.
        return base.OpenAsync(cancellationToken);
    }
    
    public sealed override void Open()
    {
        if (string.IsNullOrEmpty(ConnectionString))
        {
            throw new GcException(GcErrorCode.EmptyConnectionString);
        }

        // Sub-connections open one by one in dictionary order. If one throws, those already opened
        // stay open and _state remains Closed.
        foreach (var conn in _connectionDict)
        {
            conn.Value.Open();
        }
        _state = ConnectionState.Open;
    }

    public sealed override void Close()
    {
        // State is set before the sub-connections are closed, so a throwing Close still leaves
        // this connection marked Closed.
        _state = ConnectionState.Closed;
        foreach (var conn in _connectionDict)
        {
            conn.Value.Close();
        }
    }

    protected sealed override DbCommand CreateDbCommand()
    {
        // The command reads this connection's dictionary at execution time, so it uses the
        // sub-connections of the current ConnectionString.
        return new GcMultiBaseURINetworkJsonCommand(this);
    }

    protected sealed override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Closes every sub-connection and empties the dictionary, so a disposed connection has
            // no endpoints left to open.
            foreach (var conn in _connectionDict)
            {
                conn.Value.Close();
            }

            _connectionDict.Clear();
        }
        base.Dispose(disposing);
    }

    //--------------------------------IGetUnifiedSchema-------------------------------

    public override DataTable GetSchema()
    {
        // The default collection is the endpoint list.
        return GetSchema("tables");
    }

    public override DataTable GetSchema(string collectionName)
    {
        return GetSchema(collectionName, null);
    }

    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
        // Schema queries open the connection implicitly and leave it open afterwards.
        if (_state != ConnectionState.Open)
        {
            Open();
        }

        // Collection names match ignoring case. The five unsupported collections return an empty
        // schema instead of failing, and any other name throws ArgOutOfRange.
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
        }

        throw new GcException(GcErrorCode.ArgOutOfRange);
    }

    private DataTable FillColumnSchema(string collectionName, string[] restrictionValues)
    {
        // Index 2 of the restrictions is the table (endpoint) name, so a non-null array needs at
        // least three entries.
        string tableName = restrictionValues?[2];
        if (!string.IsNullOrEmpty(tableName))
        {
            if (_connectionDict.TryGetValue(tableName, out var conn))
            {
                // Rows get TableName set to the requested name as typed, not to the dictionary
                // key's casing. An unknown endpoint yields an empty column schema instead of an
                // error.
                var dataTable = ((IGetUnifiedSchema)conn).GetSchema("columns");
                foreach (DataRow row in dataTable.Rows)
                {
                    row["TableName"] = tableName;
                }

                return dataTable;
            }
            else
            {
                return SchemaUnifierBase.CreateEmptyColumnCollectionSchema();
            }
        }

        // Without a table restriction, each endpoint's column schema is fetched in parallel, one
        // Task.Run per endpoint, paired with its name.
        var nameTaskTuples = _connectionDict.Select(p => (
            p.Key,
            Task.Run(() => ((IGetUnifiedSchema)p.Value).GetSchema("columns"))
        )).ToArray();

        try
        {
            var allTasks = nameTaskTuples.Select(tup => tup.Item2).ToArray();
            Task.WaitAll(allTasks);

            DataTable table = null;
            // Results are merged in endpoint-name order, so the output does not depend on which
            // task finished first. The first table becomes the result, and later rows are appended
            // by position through ItemArray, so every sub-schema needs the same column layout.
            foreach (var nameTaskTuple in nameTaskTuples.OrderBy(t => t.Key))
            {
                DataTable item = nameTaskTuple.Item2.Result;
                foreach (DataRow row in item.Rows)
                {
                    // Stamped before merging so each row names the endpoint it came from, whatever
                    // the sub-connection reported.
                    row["TableName"] = nameTaskTuple.Item1;
                }

                if (table == null)
                {
                    table = item;
                }
                else
                {
                    foreach (DataRow sourceRow in item.Rows)
                    {
                        var row = table.Rows.Add(sourceRow.ItemArray);
                    }
                }
            }

            // With no endpoints, table stays null and null is returned.
            return table;
        }
        catch (GcException e)
        {
            throw e;
        }
        catch (Exception e)
        {
            // Task.WaitAll throws an AggregateException whose InnerException is the first failure.
            // A GcException from a sub-connection surfaces as itself; anything else is wrapped in
            // JsonGetSchemaError.
            var gcException = e.InnerException as GcException;
            if (gcException != null) throw gcException;
            throw new GcException(GcErrorCode.JsonGetSchemaError, e);
        }
    }

    private DataTable FillTableSchema(string[] restrictionValues)
    {
        // With a restriction, the result has one row if that endpoint exists (ignoring case) and
        // none otherwise.
        var table = SchemaUnifierBase.CreateEmptyTableCollectionSchema();
        string tableName = restrictionValues?[2];
        if (!string.IsNullOrEmpty(tableName))
        {
            if (_connectionDict.ContainsKey(tableName))
            {
                var row = table.NewRow();
                row["TableName"] = tableName;
                table.Rows.Add(row);
            }

            return table;
        }

        // Rows follow the dictionary's enumeration order, unlike the name-sorted column schema.
        foreach (var endpointName in _connectionDict.Keys)
        {
            var row = table.NewRow();
            row["TableName"] = endpointName;
            table.Rows.Add(row);
        }

        return table;
    }

    /// <summary>
    /// The explicit interface members forward to the public overrides, so both paths share the
    /// implicit Open and collection handling.
    /// </summary>
    DataTable IGetUnifiedSchema.GetSchema()
    {
        return GetSchema();
    }

    DataTable IGetUnifiedSchema.GetSchema(string collectionName)
    {
        return GetSchema(collectionName);
    }

    DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
    {
        return GetSchema(collectionName, restrictionValues);
    }

    #endregion

    private sealed class GcMultiBaseURINetworkJsonCommand : DbCommand
    {
        private readonly GcMultiBaseURINetworkJsonConnection _parentConnection;
        /// <summary>
        /// Blocks a second execution on the same command while one is in progress; reset in the
        /// finally block of ExecuteDbDataReader.
        /// </summary>
        private bool _inExecuting = false;
        private GCDbParameterCollection _parameterCollection = new GCDbParameterCollection();

        public GcMultiBaseURINetworkJsonCommand(GcMultiBaseURINetworkJsonConnection parentConnection)
        {
            _parentConnection = parentConnection;
            // 嵌套子连接可能有不同的 RequestTimeout
            // Use the first connections RequestTimeout as default.
            CommandTimeout =
                (int?)_parentConnection._connectionDict.Values.FirstOrDefault()?.RequestTimeout?.TotalSeconds ?? 0;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if (_inExecuting)
            {
                throw new GcException(GcErrorCode.OnlyOneCommandAllowed);
            }

            _inExecuting = true;

            var sourceTableLoadingTasks = new List<Task<SourceTable>>();
            foreach (var tupl in _parentConnection._connectionDict)
            {
                // Loop-local copies give each task closure its own endpoint and connection.
                var connection = tupl.Value;
                string endpointName = tupl.Key;
                // Endpoints the parsed SQL does not reference are never downloaded.
                if (!_referencedEndpoints.Contains(endpointName))
                {
                    continue;
                }

                sourceTableLoadingTasks.Add(Task.Run(() =>
                {
                    // Each task builds its own loader from the sub-connection string; anything
                    // other than a NetSourceLoader is rejected with JsonLoaderError.
                    var jsonSourceLoader = SourceLoaderProvider.GetLoader(connection.ConnectionString) as NetSourceLoader;
                    if (jsonSourceLoader == null)
                    {
                        throw new GcException(GcErrorCode.JsonLoaderError);
                    }

                    // Zero or less passes null, leaving the loader's own timeout in force.
                    var timeout = CommandTimeout > 0 ? TimeSpan.FromSeconds(CommandTimeout) : (TimeSpan?)null;
                    var parameters = new Dictionary<string, string>();

                    // Only GCDbParameter instances flagged IsDataSourceParameter are forwarded,
                    // and only when the sub-connection string declares data source parameters. A
                    // null value is sent as "".
                    if (jsonSourceLoader.HasDataSourceParameters(connection.ConnectionString))
                    {
                        foreach (var p in Parameters)
                        {
                            if (p is GCDbParameter { IsDataSourceParameter: true } gcDbParameter)
                            {
                                // The try turns Dictionary.Add's ArgumentException on a repeated
                                // name into DuplicateDataSourceParameter. E.g. "@id" and
                                // "@Orders.id" both become "id" for endpoint Orders.
                                try
                                {
                                    // A name qualified for this endpoint loses the "@", the
                                    // endpoint name and the dot: "@Orders.id" with endpoint
                                    // "Orders" drops 6 + 2 = 8 characters, leaving "id". The match
                                    // is case-sensitive.
                                    if (gcDbParameter.ParameterName.Contains($"@{endpointName}."))
                                    {
                                        parameters.Add(
                                            gcDbParameter.ParameterName.Substring(endpointName.Length + 2)
                                                .TrimStart('@'),
                                            gcDbParameter.Value?.ToString() ?? ""
                                        );
                                    }
                                    else if (!gcDbParameter.ParameterName.Contains("."))
                                    {
                                        parameters.Add(
                                            gcDbParameter.ParameterName.TrimStart('@'),
                                            gcDbParameter.Value?.ToString() ?? ""
                                        );
                                    }
                                }
                                catch
                                {
                                    // Duplicate keys.
                                    throw new GcException(GcErrorCode.DuplicateDataSourceParameter)
                                        .AddInfo("DuplicateDataSourceParameterName",
                                            gcDbParameter.ParameterName.TrimStart('@'));
                                }
                            }
                        }
                    }

                    using (var rawDataStream =
                           jsonSourceLoader.LoadWithParameters(connection.ConnectionString, parameters, timeout))
                    {
                        using (var cacheStream = new MemoryStream())
                        {
                            // CopyTo leaves the MemoryStream at its end; Position is reset to 0 so
                            // PrepareQuerySourceData reads the whole buffered response.
                            rawDataStream.CopyTo(cacheStream);
                            cacheStream.Position = 0;
                            var schemaDefinitionResults = connection.PrepareQuerySourceData(cacheStream).ToList();
                            // Exactly one result with columns is accepted. More than one throws
                            // MultipleSchemaDefinitionResult, one without columns throws
                            // NoColumnNameInSchemaDefinition, and none makes First throw
                            // InvalidOperationException.
                            if (schemaDefinitionResults.Count() > 1)
                            {
                                throw new GcException(GcErrorCode.MultipleSchemaDefinitionResult);
                            }

                            if (schemaDefinitionResults.Any(r => !r.Columns.Any()))
                            {
                                throw new GcException(GcErrorCode.NoColumnNameInSchemaDefinition);
                            }

                            var resultTable = schemaDefinitionResults.First();
                            // Named after the endpoint so the table matches the name the SQL
                            // referenced.
                            resultTable.TableName = endpointName;
                            return resultTable;
                        }
                    }
                }));
            }

            try
            {
                // WaitAll wraps any task failure in an AggregateException; _inExecuting is reset
                // in the finally block on every path.
                Task.WaitAll(sourceTableLoadingTasks.ToArray());

                // Results are read only after WaitAll, so Result does not block. All command
                // parameters, data source ones included, also go to the in-memory executor.
                var entryPoint = new MemorySqlExecutor(sourceTableLoadingTasks.Select(t => t.Result), false);
                var dbParamList = Parameters.Cast<DbParameter>().ToList();
                var result = entryPoint.Execute(_selectStatement, dbParamList);
                return result.ToDbDataReader();
            }
            finally
            {
                _inExecuting = false;
            }
        }

        protected override DbParameterCollection DbParameterCollection => _parameterCollection;

        protected override DbParameter CreateDbParameter()
        {
            // Parameters created here are GCDbParameter, the only type the execution path forwards
            // to endpoints.
            return new GCDbParameter();
        }

        /// <summary>
        /// Holds the constructor's value until a caller changes it.
        /// </summary>
        public override int CommandTimeout { get; set; }

        public DbConnection Connection => DbConnection;
        #region Overridden DbCommand methods

        protected override DbConnection DbConnection
        {
            get => _parentConnection;
            // Assignments are ignored; a command always runs against the connection that created
            // it.
            set { }
        }

        public override void Cancel()
        {
            throw new NotSupportedException();
        }

        public override CommandType CommandType
        {
            get => CommandType.Text;
            set { }
        }

        public override bool DesignTimeVisible
        {
            get => false;
            set { }
        }

        /// <summary>
        /// Nothing to prepare: the SQL is already parsed when CommandText is set.
        /// </summary>
        public override void Prepare()
        {
        }

        private string _commandText;
        private SelectStatement _selectStatement;
        private HashSet<string> _referencedEndpoints;

        public override string CommandText
        {
            get => _commandText;
            set
            {
                _commandText = value;
                // Parsing happens on assignment, so syntax errors surface here. A statement that
                // is not a SELECT leaves _selectStatement null.
                _selectStatement = new GcSqlParser(null).Parse(value) as SelectStatement;
                // Referenced table names are kept ignoring case, matching the connection's
                // endpoint keys. With no statement the set is empty and no endpoint is loaded.
                _referencedEndpoints = new HashSet<string>(
                    _selectStatement?.GetReferencedSourceTableNames() ?? Enumerable.Empty<string>(),
                    StringComparer.OrdinalIgnoreCase);
            }
        }

        protected override DbTransaction DbTransaction
        {
            get => null;
            set { }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get => UpdateRowSource.None;
            set { }
        }

        public override object ExecuteScalar()
        {
            // Runs the full query and returns the first column of the first row; the reader is
            // disposed either way.
            using (var result = ExecuteDbDataReader(CommandBehavior.Default))
            {
                // An empty result returns null.
                if (!result.Read())
                {
                    return null;
                }
                // 返回结果集一，第一行，第一列
                return result[0];
            }
        }

        public override int ExecuteNonQuery()
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
