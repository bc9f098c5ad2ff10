/*
 * Reconciles the cached tables and columns held in MonetDB cluster schemas against analysis model
 * documents, and drops whatever a model no longer defines. The constructor starts a background
 * loop that runs a full comparison pass once a minute until the application begins stopping.
 * CompareAndClearCache runs the same kind of comparison for one model document and its schema.
 * Schema metadata is read from sys.schemas, sys.tables and sys.columns over a bridge connection,
 * skipping the _id column and the $$DataStatistics table. Drops go through the cluster client as
 * DDL, built from names with their quotes escaped.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Document = Grapecity.Enterprise.Server.Storage.Document;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    internal partial class CacheModeManager
    {
        /// <summary>
        /// Timeout for finding the cluster node that holds a schema; each lookup makes its own
        /// token source from this value, so a slow lookup fails after 30 seconds.
        /// </summary>
        private readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);
        public CacheModeManager( IMonetDbClusterClient monetDbClusterClient,
            IDataSourceBridgeFactory dataSourceBridgeFactory, ILogger<CacheModeManager> logger,
            IHostApplicationLifetime hostApplicationLifetime, IStorageSessionFactory storageSessionFactory)
        {
            _dataSourceBridgeFactory = dataSourceBridgeFactory;
            _monetDbClusterClient = monetDbClusterClient;
            _logger = logger;
            _storageSessionFactory = storageSessionFactory;
            // The loop is started with Task.Run, so the constructor returns at once; cancelling
            // the stopping token ends the one-minute wait and with it the loop.
            var token = hostApplicationLifetime.ApplicationStopping;
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    await CompareAndClearAllCacheMode(token);
                    await Task.Delay(TimeSpan.FromMinutes(1), token);
                }
            });
        }

        /// <summary>
        /// Finds the node that owns the schema, then reads every table/column pair of that schema
        /// and groups the columns under their table. The _id columns and the $$DataStatistics table
        /// are skipped, so a table whose only column is _id does not appear at all.
        /// </summary>
        public async Task<CacheModeSchemaMeta> GetCacheModeSchemaMeta(string schemaName)
        {
            using var tokenSource = new CancellationTokenSource(DefaultTimeout);
            var node = await _monetDbClusterClient.FindMonetDbNodeAsync(schemaName, tokenSource.Token);

            var schemaMeta = new CacheModeSchemaMeta
            {
                Name = schemaName
            };
            var map = new Dictionary<string, CacheModeTableMeta>();
            using (var conn = CreateConnection(node.ConnectionString))
            {
                // The reader callback runs synchronously on this connection and must consume all
                // rows before RunReaderCommand disposes the reader.
                RunReaderCommand(conn, BuildQueryOneSchema(schemaName), reader =>
                {
                    while (reader.Read())
                    {
                        var table = reader.GetString(0);
                        var column = reader.GetString(1);
                        // _id is excluded so it is never treated as a model attribute and never
                        // offered for dropping.
                        if (column == "_id")
                            continue;
                        if (table == "$$DataStatistics")
                            continue;

                        // The first column seen for a table creates its entry; later rows only
                        // append columns, so each table appears once.
                        if (!map.TryGetValue(table, out var tableMeta))
                        {
                            tableMeta = new CacheModeTableMeta
                            {
                                Name = table,
                                Columns = new List<CacheModeColumnMeta>()
                            };
                            map.Add(table, tableMeta);
                        }
                        tableMeta.Columns.Add(new CacheModeColumnMeta
                        {
                            Name = column
                        });
                    }
                });
                schemaMeta.Tables = map.Values.ToList();
                map.Clear();
                return schemaMeta;
            }
        }

        /// <summary>
        /// Drops the whole schema with cascade; if it is already gone, if exists makes this a
        /// no-op, and other failures are logged and rethrown by RunCommand.
        /// </summary>
        public Task DeleteSchema(string schemaName)
        {
            return RunCommand(schemaName, BuildDeleteSchema(schemaName));
        }

        public Task DeleteTable(string schemaName, string tableName)
        {
            return RunCommand(schemaName, BuildDeleteTable(schemaName, tableName));
        }

        public Task DeleteColumn(string schemaName, string tableName, string columnName)
        {
            return RunCommand(schemaName, BuildDeleteColumn(schemaName, tableName, columnName));
        }

        /// <summary>
        /// Reads the schema metadata first; if that fails, the error is logged and nothing is
        /// dropped. The model document is then looked up as the local admin, and soft-deleted
        /// documents are searched when the normal fetch finds nothing, so a deleted model can still
        /// be compared.
        /// </summary>
        public async Task CompareAndClearCache(string modelDocId, string schemaName)
        {
            CacheModeSchemaMeta meta;
            try
            {
                meta = await GetCacheModeSchemaMeta(schemaName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Failed to get schema meta of the cache mode");
                return;
            }
            using var session = _storageSessionFactory.OpenSession(Users.LocalAdmin);
            var targetDoc = await session.FetchAsync<Document>(modelDocId);
            if (targetDoc == null)
            {
                targetDoc = await session.AsAsync(session.QuerySoftDeleted<Document>()
                    .Where(d => d.Id == modelDocId))
                    .FirstOrDefaultAsync();
            }
            await CompareAndClearCacheCore(targetDoc, schemaName, meta);
        }

        /// <summary>
        /// Resolves the schema's node under the default timeout and runs the DDL there; a failure
        /// is logged with the command text and rethrown, so callers see the exception.
        /// </summary>
        private async Task RunCommand(string schemaName, string command)
        {
            try
            {
                using var tokenSource = new CancellationTokenSource(DefaultTimeout);
                var node = await _monetDbClusterClient.FindMonetDbNodeAsync(schemaName, tokenSource.Token);
                await _monetDbClusterClient.RunDDLCommandAsync(
                    command, node, true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Failed to execute sql script: {{cmd}}", command);
                throw;
            }
        }

        private DbConnection CreateConnection(string connectionString)
        {
            // The bridge is requested with an empty claim set and asked for a MonetDB provider
            // connection.
            var bridge = _dataSourceBridgeFactory.GetBridge(Enumerable.Empty<System.Security.Claims.Claim>());
            return bridge.CreateConnection("MonetDB", connectionString);
        }

        /// <summary>
        /// Opens the connection only when it is not already open, so a caller may pass an open
        /// connection; the command and reader are disposed once the callback returns. Errors are
        /// logged with the SQL text and rethrown.
        /// </summary>
        private void RunReaderCommand(DbConnection connection, string command, Action<DbDataReader> consumeReader)
        {
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                using var cmd = connection.CreateCommand();
                cmd.CommandText = command;
                using var reader = cmd.ExecuteReader();
                consumeReader(reader);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Failed to execute sql script: {{cmd}}", command);
                throw;
            }
        }

        /// <summary>
        /// Compares the cached schema with the model: a cached table whose name matches no entity
        /// Id is dropped whole, and in a matched table each column whose name matches none of that
        /// entity's attribute Ids is dropped. Example: entities A[x,y] against cached tables A(x,z)
        /// and B(w) drop table B and column z of A.
        /// </summary>
        private async Task CompareAndClearCacheCore(Envelope<Document> modelEnvelope, string schemaName, CacheModeSchemaMeta meta)
        {
            using var session = _storageSessionFactory.OpenSession(Users.LocalAdmin);
            IDataAnalysisModel dataModel;
            try
            {
                // If the model attachment cannot be read, the method returns without dropping
                // anything.
                dataModel = await session.GetAttachmentContentAsync<Document, IDataAnalysisModel>(modelEnvelope);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Failed to read model data from document.");
                return;
            }
            // Maps each entity Id to the set of its attribute Ids, so table and column membership
            // checks are simple lookups.
            var modelEntityAttrsMap = dataModel.Model.Entities.ToDictionary(p => p.Id, p =>
                p.Attributes.Select(attr => attr.Id).ToHashSet());
            var needRemoveTables = new List<string>();
            var needRemoveColumns = new List<(string, string)>();
            foreach (var tableMeta in meta.Tables)
            {
                if (!modelEntityAttrsMap.TryGetValue(tableMeta.Name, out var hash))
                {
                    needRemoveTables.Add(tableMeta.Name);
                    // A table marked for removal skips its column checks, so its columns are never
                    // listed separately.
                    continue;
                }
                foreach (var colMeta in tableMeta.Columns)
                {
                    if (!hash.Contains(colMeta.Name))
                    {
                        needRemoveColumns.Add((tableMeta.Name, colMeta.Name));
                    }
                }
            }
            modelEntityAttrsMap.Clear();

            // Tables are dropped before columns. Each drop runs on its own, so one failure is
            // logged as a warning and the remaining drops still run.
            if (needRemoveTables.Any())
            {
                _logger.LogTrace($"need to remove cache tables: {{@tables}}", needRemoveTables);
                foreach (var table in needRemoveTables)
                {
                    try
                    {
                        await DeleteTable(schemaName, table);
                        _logger.LogTrace($"cache table {{table}} removed successfully", table);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogWarning(ex, $"Failed to remove cache table {{ table}}", table);
                    }
                }
            }

            if (needRemoveColumns.Any())
            {
                _logger.LogTrace($"need to remove cache columns: {{@columns}}", needRemoveColumns);
                foreach (var tup in needRemoveColumns)
                {
                    try
                    {
                        await DeleteColumn(schemaName, tup.Item1, tup.Item2);
                        _logger.LogTrace($"column {{column}} on cache table {{table}} removed successfully", tup.Item2, tup.Item1);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogWarning(ex, $"Failed to remove column {{column}} on cache table {{table}}", tup.Item2, tup.Item1);
                    }
                }
            }
        }

        /// <summary>
        /// Filtering happens in two steps. Type and extension are filtered in the store query, and
        /// the Meta text match runs in memory after loading. Only documents whose Meta contains
        /// ANALYSIS_MODEL_TYPE=CacheMode are returned, and a null or empty Meta is excluded.
        /// </summary>
        internal static async Task<IReadOnlyList<Envelope<Document>>> GetAllModels(IStorageSession session, IQueryable<Envelope<Document>> queryable)
        {
            // Both extension spellings, with and without a leading dot, are accepted in the store
            // query.
            var envelopes = await session.AsAsync<Envelope<Document>>(
                    queryable
                    .Where(e => e.Value.DocumentType == "smdsc")
                    .Where(e => e.Value.FileExt == "modelx" || e.Value.FileExt == ".modelx"))
                    .ToListAsync();
            return envelopes
                .Where(p => !string.IsNullOrEmpty(p.Value.Meta) && p.Value.Meta.Contains($"ANALYSIS_MODEL_TYPE={ModelType.CacheMode}"))
                .ToList();
        }

        /// <summary>
        /// Queries every cluster node for all non-system tables and groups their columns by schema
        /// and then by table, keeping only schemas whose names match matchCacheModeSchema. If
        /// listing the nodes fails, an empty array is returned; a node whose query fails is logged
        /// and left out, so the result can hold fewer entries than there are nodes.
        /// </summary>
        private async Task<CacheModeMeta[]> GetCacheModeMeta(CancellationToken cancellationToken)
        {
            MonetDbNode[] nodes;
            try
            {
                nodes = await _monetDbClusterClient.GetAllMonetDbNodesAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Failed to get all cache nodes");
                return Array.Empty<CacheModeMeta>();
            }

            List<CacheModeMeta> cachemodes = new();
            foreach (var node in nodes)
            {
                try
                {
                    CacheModeMeta meta = new()
                    {
                        Node = node,
                    };
                    // Two-level map, schema name to table name to table metadata, rebuilt for each
                    // node.
                    Dictionary<string, Dictionary<string, CacheModeTableMeta>> map = new();
                    using (var conn = CreateConnection(node.ConnectionString))
                    {
                        RunReaderCommand(conn, BuildQueryAllSchemas(), reader =>
                        {
                            while (reader.Read())
                            {
                                var schema = reader.GetString(0);
                                var table = reader.GetString(1);
                                var column = reader.GetString(2);
                                // Rows with an empty schema, table or column name, or with a
                                // schema name that is not N followed by a GUID, are skipped before
                                // grouping.
                                if (string.IsNullOrEmpty(schema) || string.IsNullOrEmpty(table) ||
                                    string.IsNullOrEmpty(column) || !matchCacheModeSchema.IsMatch(schema))
                                    continue;
                                if (column == "_id")
                                    continue;
                                if (table == "$$DataStatistics")
                                    continue;

                                if (!map.TryGetValue(schema, out var tableMap))
                                {
                                    tableMap = new Dictionary<string, CacheModeTableMeta>();
                                    map.Add(schema, tableMap);
                                }
                                if (!tableMap.TryGetValue(table, out var tableMeta))
                                {
                                    tableMeta = new CacheModeTableMeta
                                    {
                                        Name = table,
                                        Columns = new List<CacheModeColumnMeta>()
                                    };
                                    tableMap.Add(table, tableMeta);
                                }
                                tableMeta.Columns.Add(new CacheModeColumnMeta
                                {
                                    Name = column
                                });
                            }
                        });
                        // Each schema becomes one CacheModeSchemaMeta holding its tables; the
                        // node's entry is added only after the whole query has succeeded.
                        meta.Schemas = map.Select(p => new CacheModeSchemaMeta
                        {
                            Name = p.Key,
                            Tables = p.Value.Values.ToList()
                        }).ToList();
                        cachemodes.Add(meta);
                        map.Clear();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Failed to get all schema infos on cache node {{node}}", node.NodeID);
                }
                finally
                {
                    // Yields after each node, whether it succeeded or failed, so other queued work
                    // can run between the synchronous queries.
                    await Task.Yield();
                }
            }
            return cachemodes.ToArray();
        }

        /// <summary>
        /// The schema name is embedded as a single-quoted literal with its quotes doubled, e.g. a'b
        /// becomes 'a''b'.
        /// </summary>
        private static string BuildQueryOneSchema(string schemaName)
        {
            return $@"select tb.name, cl.name 
					from sys.schemas sc 
					inner join sys.tables tb on tb.schema_id = sc.id 
					inner join sys.columns cl on cl.table_id = tb.id 
					where sc.name='{EscapeLiteral(schemaName)}';";
        }

        /// <summary>
        /// Rows for system tables are excluded in SQL; the schema-name filter runs afterwards in
        /// memory.
        /// </summary>
        private static string BuildQueryAllSchemas()
        {
            return $@"select sc.name, tb.name, cl.name 
					from sys.schemas sc 
					inner join sys.tables tb on tb.schema_id = sc.id 
					inner join sys.columns cl on cl.table_id = tb.id
					where tb.system=false;";
        }

        /// <summary>
        /// Names are wrapped in double quotes with embedded double quotes doubled, which keeps case
        /// and special characters; cascade also removes dependent objects.
        /// </summary>
        private static string BuildDeleteSchema(string schemaName)
        {
            return $@"drop schema if exists ""{EscapeIdentifier(schemaName)}"" cascade;";
        }

        private static string BuildDeleteTable(string schemaName, string tableName)
        {
            return $@"drop table if exists ""{EscapeIdentifier(schemaName)}"".""{EscapeIdentifier(tableName)}"" cascade;";
        }

        /// <summary>
        /// E.g. schema s, table t and column c give: alter table if exists "s"."t" drop column "c"
        /// cascade;
        /// </summary>
        private static string BuildDeleteColumn(string schemaName, string tableName, string columnName)
        {
            return $@"alter table if exists ""{EscapeIdentifier(schemaName)}"".""{EscapeIdentifier(tableName)}"" drop column ""{EscapeIdentifier(columnName)}"" cascade;";
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; a null input stays null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Doubles double quotes for use inside a quoted SQL identifier; a null input stays null.
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            return value?.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Prefixes the document Id with N; for a GUID Id, the result has the form that
        /// matchCacheModeSchema accepts.
        /// </summary>
        private static string PatchSchemaName(string modelDocId)
        {
            return $"N{modelDocId}";
        }

        /// <summary>
        /// Matches N followed by 32 hex digits grouped 8-4-4-4-12, with each hyphen optional, so a
        /// GUID written with or without hyphens matches, but braces or other prefixes do not.
        /// </summary>
        private static readonly Regex matchCacheModeSchema = new Regex("^N([0-9A-Fa-f]{8}[-]?[0-9A-Fa-f]{4}[-]?[0-9A-Fa-f]{4}[-]?[0-9A-Fa-f]{4}[-]?[0-9A-Fa-f]{12})$", RegexOptions.Compiled);

        private readonly IMonetDbClusterClient _monetDbClusterClient;
        private readonly IDataSourceBridgeFactory _dataSourceBridgeFactory;
        private readonly ILogger _logger;
        private readonly IStorageSessionFactory _storageSessionFactory;

    }
}
