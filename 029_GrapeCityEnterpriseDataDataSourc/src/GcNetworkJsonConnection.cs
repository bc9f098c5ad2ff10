/*
 * Turns a JSON response stream into in-memory source tables, in one of three modes chosen from the
 * connection string. In PREQUERY mode a SQL select runs over the parsed JSON, which is bound as
 * @source. In SCHEMATREE mode a deserialized table tree drives JsonExtractorEnhanced. In JSONPATH
 * mode named paths select token sets whose column schemas come from SchemaDefinition or are
 * inferred from sample data. OnConnectionStringChanged must run first: it resets state, parses the
 * chosen configuration and sets _schemaType, which PrepareQuerySourceData and GetSchemaImpl both
 * branch on. In JSONPATH mode the cached column schemas are shared by schema queries and data
 * reads, and whichever comes first fills them.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using static GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource.FileDataTable;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using GrapeCity.Enterprise.Data.DataSource.Json.Internal;
using Fennetix.Data.Common.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GrapeCity.Enterprise.Data.DataSource.Json
{
    /// <summary>
    /// Schema requests made through IGetUnifiedSchema are handed to CustomDataSourceSchemaUnifier
    /// together with this connection, rather than going straight to GetSchemaImpl.
    /// </summary>
    internal class GcNetworkJsonConnection : NetworkDataSourceConnection, IGetUnifiedSchema
    {
        /// <summary>
        /// Serilog logger tagged with this type; it is written to only when a SCHEMATREE
        /// configuration is accepted.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Matches one "Name : path," pair per match, so a path runs up to the next comma and
        /// cannot contain one. For example, "orders: $.orders[*], items:$.items[*]," yields
        /// (orders, "$.orders[*]") and (items, "$.items[*]").
        /// </summary>
        private static readonly Regex _jsonPathsParser = new(@"(\s+)?(?<TableName>[A-z0-9_]+)(\s+)?:(\s+)?(?<JsonPath>[^,]+)(\s+)?,", RegexOptions.Compiled);

        /// <summary>
        /// Ordered (table name, path) pairs from JSONPATH. Order matters: cache initialisation
        /// builds one table per entry in this order, and extraction falls back to pairing by index.
        /// </summary>
        private List<(string Name, string JsonPath)> _jsonPaths = new();

        /// <summary>
        /// Column schemas per table in JSONPATH mode. An empty list means not yet built; it is
        /// filled either from SchemaDefinition or by inference in LoadOrInitSchemaTableCache.
        /// </summary>
        private List<(string TableName, JsonColumnSchema[] Columns)> _cachedColumnSchemaTables = new();

        private const string DEFAULT_TABLE_NAME = "DefaultTable";
        /// <summary>
        /// Inference policy value handed to JsonSchemaDiscovery when neither SIP nor
        /// SchemaInferPolicy parses as an integer.
        /// </summary>
        private const int DEFAULT_SIP = 3;

        /// <summary>
        /// Unknown after each reset; any other value means the matching configuration parsed
        /// without error.
        /// </summary>
        private SchemaType _schemaType;
        private SchemaTree _schemaRoot;
        private int _sip;

        /// <summary>
        /// Parsed once per connection string and re-executed against each response.
        /// </summary>
        private SelectStatement _preQuery;
        /// <summary>
        /// Name and type pairs learned from a dry run in ParsePreQuery; they answer "columns"
        /// schema requests without fetching data.
        /// </summary>
        private (string, Type)[] _preQueryResultColumns;

        private enum SchemaType
        {
            Unknown,
            JsonPaths,
            JsonSchemaTree,
            PreQuery
        }

        /// <summary>
        /// Both lists are field initializers, so they already exist before the base constructor
        /// runs.
        /// </summary>
        public GcNetworkJsonConnection(string connectionString) : base(connectionString)
        {
            _logger = Log.ForContext<GcNetworkJsonConnection>();
        }

        /// <summary>
        /// Also passed to the loader when the schema cache needs a separate fetch.
        /// </summary>
        public override TimeSpan? RequestTimeout => TimeSpan.FromMinutes(2);

        /// <summary>
        /// Clears every piece of derived state first, so schemas from a previous connection string
        /// cannot survive. Modes are tried in the order PREQUERY, then SCHEMATREE, then JSONPATH,
        /// and only the first non-empty one is used: a string carrying both PREQUERY and JSONPATH
        /// runs in PreQuery mode and ignores the paths. With none of the three present, _schemaType
        /// stays Unknown and the method throws.
        /// </summary>
        protected override void OnConnectionStringChanged(string newConnectionString)
        {
            _schemaRoot = null;
            _jsonPaths.Clear();
            _cachedColumnSchemaTables.Clear();
            _schemaType = SchemaType.Unknown;

            var connectionStringBuilder = new GCConnectionStringBuilder(newConnectionString);

            var preQuery = connectionStringBuilder.GetItem("PREQUERY");
            if (!string.IsNullOrEmpty(preQuery))
            {
                // The response is bound to the @source parameter, so a query that never names it
                // could not read the data. The test is a plain, case-sensitive substring check.
                if (!preQuery.Contains("@source"))
                    throw new GcException(GcErrorCode.JsonPreQueryIncomplete).AddInfo("PreQuery", preQuery);

                ParsePreQuery(preQuery);
                _schemaType = SchemaType.PreQuery;
            }
            else
            {
                var jSchemaTreeTxt = connectionStringBuilder.GetItem("SCHEMATREE");
                if (!string.IsNullOrEmpty(jSchemaTreeTxt))
                {
                    ParseSchemaTreeString(jSchemaTreeTxt);

                    _schemaType = SchemaType.JsonSchemaTree;
                }
                else
                {
                    var jPaths = connectionStringBuilder.GetItem("JSONPATH");
                    if (!string.IsNullOrEmpty(jPaths))
                    {
                        ParseJsonPathsString(jPaths);
                        // SIP is read before the schema definition. If SchemaDefinition is present
                        // it fills the cache, so inference and its policy are never used.
                        TryParseSIP(connectionStringBuilder);
                        TryParseUserSchemaDefinition(connectionStringBuilder);

                        _schemaType = SchemaType.JsonPaths;
                    }
                }
            }

            if (_schemaType == SchemaType.Unknown)
                throw new GcException(GcErrorCode.JsonInvalidParserConfig);

            // Reached only after the configuration parsed; any exception above leaves the base
            // unaware of the new string.
            base.OnConnectionStringChanged(newConnectionString);
        }

        /// <summary>
        /// Reads the whole stream into a token tree and routes it to the current mode. In JSONPATH
        /// mode the cache is filled eagerly, but row extraction is deferred until the returned
        /// sequence is enumerated.
        /// </summary>
        public override IEnumerable<SourceTable> PrepareQuerySourceData(Stream responseStream)
        {
            switch (_schemaType)
            {
                case SchemaType.PreQuery:
                    return PrepareQuerySourceData_PreQuery(ReadResponseJToken(responseStream));
                case SchemaType.JsonSchemaTree:
                    var sourceTables = PrepareQuerySourceData_SchemaTree(ReadResponseJToken(responseStream));
                    if (sourceTables == null)
                        return null;
                    else
                        return sourceTables.Select(f => GetEquivalentSourceTable(f.TableName, f.Columns?.ToArray(), f.Rows?.ToList()));
                case SchemaType.JsonPaths:
                    var jTokenRoot = ReadResponseJToken(responseStream);
                    // The cache is filled from this same response when still empty, saving a
                    // second request before extraction reads it.
                    LoadOrInitSchemaTableCache(jTokenRoot);
                    var sourceTables2 = PrepareQuerySourceData_JsonPaths(jTokenRoot);
                    if (sourceTables2 == null)
                        return null;
                    else
                        return sourceTables2.Select(f => GetEquivalentSourceTable(f.TableName, f.Columns?.ToArray(), f.Rows?.ToList()));
                default:
                        throw new NotSupportedException();
             }
        }

        /// <summary>
        /// Loads the full document into memory. Comments are skipped and line info is dropped, so
        /// tokens carry no position data. Disposing the StreamReader also closes the response
        /// stream.
        /// </summary>
        private JToken ReadResponseJToken(Stream responseStream)
        {
            using (var sr = new StreamReader(responseStream, Encoding.UTF8))
            using (var reader = new JsonTextReader(sr))
            {
                var loadSetting = new JsonLoadSettings()
                {
                    CommentHandling = CommentHandling.Ignore,
                    LineInfoHandling = LineInfoHandling.Ignore
                };

                var jTokenRoot = JToken.Load(reader, loadSetting);

                return jTokenRoot;
            }
        }

        /// <summary>
        /// Serves the "tables" and "columns" collections in every mode, matching collection names
        /// case-insensitively; any other name throws QueryInvalidCollectionName. Restriction values
        /// are compared only with table names, case-insensitively and in any position, and a null
        /// or empty array means no filter. For example, ["ORDERS"] returns only the orders table,
        /// while ["x"] with no table named x returns an empty table with its columns defined.
        /// </summary>
        protected override DataTable GetSchemaImpl(string collectionName, string[] restrictionValues)
        {
            var lowCaseCollectionName = collectionName.ToLowerInvariant();
            var hasRestrictionValues = restrictionValues != null && restrictionValues.Any();
            var _restrictionValues = restrictionValues?.ToArray() ?? Array.Empty<string>();

            if (_schemaType == SchemaType.PreQuery)
            {
                switch (lowCaseCollectionName)
                {
                    case "tables":
                        var dtTable = new DataTable("Tables");
                        dtTable.Columns.Add("TableName");
                        // PreQuery mode always exposes exactly one table, named DefaultTable.
                        if (!hasRestrictionValues || _restrictionValues.Any(t => t.Equals(DEFAULT_TABLE_NAME, StringComparison.OrdinalIgnoreCase)))
                            dtTable.Rows.Add(DEFAULT_TABLE_NAME);
                        return dtTable;
                    case "columns":
                        var dtColumn = new DataTable("Columns");

                        dtColumn.Columns.Add("ColumnName", typeof(string));
                        dtColumn.Columns.Add("DataType", typeof(Type));
                        dtColumn.Columns.Add("JSONPath", typeof(string));
                        dtColumn.Columns.Add("AllowDBNull", typeof(bool));
                        dtColumn.Columns.Add("TableName", typeof(string));

                        if (!hasRestrictionValues || _restrictionValues.Any(t => t.Equals(DEFAULT_TABLE_NAME, StringComparison.OrdinalIgnoreCase)))
                            foreach (var columnSchema in _preQueryResultColumns)
                                dtColumn.Rows.Add(columnSchema.Item1, columnSchema.Item2, "", true, DEFAULT_TABLE_NAME);
                        return dtColumn;
                    default:
                        throw new GcException(GcErrorCode.QueryInvalidCollectionName);
                }
            }
            else if (_schemaType == SchemaType.JsonSchemaTree)
            {
                switch (lowCaseCollectionName)
                {
                    case "tables":
                        var dtTableSchema = new DataTable("Tables");
                        dtTableSchema.Columns.Add("TableName");
                        foreach (var tableSchema in _schemaRoot.Tables)
                            if (!hasRestrictionValues || _restrictionValues.Any(t => t.Equals(tableSchema.TableName, StringComparison.OrdinalIgnoreCase)))
                                dtTableSchema.Rows.Add(tableSchema.TableName);
                        return dtTableSchema;
                    case "columns":
                        var dtColumn = new DataTable("Columns");

                        dtColumn.Columns.Add("ColumnName", typeof(string));
                        dtColumn.Columns.Add("DataType", typeof(Type));
                        dtColumn.Columns.Add("JSONPath", typeof(string));
                        dtColumn.Columns.Add("AllowDBNull", typeof(bool));
                        dtColumn.Columns.Add("TableName", typeof(string));

                        foreach (var tableSchema in _schemaRoot.Tables)
                            if (!hasRestrictionValues || _restrictionValues.Any(t => t.Equals(tableSchema.TableName, StringComparison.OrdinalIgnoreCase)))
                                foreach (var columnSchema in JsonExtractorEnhanced.ExtractColumns(tableSchema.Schema))
                                    dtColumn.Rows.Add(columnSchema.ColumnName, columnSchema.DataType, "", true, tableSchema.TableName);
                        return dtColumn;
                    default:
                        throw new GcException(GcErrorCode.QueryInvalidCollectionName);
                }
            }
            else if (_schemaType == SchemaType.JsonPaths)
            {
                // May issue its own request if no data has been read yet, so a schema call can
                // cost a network round trip.
                LoadOrInitSchemaTableCache();

                switch (collectionName.ToLower())
                {
                    case "tables":
                        var dtTable = new DataTable("Tables");
                        dtTable.Columns.Add("TableName");
                        foreach (var (tableName, columns) in _cachedColumnSchemaTables)
                            if (!hasRestrictionValues || _restrictionValues.Any(t => t.Equals(tableName, StringComparison.OrdinalIgnoreCase)))
                            dtTable.Rows.Add(tableName);
                        return dtTable;
                    case "columns":
                        var dtColumn = new DataTable("Columns");
                        dtColumn.Columns.Add("ColumnName", typeof(string));
                        dtColumn.Columns.Add("DataType", typeof(Type));
                        dtColumn.Columns.Add("JSONPath", typeof(string));
                        dtColumn.Columns.Add("AllowDBNull", typeof(bool));
                        dtColumn.Columns.Add("TableName", typeof(string));

                        foreach (var (tableName, columns) in _cachedColumnSchemaTables)
                            if (!hasRestrictionValues || _restrictionValues.Any(t => t.Equals(tableName, StringComparison.OrdinalIgnoreCase)))
                                foreach (var columnSchema in columns)
                                    dtColumn.Rows.Add(columnSchema.ColumnName, columnSchema.DataType, columnSchema.JSONPath, columnSchema.AllowNull, tableName);
                        return dtColumn;
                    default:
                        throw new GcException(GcErrorCode.QueryInvalidCollectionName);
                }
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// The parameterless form asks for "tables", and the one-argument form passes null
        /// restrictions, so all three overloads reach the unifier.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema() => ((IGetUnifiedSchema)this).GetSchema("tables");

        DataTable IGetUnifiedSchema.GetSchema(string collectionName) => ((IGetUnifiedSchema)this).GetSchema(collectionName, null);

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues) => new CustomDataSourceSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);

        /// <summary>
        /// SIP takes precedence over SchemaInferPolicy, and a value that is not an integer is
        /// ignored without error. For example, SIP=abc with SchemaInferPolicy=5 gives 5, and
        /// neither key set gives DEFAULT_SIP.
        /// </summary>
        private void TryParseSIP(GCConnectionStringBuilder connectionStringBuilder)
        {
            _sip = DEFAULT_SIP;

            var sip = connectionStringBuilder.GetItem("SIP");
            if (!string.IsNullOrEmpty(sip) && int.TryParse(sip, out var _sipValue))
            {
                _sip = _sipValue;
                return;
            }

            var schemaInferPolicy = connectionStringBuilder.GetItem("SchemaInferPolicy");
            if (!string.IsNullOrEmpty(schemaInferPolicy) && int.TryParse(schemaInferPolicy, out var _sipValue2))
            {
                _sip = _sipValue2;
            }
        }

        /// <summary>
        /// Expects
        /// {"tables":[{"name":...,"columns":[{"columnName","dataType","JSONPath","allowNull"}]}]}.
        /// A missing allowNull becomes true. dataType goes through Type.GetType, so a name it
        /// cannot resolve gives a null type. A supplied definition replaces the list instance and
        /// makes the cache non-empty, which stops inference.
        /// </summary>
        private void TryParseUserSchemaDefinition(GCConnectionStringBuilder connectionStringBuilder)
        {
            var schemaDefinition = connectionStringBuilder.GetItem("SchemaDefinition");
            
            if (schemaDefinition != null)
            {
                _cachedColumnSchemaTables =
                    JsonPathHelper.SelectJsonTokensFromJsonString(schemaDefinition, "$.tables[*]")
                    .Select(tableToken => (
                        tableToken.Value<string>("name"),
                        tableToken.SelectTokens("columns[*]").Select(columnToken => new JsonColumnSchema
                        {
                            JSONPath = columnToken.Value<string>("JSONPath"),
                            AllowNull = columnToken.Value<bool?>("allowNull") ?? true,
                            ColumnName = columnToken.Value<string>("columnName"),
                            DataType = Type.GetType(columnToken.Value<string>("dataType"))
                        }).ToArray()
                    )).ToList();
            } 
        }

        /// <summary>
        /// A comma is appended after trimming trailing ones, so the last pair still meets the
        /// regex's closing comma: "a:$.x,b:$.y" gives two entries. If nothing matches, for example
        /// a bare "$.data[*]" with no name and colon, the whole string becomes the single
        /// DefaultTable path.
        /// </summary>
        private void ParseJsonPathsString(string jPaths)
        {
            var ms = _jsonPathsParser.Match(jPaths.TrimEnd(',') + ",");

            while (ms.Success)
            {
                var tableName = ms.Groups["TableName"].Value;
                var jPath = ms.Groups["JsonPath"].Value;
                _jsonPaths.Add((tableName, jPath));
                ms = ms.NextMatch();
            }

            if (!_jsonPaths.Any())
            {
                _jsonPaths.Add((DEFAULT_TABLE_NAME, jPaths));
            }
        }

        /// <summary>
        /// The two phases report different errors. Text that will not deserialize gives
        /// JsonInvalidSchemaFormat with no inner exception, while a tree that deserializes but
        /// fails Validate gives JsonInvalidParserConfig_InvalidSchemaTree wrapping the cause.
        /// </summary>
        private void ParseSchemaTreeString(string jSchemaTreeTxt)
        {
            try
            {
                _schemaRoot = JsonConvert.DeserializeObject<SchemaTree>(jSchemaTreeTxt);
            }
            catch
            {
                throw new GcException(GcErrorCode.JsonInvalidSchemaFormat);
            }

            try
            {
                _schemaRoot.Validate();
            }
            catch (Exception ex)
            {
                throw new GcException(GcErrorCode.JsonInvalidParserConfig_InvalidSchemaTree, ex);
            }

            _logger?.Debug("Using parser config: SCHEMATREE=[" + jSchemaTreeTxt + "]");
        }
    
        private void ParsePreQuery(string preQuery)
        {
            try
            {
                // A statement that parses but is not a select fails the cast inside this try, so
                // it is reported as JsonPreQueryNotSupported as well.
                _preQuery = (SelectStatement)new GcSqlParser().Parse(preQuery);
            }
            catch (Exception ex)
            {
                throw new GcException(GcErrorCode.JsonPreQueryNotSupported, ex);
            }

            // Dry run with @source bound to DBNull.Value, used only to capture the result's
            // columns at configuration time.
            var executor = new MemorySqlExecutor(null, true);
            var parameters = new Dictionary<string, object>()
            {
                {"@source", DBNull.Value }
            };
            _preQueryResultColumns = executor.Execute(_preQuery, parameters).GetColumns();
        }

        //对用户通过JSONPath配置的各类table初始化JsonExtractor
        private IEnumerable<SourceTable> PrepareQuerySourceData_JsonPaths(JToken jTokenRoot)
        {
            // Iterates the cached tables rather than the paths, so tables declared in
            // SchemaDefinition decide what is produced. Being an iterator, nothing here runs until
            // the caller enumerates.
            for (int i = 0; i < _cachedColumnSchemaTables.Count; i++)
            {
                var (tableName, columns) = _cachedColumnSchemaTables[i];
                // Each cached table is paired with the JSONPATH entry of the same name; a table whose
                // name matches no path keeps the path at its own index, and one past the paths is skipped.
                var pathIndex = _jsonPaths.FindIndex(p => string.Equals(p.Name, tableName, StringComparison.OrdinalIgnoreCase));
                if (pathIndex < 0 && i < _jsonPaths.Count)
                    pathIndex = i;
                if (pathIndex < 0)
                    continue;
                var jsonPath = _jsonPaths[pathIndex].JsonPath;

                var jTokens = JsonPathHelper.GetJTokensFromJTokenByJSONPath(jTokenRoot, jsonPath);
                var extractor = new JsonDataExtractor(columns, jTokens);
                var rows = extractor.Extract(0);

                // The column list comes from the cached schema, so each table keeps the same shape
                // across responses, whatever the current data contains.
                yield return new SourceTable(false)
                {
                    TableName = tableName,
                    Columns = columns.Select(c => (c.ColumnName, c.DataType)).ToArray(),
                    Rows = rows
                };
            }
        }

        //对用户通过Schema树配置的Table初始化JsonExtractor
        private IEnumerable<SourceTable> PrepareQuerySourceData_SchemaTree(JToken jTokenRoot)
        {
            try
            {
                // ToArray forces every extraction inside the try. Without it, the deferred Select
                // would throw after returning and escape the JsonExtractUnknownFailure wrapping.
                return _schemaRoot.Tables.Select(tableSchema =>
                {
                    var result = JsonExtractorEnhanced.Extract(jTokenRoot, tableSchema.Schema);

                    return new SourceTable(false)
                    {
                        TableName = tableSchema.TableName,
                        Columns = result.Columns.Select(c => (c.ColumnName, c.DataType)).ToArray(),
                        Rows = result.Rows
                    };

                }).ToArray();
            }
            catch (Exception ex)
            {
                throw new GcException(GcErrorCode.JsonExtractUnknownFailure, ex);
            }
        }

        //对用户通过PreQuery配置的Table初始化GCSqlExecutor
        private IEnumerable<SourceTable> PrepareQuerySourceData_PreQuery(JToken jTokenRoot)
        {
            // The parsed root token itself is bound to @source, unlike the DBNull.Value
            // placeholder in the dry run.
            var executor = new MemorySqlExecutor(null, false);
            var parameters = new Dictionary<string, object>()
            {
                {"@source", jTokenRoot }
            };

            var result = executor.Execute(_preQuery, parameters).ToSourceTable();
            // Renamed so that data and GetSchemaImpl both use the single name DefaultTable.
            result.TableName = DEFAULT_TABLE_NAME;
            return new[] { result };
        }

        //已缓存或user有配置，则此方法不动作；jsonpaths模式下在首次获取数据之前会调用。
        private void LoadOrInitSchemaTableCache(JToken initWithToken = null)
        {
            // Builds schemas only when the list is empty. With no paths nothing is added, so the
            // next call tries again.
            if(!_cachedColumnSchemaTables.Any())
            {
                JToken jTokenRoot;
                if (initWithToken != null)
                {
                    jTokenRoot = initWithToken;
                }
                else
                {
                    // The loader is looked up from the connection string and then used as a
                    // NetSourceLoader; the same timeout as normal requests applies.
                    var jsonLoader = SourceLoaderProvider.GetLoader(ConnectionString) as NetSourceLoader;

                    using (var sw = jsonLoader.LoadWithParameters(ConnectionString, null, RequestTimeout))
                    {
                        using (var sr = new StreamReader(sw, Encoding.UTF8))
                        using (var reader = new JsonTextReader(sr))
                        {
                            var loadSetting = new JsonLoadSettings()
                            {
                                CommentHandling = CommentHandling.Ignore,
                                LineInfoHandling = LineInfoHandling.Ignore
                            };

                            jTokenRoot = JToken.Load(reader, loadSetting);
                        }
                    }
                }

                // Adds one table per JSONPATH entry in path order, inferring columns from the
                // tokens that path selects under the _sip policy. The rows produced while sampling
                // are not kept.
                for (int i = 0; i < _jsonPaths.Count; i++)
                {
                    var (tableName, jsonPath) = _jsonPaths[i];
                    var discovery = new JsonSchemaDiscovery(JsonPathHelper.GetJTokensFromJTokenByJSONPath(jTokenRoot, jsonPath));
                    var columns = discovery.GetColumnsSchema(_sip, out var rows);
                    _cachedColumnSchemaTables.Add(new(tableName, columns.ToArray()));
                }
            }
        }


        /// <summary>
        /// Builds one converter per column from the declared type, then converts rows lazily
        /// through a projection. Null and DBNull.Value both become DBNull.Value without calling the
        /// converter, so a row [null, "x"] keeps DBNull.Value in its first slot. With zero columns
        /// the rows are passed through unchanged.
        /// </summary>
        public SourceTable GetEquivalentSourceTable(string TableName, (string ColumnName, Type DataType)[] Columns, List<object[]> Rows)
        {
            var converterFactory = new ColumnConverterFactory();
            var cfuncs = new List<Func<Object[], object>>();

            for (int cindex = 0; cindex < Columns.Length; cindex++)
            {
                // Copies the loop index so each lambda captures its own column position; capturing
                // cindex directly would make every lambda read the final value.
                var _cindex = cindex;
                var dt = Columns[_cindex].DataType;
                var converter = converterFactory.GetConverter(dt);
                cfuncs.Add(row => (row[_cindex] == DBNull.Value || row[_cindex] == null) ? DBNull.Value : converter.Invoke(row[_cindex]));
            }

            var src = new SourceTable(false) { TableName = TableName, Columns = Columns };
            if (!cfuncs.Any())
                src.Rows = Rows;
            else
                src.Rows = Rows.Select(TupleArrayUtility.MakeFuncsToArraySelector(cfuncs));

            return src;
        }
    }
}
