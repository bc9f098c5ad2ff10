/*
 * Keeps each pushed dataset in its own table on a cluster of MonetDB nodes, and lets callers
 * create, reshape, fill, clear, drop and query those tables. Every public method turns the dataset
 * id into a table name with PushDatasetSqlBuilder, finds the node that holds that table through
 * Get (or Create, for a new table), and sends SQL through the cluster client. Data is loaded
 * column by column: WriteToLocalFile writes each column to its own temporary binary file, the
 * files are sent to the node, and a binary copy statement loads them. After a load the local and
 * remote files are removed, the analysis-result cache is told about the change, and a refresh
 * event is raised. Which node holds a table is remembered in a dictionary that all methods share,
 * and a remembered node is reused only while the cluster still lists it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Grapecity.Enterprise.Server.Dataset.Analyzer.PushDataset;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    class PushDatasetDatabaseAdapterImpl : IPushDatasetDatabaseAdapter
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Maps "schema:table" keys from GenerateKey to the node holding that table; Create adds
        /// entries, and Get checks, replaces or removes them.
        /// </summary>
        private readonly ConcurrentDictionary<string, MonetDbNode> _cache = new ConcurrentDictionary<string, MonetDbNode>();
        private readonly IMonetDbClusterClient _monetDbClusterClient;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly DirectoryInfo _tempDataFileDirectory;
        private readonly Analyzer.PushDataset.IPushDatasetAnalysisResultCache _queryCache;
        private readonly INotifyCenter _notify;
        private readonly IStorageSessionFactory _sessionFactory;
        /// <summary>
        /// Buffer size, taken from conf.WriteFileBufferSize, passed to File.Create for every
        /// temporary column file.
        /// </summary>
        private readonly int _bufferSize;

        private const string PUSH_DATASET_REFRESHED_EVENT_NAME = "PushDatasetRefreshed";

        public PushDatasetDatabaseAdapterImpl(ITempDirectoryProvider tempDirectoryProvider, IPushDatasetManagerConf conf, IServiceProvider serviceProvider, IServiceScopeFactory serviceScopeFactory, ILoggerFactory loggerFactory, Analyzer.PushDataset.IPushDatasetAnalysisResultCache queryCache, INotifyCenter notify, IStorageSessionFactory sessionFactory)
        {
            // Falls back to a NullLogger when no factory is given, so _logger is never null.
            _logger = loggerFactory?.CreateLogger<PushDatasetDatabaseAdapterImpl>() ?? new NullLogger<PushDatasetDatabaseAdapterImpl>();
            _monetDbClusterClient = serviceProvider.GetService<IMonetDbClusterClient>();
            _serviceScopeFactory = serviceScopeFactory;
            _bufferSize = conf.WriteFileBufferSize;
            _tempDataFileDirectory = tempDirectoryProvider.TempDataFileDirectory;
            _queryCache = queryCache;
            _notify = notify;
            _sessionFactory = sessionFactory;
        }

        /// <summary>
        /// Both branches write the incoming rows to local files, send them to the table's node and
        /// load them there; only the overwrite branch replaces the table instead of appending to
        /// it. In both, the finally block deletes the local files and refreshes the cache and
        /// event, even when the load throws.
        /// </summary>
        public async Task AddDataAsync(string datasetId, IEnumerable<Column> columns, IEnumerable<IEnumerable<object>> rows, bool overwrite)
        {
            var tableName = PushDatasetSqlBuilder.BuildTableName(datasetId);
            var node = await Get("cyravex_push_dataset", tableName);
            if (overwrite)
            {
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // Reads the stored model as the local admin; its column definitions, not the
                    // columns argument, shape the replacement table.
                    var model = await session
                        .GetAttachmentContentAsync<Document, PushDatasetModel>(datasetId);
                    // The GUID suffix gives each overwrite its own staging table name.
                    var tempTableName = $"temp-{Guid.NewGuid()}";
                    var sb = new StringBuilder();
                    // This script is only built up here; nothing runs until the whole text is sent
                    // at the RunWriteCommandAsync call, after the files have reached the node.
                    sb.AppendLine(PushDatasetSqlBuilder.BeginTransaction());
                    sb.AppendLine(PushDatasetSqlBuilder.CreateTable(tempTableName, model.Columns));
                    // The old table is dropped and the staging table renamed to its name in the
                    // same transaction, so the swap commits or fails as one unit.
                    sb.AppendLine(PushDatasetSqlBuilder.DropTableIfExist(tableName));
                    Action safePurgeFile = null;
                    TransportResult result = null;
                    try
                    {
                        // safePurgeFile is set only when writing succeeds; on failure
                        // WriteToLocalFile has already removed its files and left this null, so
                        // the later Invoke is skipped.
                        var localFiles = WriteToLocalFile(columns, rows, out safePurgeFile);

                        // The transport result supplies the remote file paths used by the copy
                        // statement, plus a status and id used for cleanup.
                        result = await _monetDbClusterClient.TransportFiles(localFiles, node).ConfigureAwait(false);

                        var copyFilesSql = PushDatasetSqlBuilder.CopyBinaryFilesIntoTable(tempTableName, result.RemoteFilePaths, false);
                        sb.AppendLine(copyFilesSql);
                        sb.AppendLine(PushDatasetSqlBuilder.RenameTable(tempTableName, tableName));
                        sb.AppendLine(PushDatasetSqlBuilder.CommitTransaction());

                        await _monetDbClusterClient.RunWriteCommandAsync(sb.ToString(), node, "cyravex_push_dataset", tableName, true);
                    }
                    finally
                    {
                        // Only file deletion remains here, because WriteToLocalFile closed every
                        // stream before handing this action back.
                        safePurgeFile?.Invoke();

                        // Remote copies are removed, by TransportID, only when the transport
                        // reported RemoteCopy.
                        if (result != null && result.TransportStatus == TransportStatus.RemoteCopy)
                        {
                            await _monetDbClusterClient.CleanupTransportFiles((string)result.TransportID, node).ConfigureAwait(false);
                        }
                        // Placed in finally, so the cache is invalidated and listeners are told
                        // even when the load failed part way.
                        _queryCache.NotifyChanges(datasetId);

                        _notify.Trigger(PUSH_DATASET_REFRESHED_EVENT_NAME, BuildEventArg(datasetId));
                    }
                }
            }
            else
            {
                Action safePurgeFile = null;
                TransportResult result = null;
                try
                {
                    var localFiles = WriteToLocalFile(columns, rows, out safePurgeFile);

                    result = await _monetDbClusterClient.TransportFiles(localFiles, node).ConfigureAwait(false);

                    // Appends straight into the existing table with no staging table or explicit
                    // transaction.
                    var copyFilesSql = PushDatasetSqlBuilder.CopyBinaryFilesIntoTable(tableName, result.RemoteFilePaths, false);
                    await _monetDbClusterClient.RunWriteCommandAsync(copyFilesSql, node, "cyravex_push_dataset", tableName, true);
                }
                finally
                {
                    safePurgeFile?.Invoke();

                    if (result != null && result.TransportStatus == TransportStatus.RemoteCopy)
                    {
                        await _monetDbClusterClient.CleanupTransportFiles((string)result.TransportID, node).ConfigureAwait(false);
                    }
                    _queryCache.NotifyChanges(datasetId);

                    _notify.Trigger(PUSH_DATASET_REFRESHED_EVENT_NAME, BuildEventArg(datasetId));
                }
            }
        }

        /// <summary>
        /// whereClause goes unchanged into DeleteInsertedRows; the cache is notified and the event
        /// raised only after the delete succeeds.
        /// </summary>
        public async Task ClearDataAsync(string datasetId, string whereClause)
        {
            var tableName = PushDatasetSqlBuilder.BuildTableName(datasetId);
            var node = await Get("cyravex_push_dataset", tableName);

            await ClearDataImpl(node, "cyravex_push_dataset", tableName, whereClause);
            _queryCache.NotifyChanges(datasetId);

            _notify.Trigger(PUSH_DATASET_REFRESHED_EVENT_NAME, BuildEventArg(datasetId));
        }

        /// <summary>
        /// Uses Create instead of Get so that a node is chosen for the new table; the schema and
        /// table statements are sent as two separate DDL commands, schema first.
        /// </summary>
        public async Task CreateTableAsync(string datasetId, IEnumerable<Column> columns)
        {
            var tableName = PushDatasetSqlBuilder.BuildTableName(datasetId);
            var node = await Create("cyravex_push_dataset", tableName);

            var createSchemaSql = PushDatasetSqlBuilder.CreateSchema();
            await _monetDbClusterClient.RunDDLCommandAsync(createSchemaSql, node);

            var createTableSql = PushDatasetSqlBuilder.CreateTable(tableName, columns);
            await _monetDbClusterClient.RunDDLCommandAsync(createTableSql, node);
        }

        public async Task DropTableAsync(string datasetId)
        {
            var tableName = PushDatasetSqlBuilder.BuildTableName(datasetId);
            var node = await Get("cyravex_push_dataset", tableName);

            var sql = PushDatasetSqlBuilder.DropTableIfExist(tableName);
            await _monetDbClusterClient.RunDDLCommandAsync(sql, node);
        }

        /// <summary>
        /// Drops and recreates the table with the given columns, so the table holds no rows
        /// afterwards; the two commands are sent separately.
        /// </summary>
        public async Task UpdateTableAsync(string datasetId, IEnumerable<Column> columns)
        {
            var tableName = PushDatasetSqlBuilder.BuildTableName(datasetId);
            var node = await Get("cyravex_push_dataset", tableName);

            var sql = PushDatasetSqlBuilder.DropTableIfExist(tableName);
            await _monetDbClusterClient.RunDDLCommandAsync(sql, node);

            var createTableSql = PushDatasetSqlBuilder.CreateTable(tableName, columns);
            await _monetDbClusterClient.RunDDLCommandAsync(createTableSql, node);
        }

        /// <summary>
        /// On success the connection is returned still open together with the reader, and closing
        /// both falls to the caller. Each parameter tuple is (name, value, isDate), and the cast
        /// requires the provider's parameters to be GCDbParameter.
        /// </summary>
        public async Task<(IDbConnection, IDataReader)> ExecuteQuerySqlAsync(string datasetId, string sql, IEnumerable<(string, object, bool)> sqlParameters)
        {
            var tableName = PushDatasetSqlBuilder.BuildTableName(datasetId);
            var node = await Get("cyravex_push_dataset", tableName);

            // The scope is disposed when this method returns, but the connection made from its
            // provider manager stays open.
            using var scope = _serviceScopeFactory.CreateScope();

            var providerManager = scope.ServiceProvider.GetRequiredService<IProviderManager>();
            var conn = providerManager.CreateConnection("MonetDB", node.ConnectionString).Item1;
            conn.Open();
            try
            {
                var command = conn.CreateCommand();
                command.CommandText = sql;
                foreach (var (name, value, isDate) in sqlParameters)
                {
                    var paramter = command.CreateParameter();
                    paramter.ParameterName = name;
                    paramter.Value = value;
                    ((GCDbParameter)paramter).IsDate = isDate;
                    command.Parameters.Add(paramter);
                }
                return (conn, command.ExecuteReader());
            }
            catch
            {
                conn.Close();
                throw;
            }
        }

        /// <summary>
        /// rowLimit goes straight to SelectRows, with -1 as the default. The result pairs rows that
        /// are read lazily with the column list in reader order.
        /// </summary>
        public async Task<(IEnumerable<IEnumerable<object>> Data, IReadOnlyList<(string Name, Type Type)> Columns)> QueryDataAsync(string datasetId, PushDatasetModel pushDatasetModel, int rowLimit = -1)
        {
            var tableName = PushDatasetSqlBuilder.BuildTableName(datasetId);
            var sql = PushDatasetSqlBuilder.SelectRows(tableName, rowLimit);
            var node = await Get("cyravex_push_dataset", tableName);

            using var scope = _serviceScopeFactory.CreateScope();

            var providerManager = scope.ServiceProvider.GetRequiredService<IProviderManager>();
            var conn = providerManager.CreateConnection("MonetDB", node.ConnectionString).Item1;
            conn.Open();
            try
            {
                var command = conn.CreateCommand();
                command.CommandText = sql;
                var reader = command.ExecuteReader();
                var fieldCount = reader.FieldCount;

                var columns = Enumerable.Range(0, fieldCount).Select(i =>
                {
                    // For a reader column named X, the entry becomes the Name of the model column
                    // whose DbColumnName is X, paired with the reader's field type for that
                    // position.
                    var name = pushDatasetModel.Columns.FirstOrDefault(c => c.DbColumnName == reader.GetName(i)).Name;
                    return (name, reader.GetFieldType(i));
                }).ToList();

                // No rows are read here; the reader and the open connection are handed to
                // DbReaderEnumerable, which reads as the caller enumerates.
                var rows = new DbReaderEnumerable(reader, conn, _logger);
                return (rows, columns);
            }
            catch (Exception e)
            {
                // On failure the connection is closed unless it is already closed, and the error
                // is logged with the dataset id before being rethrown.
                if (conn != null && conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
                _logger.LogError(e, $"query data for push dataset error, datasetId: {datasetId}");
                throw;
            }
        }

        /// <summary>
        /// Writes one file per column, named "{prefix}_{i}.bin", and routes each row value to the
        /// file for its position. For example, with three columns and prefix G, the row (a,b,c)
        /// appends a to G_0.bin, b to G_1.bin and c to G_2.bin. A row with more values than there
        /// are columns runs past the arrays, and the catch blocks then purge the files.
        /// </summary>
        private string[] WriteToLocalFile(IEnumerable<Column> columns, IEnumerable<IEnumerable<object>> rows, out Action safePurgeFile)
        {
            var filePrefix = Guid.NewGuid().ToString();

            var i = 0;
            var count = columns.Count();
            var filePaths = new string[count];
            var fileStreams = new FileStream[count];
            var binaryWriters = new BinaryWriter[count];
            var writeStrategies = new IColumnWriter[count];

            // Used only on failure: it closes the streams first so the files being deleted are not
            // still held open by this method.
            void purgeFile()
            {
                closeStreams();
                deleteFile();
            }

            // Skips null slots, left for columns not reached before a failure, and swallows close
            // errors so that every remaining writer and stream is still closed.
            void closeStreams()
            {
                foreach (var writer in binaryWriters)
                {
                    if (writer != null)
                    {
                        try
                        {
                            writer.Close();
                        }
                        catch { }
                    }
                }

                // This second pass also closes a stream whose writer was never created.
                foreach (var stream in fileStreams)
                {
                    if (stream != null)
                    {
                        try
                        {
                            stream.Close();
                        }
                        catch
                        {}
                    }
                }
            }

            // Deletes files by matching the prefix pattern rather than by filePaths, so it finds
            // every file this call made even if the arrays were only partly filled; delete errors
            // are ignored.
            void deleteFile()
            {
                foreach (var temporaryFile in _tempDataFileDirectory.GetFiles(filePrefix + "_*.bin"))
                {
                    try
                    {
                        _logger.LogDebug("delete temp binary data file {file}", temporaryFile.FullName);
                        temporaryFile.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            try
            {
                foreach (var column in columns)
                {
                    filePaths[i] = Path.Combine(_tempDataFileDirectory.FullName, $"{filePrefix}_{i}.bin");
                    fileStreams[i] = File.Create(filePaths[i], _bufferSize, FileOptions.WriteThrough | FileOptions.SequentialScan | FileOptions.Asynchronous);
                    binaryWriters[i] = new BinaryWriter(fileStreams[i]);
                    writeStrategies[i] = ColumnWriterFactory.Create(column.Type);
                    ++i;
                }

                // rows is enumerated once, in a single pass, so a lazily produced sequence is
                // streamed to disk rather than buffered.
                foreach (var row in rows)
                {
                    i = 0;
                    foreach (var value in row)
                    {
                        writeStrategies[i].Write(binaryWriters[i], value);
                        ++i;
                    }
                }

                // Each writer is flushed and then closed before the paths are returned, so the
                // files are complete for the transport. Deleting them is left to the caller
                // through safePurgeFile.
                foreach (var writer in binaryWriters)
                {
                    writer.Flush();
                }

                closeStreams();
                safePurgeFile = deleteFile;
                return filePaths;
            }
            catch (OperationCanceledException)
            {
                purgeFile();
                throw;
            }
            catch (Exception e)
            {
                purgeFile();
                throw e;
            }
        }

        private async Task ClearDataImpl(MonetDbNode node, string schemaName, string tableName, string whereClause)
        {
            var sql = PushDatasetSqlBuilder.DeleteInsertedRows(tableName, whereClause);
            await _monetDbClusterClient.RunWriteCommandAsync(sql, node, schemaName, tableName, true);
        }

        /// <summary>
        /// Picks an available node, passing a 20-second TimeSpan. If the key is already cached,
        /// TryAdd leaves the existing entry, a warning is logged, and the newly selected node is
        /// still returned.
        /// </summary>
        private async Task<MonetDbNode> Create(string schemaName, string tableName)
        {
            var cacheKey = GenerateKey(schemaName, tableName);
            var node = await _monetDbClusterClient.SelectOneAvailableNodeAsync(schemaName, tableName, TimeSpan.FromSeconds(20));
            if (!_cache.TryAdd(cacheKey, node))
            {
                _logger.LogWarning($"The table '{schemaName}.{tableName}' has been existed!");
            }
            return node;
        }

        /// <summary>
        /// A cached node is returned only if the cluster's current node list has one with the same
        /// NodeID and ConnectionString. Otherwise the finally block removes the entry; this also
        /// happens when listing the nodes throws, and then the exception propagates.
        /// </summary>
        private async Task<MonetDbNode> Get(string schemaName, string tableName)
        {
            MonetDbNode node;
            var cacheKey = GenerateKey(schemaName, tableName);
            if (_cache.TryGetValue(cacheKey, out node))
            {
                bool find = false;
                try
                {
                    var allNodes = await _monetDbClusterClient.GetAllMonetDbNodesAsync();
                    if (allNodes.Any(p => p.NodeID == node.NodeID && p.ConnectionString == node.ConnectionString))
                    {
                        find = true;
                        return node;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (!find)
                    {
                        _cache.Remove(cacheKey, out _);
                    }
                }
            }

            // Reached when nothing was cached or the cached entry was just removed; the node found
            // here overwrites any entry for the key.
            node = await _monetDbClusterClient.FindMonetDbNodeAsync(schemaName, tableName);
            _cache[cacheKey] = node;
            return node;
        }

        /// <summary>
        /// For example, ("cyravex_push_dataset", "t1") gives "cyravex_push_dataset:t1".
        /// </summary>
        private static string GenerateKey(string schemaName, string tableName)
        {
            return schemaName + ":" + tableName;
        }

        /// <summary>
        /// Every refresh event carries the dataset id and a DataChanged flag that is always true.
        /// </summary>
        private static Dictionary<string, object> BuildEventArg(string documentId)
        {
            return new Dictionary<string, object>
            {
                {
                    "PushDatasetDocId", documentId
                },
                {
                    "PushDatasetDataChanged", true
                }
            };
        }

    }
}
