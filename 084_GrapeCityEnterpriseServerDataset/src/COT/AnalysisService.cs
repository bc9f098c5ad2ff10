/*
 * Serves query and metadata requests against precomputed tables (COT entries) held in the analysis
 * database, resolving each dataset id to an entry through storage lookups. Each Query overload
 * checks its arguments and the entry, normalizes the request into an AggregationModel, fills
 * contextual-filter values from the caller's claims, and asks the shared cache for the result
 * tables. On a cache miss, LoadToMemory generates one SQL statement per model id, runs them in
 * parallel through ExecuteImpl, loads every reader into an in-memory SourceTable and estimates the
 * memory cost. ReaderConverter wraps each raw database reader to turn per-column sentinel values
 * into DBNull, expose byte columns as bool, and enforce the row limit. The user, the tenant id and
 * the row limit are fixed per instance when it is constructed.
 */
namespace Grapecity.Enterprise.Server.Dataset.COT
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Claims;
    using System.Threading.Tasks;
    using GrapeCity.Enterprise.AnalysisService.Facade;
    using GrapeCity.Enterprise.Data.Abstraction;
    using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator;
    using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
    using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
    using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client;
    using GrapeCity.Enterprise.Storage.Facade;
    using GrapeCity.Enterprise.Storage.Extension;
    using Microsoft.Extensions.Logging;

    using Json = Newtonsoft.Json.JsonConvert;

    #region AnalysisService
    internal partial class AnalysisService : IAnalysisService
    {
        /// <summary>
        /// 可接受的查询结果的最大行数，若超出该数量，查询时会抛出异常。默认值=0，代表无限制。
        /// </summary>
        public long MaxQueryDataRows
        {
            get { return _maxQueryDataRows; }
            // A negative value is stored as 0, which ReaderConverter.Read treats as no limit; for
            // example, setting -5 stores 0.
            set { _maxQueryDataRows = Math.Max(0, value); }
        }
        /// <summary>
        /// The constructor writes this field directly from configuration, bypassing the clamp; Read
        /// only checks the limit when it is above 0, so a configured negative value also means no
        /// limit.
        /// </summary>
        private long _maxQueryDataRows = 0;

        /// <summary>
        /// Captured once from the current HTTP context, so an instance serves exactly the user of
        /// the request that created it; it feeds contextual filter SQL and context values.
        /// </summary>
        private readonly ClaimsPrincipal _httpUser;
        /// <summary>
        /// Identity used to open every storage session in this class.
        /// </summary>
        private readonly DbUser _user;
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly Microsoft.Extensions.Logging.ILoggerFactory _loggerFactory;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        /// <summary>
        /// Read once at construction; each ExecuteImpl call opens its own new connection with it,
        /// so parallel queries never share a connection.
        /// </summary>
        private readonly string _monetDbConnectionString;
        private readonly IAnalysisServiceCache _svcCache;
        private readonly ICotUseRecordService _cotUseRecordService;
        /// <summary>
        /// Value of the first "tenant$id" claim, or null; GetEntryMeta requires it for multi-tenant
        /// datasets and uses it to pick the tenant's entry.
        /// </summary>
        private readonly string _currentTenantId;

        public AnalysisService(
            Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor,
            IStorageSessionFactory sessionFactory,
            Microsoft.Extensions.Logging.ILoggerFactory loggerFactory,
            IAnalysisDbInfoProvider dbInfo,
            Microsoft.Extensions.Configuration.IConfiguration configuration,
            IAnalysisServiceCache svcCache,
            ICotUseRecordService cotUseRecordService)
        {
            // HttpContext must be present when the service is built; the user is read here and
            // never refreshed.
            _httpUser = httpContextAccessor.HttpContext.User;
            _user = new DbUser(_httpUser);
            _sessionFactory = sessionFactory;
            _loggerFactory = loggerFactory;
            // Falls back to a no-op logger when no factory is supplied, so _logger is never null.
            _logger = loggerFactory?.CreateLogger<AnalysisService>() ?? (Microsoft.Extensions.Logging.ILogger)Microsoft.Extensions.Logging.Abstractions.NullLogger<AnalysisService>.Instance;
            _monetDbConnectionString = dbInfo.GetDbInfo().ConnectionString;
            // When the key is set, long.Parse throws on non-numeric text or on values outside the
            // long range, so a bad setting fails construction.
            var s = configuration["dashboards:dashboardsConfiguration:maxAggregatedDataPoints"];
            if (!string.IsNullOrEmpty(s))
            {
                _maxQueryDataRows = long.Parse(s);
            }
            _svcCache = svcCache;
            // The tenant id is taken from the DbUser extended info entry "Claims"; if that entry
            // is missing, is not a claim sequence, or has no "tenant$id" claim, the tenant id
            // stays null.
            _currentTenantId = (_user.ExtendedInfo.TryGetValue("Claims", out var claims) && claims is IEnumerable<Claim> claims2 && claims2.FirstOrDefault(c => c.Type == "tenant$id") is Claim claim) ?
                claim.Value : null;
            _cotUseRecordService = cotUseRecordService;
        }

        #region Query
        /// <summary>
        /// Wraps a single raw model into an aggregation with no pivots, so the cached list holds
        /// one table and index 0 is that model's result.
        /// </summary>
        public void Query(
            string datasetDocumentId,
            RawModel rawQueryModel,
            FilterTree globalFilter,
            Action<IDataReader> consumeAction,
            ExtensionInfo extensionInfo = null)
        {
            // Validation runs before any cache or context work, so bad arguments or an unreadable
            // entry fail without touching the analysis database.
            var entry = ValidateEntryMeta(datasetDocumentId, rawQueryModel, consumeAction, nameof(rawQueryModel));
            var aggregationModel = new AggregationModel { Pivots = Array.Empty<PivotModel>(), Filters = globalFilter, Tables = new[] { rawQueryModel } };
            var contextProperties = ParseContextProperties(datasetDocumentId, entry);
            // Throws 79015 or 79016 when a property the dataset filters on has no matching claim
            // on the current user.
            var (userContext, orgContext) = FillContextValues(contextProperties, _httpUser);
            // The key includes the resolved user and organization context values, so users whose
            // claims differ never share cached results for a dataset with contextual filters.
            var queryResultCacheKey = new DbdQueryResultCacheKey(datasetDocumentId, entry.CotKey, aggregationModel, extensionInfo, userContext, orgContext);
            // On a miss the factory runs LoadToMemory, which returns the tables together with a
            // byte estimate; the table list is what is read back here.
            var futureTables = _svcCache.GetOrAddQueryResult(queryResultCacheKey, () => LoadToMemory(datasetDocumentId, entry, aggregationModel, extensionInfo));
            var sourceTable = futureTables[0];
            // The consumer gets a fresh reader over the in-memory table, not a live database
            // reader.
            consumeAction.Invoke(sourceTable.ToTableContext().ToDbDataReader());
        }

        /// <summary>
        /// Same flow as the raw overload, with the single pivot model as the only model, so index 0
        /// is the pivot result.
        /// </summary>
        public void Query(
            string datasetDocumentId,
            PivotModel pivotQueryModel,
            FilterTree globalFilter,
            Action<IDataReader> consumeAction,
            ExtensionInfo extensionInfo = null)
        {
            var entry = ValidateEntryMeta(datasetDocumentId, pivotQueryModel, consumeAction, nameof(pivotQueryModel));
            var aggregationModel = new AggregationModel { Pivots = new[] { pivotQueryModel }, Filters = globalFilter, Tables = Array.Empty<RawModel>() };
            var contextProperties = ParseContextProperties(datasetDocumentId, entry);
            var (userContext, orgContext) = FillContextValues(contextProperties, _httpUser);
            var queryResultCacheKey = new DbdQueryResultCacheKey(datasetDocumentId, entry.CotKey, aggregationModel, extensionInfo, userContext, orgContext);
            var futureTables = _svcCache.GetOrAddQueryResult(queryResultCacheKey, () => LoadToMemory(datasetDocumentId, entry, aggregationModel, extensionInfo));
            var sourceTable = futureTables[0];
            consumeAction.Invoke(sourceTable.ToTableContext().ToDbDataReader());
        }

        /// <summary>
        /// Handles any mix of pivots and raw tables, handing each model's result to the consumer
        /// together with that model's id.
        /// </summary>
        public void Query(
            string datasetDocumentId,
            AggregationModel queryModel,
            Action<string, IDataReader> consumeAction,
            ExtensionInfo extensionInfo = null)
        {
            var entry = ValidateEntryMeta(datasetDocumentId, queryModel, consumeAction, nameof(queryModel));
            // Null Pivots or Tables become empty arrays, so a null section and an empty one
            // produce the same cache key and SQL.
            var aggregationModel = new AggregationModel
            {
                Pivots = queryModel.Pivots ?? Array.Empty<PivotModel>(),
                Filters = queryModel.Filters,
                Tables = queryModel.Tables ?? Array.Empty<RawModel>()
            };
            var contextProperties = ParseContextProperties(datasetDocumentId, entry);
            var (userContext, orgContext) = FillContextValues(contextProperties, _httpUser);
            var queryResultCacheKey = new DbdQueryResultCacheKey(datasetDocumentId, entry.CotKey, aggregationModel, extensionInfo, userContext, orgContext);
            var futureTables = _svcCache.GetOrAddQueryResult(queryResultCacheKey, () => LoadToMemory(datasetDocumentId, entry, aggregationModel, extensionInfo));
            // Ids come out pivots first, then tables, which is the order LoadToMemory returns its
            // tables in, so index i of futureTables belongs to modelIdList[i].
            var modelIdList = GetSequentialModelIds(queryModel);
            // Fire-and-forget: the query neither waits for the last-used update nor observes its
            // result or exceptions.
            _ = Task.Run(() => _cotUseRecordService.AddOrUpdateLastUsedTimeAsync(entry.CotKey));
            // Readers are created on the calling thread, but each consumer call runs on its own
            // pool task, so consumeAction may run for several models at once and must tolerate
            // parallel calls.
            var tasks = futureTables.Select((st, i) =>
            {
                var realModelId = modelIdList[i];
                var reader = st.ToTableContext().ToDbDataReader();
                return Task.Run(() => consumeAction.Invoke(realModelId, reader));
            }).ToArray();
            // Blocks until every consumer finishes; a failing consumer surfaces here wrapped in an
            // AggregateException.
            Task.WaitAll(tasks);
        }
        #endregion

        #region Entries
        /// <summary>
        /// Lists the COT entries of every dataset document the user can query, matching the
        /// extension with or without a leading dot.
        /// </summary>
        public IReadOnlyList<ICOTEntryMeta> ListEntries()
        {
            using (var session = _sessionFactory.OpenExecuteSession(_user))
            {
                var datasetDocumentIds = session.Query<Grapecity.Enterprise.Server.Storage.Document>()
                    .Where(d => d.Value.FileExt == "cdst" || d.Value.FileExt == ".cdst")
                    .Select(d => d.Id).ToList();
                // Each id is resolved through GetEntryMeta, which opens its own session; datasets
                // without a COT entry are dropped, while a multi-tenant dataset seen by a user
                // with no tenant throws 79001 and ends the listing.
                return datasetDocumentIds.Select(GetEntryMeta).Where(e => e != null).ToList();
            }
        }

        /// <summary>
        /// Null when the dataset or its COT entry is not found.
        /// </summary>
        public ICOTEntryMeta GetEntryMeta(string datasetDocumentId)
        {
            // Lookup chain: document, then dataset extension by document id, then search entry by
            // dataset and tenant, then COT entry by key; a missing link at any step returns null.
            using (var session = _sessionFactory.OpenExecuteSession(_user))
            {
                var datasetDocEnv = session.Fetch<Grapecity.Enterprise.Server.Storage.Document>(datasetDocumentId);
                var datasetExtEnv = datasetDocEnv == null ? null : session.ReadCacheOrFetch<Dataset>("DocId", datasetDocumentId);
                if (datasetExtEnv == null)
                {
                    return null;
                }
                // For a multi-tenant dataset, a user without a tenant gets error 79001 instead of
                // a null result.
                if (datasetExtEnv.Value.IsMultiTenant && string.IsNullOrEmpty(_currentTenantId))
                {
                    throw new AnalysisServiceException("Current user must belong to a dedicated organization to access COT data of a multi-tenant dataset.") { ErrorCode = 79001 };
                }
                // Single-tenant datasets are looked up with a null tenant, so every user of such a
                // dataset resolves to the same entry.
                var searchEntryEnv = session.ReadCacheOrFetch<CotSearchEntry>("DatasetIdAndTenantId", datasetDocumentId, datasetExtEnv.Value.IsMultiTenant ? _currentTenantId : null);
                var cotEntryEnv = searchEntryEnv == null ? null : session.ReadCacheOrFetch<CotEntry>("CotKey", searchEntryEnv.Value.CotKey);
                if (cotEntryEnv == null)
                {
                    return null;
                }
                var cot = cotEntryEnv.Value;
                // GetEntryStatus can throw 79013 and DecodeColumns can throw 79014, so a damaged
                // COT record makes this lookup fail instead of returning null; stored timestamps
                // are converted to local time.
                return new EntryMeta
                {
                    CotKey = cot.CotKey,
                    DatasetDocumentId = datasetDocumentId,
                    DatasetDocumentTitle = datasetDocEnv.Value.Title,
                    EntryStatus = GetEntryStatus(cot),
                    Columns = DecodeColumns(cot.GetColumns()).ToList(),
                    Created = cot.CotCreatedAt.LocalDateTime,
                    LastUpdated = cot.LastUpdated.LocalDateTime,
                    CanRead = searchEntryEnv.Value.CanRead && cot.Operation != CotOperation.Expired,
                    RowCount = cot.RowCount,
                    HasContextualFilters = datasetExtEnv.Value.HasContextualFilters,
                    HasSortColumns = cot.HasSortColumns,
                    LastErrorCode = cot.LastErrorCode,
                    LastErrorData = cot.GetLastErrorData(),
                };
            }
        }
        #endregion

        #region ValidateExecutePermission
        /// <summary>
        /// Returns null for every dataset id without consulting storage.
        /// </summary>
        public IReadOnlyList<string> ValidateExecutePermission(string datasetDocumentId) => null;
        #endregion

        #region private custom read table
        // 由于 MonetDB 的读取性能较差，COT 功能上线前会频繁使用的模型做了特殊的优化，将数据表一次性读入内存中。
        // 这么做可以显著提升系统性能，但隐含风险是 AnalysisService 的内存压力会显著增加。

        private (List<SourceTable>, long) LoadToMemory(string datasetDocumentId, EntryMeta entry, AggregationModel aggregationModel, ExtensionInfo extensionInfo)
        {
            var tables = new Dictionary<string, SourceTable>();

            // One SQL statement per model id, keyed by that id; the key also becomes the loaded
            // table's name, which is used later to restore model order.
            var sqlDict = GenerateSQLDictionary(datasetDocumentId, extensionInfo, entry, aggregationModel);

            // Each statement runs on its own pool task with its own connection; the table is built
            // inside the reader callback because ExecuteImpl disposes the reader when it returns,
            // and executeResult is the number of rows the load read.
            var tasks = sqlDict.Select(pair => Task.Run(() =>
            {
                SourceTable st = null;
                var executeResult = ExecuteImpl(
                    new Action<IDataReader>(reader => st = SourceTable.LoadFromReader(reader as DbDataReader, pair.Key, null)),
                    pair.Value);
                return (st, executeResult);
            })).ToArray();

            try
            {
                // WaitAll reports task failures as an AggregateException; only the first inner
                // exception is rethrown, so callers see the original AnalysisServiceException and
                // its code.
                Task.WaitAll(tasks);
            }
            catch (AggregateException ae)
            {
                if (ae.InnerExceptions?.Any() == true)
                {
                    throw ae.InnerExceptions[0];
                }
            }

            var futureTables = tasks.Select(t => t.Result).ToList();
            // The estimate is built per table from the column types and the row count returned by
            // ExecuteImpl, then doubled at the end.
            var futureSizeBytes = 0L;

            // Example: 1000 rows with one double column add 8000 for the column plus a 16-byte
            // header, then 64000 + 8000 + 8000 in per-row overhead, for 88016; doubling gives
            // 176032 bytes.
            foreach (var (sourceTable, rowCount) in futureTables)
            {
                foreach (var column in sourceTable.Columns)
                {
                    // Primitive column types are costed by the marshalled size of their default
                    // value, e.g. 8 bytes for double and 4 for bool.
                    if (column.Item2.IsPrimitive)
                    {
                        futureSizeBytes += rowCount * Marshal.SizeOf(Activator.CreateInstance(column.Item2));
                    }
                    else if (column.Item2 == typeof(DateTime) || column.Item2 == typeof(DateTimeOffset))
                    {
                        // DateTime and DateTimeOffset are costed at 16 bytes per row.
                        futureSizeBytes += rowCount * sizeof(ulong) * 2;
                    }
                    else if (column.Item2 == typeof(string))
                    {
                        // Strings are costed at a flat 32 bytes per row, whatever their real
                        // length.
                        futureSizeBytes += rowCount * 32;
                    }
                    else
                    {
                        // Every other type also gets a flat 32 bytes per row.
                        futureSizeBytes += rowCount * 32;
                    }

                    // The fixed per-column overhead, independent of the row count.
                    futureSizeBytes += 16; // header
                }

                // double, 长度分母
                futureSizeBytes += rowCount * sizeof(double) * 8;

                // double*, 数据头索引
                futureSizeBytes += rowCount * sizeof(double);

                // double*[], 数据段索引
                futureSizeBytes += rowCount * sizeof(double);
            }

            // 容易忽略：JIT 的变量拷贝和操作时，理论已经接近翻倍；考虑到其它引入的隐性内存额外消耗最后再翻倍。

            futureSizeBytes *= 2;

            // Task results follow the dictionary's order, so tables are matched back to model ids
            // by name to restore the pivots-then-tables order that Query relies on.
            var okTables = GetSequentialModelIds(aggregationModel).Select(modelId => futureTables.Find(r => r.Item1.TableName == modelId).Item1).ToList();

            // The cache receives the reordered tables and the doubled estimate.
            return (okTables, futureSizeBytes);
        }

        /// <summary>
        /// Collects model ids, pivots first and then tables, skipping a null section; pivots [p1]
        /// with tables [t1, t2] give [p1, t1, t2], and duplicate ids are kept.
        /// </summary>
        private IReadOnlyList<string> GetSequentialModelIds(AggregationModel queryModel)
        {
            var realModelIds = new List<string>();

            if (queryModel.Pivots != null)
            {
                foreach (var item in queryModel.Pivots)
                {
                    realModelIds.Add(item.Id);
                }
            }

            if (queryModel.Tables != null)
            {
                foreach (var item in queryModel.Tables)
                {
                    realModelIds.Add(item.Id);
                }
            }

            return realModelIds;
        }

        /// <summary>
        /// Returns the contextual filter SQL for the current user, or null when the dataset has
        /// none; the dataset model is loaded at most once here.
        /// </summary>
        private string GetTableWhereClause(string datasetDocumentId, EntryMeta entry, CotMeta cotMeta)
        {
            var hasContextualFilters = false;
            DataSetDocument datasetModel = null;

            // A null flag on the entry means it is unknown, so the dataset model is loaded and
            // checked; a stored flag skips loading the model when there are no contextual filters.
            if (entry.HasContextualFilters == null)
            {
                datasetModel = GetDatasetModel(datasetDocumentId);
                hasContextualFilters = new ContextualFilterDetector().HasContextualFilters(datasetModel);
            }
            else
            {
                hasContextualFilters = entry.HasContextualFilters.Value;
            }

            if (hasContextualFilters)
            {
                if (datasetModel == null)
                {
                    datasetModel = GetDatasetModel(datasetDocumentId);
                }
                try
                {
                    // Builds the filter from the current user's claims; generator codes 30012 to
                    // 30015 become service codes 79015 to 79018 with their Data values copied, and
                    // other errors propagate to GenerateSQLDictionary, which wraps them as 79005.
                    return new ContextualFilterSQLTranslator(datasetModel, _loggerFactory, _httpUser).BuildFilterSQL();
                }
                catch (CotSQLGeneratorException ex) when (ex.ErrorCode == 30012)
                {
                    var ex2 = new AnalysisServiceException($"Specified property not found on current user-context in this dataset model.") { ErrorCode = 79015 };
                    ex2.Data.Add("Property", ex.Data["Property"]);
                    throw ex2;
                }
                catch (CotSQLGeneratorException ex) when (ex.ErrorCode == 30013)
                {
                    var ex2 = new AnalysisServiceException($"Specified property not found on current organization-context in this dataset model.") { ErrorCode = 79016 };
                    ex2.Data.Add("Property", ex.Data["Property"]);
                    throw ex2;
                }
                catch (CotSQLGeneratorException ex) when (ex.ErrorCode == 30014)
                {
                    // The doubled braces keep {parameterName} and {datatype} as literal text in
                    // the message; the actual values travel in Data.
                    var ex2 = new AnalysisServiceException($"The context value of context parameter {{parameterName}} can not be converted to data type {{datatype}}.") { ErrorCode = 79017 };
                    ex2.Data.Add("Parameter", ex.Data["Parameter"]);
                    ex2.Data.Add("DataType", ex.Data["DataType"]);
                    throw ex2;
                }
                catch (CotSQLGeneratorException ex) when (ex.ErrorCode == 30015)
                {
                    var ex2 = new AnalysisServiceException($"The context parameter value is null or empty.") { ErrorCode = 79018 };
                    ex2.Data.Add("Parameter", ex.Data["Parameter"]);
                    ex2.Data.Add("DataType", ex.Data["DataType"]);
                    throw ex2;
                }
            }
            return null;
        }

        private DataSetDocument GetDatasetModel(string datasetDocumentId)
        {
            // Cached per dataset id through the shared cache, so the model is deserialized once
            // and then reused across requests and users.
            return _svcCache.GetOrAddDataset(new DatasetModelCacheKey(datasetDocumentId), () => GetDatasetModelImpl(datasetDocumentId));
        }

        private (DataSetDocument, long) GetDatasetModelImpl(string datasetDocumentId)
        {
            using (var session = _sessionFactory.OpenExecuteSession(_user))
            using (var dsStream = session.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document>(datasetDocumentId))
            {
                // Deserializes the dataset document's attachment; the model is paired with the
                // constant 4096 for every dataset, not with a value derived from the stream.
                return (ModelSerializer<DataSetDocument>.Deserialize(dsStream), 4096);
            }
        }

        /// <summary>
        /// Translates the stored operation into the public status; an operation not listed here
        /// throws 79013.
        /// </summary>
        private static COTEntryStatus GetEntryStatus(CotEntry entry)
        {
            switch (entry.Operation)
            {
                case CotOperation.Standby: return COTEntryStatus.Standby;
                case CotOperation.AppendData: return COTEntryStatus.Updating;
                case CotOperation.Create: return COTEntryStatus.Creating;
                case CotOperation.Overwrite: return COTEntryStatus.Refreshing;
                case CotOperation.Expired: return COTEntryStatus.Expired;
                default:
                    throw new AnalysisServiceException($"Unrecognized enumeration value CotOperation.{entry.Operation}.") { ErrorCode = 79013 };
            }
        }

        private static EntryColumn[] DecodeColumns(string clob)
        {
            try
            {
                // Tuple element names exist only at compile time, so Newtonsoft matches the JSON
                // against the tuple's Item1 and Item2 fields.
                var columns = Json.DeserializeObject<(string Name, COTEntryColumnType Type)[]>(clob);
                return columns.Select(t => new EntryColumn { Name = t.Name, Type = t.Type }).ToArray();
            }
            catch (Exception ex)
            {
                // Any failure, including a null column string or a JSON null that leaves the array
                // empty of data, is reported as 79014.
                throw new AnalysisServiceException("Failed to deserialize columns information.", ex) { ErrorCode = 79014 };
            }
        }

        /// <summary>
        /// Opens a new connection, runs one statement and passes the wrapped reader to the
        /// consumer; each stage has its own code: 79006 for opening, 79007 for executing, 79008 for
        /// consuming.
        /// </summary>
        private long ExecuteImpl(Action<IDataReader> consumeAction, string sql)
        {
            using (var conn = new MonetConnection(_monetDbConnectionString))
            {
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    throw new AnalysisServiceException("Failed to open connection against analysis database.", ex) { ErrorCode = 79006 };
                }
                using (var command = conn.CreateCommand())
                {
                    command.CommandText = sql;
                    // The full SQL text is written at debug level.
                    _logger.LogDebug(sql);
                    System.Data.Common.DbDataReader reader;
                    try
                    {
                        reader = command.ExecuteReader();
                    }
                    catch (Exception ex)
                    {
                        throw new AnalysisServiceException("Failed to execute command against analysis database.", ex) { ErrorCode = 79007 };
                    }
                    using (reader)
                    {
                        try
                        {
                            // The wrapper is disposed first, which closes the raw reader; the
                            // outer using block then disposes the raw reader.
                            using (var reader2 = new ReaderConverter(reader, _maxQueryDataRows))
                            {
                                consumeAction.Invoke(reader2);
                                // ReadRows counts only the Read calls the consumer made, so a
                                // consumer that stops early reports fewer rows than the result
                                // holds.
                                return reader2.ReadRows;
                            }
                        }
                        catch (AnalysisServiceException)
                        {
                            // Service errors raised while consuming, such as 79011 for the row
                            // limit or 79009 for a typed getter, pass through unchanged instead of
                            // becoming 79008.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            throw new AnalysisServiceException("Failed to consume data reader.", ex) { ErrorCode = 79008 };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same open, execute and consume stages with the same error codes as the row-counting
        /// overload, but passes modelId through to the consumer and reports no row count.
        /// </summary>
        private void ExecuteImpl(Action<string, IDataReader> consumeAction, string modelId, string sql)
        {
            using (var conn = new MonetConnection(_monetDbConnectionString))
            {
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    throw new AnalysisServiceException("Failed to open connection against analysis database.", ex) { ErrorCode = 79006 };
                }
                using (var command = conn.CreateCommand())
                {
                    command.CommandText = sql;
                    _logger.LogDebug(sql);
                    System.Data.Common.DbDataReader reader;
                    try
                    {
                        reader = command.ExecuteReader();
                    }
                    catch (Exception ex)
                    {
                        throw new AnalysisServiceException("Failed to execute command against analysis database.", ex) { ErrorCode = 79007 };
                    }
                    using (reader)
                    {
                        try
                        {
                            using (var reader2 = new ReaderConverter(reader, _maxQueryDataRows))
                            {
                                consumeAction.Invoke(modelId, reader2);
                            }
                        }
                        catch (AnalysisServiceException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            throw new AnalysisServiceException("Failed to consume data reader.", ex) { ErrorCode = 79008 };
                        }
                    }
                }
            }
        }

        private Dictionary<string, string> GenerateSQLDictionary(string datasetDocumentId, ExtensionInfo extensionInfo, EntryMeta entry, AggregationModel aggregationModel)
        {
            var sqlGen = new CotSQLGenerator();
            // The table is addressed in schema cyravex with the CotKey as a double-quoted
            // identifier; column conversion runs outside the try, so a 79012 from Convert passes
            // through as is.
            var cotMeta = new CotMeta
            {
                QuotedSchemaAndName = $"cyravex.\"{entry.CotKey}\"",
                Columns = entry.Columns.Select(c => c.Convert()).ToArray(),
                SupportSortColumns = entry.HasSortColumns
            };
            try
            {
                // The contextual WHERE clause is computed inside the try, so its 79015 to 79018
                // errors pass through, while any other failure becomes 79005; only WeekType is
                // forwarded from the extension info.
                return sqlGen.GetSql(aggregationModel, cotMeta, GetTableWhereClause(datasetDocumentId, entry, cotMeta),
                    extensionInfo == null ? null : new Dictionary<string, object> { { "WeekType", extensionInfo.WeekType } });
            }
            catch (AnalysisServiceException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AnalysisServiceException("Failed to generate SQL statement for analysis database.", ex) { ErrorCode = 79005 };
            }
        }

        /// <summary>
        /// Checks run in a fixed order: consumer, dataset id, model (all 79002), then the storage
        /// lookup (79003 when no entry is found, or 79001 from GetEntryMeta), and finally
        /// readability (79004).
        /// </summary>
        private EntryMeta ValidateEntryMeta(string datasetDocumentId, object model, object consumeAction, string modelArgumentName)
        {
            if (consumeAction == null)
            {
                throw new AnalysisServiceException($"Argument consumeAction is missing.") { ErrorCode = 79002 };
            }
            if (string.IsNullOrEmpty(datasetDocumentId))
            {
                throw new AnalysisServiceException($"Argument datasetDocumentId is missing.") { ErrorCode = 79002 };
            }
            if (model == null)
            {
                throw new AnalysisServiceException($"Argument {modelArgumentName} is missing.") { ErrorCode = 79002 };
            }
            if (!(GetEntryMeta(datasetDocumentId) is EntryMeta entry))
            {
                var ex = new AnalysisServiceException($"COT entry not found. DatasetId = {datasetDocumentId}.") { ErrorCode = 79003 };
                ex.Data.Add("DatasetId", datasetDocumentId);
                throw ex;
            }
            if (!entry.CanRead)
            {
                var ex = new AnalysisServiceException($"COT data is unavailable. CotKey = {entry.CotKey}.") { ErrorCode = 79004 };
                ex.Data.Add("DatasetId", datasetDocumentId);
                throw ex;
            }
            return entry;
        }

        /// <summary>
        /// Yields the names of the user-context and organization-context properties that the
        /// dataset's contextual filters reference.
        /// </summary>
        private DatasetContextProperties ParseContextProperties(string datasetDocumentId, EntryMeta entry)
        {
            var cacheKey = new DatasetContextPropertiesCacheKey(datasetDocumentId);

            // The result is cached per dataset id only, so it reflects the dataset model at first
            // use.
            var props = _svcCache.GetOrAddDatasetContextProperties(cacheKey, () =>
            {
                // Runs only on a cache miss, and reuses the dataset model cache.
                var datasetModel = GetDatasetModel(datasetDocumentId);
                var (usr, org) = new ContextualFilterDetector().ParseContextualFilters(datasetModel);
                return new DatasetContextProperties { UserContextProperties = usr, OrganizationContextProperties = org };
            });
            return props;
        }

        /// <summary>
        /// Looks up one claim value per property, in property order, so equal claims always produce
        /// the same arrays for the cache key.
        /// </summary>
        private (string[] userContext, string[] orgContext) FillContextValues(DatasetContextProperties contextProperties, ClaimsPrincipal httpUser)
        {
            // Claim types match property names case-insensitively and the first match wins; a
            // missing claim throws 79015 while ToArray runs, and a null property list gives a null
            // array.
            var userContext = contextProperties.UserContextProperties?.Select(prop => httpUser.Claims.FirstOrDefault(c => c.Type.Equals(prop, StringComparison.OrdinalIgnoreCase)) is Claim claim ? claim.Value : throw ErrorPropertyNotFoundInUserContext(prop)).ToArray();

            // Organization properties are matched with a "tenant$" prefix, e.g. property "region"
            // matches claim "tenant$Region"; a missing claim throws 79016.
            var orgContext = contextProperties.OrganizationContextProperties?.Select(prop => httpUser.Claims.FirstOrDefault(c => c.Type.Equals("tenant$" + prop, StringComparison.OrdinalIgnoreCase)) is Claim claim ? claim.Value : throw ErrorPropertyNotFoundInOrganizationContext(prop)).ToArray();

            return (userContext, orgContext);
        }

        /// <summary>
        /// Built and returned rather than thrown, so it can be used in the throw expression above.
        /// </summary>
        private static Exception ErrorPropertyNotFoundInUserContext(string property)
        {
            var ex = new AnalysisServiceException("Specified property not found on current user-context in this dataset model.") { ErrorCode = 79015 };
            ex.Data.Add("Property", property);
            return ex;
        }

        /// <summary>
        /// Same pattern as the user-context error, with code 79016.
        /// </summary>
        private static Exception ErrorPropertyNotFoundInOrganizationContext(string property)
        {
            var ex = new AnalysisServiceException("Specified property not found on current organization-context in this dataset model.") { ErrorCode = 79016 };
            ex.Data.Add("Property", property);
            return ex;
        }
        #endregion

        #region Model, ReaderConverter
        /// <summary>
        /// Entry description handed to callers and reused internally; a null HasContextualFilters
        /// means unknown and makes GetTableWhereClause inspect the dataset model.
        /// </summary>
        private class EntryMeta : ICOTEntryMeta
        {
            public string CotKey { get; set; }
            public string DatasetDocumentId { get; set; }
            public string DatasetDocumentTitle { get; set; }
            public COTEntryStatus EntryStatus { get; set; }
            /// <summary>
            /// Exposes the concrete List through the interface's read-only type.
            /// </summary>
            IReadOnlyList<ICOTEntryColumn> ICOTEntryMeta.Columns => Columns;
            public List<EntryColumn> Columns { get; set; }
            public DateTime Created { get; set; }
            public DateTime LastUpdated { get; set; }
            public bool CanRead { get; set; }
            public long RowCount { get; set; }
            public bool? HasContextualFilters { get; set; }
            public bool? HasSortColumns { get; set; }
            public string LastErrorData { get; set; }
            public int LastErrorCode { get; set; }
        }

        private class EntryColumn : ICOTEntryColumn
        {
            public string Name { get; set; }
            public COTEntryColumnType Type { get; set; }
            public COTEntryColumnDataVizAIHint DataVizAIHint { get; set; }
            public bool? IsContainTimeZone { get; set; }

            /// <summary>
            /// Maps the stored column type to the generator's logical type; Bool and Boolean, and
            /// GUID and Guid, each map to the same type, and any other value throws 79012.
            /// </summary>
            public CotColumn Convert()
            {
                var result = new CotColumn { Name = Name };
                switch (Type)
                {
                    case COTEntryColumnType.DateTime: result.LogicalDataType = ColumnLogicalDataType.DateTime; break;
                    case COTEntryColumnType.Number: result.LogicalDataType = ColumnLogicalDataType.Number; break;
                    case COTEntryColumnType.Bool: case COTEntryColumnType.Boolean: result.LogicalDataType = ColumnLogicalDataType.Bool; break;
                    case COTEntryColumnType.Text: result.LogicalDataType = ColumnLogicalDataType.Text; break;
                    case COTEntryColumnType.Datetimeoffset: result.LogicalDataType = ColumnLogicalDataType.Datetimeoffset; break;
                    case COTEntryColumnType.GUID: case COTEntryColumnType.Guid: result.LogicalDataType = ColumnLogicalDataType.Guid; break;
                    case COTEntryColumnType.Binary: result.LogicalDataType = ColumnLogicalDataType.Binary; break;
                    case COTEntryColumnType.Date: result.LogicalDataType = ColumnLogicalDataType.Date; break;
                    default:
                        throw new AnalysisServiceException($"Unrecognized enumeration value COTEntryColumnType.{Type}.") { ErrorCode = 79012 };
                }
                return result;
            }
        }

        /// <summary>
        /// Table description passed to the SQL generator; the interface member exposes the
        /// CotColumn array as ICotColumn[].
        /// </summary>
        private class CotMeta : ICotMeta
        {
            public string QuotedSchemaAndName { get; set; }

            ICotColumn[] ICotMeta.Columns => Columns;

            public CotColumn[] Columns { get; set; }

            public bool? SupportSortColumns { get; set; }
        }

        private class CotColumn : ICotColumn
        {
            public string Name { get; set; }
            public ColumnLogicalDataType LogicalDataType { get; set; }
        }

        /// <summary>
        /// Wraps a raw database reader; only GetValue, GetValues, IsDBNull and metadata members are
        /// usable, and every typed getter throws the shared 79009 exception.
        /// </summary>
        private class ReaderConverter : DbDataReader
        {
            // Please consider use GetValue/GetValues and access column by ordinal.

            #region fields
            private static AnalysisServiceException _useGetValueException = new AnalysisServiceException("DataReader method not supported. Use GetValue and GetValues instead.") { ErrorCode = 79009 };
            /// <summary>
            /// A value of 0 or less disables the row limit in Read.
            /// </summary>
            private readonly long _maxQueryDataRow;
            private IDataReader _origin;
            /// <summary>
            /// Field types as reported to consumers, with byte columns reported as bool.
            /// </summary>
            private readonly Type[] _types;
            /// <summary>
            /// Per-column sentinel that is treated as null: double.MinValue, DateTime.MinValue, the
            /// form-feed string, byte 2, and DBNull.Value for all other types.
            /// </summary>
            private readonly object[] _nullMarkers;
            /// <summary>
            /// Ordinals of byte columns, whose values GetValue returns as bool.
            /// </summary>
            private readonly HashSet<int> _boolColumns;
            public long ReadRows => _readRows;
            /// <summary>
            /// Counts successful Read calls; ExecuteImpl returns it as the number of rows read.
            /// </summary>
            private long _readRows = 0;
            #endregion

            public ReaderConverter(IDataReader origin, long maxQueryDataRow)
            {
                _maxQueryDataRow = maxQueryDataRow;
                _origin = origin;
                // The schema is read in the constructor, so the wrapped reader must report its
                // field types before the first Read.
                _types = Enumerable.Range(0, origin.FieldCount)
                    .Select(i => { var res = origin.GetFieldType(i); return res == typeof(byte) ? typeof(bool) : res; })
                    .ToArray();
                _nullMarkers = Enumerable.Range(0, origin.FieldCount)
                    .Select<int, object>(i =>
                    {
                        var type = origin.GetFieldType(i);
                        if (type == typeof(double)) return double.MinValue;
                        if (type == typeof(DateTime)) return DateTime.MinValue;
                        if (type == typeof(string)) return "\f";
                        // For byte columns, 2 means null, 1 means true and any other value false;
                        // e.g. 1 gives true, 0 gives false, 2 gives DBNull.
                        if (type == typeof(byte)) return (byte)2;
                        return System.DBNull.Value;
                    })
                    .ToArray();
                _boolColumns = new HashSet<int>();
                for (int i = 0; i < origin.FieldCount; i++)
                {
                    var type = origin.GetFieldType(i);
                    if (type == typeof(byte))
                    {
                        _boolColumns.Add(i);
                    }
                }
            }

            #region Property Region
            public override object this[int i] => GetValue(i);
            /// <summary>
            /// Reading by name returns the raw value, without the sentinel or bool mapping that the
            /// ordinal indexer applies.
            /// </summary>
            public override object this[string name] => _origin[name];
            public override int Depth => _origin.Depth;
            public override bool IsClosed => _origin.IsClosed;
            public override int RecordsAffected => _origin.RecordsAffected;
            public override int FieldCount => _origin.FieldCount;
            /// <summary>
            /// Reports rows even when the result is empty; only Read tells whether a row exists.
            /// </summary>
            public override bool HasRows => true;
            #endregion

            #region Method Region
            public override void Close() => _origin.Close();
            /// <summary>
            /// Closes the wrapped reader and drops the reference; disposing the raw reader itself
            /// is left to the caller's using block.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                _origin.Close();
                _origin = null;
            }
            public override bool GetBoolean(int i) => throw _useGetValueException;
            public override byte GetByte(int i) => throw _useGetValueException;
            public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) => throw _useGetValueException;
            public override char GetChar(int i) => throw _useGetValueException;
            public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) => throw _useGetValueException;
            public override DateTime GetDateTime(int i) => throw _useGetValueException;
            public override decimal GetDecimal(int i) => throw _useGetValueException;
            public override double GetDouble(int i) => throw _useGetValueException;
            public override float GetFloat(int i) => throw _useGetValueException;
            public override Guid GetGuid(int i) => throw _useGetValueException;
            public override short GetInt16(int i) => throw _useGetValueException;
            public override int GetInt32(int i) => throw _useGetValueException;
            public override long GetInt64(int i) => throw _useGetValueException;
            public override string GetString(int i) => throw _useGetValueException;
            public override string GetName(int i) => _origin.GetName(i);
            public override int GetOrdinal(string name) => _origin.GetOrdinal(name);
            public override DataTable GetSchemaTable() => _origin.GetSchemaTable();
            public override string GetDataTypeName(int i) => _origin.GetDataTypeName(i);
            /// <summary>
            /// Returns the mapped type, so a byte column is described as bool, matching what
            /// GetValue returns.
            /// </summary>
            public override Type GetFieldType(int i) => _types[i];
            /// <summary>
            /// The sentinel check comes before the bool conversion, so byte 2 yields DBNull and
            /// never false.
            /// </summary>
            public override object GetValue(int i)
            {
                var res = _origin[i];
                if (IsDbNullImpl(res, i))
                {
                    return DBNull.Value;
                }
                if (_boolColumns.Contains(i))
                {
                    return res.Equals((byte)1);
                }
                return res;
            }
            /// <summary>
            /// Fills one slot per field through GetValue, so the same null and bool mapping
            /// applies; the array needs at least FieldCount slots.
            /// </summary>
            public override int GetValues(object[] values)
            {
                for (int i = 0; i < _origin.FieldCount; i++)
                {
                    values[i] = GetValue(i);
                }
                return 0;
            }
            /// <summary>
            /// True for a real database null or for the column's sentinel value.
            /// </summary>
            public override bool IsDBNull(int i)
            {
                if (_origin.IsDBNull(i)) return true;
                return IsDbNullImpl(_origin[i], i);
            }
            public override bool NextResult() => _origin.NextResult();
            /// <summary>
            /// The count rises before the check, so with a limit of 100 the first 100 reads succeed
            /// and the 101st throws 79011, which ExecuteImpl rethrows unchanged.
            /// </summary>
            public override bool Read()
            {
                if (_origin.Read())
                {
                    _readRows++;
                    if (_maxQueryDataRow > 0 && _readRows > _maxQueryDataRow)
                    {
                        var ex = new AnalysisServiceException($"The amount of returned data rows exceeds the MaxQueryDataRows limit ({_maxQueryDataRow}).") { ErrorCode = 79011 };
                        ex.Data.Add("MaxQueryDataRows", _maxQueryDataRow);
                        throw ex;
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Relies on the boxed value's Equals, so only a value of the same type and value as
            /// the sentinel counts as null.
            /// </summary>
            private bool IsDbNullImpl(object value, int i) => value.Equals(_nullMarkers[i]);

            /// <summary>
            /// Enumeration is not supported and always throws 79010.
            /// </summary>
            public sealed override System.Collections.IEnumerator GetEnumerator()
            {
                throw new AnalysisServiceException("DataReader method GetEnumerator not supported.") { ErrorCode = 79010 };
            }
            #endregion
        }
        #endregion
    }
    #endregion
}
