/*
 * Manages the cached dataset tables named by cot keys, held as MonetDB tables and tracked by
 * CotEntry and CotSearchEntry documents. Before a worker loads a dataset, BeginTaskAsync takes a
 * global lock per dataset and tenant context value. It then reads the search entries, decides
 * whether to reuse, append to or rebuild a cache, records the pending operation and returns a
 * payload that carries the lock key. After the worker reports back, EndTaskAsync repoints the
 * search entries to the new key and stores rows and columns, or rolls the MonetDB table back;
 * either way it releases the lock. Initialize must run first, because both calls spin until its
 * startup clean-up sets _initiated. A background loop then sweeps unused keys and tables, expired
 * entries, entries and locks left by vanished nodes, and end-task failures parked in
 * _fallbackQueue.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client;
using GrapeCity.Enterprise.Storage.Extension;
using Grapecity.Enterprise.Server.Dataset.GlobalLockService;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using Belrovan.CotManager.Facade;
using Grapecity.Enterprise.Scheduler.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Grapecity.Enterprise.Server.Dataset.COT;
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    using CotEntryEnv = Envelope<CotEntry>;
    using SearchEntryEnv = Envelope<CotSearchEntry>;

    internal partial class CotStateManager : ICotStateManager
    {
        /// <summary>
        /// Configuration key read once in the constructor; its boolean value switches the startup
        /// clean-up and the dead-node checks between single-server and multi-server behaviour.
        /// </summary>
        private static readonly string EnableMultipleServers = "EnableMultipleServers";

        /// <summary>
        /// Configuration section whose "maxExecLimit" value, in seconds, GetExecuteLimit turns into
        /// the lock wait limit.
        /// </summary>
        private const string ConfigPath = "server:queue";
        /// <summary>
        /// Category of every dataset lock this class takes and releases;
        /// ReleaseGlobalOperationLocksAsync deletes all stored GlobalLock documents of this
        /// category at single-server startup.
        /// </summary>
        private const string LockCategory = "CotEntry";
        private readonly IConfiguration _configuration;
        private readonly ICotDbManager _cotMgr;
        private readonly IGlobalLockService _globalLockService;
        private readonly IStorageSessionFactory _sessionFactory;

        // clean up params
        private readonly IMonetDbClusterAdapter _monetDbClusterAdapter;
        /// <summary>
        /// Supplies this node's Uid, which is stamped on entries being written and recorded as lock
        /// owner, and the list of living nodes used by CheckCotEntryAndLockAsync.
        /// </summary>
        private readonly IClusterNodeManager _clusterNodeManager;
        private readonly ILogger _logger;
        private readonly ITenantService _tenantService;
        /// <summary>
        /// True only when ProductEdition upper-cased equals "ZH"; a missing setting gives null,
        /// which compares false. It seeds HasSortColumns on new entries and the AddSortColumns flag
        /// of rebuild payloads.
        /// </summary>
        private readonly bool _addSortColumns;
        private readonly CancellationToken cancellationToken;
        /// <summary>
        /// Per node id, the number of consecutive sweeps in which a node that is not an accepted
        /// server still owned an in-progress CotEntry. Only CheckCotEntryAndLockAsync touches it,
        /// and that runs only from the single background loop, so a plain Dictionary is used.
        /// </summary>
        private readonly Dictionary<long, int> _cotEntryFailure;
        /// <summary>
        /// Per node id, the number of consecutive sweeps in which a node that is not an accepted
        /// server still held global locks. It is kept the same way as _cotEntryFailure.
        /// </summary>
        private readonly Dictionary<long, int> _globalLockFailure;

        /// <summary>
        /// EndTaskAsync enqueues here whenever its bookkeeping throws, and FallbackCotsAsync drains
        /// the queue every minute. It is a concurrent queue because EndTaskAsync runs on caller
        /// threads while the loop dequeues.
        /// </summary>
        private readonly ConcurrentQueue<(CotWorkerPayloadDetail payload, CotWorkerResponseDetail responseDetail)> _fallbackQueue;
        /// <summary>
        /// Parsed from configuration; false unless the value parses as true.
        /// </summary>
        private bool _multipleServers;
        /// <summary>
        /// Stays 0 until Initialize's startup clean-up finishes, then becomes 1. BeginTaskAsync and
        /// EndTaskAsync spin on it, so neither runs against stale locks or search entries.
        /// </summary>
        private int _initiated = 0;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CotStateManager(IStorageSessionFactory sessionFactory,
            IGlobalLockService globalLockService, IConfiguration configuration,
            ICotDbManager cotManagerForWorker, ILoggerFactory loggerFactory, ITenantService tenantService,
            IMonetDbClusterAdapter monetDbClusterAdapter, 
            IClusterNodeManager clusterNodeManager)
        {
            _sessionFactory = sessionFactory;
            _globalLockService = globalLockService;
            _configuration = configuration;
            _cotMgr = cotManagerForWorker;
            _monetDbClusterAdapter = monetDbClusterAdapter;
            _clusterNodeManager = clusterNodeManager;
            // A null loggerFactory, or a factory returning null, falls back to a no-op logger, so
            // _logger is never null.
            _logger = loggerFactory?.CreateLogger<CotStateManager>() ?? NullLogger<CotStateManager>.Instance;
            _tenantService = tenantService;

            // The comparison is case-insensitive through ToUpper, so "zh" also enables sort
            // columns.
            _addSortColumns = configuration["ProductEdition"]?.ToString().ToUpper() == "ZH";

            // A missing or unparsable value leaves single-server mode.
            _multipleServers = bool.TryParse(configuration[EnableMultipleServers], out var v) && v;

            _cotEntryFailure = new Dictionary<long, int>();
            _globalLockFailure = new Dictionary<long, int>();
            _fallbackQueue = new ConcurrentQueue<(CotWorkerPayloadDetail payload, CotWorkerResponseDetail responseDetail)>();
            _logger.LogDebug("Auto-generate assistant sort columns option set to {@value}", _addSortColumns.ToString().ToUpper());
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public async Task Initialize()
        {
            // Order matters: stale locks are cleared and interrupted operations reset before
            // search entries of removed tenants are purged, and only then is _initiated set.
            _logger.LogDebug("Initialize CotStateManager, and clean up the expired resources");

            // ReleaseGlobalOperationLocksAsync and ResetPendingOperationsAsync both return at once
            // in multi-server mode, because other nodes may hold these locks or be running these
            // operations.
            await ReleaseGlobalOperationLocksAsync();
            await ResetPendingOperationsAsync();
            // ContinueWith runs whether the purge succeeded or threw, so the flag is set in both
            // cases, and awaiting the continuation does not rethrow the purge's exception.
            await RemoveInvalidSearchEntriesAsync()
                .ContinueWith(t => Interlocked.Exchange(ref _initiated, 1));

            // Started without being awaited, so Initialize returns after the startup clean-up
            // while the sweeps keep running. Each pass runs the sweeps in sequence and then waits
            // one minute.
            var _ = Task.Run(async () =>
            {
                // clean up abandoned monet tables and old cot keys every minute
                while (!cancellationToken.IsCancellationRequested)
                {
                    // Each sweep catches and logs its own exceptions, so one failing sweep does
                    // not end the loop or skip the later ones in the same pass.
                    await CleanupOldCotkeysAsync();
                    await CleanupMonetDbTablesAsync();
                    await CleanupExpiredCotsAsync();
                    await CheckCotEntryAndLockAsync();
                    await FallbackCotsAsync();
                    await Task.Delay(TimeSpan.FromMinutes(1), cancellationToken);
                    _logger.LogDebug("Removed detached COT resources.");
                }
            });
        }

        #region BeginTask

        /// <summary>
        /// 在启动开始任务前开始的任务
        /// </summary>
        /// <param name="datasetId"></param>
        /// <param name="tenant"></param>
        /// <param name="forceUpdate"></param>
        /// <param name="token"></param>
        /// <returns>
        /// <para>如果没有必要进行更新，返回 <see cref="CotWorkerPayloadDetail.NoNeed"/>.</para>
        /// <para>如果不满足开始条件，返回 <see cref="CotWorkerPayloadDetail.Succeeded"/>.</para>
        /// <para>如果操作成功，<see cref="CotWorkerPayloadDetail.Succeeded"/> 设定为 <c>true</c>，
        /// 并返回带有 <see cref="CotWorkerPayloadDetail.TenantContextValue"/>、
        /// <see cref="CotWorkerPayloadDetail.CotKey"/>、<see cref="CotWorkerPayloadDetail.LockKey"/> 等信息。</para>
        /// </returns>
        public async Task<CotWorkerPayloadDetail> BeginTaskAsync(string datasetId,
            TenantBizModel tenant, bool forceUpdate, bool forceOverwriteForIncrementalUpdate, CancellationToken token)
        {
            // Blocks the calling thread with a spin rather than awaiting, until Initialize has
            // finished its startup clean-up. If Initialize is never called, this call never
            // returns.
            SpinWait.SpinUntil(() => _initiated == 1);
            // 获取数据集信息
            Dataset datasetExt;
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                // Reads the dataset document by DocId, through the cache when one is present.
                datasetExt = (await session.ReadCacheOrFetchAsync<Dataset>("DocId", datasetId))?.Value;
            }

            // Only datasets marked indexed have a cache. Others are refused with an exception
            // instead of a failed payload.
            if (datasetExt.Indexed == false)
            {
                throw new InvalidOperationException("Dataset is not marked INDEXED.");
            }

            // Non-multi-tenant path: the dataset has one search entry with a null TenantId, and
            // the lock key has an empty context part. For example, dataset "ds1" gives lock key
            // "ds1_".
            if (datasetExt.IsMultiTenant == false)
            {
                // lock action
                string lockKey = GenerateLockKey(datasetId, null);
                // Waits up to the configured execution limit for the lock. On timeout, the failed
                // payload carries that limit as OverTime.
                if (!await LockCotAsync(lockKey, token))
                {
                    return NewFailedPayload(FailReason.CannotAcquireLock, new { OverTime = GetExecuteLimit() });
                }

                // search which cotkey to be used
                SearchEntryEnv searchEntryEnv;
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // Finds the dataset's tenant-less search entry, if any.
                    searchEntryEnv = await session.Query<CotSearchEntry>()
                        .Where(c => c.Value.DatasetId == datasetId && c.Value.TenantId == null)
                        .AsAsync(session).FirstOrDefaultAsync();
                }

                CotWorkerPayloadDetail result;
                // No entry means the first build, which creates the search entry, the CotEntry and
                // its use record. Otherwise the existing running key is appended to or replaced.
                if (searchEntryEnv is null)
                {
                    result = await Add_SearchEntry_Add_CotEntry_NonMultiTenantAsync(datasetExt, datasetId, lockKey);
                }
                else
                {
                    result = await this.Update_CotEntry_NonMultiTenantAsync(datasetExt, searchEntryEnv, forceOverwriteForIncrementalUpdate, lockKey);
                }

                // On success the lock stays held and travels in the payload's LockKey until
                // EndTaskAsync releases it; on failure it is released here.
                if (!result.Succeeded)
                {
                    ReleaseCot(lockKey);
                }

                return result;
            }

            // Multi-tenant datasets need the tenant to compute the context value that keys both
            // the lock and the search entries.
            if (tenant == null)
            {
                return NewFailedPayload(FailReason.TenantIsNull);
            }

            // Tenants whose listed property values are equal get the same context value. They
            // therefore share one lock, for example "ds1_org=A;role=", and may share one cache.
            var tenantContextValue = GetTenantContextValues(datasetExt.TenantContextProperties, tenant);
            {
                // Same key format as the non-multi-tenant path; later branches rebuild it with
                // GenerateLockKey rather than keeping this variable.
                var lockKey = GenerateLockKey(datasetId, tenantContextValue);
                if (!await LockCotAsync(lockKey, token))
                {
                    return NewFailedPayload(FailReason.CannotAcquireLock,
                        new { OverTime = GetExecuteLimit() });
                }
            }

            // Inspection happens only after the lock is held, so no other task for the same
            // dataset and context can change these entries meanwhile.
            var operationGuide =
                await DetectSearchEntriesForMultiTenantsAsync(datasetExt.SupportIncreUpdate, datasetId,
                    tenantContextValue, tenant, forceUpdate, forceOverwriteForIncrementalUpdate);
            switch (operationGuide.SuggestedOperation)
            {
                // can not create payload.
                case SearchEntryOperation.ImmediatelyFail:
                    // Every guide built by DetectSearchEntriesForMultiTenantsAsync sets
                    // NewContextValue to tenantContextValue, so this releases the lock taken
                    // above.
                    ReleaseCot(GenerateLockKey(datasetId, operationGuide.NewContextValue));
                    return NewFailedPayload(FailReason.SearchEntryOperation_ImmediatelyFail);
                // can not create payload.
                case SearchEntryOperation.LockFail:
                    return NewFailedPayload(FailReason.SearchEntryOperation_LockFail);
                // can not create payload
                case SearchEntryOperation.NoNeedUpdate:
                    // The existing cache is usable, so no worker task is needed. The lock is
                    // released and the caller gets a NoNeed payload instead of a succeeded one.
                    ReleaseCot(GenerateLockKey(datasetId, operationGuide.NewContextValue));
                    return NewNoNeedPayload();
                // CreateMissingSearchEntry, AttachToExistSearchEntry, UpdateCotEntry and
                // UpdateSearchEntry_AddCotEntry all go through the upsert.
                default:
                {
                    // proceed normally
                    var payload = await Upsert_SearchEntry_Upsert_CotEntry_MultiTenantAsync(datasetId, datasetExt,
                        operationGuide, forceOverwriteForIncrementalUpdate);
                    // On failure the payload's LockKey is null unless it came from the NoNeed
                    // branch, so the release uses the key of the lock taken above.
                    if (!payload.Succeeded)
                    {
                        ReleaseCot(GenerateLockKey(datasetId, tenantContextValue));
                    }

                    // A succeeded payload leaves the lock held; EndTaskAsync releases it through
                    // payload.LockKey.
                    return payload;
                }
            }
        }

        /// <summary>
        /// First build for a non-multi-tenant dataset. It adds the search entry, a Create-state
        /// CotEntry stamped with this node, and its CotUseRecord in one ApplyChangesAsync. Any
        /// exception becomes an Exception failed payload, and BeginTaskAsync then releases the
        /// lock.
        /// </summary>
        private async Task<CotWorkerPayloadDetail> Add_SearchEntry_Add_CotEntry_NonMultiTenantAsync(Dataset datasetExt, string datasetId, string lockKey)
        {
            // One timestamp serves CotCreatedAt, LastUpdated and RowVersion, so they agree.
            var now = DateTimeOffset.UtcNow;
            CotWorkerPayloadDetail payload;
            try
            {
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // CotKey stays null and CanRead is not set, so the entry names nothing
                    // readable yet. EndTaskAsync fills both in from the payload when the worker
                    // succeeds. RunningCotKey names the key being built.
                    var env = await session.AddAsync(new CotSearchEntry
                    {
                        DatasetId = datasetId, TenantId = null, TenantContextValue = null, CotKey = null,
                        RunningCotKey = GenerateNewCotKey(),
                    });
                    // The new entry starts with zero rows and CanAppend false, so the first run is
                    // always a full build.
                    var cotEntryEnv = await session.AddAsync(new CotEntry
                    {
                        CotKey = env.Value.RunningCotKey,
                        CotCreatedAt = now,
                        LastUpdated = now,
                        Operation = CotOperation.Create,
                        PreviousIUCriteria = null,
                        RowCount = 0,
                        RowVersion = now.Ticks,
                        CanAppend = false,
                        HasSortColumns = _addSortColumns,
                        NodeId = _clusterNodeManager.GetSelf()?.Uid
                    });
                    // Each newly created cot key gets a CotUseRecord in the same change set as its
                    // CotEntry.
                    await session.AddAsync(new CotUseRecord() { CotKey = env.Value.RunningCotKey });
                    await session.ApplyChangesAsync();
                    // The payload asks for a full build into the running key: no previous
                    // criteria, zero rows, no append. The dataset's TenantContextProperties is
                    // split on ';' into required properties, or left null when unset.
                    payload = NewSucceedPayload(lockKey, env.Value.RunningCotKey, null, null, 0, false, null,
                        datasetExt.TenantContextProperties?.Split(";"), _addSortColumns);
                    // This is the search entry that EndTaskAsync later points at the new key.
                    payload.AddSearchEntry(new[] { env });
                    // EndTaskAsync copies this flag into the entry's CanAppend after a successful
                    // run.
                    payload.SetDatasetSupportAppendData(datasetExt.SupportIncreUpdate);
                }
            }
            catch (Exception e)
            {
                payload = NewFailedPayload(FailReason.Exception, new { exception = e });
            }

            return payload;
        }

        /// <summary>
        /// 检索 SearchEntry的结果，并分析接下来的操作。
        /// </summary>
        /// <param name="datasetId">数据集标识</param>
        /// <param name="tenantContextValue">根据租户值计算的数据集拥有者</param>
        /// <param name="tenant">当前租户</param>
        /// <param name="forceUpdate">强制更新</param>
        /// <param name="forceOverwriteForIncrementalUpdate">强制覆盖增量更新</param>
        /// <returns></returns>
        private async Task<SearchEntryOperationGuide> DetectSearchEntriesForMultiTenantsAsync(
            bool datasetSupportAppendData, string datasetId, string tenantContextValue, TenantBizModel tenant, bool forceUpdate, bool forceOverwriteForIncrementalUpdate)
        {
            // Holds at most one generated key, stored under "datasetId;tenantContextValue". It can
            // be seeded below with an existing CotKey so that GetOrGenerateCotKey reuses it
            // instead of creating a new GUID.
            var cotKeyMap = new Dictionary<string, string>(); // 构建新的 MonetTable Name
            SearchEntryOperationGuide operationGuide = null;
            // Returns the seeded or previously generated key for this dataset and context.
            // Otherwise it creates a new key and remembers it, so repeated calls within one
            // detection return the same key.
            string GetOrGenerateCotKey()
            {
                var key = datasetId + ";" + tenantContextValue;
                if (cotKeyMap.TryGetValue(key, out var value)) return value;
                value = GenerateNewCotKey();
                cotKeyMap[key] = value;
                return value;
            }

            // 为何这里不直接用 query.Where(s=>s.DatasetId == datasetId && (s.TenantContextValue == autoMatchTenant || s.TenantId == singleTenant)
            // 而选择另起一个LocalAPI？
            // 因为后续比较简洁的代码可以用智能匹配的请求值与租户值比较，而不需要根据请求参数进行判断 datasety是否支持租户
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                // 检索 SearchEntry、CotEntry
                var joined = await session.Query<CotSearchEntry>().Where(c => c.Value.DatasetId == datasetId).GroupJoin(
                    session.Query<CotEntry>(), cotSearchEntryEnv => cotSearchEntryEnv.Value.CotKey,
                    cotEntryEnv => cotEntryEnv.Value.CotKey,
                    (cotSearchEntryEnv, cotEntryEnvCollection) => new
                    {
                        cotSearchEntryEnv,
                        cotEntryEnvCollection
                    }).SelectMany(
                    x => x.cotEntryEnvCollection.DefaultIfEmpty(),
                    (x, nullableCotEntryEnv) => new
                    {
                        SearchEntry = x.cotSearchEntryEnv, CotEntry = nullableCotEntryEnv
                    }).AsAsync(session).ToListAsync();

                // Each row pairs a search entry of this dataset with the CotEntry whose CotKey
                // matches, or with null when none matches, through GroupJoin with DefaultIfEmpty
                // (a left outer join). The list is then held in memory.
                var searchEntryGroups = joined.ToList();
                var tenantId = tenant.Id;

                // 智能匹配
                var searchMultitenant = searchEntryGroups.FirstOrDefault(q => q.SearchEntry.Value.TenantId == tenantId);
                // There are two kinds of match. searchMultitenant is the entry owned by this
                // tenant's id. searchSingleTenant holds every entry with the same context value,
                // whichever tenant owns it.
                var searchSingleTenant = searchEntryGroups
                    .Where(q => q.SearchEntry.Value.TenantContextValue == tenantContextValue).ToList();
                // use first is ok
                var searchEntryOperation = searchSingleTenant.FirstOrDefault();

                // The context-matching entries are attached to whichever guide is built. The
                // upsert may move their RunningCotKey, and EndTaskAsync repoints their CotKey on
                // success.
                var relatedEntries = searchSingleTenant.Select(p => p.SearchEntry).ToList();
                // Incremental update needs three things: the dataset supports it, this tenant's
                // own entry has a CotEntry with CanAppend set, and that entry is not Expired. For
                // example, SupportIncreUpdate true, CanAppend true and Standby give true. If this
                // tenant has no entry, the result is false.
                bool supportIncreUpdate = datasetSupportAppendData && (searchMultitenant?.CotEntry?.Value?.CanAppend ?? false) && searchMultitenant.CotEntry.Value.Operation != CotOperation.Expired;
                supportIncreUpdate = supportIncreUpdate && !forceOverwriteForIncrementalUpdate;

                // When appending is allowed, the key map is pinned to the context-matching entry's
                // current CotKey, so GetOrGenerateCotKey returns that key instead of a new one.
                if (searchEntryOperation != null && supportIncreUpdate) 
                {
                    // 在得到最新CotKey时，需要以租户为单位将CotKey全部统一为同一值
                    cotKeyMap[datasetId + ";" + tenantContextValue] = searchEntryOperation.SearchEntry.Value.CotKey;
                }

                // This tenant has no search entry of its own yet.
                if (searchMultitenant == null)
                {
                    // Another tenant with the same context already has a built cache, and no
                    // refresh is forced. The tenant then gets its own search entry on that cache,
                    // and no worker run is needed.
                    if (searchEntryOperation?.CotEntry != null && forceUpdate == false)
                    {
                        operationGuide = new SearchEntryOperationGuide
                        {
                            SuggestedOperation = SearchEntryOperation.AttachToExistSearchEntry,
                            NewTenant = tenant,
                            NewContextValue = tenantContextValue,
                            NewCotKey = searchEntryOperation.CotEntry.Value.CotKey,
                            EntryEnv = searchEntryOperation.SearchEntry,
                            CotEntryOperationGuide = new CotEntryOperationGuide
                            {
                                Exists = true,
                                EntryEnv = searchEntryOperation.CotEntry,
                            }
                        };
                    }
                    else
                    {
                        var cotEntryEnv = supportIncreUpdate ? searchEntryOperation?.CotEntry : null; // 此项若为null，将会导致创建的新CotKey无法采用增量覆盖的方式更新
                        // A new search entry keyed to NewCotKey is created. When no existing
                        // CotEntry is passed, the upsert also creates a Create-state CotEntry for
                        // that key.
                        operationGuide = new SearchEntryOperationGuide
                        {
                            SuggestedOperation = SearchEntryOperation.CreateMissingSearchEntry,
                            NewTenant = tenant,
                            NewContextValue = tenantContextValue,
                            NewCotKey = GetOrGenerateCotKey(),
                            CotEntryOperationGuide = new CotEntryOperationGuide
                            {
                                Exists = cotEntryEnv != null,
                                EntryEnv = cotEntryEnv
                            }
                        };
                    }
                }
                else
                {
                    // The tenant owns an entry, but its cache is missing or expired. A fresh key
                    // is built, and the tenant's entry is repointed after success through
                    // NeedUpdateSearchEntry.
                    if (searchMultitenant.CotEntry == null || searchMultitenant.CotEntry.Value.Operation == CotOperation.Expired)
                    {
                        operationGuide = new SearchEntryOperationGuide
                        {
                            SuggestedOperation = SearchEntryOperation.UpdateSearchEntry_AddCotEntry,
                            NewTenant = tenant,
                            NewContextValue = tenantContextValue,
                            NewCotKey = GenerateNewCotKey(),
                            EntryEnv = searchMultitenant.SearchEntry,
                            CotEntryOperationGuide = new CotEntryOperationGuide
                            {
                                Exists = false,
                            }
                        };
                    }
                    else
                    {
                        // True when the tenant's stored context differs from the current one. For
                        // example, the entry was saved with "org=A;role=" while the tenant's
                        // properties now give "org=B;role=".
                        var moveToSingleTenant = searchMultitenant.SearchEntry.Value.TenantContextValue != tenantContextValue; // 当设置改为多租户但设置了单租户的标识符时，需要从单租户转移到多租户
                        // Without a forced refresh, an existing cache is reused whenever one fits.
                        if (!forceUpdate)
                        {
                            // After a context change, the reusable cache must belong to an entry
                            // with the new context. Otherwise the tenant's own cache is used.
                            var useCotEntry = moveToSingleTenant ? searchEntryOperation?.CotEntry : searchMultitenant.CotEntry;
                            // A fitting cache exists, so BeginTaskAsync releases the lock and
                            // returns a NoNeed payload.
                            if (useCotEntry != null) // NoNeedUpdate
                            {
                                operationGuide = new SearchEntryOperationGuide
                                {
                                    SuggestedOperation = SearchEntryOperation.NoNeedUpdate,
                                    NewTenant = tenant,
                                    NewContextValue = tenantContextValue,
                                    NewCotKey = useCotEntry.Value.CotKey,
                                    CotEntryOperationGuide = new CotEntryOperationGuide
                                    {
                                        Exists = true,
                                        EntryEnv = useCotEntry
                                    }
                                };
                            }
                            else // UpdateSearchEntry_AddCotEntry
                            {
                                // No cache exists for the new context, so a fresh key is built and
                                // the tenant's entry is repointed on success.
                                operationGuide = new SearchEntryOperationGuide
                                {
                                    SuggestedOperation = SearchEntryOperation.UpdateSearchEntry_AddCotEntry,
                                    NewTenant = tenant,
                                    NewContextValue = tenantContextValue,
                                    NewCotKey = GenerateNewCotKey(),
                                    EntryEnv = searchMultitenant.SearchEntry,
                                    CotEntryOperationGuide = new CotEntryOperationGuide
                                    {
                                        Exists = false,
                                    }
                                };
                            }
                        }
                        else
                        {
                            // 分情况：1. 从单租户移动到多租户；2. 无法进行增量更新；3. 上述条件均不满足
                            var useNewCotkey = moveToSingleTenant || !supportIncreUpdate;
                            // The existing CotEntry is kept only for an in-place refresh: same
                            // context and appending allowed. Otherwise no entry is passed, and the
                            // upsert creates a new Create-state entry under a new key.
                            var useCotEntry = !useNewCotkey ? searchMultitenant.CotEntry : null;
                            // Examples: a forced refresh with the same context and CanAppend gives
                            // UpdateCotEntry on the current CotKey. The same context without
                            // append gives UpdateCotEntry on a new key. A changed context gives
                            // UpdateSearchEntry_AddCotEntry on a new key, with the tenant's entry
                            // to repoint.
                            operationGuide = new SearchEntryOperationGuide
                            {
                                SuggestedOperation = moveToSingleTenant ? SearchEntryOperation.UpdateSearchEntry_AddCotEntry : SearchEntryOperation.UpdateCotEntry,
                                EntryEnv = moveToSingleTenant ? searchMultitenant.SearchEntry : null,
                                NewTenant = tenant,
                                NewContextValue = tenantContextValue,
                                NewCotKey = useNewCotkey ? GenerateNewCotKey() : searchMultitenant.SearchEntry.Value.CotKey,
                                CotEntryOperationGuide = new CotEntryOperationGuide
                                {
                                    Exists = useCotEntry != null,
                                    EntryEnv = useCotEntry
                                }
                            };
                        }
                    }
                }

                // Each branch above assigns operationGuide, so the context-matching entries are
                // always attached here.
                relatedEntries.ForEach(env => operationGuide.RelatedCotSearchEntries.Add(env));
                return operationGuide;
            }
        }

        private static string GetTenantContextValues(string tenantContextProperties, TenantBizModel tenant)
        {
            // This yields one "name=value" pair per property in declared order, joined with ';'.
            // For example, "org;role" with org=A gives "org=A;role=". The built-in id, name and
            // path are the tenant's own fields, which its listed property values do not hold. Any
            // other missing or a multivalued property contributes an empty value. A null
            // tenantContextProperties throws here.
            var properties = tenantContextProperties.Split(';');
            return string.Join(";", properties.Select(prop =>
            {
                // Property names match case-insensitively, but the pair is written with the tenant
                // property's own Name. For example, dataset property "ORG" with tenant property
                // "org" gives "org=A".
                var propValue = tenant.Props.FirstOrDefault(model => model.Name.Equals(prop, StringComparison.OrdinalIgnoreCase));
                if (propValue == null)
                {
                    return prop + "=" + (prop.Equals("id", StringComparison.OrdinalIgnoreCase) ? tenant.Id
                        : prop.Equals("name", StringComparison.OrdinalIgnoreCase) ? tenant.Name
                        : prop.Equals("path", StringComparison.OrdinalIgnoreCase) ? tenant.Path : null);
                }

                return propValue.Multivalued
                    ? propValue.Name + "="
                    : propValue.Name + "=" + propValue.Values?.FirstOrDefault();
            }));
        }

        /// <summary>
        /// Both update paths call this before changing the Operation of an existing entry. An entry
        /// that fails it yields an UnableToWriteCotEntry failure.
        /// </summary>
        private static bool IsCotEntryReadyForTask(CotEntry cotEntry)
        {
            return CotEntryExtensions.CanWrite(cotEntry);
        }

        #endregion

        #region EndTask

        /// <summary>
        /// 在结束任务前的任务
        /// </summary>
        /// <param name="payload">在开始前返回的数据</param>
        /// <param name="responseDetail">从工作线程返回的消息</param>
        /// <param name="token"></param>
        public async Task EndTaskAsync(CotWorkerPayloadDetail payload, CotWorkerResponseDetail responseDetail,
            CancellationToken token = default)
        {
            // Same spin as BeginTaskAsync; it waits for the startup clean-up.
            SpinWait.SpinUntil(() => _initiated == 1);
            // Declared outside the try block so the catch can roll back MonetDB for an entry that
            // was found before the failure.
            CotEntryEnv cotEntryEnv = null;
            try
            {
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // The entry is looked up by the worker's reported CotKey. If nothing matches,
                    // no documents change, but the finally block still releases the lock.
                    cotEntryEnv = await session.Query<CotEntry>()
                        .Where(p => p.Value.CotKey == responseDetail.CotKey).AsAsync(session)
                        .FirstOrDefaultAsync();
                    if (cotEntryEnv != null)
                    {
                        var now = DateTimeOffset.UtcNow;
                        var cotEntry = cotEntryEnv.Value;
                        // Set only by the multi-tenant upsert, to the tenant's own entry that an
                        // UpdateSearchEntry_AddCotEntry step must repoint.
                        var needUpdateSearchEntry = payload.NeedUpdateSearchEntry;

                        var searchEntries = payload.GetMasterSearchEntries();
                        // Collects the keys that this refresh replaced. Their entries and tables
                        // are dropped only after the new state is saved.
                        var needDelCotKeys = new HashSet<string>();
                        if (responseDetail.Succeeded)
                        {
                            cotEntry.LastUpdated = now;
                            cotEntry.SetColumns(responseDetail.Columns);
                            // Standby marks a finished build. CleanupOldCotkeysAsync later removes
                            // only Standby entries that no search entry names.
                            cotEntry.Operation = CotOperation.Standby;
                            foreach (var searchEntry in searchEntries)
                            {
                                // For example, an entry reading k1 while the payload built k2 puts
                                // k1 up for deletion.
                                if (searchEntry.Value.CotKey != payload.CotKey)
                                {
                                    needDelCotKeys.Add(searchEntry.Value.CotKey);
                                }

                                // Repointing makes readers of these entries see the new table, and
                                // the stored context value and CanRead follow it.
                                searchEntry.Value.CotKey = payload.CotKey;
                                searchEntry.Value.TenantContextValue = payload.TenantContextValue;
                                searchEntry.Value.CanRead = true;

                                await session.UpdateAsync(searchEntry);
                            }

                            // Whether the next run may append is decided by the dataset's flag
                            // recorded in the payload at begin time.
                            cotEntry.CanAppend = payload.GetDatasetSupportAppendData();
                            // Stored so the next incremental run starts from the criteria returned
                            // by this one.
                            cotEntry.PreviousIUCriteria = responseDetail.NextIUCriteria;
                            // Append: rows are added. For example, 100 rows plus 20 inserted gives
                            // 120. RowVersion changes only when rows were inserted, so caches
                            // keyed on it stay valid after an append that added nothing.
                            if (payload.AppendData)
                            {
                                cotEntry.RowCount += responseDetail.InsertedRows;
                                if (responseDetail.InsertedRows > 0)
                                {
                                    // Change the row version for cache-awareness.
                                    cotEntry.RowVersion = now.Ticks;
                                }
                            }
                            else
                            {
                                // Rebuild: the count is replaced, and RowVersion always changes.
                                cotEntry.RowCount = responseDetail.InsertedRows;
                                // Change the row version for cache-awareness.
                                cotEntry.RowVersion = now.Ticks;
                            }
                            // A successful run clears any error left by an earlier failure.
                            cotEntry.LastErrorCode = 0;
                            cotEntry.SetLastErrorData(null);
                        }
                        else
                        {
                            // The rollback runs before Operation becomes Failed, because
                            // MonetRollbackAsync chooses what to undo from the current Operation
                            // (Create, Overwrite or AppendData). Once the state is Failed it would
                            // do nothing.
                            await MonetRollbackAsync(cotEntry);
                            cotEntry.Operation = CotOperation.Failed;
                            cotEntry.LastErrorCode = responseDetail.ErrorCode;
                            cotEntry.SetLastErrorData(responseDetail.ErrorMessage);
                        }

                        if (needUpdateSearchEntry != null)
                        {
                            // The tenant's own entry is handled here when the task failed, or when
                            // it is not already among the entries updated above. On failure only
                            // its context value changes; its CotKey is kept, so it still reads the
                            // previous cache.
                            if (!responseDetail.Succeeded || !searchEntries.Any(s => s.Id == needUpdateSearchEntry.Id))
                            {
                                if (responseDetail.Succeeded)
                                {
                                    needUpdateSearchEntry.Value.CotKey = payload.CotKey;
                                    needUpdateSearchEntry.Value.CanRead = true;
                                }

                                needUpdateSearchEntry.Value.TenantContextValue = payload.TenantContextValue;

                                await session.UpdateAsync(needUpdateSearchEntry);
                            }
                        }
                        // The CotEntry and the search entries are saved in one ApplyChangesAsync.
                        await session.UpdateAsync(cotEntryEnv);
                        await session.ApplyChangesAsync();
                        if (needDelCotKeys.Any())
                        {
                            try
                            {
                                // 再次确认，这些CotKey即使此时此刻也没有别的数据集在使用
                                // ***** 注意：这个时间窗口内一旦有人发起刷新的操作，这个非常容易意外导致这个操作失败。
                                var usedCotkeys = await session.Query<CotSearchEntry>().Where(p => needDelCotKeys.Contains(p.Value.CotKey)).Select(p => p.Value.CotKey).AsAsync(session).ToListAsync();
                                // Keys still named as CotKey by any search entry are dropped from
                                // the set and kept.
                                needDelCotKeys = needDelCotKeys.Except(usedCotkeys).ToHashSet();
                                if (needDelCotKeys.Any())
                                {
                                    _logger.LogDebug("Cleaning up {count} dataset cache replaced by refresh operation...", needDelCotKeys.Count);
                                    // Entries are removed before tables. A failure in this step is
                                    // only logged, because the new state is already saved.
                                    await BatchCleanupCotEntriesAsync(needDelCotKeys);
                                    await BatchCleanupMonetDbTablesAsync(needDelCotKeys);
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError(ex, "cleaning up dataset cache failed replaced by refresh operation");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception parks the pair for FallbackCotsAsync. That sweep marks the entry
                // Failed if needed and releases the lock again, retrying until it succeeds.
                _fallbackQueue.Enqueue((payload, responseDetail));
                _logger.LogError(ex,
                    "end task failed <TaskId: {tid}, CotKey: {cotKey}>, rollback monetDB",
                    payload.TaskId, payload.CotKey);
                // The found entry's MonetDB work is undone according to its current Operation,
                // which may not yet have been changed.
                if (cotEntryEnv != null)
                {
                    await MonetRollbackAsync(cotEntryEnv.Value);
                }
            }
            finally
            {
                // The lock is released on every path, success or not. Queued failures also release
                // it again from FallbackCotsAsync.
                ReleaseCot(payload.LockKey);
            }
        }

        /// <summary>
        /// 用于回滚 MonetDB
        /// </summary>
        /// <param name="cotEntry"></param>
        /// <returns></returns>
        private async Task MonetRollbackAsync(CotEntry cotEntry)
        {
            // Create and Overwrite tables are dropped entirely. AppendData keeps the table and
            // asks the manager to remove rows. That call receives RowCount, which on the failure
            // path still holds the count recorded before the append, because InsertedRows is never
            // added there.
            if (cotEntry.Operation == CotOperation.Create ||
                cotEntry.Operation == CotOperation.Overwrite)
            {
                // 完全回滚
                await DeleteMonetTableAsync(cotEntry.CotKey);
            }
            else if (cotEntry.Operation == CotOperation.AppendData)
            {
                // 追加的数据回滚
                try
                {
                    // Cot keys come from GenerateNewCotKey as 32-digit GUID strings, which
                    // Guid.TryParse accepts. Anything else is logged and skipped.
                    if (Guid.TryParse(cotEntry.CotKey, out var guid))
                    {
                        await _cotMgr.DeleteRows(guid, cotEntry.RowCount);
                    }
                    else
                    {
                        _logger.LogDebug("{cotKey} is not a valid CotKey", cotEntry.CotKey);
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged, so EndTaskAsync can still mark the entry Failed
                    // and release the lock.
                    _logger.LogWarning("delete monet rows {key} failed, reason: {reason}", cotEntry.CotKey, e.Message);
                }
            }
        }

        /// <summary>
        /// Drops the MonetDB table named by a cot key if it exists. It never throws: parse failures
        /// and manager errors are logged, so the batch and sweep callers keep going.
        /// </summary>
        private async Task DeleteMonetTableAsync(string cotKey)
        {
            try
            {
                if (Guid.TryParse(cotKey, out var guid))
                {
                    await _cotMgr.DeleteIfExists(guid);
                }
                else
                {
                    _logger.LogDebug("{cotKey} is not a valid CotKey", cotKey);
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning("delete monet table {cotKey} failed, reason: {reason}", cotKey, e.Message);
            }
        }

        #endregion

        #region Clean

        /// <summary>
        /// 新建 SearchEntry。
        /// </summary>
        private async Task<SearchEntryEnv> Add_SearchEntryAsync(IStorageSession writeSession,
            string datasetId, string runningCotKey, string tenantId, string tenantContextValue)
        {
            // The caller owns the session and the ApplyChangesAsync. CotKey is left null until a
            // successful EndTaskAsync assigns it.
            var searchEntry = new CotSearchEntry
            {
                DatasetId = datasetId,
                TenantId = tenantId,
                TenantContextValue = tenantContextValue,
                RunningCotKey = runningCotKey
            };
            return await writeSession.AddAsync(searchEntry);
        }

        /// <summary>
        /// 让 cotkey 无效。
        /// </summary>
        /// <param name="cotkeys"></param>
        /// <returns></returns>
        private async Task<bool> BatchCleanupCotEntriesAsync(HashSet<string> cotkeys)
        {
            // Deletes every CotEntry whose key is in the set in one change set. Errors are logged
            // and reported as false instead of being thrown.
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                try
                {
                    var entryIds = await session.Query<CotEntry>().Where(p => cotkeys.Contains(p.Value.CotKey))
                        .Select(p => p.Id).AsAsync(session).ToArrayAsync();
                    foreach (var id in entryIds)
                    {
                        await session.DeleteAsync<CotEntry>(id);
                    }
                    await session.ApplyChangesAsync();
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "[BatchCleanupCotEntries] failed to clean up cot entries");
                    return false;
                }
            }
        }

        /// <summary>
        /// Always returns true, because DeleteMonetTableAsync logs its own failures.
        /// </summary>
        private async Task<bool> BatchCleanupMonetDbTablesAsync(IEnumerable<string> cotKeys)
        {
            foreach (var key in cotKeys)
            {
                await DeleteMonetTableAsync(key);
            }
            
            return true;
        }

        /// <summary>
        /// Lists the tables of one schema on every MonetDB node and drops each table whose name is
        /// neither a CotKey nor a RunningCotKey of any search entry. Tables still being built are
        /// kept because their search entries name them as RunningCotKey.
        /// </summary>
        private async Task CleanupMonetDbTablesAsync()
        {
            try
            {
                // 获取数据库中所有的表名称
                var monetDatabases = await _monetDbClusterAdapter.GetAll();
                List<string> allMonetTables = new();

                //找到所有监控平台中配置的MonetDB数据库，看看里面是否有老化数据集文档缓存
                foreach (var monetDatabase in monetDatabases)
                {
                    using MonetConnection monetConn = new MonetConnection(monetDatabase.ConnectionString);
                    // Opened synchronously per node. The using declarations close the connection,
                    // command and reader at the end of each loop iteration.
                    monetConn.Open();
                    using DbCommand monetDbCmd = monetConn.CreateCommand();

                    //读取出指定MonetDb节点的所有表名称
                    monetDbCmd.CommandText = "select id from sys.schemas where name='cyravex';";
                    // ExecuteScalar gives null when the schema does not exist on that node, and
                    // the node is then skipped.
                    object schemaObj = monetDbCmd.ExecuteScalar();

                    if (schemaObj == null)
                    {
                        _logger.LogDebug("Schema 'cyravex' not found in the node {@nodeid}", monetDatabase.NodeId);
                        continue;
                    }

                    // The schema id is interpolated after conversion to a number taken from the
                    // previous query.
                    monetDbCmd.CommandText = $"select name from sys.tables where schema_id={Convert.ToInt64(schemaObj)};";
                    using DbDataReader monetReader = monetDbCmd.ExecuteReader();
                    List<string> monetTables = new List<string>();
                    while (monetReader.Read())
                    {
                        monetTables.Add(monetReader.GetValue(0).ToString());
                    }
                    allMonetTables.AddRange(monetTables);
                }

                using var session = _sessionFactory.OpenSession(Users.LocalAdmin);

                //从Monitor平台的游标表中获取Search和Running的CotKey
                var searchEntriesEnv = session.Query<CotSearchEntry>().Select(ent => new
                {
                    ent.Value.CotKey,
                    ent.Value.RunningCotKey
                }).AsAsync(session);
                // Both keys of every search entry are flattened into one list; null keys simply
                // match no table name.
                var searchEntriesInfo = (await searchEntriesEnv.ToListAsync()).SelectMany(tup => new string[] { tup.CotKey,tup.RunningCotKey}).ToList();

                //从MonetDB中清理当前游标中已废弃的Cotkey
                var oldMonetTablesKeys = allMonetTables.Except(searchEntriesInfo).ToList();
                // For example, tables {k1, k2, k3} with entries naming k1 as CotKey and k2 as
                // RunningCotKey leave only k3 to be dropped.
                foreach (var key in oldMonetTablesKeys)
                {
                    await DeleteMonetTableAsync(key);
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "[CleanupMonetDbTables] cleaning up monetdb tables failed");
            }
        }

        /// <summary>
        /// Removes the cached tables that no search entry reads or builds any more (replaced by a
        /// refresh whose cleanup did not finish): their entries and their MonetDB tables. Entries
        /// in the middle of an operation are left alone.
        /// </summary>
        private async Task CleanupOldCotkeysAsync()
        {
            try
            {
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    var usedKeys = (await session.Query<CotSearchEntry>()
                            .Select(p => new { p.Value.CotKey, p.Value.RunningCotKey })
                            .AsAsync(session).ToListAsync())
                        .SelectMany(p => new[] { p.CotKey, p.RunningCotKey })
                        .Where(k => !string.IsNullOrEmpty(k))
                        .ToHashSet();
                    // Only Standby entries are considered. Failed, Expired and in-progress entries
                    // are not removed by this sweep.
                    var standbyKeys = await session.Query<CotEntry>()
                        .Where(p => p.Value.Operation == CotOperation.Standby)
                        .Select(p => p.Value.CotKey)
                        .AsAsync(session).ToListAsync();
                    // For example, Standby keys {k1, k2} with search entries naming only k1 mark
                    // k2 for removal of both its entry and its table.
                    var oldKeys = standbyKeys.Where(k => !usedKeys.Contains(k)).ToHashSet();
                    if (oldKeys.Any())
                    {
                        _logger.LogDebug("Cleaning up {count} dataset cache no longer used...", oldKeys.Count);
                        await BatchCleanupCotEntriesAsync(oldKeys);
                        await BatchCleanupMonetDbTablesAsync(oldKeys);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Cleanup old cot keys failed");
            }
        }

        /// <summary>
        /// Drops the MonetDB tables of Expired entries but leaves the entries in place. The same
        /// keys are therefore visited again on every pass.
        /// </summary>
        private async Task CleanupExpiredCotsAsync()
        {
            try
            {
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    var expiredOps = session.Query<CotEntry>().Where(p => p.Value.Operation == CotOperation.Expired);
                    var toBeRemovedCotKeys = await expiredOps.Select(p => p.Value.CotKey).AsAsync(session).ToListAsync();
                    foreach (var key in toBeRemovedCotKeys)
                    {
                        await DeleteMonetTableAsync(key);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Cleanup expired cot failed");
            }
        }

        /// <summary>
        /// Finds nodes that still own in-progress cot entries or global locks without being
        /// accepted servers. A node seen on two consecutive passes has its entries marked Failed
        /// and its locks released.
        /// </summary>
        private async Task CheckCotEntryAndLockAsync()
        {
            try
            {
                var nullableNodeId = _clusterNodeManager.GetSelf()?.Uid;
                // Without its own node id this node cannot tell itself apart, so it checks
                // nothing.
                if (nullableNodeId == null) { return; }
                var scheduleMode = _configuration["ScheduleConfig:Mode"];
                // The role that counts as a living server is "schedule" when ScheduleConfig:Mode
                // is InProcess, compared case-insensitively, and "proxy" otherwise.
                var embeddedSchedule = !string.IsNullOrEmpty(scheduleMode) && scheduleMode.ToUpper() == "InProcess".ToUpper();
                var serverRole = embeddedSchedule ? "schedule" : "proxy";
                
                var servers = _clusterNodeManager.GetAllLivingNodes(p => p.Roles.Contains(serverRole));
                if (servers == null) { return; }

                HashSet<long> cotNodeIds;
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // Owners of entries in any state other than Standby, Failed or Expired,
                    // meaning work still in progress.
                    var allNodeIds = await session.Query<CotEntry>().Where(p =>
                            p.Value.Operation != CotOperation.Standby &&
                            p.Value.Operation != CotOperation.Failed &&
                            p.Value.Operation != CotOperation.Expired && p.Value.NodeId != null)
                        .Select(p => p.Value.NodeId).AsAsync(session).ToListAsync();
                    // The NodeId != null filter above makes Value safe here.
                    cotNodeIds = allNodeIds.Select(p => p.Value).ToHashSet();
                }
                // Node ids that currently hold any global lock.
                var globalLockIds = _globalLockService.GetAllNodeIds().ToHashSet();

                #region Remove invalid records

                // Forgets counts for nodes that no longer own such entries and are not living
                // servers, so the dictionaries do not grow with departed nodes.
                var needRemoveCotEntryNodeIds = _cotEntryFailure.Where(p =>
                    !cotNodeIds.Contains(p.Key) && !servers.Any(s => s.Uid == p.Key)).Select(p => p.Key).ToList();
                foreach (var nodeId in needRemoveCotEntryNodeIds)
                {
                    _cotEntryFailure.Remove(nodeId);
                }
                var needRemoveGlobalLocksNodeIds = _globalLockFailure.Where(p =>
                    !globalLockIds.Contains(p.Key) && !servers.Any(s => s.Uid == p.Key)).Select(p => p.Key).ToList();
                foreach (var nodeId in needRemoveGlobalLocksNodeIds)
                {
                    _globalLockFailure.Remove(nodeId);
                }

                #endregion

                // Collect failures
                if (_multipleServers)
                {
                    // Remove legal nodes first
                    foreach (var serverNode in servers)
                    {
                        // In multi-server mode every living server with the role is legal, so its
                        // counts are cleared before the others are counted.
                        _cotEntryFailure.Remove(serverNode.Uid);
                        _globalLockFailure.Remove(serverNode.Uid);
                    }

                    // Each pass adds one. For example, a vanished node 7 owning a Create entry has
                    // count 1 after the first pass and 2 after the next, which triggers the reset
                    // below, about a minute later.
                    foreach (var id in cotNodeIds.Where(p => !servers.Any(s => s.Uid == p)))
                    {
                        _cotEntryFailure.TryGetValue(id, out var count);
                        _cotEntryFailure[id] = count + 1;
                    }
                    foreach (var id in globalLockIds.Where(p => !servers.Any(s => s.Uid == p)))
                    {
                        _globalLockFailure.TryGetValue(id, out var count);
                        _globalLockFailure[id] = count + 1;
                    }
                }
                else
                {
                    // In single-server mode every node other than this one is treated as stale,
                    // whether or not it is alive.
                    var selfNodeId = nullableNodeId.Value;
                    _cotEntryFailure.Remove(selfNodeId);
                    _globalLockFailure.Remove(selfNodeId);

                    foreach (var id in cotNodeIds.Where(p => p != selfNodeId))
                    {
                        _cotEntryFailure.TryGetValue(id, out var count);
                        _cotEntryFailure[id] = count + 1;
                    }
                    
                    foreach (var id in globalLockIds.Where(p => p != selfNodeId))
                    {
                        _globalLockFailure.TryGetValue(id, out var count);
                        _globalLockFailure[id] = count + 1;
                    }
                }

                // Nodes seen in at least two consecutive passes. Their counts are removed before
                // the reset, so counting starts over if they reappear.
                var needResetCotEntryNodeIds = _cotEntryFailure.Where(p => p.Value > 1).Select(p => p.Key).ToArray();
                var locks = new List<(string category, string hash)>();
                try
                {
                    if (needResetCotEntryNodeIds.Any())
                    {
                        foreach (var nodeId in needResetCotEntryNodeIds)
                        {
                            _cotEntryFailure.Remove(nodeId);
                        }

                        using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                        {
                            // ToArray runs the query at once, so the entries can be updated within
                            // the same session.
                            var invalidCots = session.Query<CotEntry>().Where(p =>
                                    p.Value.Operation != CotOperation.Standby &&
                                    p.Value.Operation != CotOperation.Failed &&
                                    p.Value.Operation != CotOperation.Expired)
                                .Where(p => needResetCotEntryNodeIds.Contains(p.Value.NodeId.Value)).ToArray();
                            foreach (var cot in invalidCots)
                            {
                                // With several servers, a one-minute lock per cot key keeps two
                                // servers from resetting the same entry. An entry that another
                                // server is handling is skipped.
                                if (_multipleServers)
                                {
                                    if (!_globalLockService.Lock("InvalidCotEntry", cot.Value.CotKey, null, TimeSpan.FromMinutes(1)))
                                    {
                                        continue;
                                    }

                                    locks.Add(("InvalidCotEntry", cot.Value.CotKey));
                                }

                                // Uses the same Failed state, error code 10090 and message as the
                                // startup reset in ResetPendingOperationsAsync.
                                cot.Value.Operation = CotOperation.Failed;
                                cot.Value.LastErrorCode = 10090;
                                cot.Value.SetLastErrorData("Task aborted due to server shutdown.");
                                await session.UpdateAsync(cot);
                                _logger.LogDebug("cot entry {key} running on server: {nodeid} has been reset",
                                    cot.Value.CotKey, cot.Value.NodeId);
                            }

                            await session.ApplyChangesAsync();
                        }
                    }

                    // Lock-holding nodes seen in at least two consecutive passes.
                    var needRemoveGlobalLockNodeIds = _globalLockFailure.Where(p => p.Value > 1).Select(p => p.Key)
                        .ToArray();
                    if (needRemoveGlobalLockNodeIds.Any())
                    {
                        foreach (var nodeId in needRemoveGlobalLockNodeIds)
                        {
                            // The count is cleared even when the coordination lock below cannot be
                            // taken, so that node is counted afresh.
                            _globalLockFailure.Remove(nodeId);
                            if (_multipleServers)
                            {
                                if (!_globalLockService.Lock("InvalidGlobalLock", nodeId.ToString(), null, TimeSpan.FromMinutes(1)))
                                {
                                    continue;
                                }

                                locks.Add(("InvalidGlobalLock", nodeId.ToString()));
                            }
                            // Passes the node id to the lock service, whose node-id overload
                            // handles the locks recorded for that owner.
                            _globalLockService.Release(nodeId);
                            _logger.LogDebug("global lock on server: {nodeid} will be released", nodeId);
                        }
                    }
                }
                finally
                {
                    // The short coordination locks are released even when a reset step threw.
                    if (locks.Any())
                    {
                        foreach (var (category, hash) in locks)
                        {
                            _globalLockService.Release(category, hash);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Check CotEntry and Lock failed");
            }
        }

        /// <summary>
        /// Retries the bookkeeping of failed EndTaskAsync calls. It marks the entry Failed when
        /// CanWrite returns false, saves it, and releases the dataset lock.
        /// </summary>
        private async Task FallbackCotsAsync()
        {
            List<(CotWorkerPayloadDetail payload, CotWorkerResponseDetail responseDetail)> fails
                = new List<(CotWorkerPayloadDetail payload, CotWorkerResponseDetail responseDetail)>();
            // Items that fail again are collected and re-enqueued only after the drain. Enqueueing
            // them inside the loop would let TryDequeue return the same item forever in one pass.
            while (_fallbackQueue.TryDequeue(out var item))
            {
                var (payload, responseDetail) = item;
                try
                {
                    using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                    {
                        var cotEntryEnv = await session.Query<CotEntry>()
                            .Where(p => p.Value.CotKey == responseDetail.CotKey).AsAsync(session)
                            .FirstOrDefaultAsync();
                        if (cotEntryEnv != null && !cotEntryEnv.Value.CanWrite())
                        {
                            var cotEntry = cotEntryEnv.Value;
                            cotEntry.Operation = CotOperation.Failed;
                            cotEntry.LastErrorCode = 10090;
                            cotEntry.SetLastErrorData("Task failed due to not ending task successfully.");
                            await session.UpdateAsync(cotEntryEnv);
                            await session.ApplyChangesAsync();
                            _logger.LogDebug(
                                "Successfully fallback the state of CotEntry <TaskId: {tid}, CotKey: {cotKey}>",
                                payload.TaskId, payload.CotKey);
                        }
                    }

                    // Released even when no entry matched, so a lost entry cannot keep the dataset
                    // locked.
                    ReleaseCot(payload.LockKey);
                }
                catch (Exception e)
                {
                    _logger.LogWarning(e, "Fallback CotEntry and Lock failed");
                    fails.Add((payload, responseDetail));
                }
            }

            foreach (var item in fails)
            {
                _fallbackQueue.Enqueue(item);
            }
        }

        #endregion

        #region EntryClasses

        /// <summary>
        /// For example, "ds1" with null gives "ds1_", and "ds1" with "org=A;role=" gives
        /// "ds1_org=A;role=".
        /// </summary>
        private static string GenerateLockKey(string datasetId, string tenantContextValue)
        {
            return datasetId + '_' + tenantContextValue;
        }

        /// <summary>
        /// Packs everything the worker needs for one run: where to write, whether to append, from
        /// which criteria, and with which tenant properties and sort columns.
        /// </summary>
        private static CotWorkerPayloadDetail NewSucceedPayload(string lockKey, string cotKey, string previousIUCriteria,
            string tenantContextValue, long rowCount, bool appendData, TenantBizModel tenant,
            string[] requiredTenantProperties, bool addSortColumns)
        {
            return new CotWorkerPayloadDetail
            {
                LockKey = lockKey,
                CotKey = cotKey,
                Succeeded = true,
                Tenant = tenant,
                PreviousIUCriteria = previousIUCriteria,
                RowCount = rowCount,
                AppendData = appendData,
                TenantContextValue = tenantContextValue,
                RequiredTenantProperties = requiredTenantProperties,
                AddSortColumns = addSortColumns
            };
        }

        /// <summary>
        /// Format "n" yields 32 hex digits without hyphens. The value doubles as the MonetDB table
        /// name and is parsed back with Guid.TryParse before tables or rows are deleted.
        /// </summary>
        private static string GenerateNewCotKey()
        {
            return Guid.NewGuid().ToString("n");
        }

        private static CotWorkerPayloadDetail NewFailedPayload(FailReason failReason, object failContext = null)
        {
            return new CotWorkerPayloadDetail
            {
                Succeeded = false,
                FailReason = failReason,
                FailContext = failContext,
            };
        }

        /// <summary>
        /// Succeeded is false, so callers that check only Succeeded treat it like a failure.
        /// BeginTaskAsync, for example, releases the lock for it.
        /// </summary>
        private static CotWorkerPayloadDetail NewNoNeedPayload()
        {
            return new CotWorkerPayloadDetail
            {
                Succeeded = false,
                // do not update.
                NoNeed = true,
            };
        }

        /// <summary>
        /// A missing maxExecLimit reads as 0, giving TimeSpan.Zero.
        /// </summary>
        private TimeSpan GetExecuteLimit()
        {
            // Server 端等待时间的默认值
            return TimeSpan.FromSeconds(_configuration.GetSection(ConfigPath).GetValue<int>("maxExecLimit"));
        }

        /// <summary>
        /// Records this node's Uid as the lock owner, which is what CheckCotEntryAndLockAsync uses
        /// to attribute locks to nodes. The configured limit is passed for two of the timing
        /// arguments.
        /// </summary>
        private Task<bool> LockCotAsync(string lockHash, CancellationToken token)
        {
            var localLimit = GetExecuteLimit();
            return _globalLockService.LockAsync(LockCategory, lockHash, _clusterNodeManager.GetSelf()?.Uid,
                localLimit, TimeSpan.FromSeconds(1), localLimit, token);
        }

        /// <summary>
        /// Called with keys from GenerateLockKey, always in the LockCategory category.
        /// </summary>
        private bool ReleaseCot(string cotKey)
        {
            return _globalLockService.Release(LockCategory, cotKey);
        }

        #endregion

        #region Update_SearchEntry_CotEntry

        // 更新 CotKey，因为本质上是更新 CotKey与 MonetTable的绑定关系。
        private async Task<CotWorkerPayloadDetail> Update_CotEntry_NonMultiTenantAsync(
            Dataset datasetExt, SearchEntryEnv searchEntryEnv, bool forceOverwriteForIncrementalUpdate, string lockKey)
        {
            // 获取对应的CotKey的状态
            var searchEntry = searchEntryEnv.Value;
            CotEntryEnv cotEntryEnv;
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                // Looked up by RunningCotKey, the key last built or being built, rather than by
                // the readable CotKey.
                cotEntryEnv = await session.Query<CotEntry>().Where(c => c.Value.CotKey == searchEntry.RunningCotKey).AsAsync(session).FirstOrDefaultAsync();
            }
            if (cotEntryEnv is null)
            {
                // A search entry without its CotEntry cannot be refreshed. The caller releases the
                // lock.
                return NewFailedPayload(FailReason.MissingCotEntry);
            }

            if (!IsCotEntryReadyForTask(cotEntryEnv.Value))
            {
                return NewFailedPayload(FailReason.UnableToWriteCotEntry, new
                {
                    operation = cotEntryEnv.Value.Operation
                });
            }

            var now = DateTimeOffset.UtcNow;
            // For example, a dataset that supports incremental update with an entry that has
            // CanAppend set and is not Expired appends, unless an overwrite is forced.
            var supportIncreUpdate = datasetExt.SupportIncreUpdate && cotEntryEnv.Value.CanAppend && cotEntryEnv.Value.Operation != CotOperation.Expired;
            supportIncreUpdate = supportIncreUpdate && !forceOverwriteForIncrementalUpdate;

            // 1. create the overwrite task
            // 2. update the CotEntry Info
            // 3. send the payload.
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var operation = forceOverwriteForIncrementalUpdate
                    ? CotOperation.Overwrite
                    : supportIncreUpdate ? CotOperation.AppendData : CotOperation.Overwrite;

                // A rebuild writes into a new key, so the table behind the readable CotKey stays
                // intact until EndTaskAsync repoints the search entry. The old key is then cleaned
                // up.
                if (operation == CotOperation.Overwrite)
                {
                    try
                    {
                        var newCotkey = GenerateNewCotKey();
                        cotEntryEnv = await session.AddAsync(new CotEntry
                        {
                            CotKey = newCotkey,
                            CotCreatedAt = now,
                            LastUpdated = now,
                            Operation = CotOperation.Overwrite,
                            PreviousIUCriteria = null,
                            RowCount = 0,
                            RowVersion = now.Ticks,
                            CanAppend = false,
                            HasSortColumns = _addSortColumns,
                            NodeId = _clusterNodeManager.GetSelf()?.Uid
                        });
                        await session.AddAsync(new CotUseRecord
                        {
                            CotKey = newCotkey
                        });
                        // Only RunningCotKey moves here; CotKey still names the readable table.
                        searchEntryEnv.Value.RunningCotKey = newCotkey;
                        await session.UpdateAsync(searchEntryEnv);
                        await session.ApplyChangesAsync();
                    }
                    catch (Exception e)
                    {
                        return NewFailedPayload(FailReason.Exception, new {exception = e});
                    }
                }
                else
                {
                    // An append reuses the existing entry and table and stamps this node as the
                    // one working on it.
                    cotEntryEnv.Value.Operation = operation;
                    cotEntryEnv.Value.NodeId = _clusterNodeManager.GetSelf()?.Uid;
                    try
                    {
                        await session.UpdateAsync(cotEntryEnv);
                        await session.ApplyChangesAsync();
                    }
                    catch (Exception e)
                    {
                        return NewFailedPayload(FailReason.Exception, new {exception = e});
                    }
                }
            }

            // An append must match the existing table, so it keeps that entry's HasSortColumns. A
            // rebuild follows the configuration.
            bool enableSortColumns = supportIncreUpdate
                ? cotEntryEnv.Value.HasSortColumns.GetValueOrDefault(false)
                : _addSortColumns;
            // The payload's CotKey is the new key for a rebuild and the existing key for an
            // append. The context value is null for non-multi-tenant datasets.
            var payload = NewSucceedPayload(lockKey, cotEntryEnv.Value.CotKey, cotEntryEnv.Value.PreviousIUCriteria,
                null, cotEntryEnv.Value.RowCount, supportIncreUpdate, null,
                datasetExt.TenantContextProperties?.Split(";"), enableSortColumns);
            payload.AddSearchEntry(new[] { searchEntryEnv });
            payload.SetDatasetSupportAppendData(datasetExt.SupportIncreUpdate);
            if (supportIncreUpdate)
            {
                // An append needs the existing column layout.
                payload.ColumnDescription = cotEntryEnv.Value.GetColumns();
            }
            return payload;
        }
    
        private async Task ResetPendingOperationsAsync()
        {
            // With several servers, in-progress entries may belong to tasks still running
            // elsewhere. Those are left for CheckCotEntryAndLockAsync.
            if (_multipleServers == true)
            {
                return;
            }

            try
            {
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // On a single server at startup, any entry not in Standby, Failed or Expired
                    // belongs to a task cut off by the shutdown.
                    var cotsCommand = session.Query<CotEntry>().Where(c => c.Value.Operation != CotOperation.Standby && c.Value.Operation != CotOperation.Failed && c.Value.Operation != CotOperation.Expired);
                    var cots = await cotsCommand.AsAsync(session).ToListAsync();
                    if (cots.Any())
                    {
                        foreach (var cot in cots)
                        {
                            cot.Value.Operation = CotOperation.Failed;
                            cot.Value.LastErrorCode = 10090;
                            cot.Value.SetLastErrorData("Task aborted due to server shutdown.");
                            await session.UpdateAsync(cot);
                        }
                        await session.ApplyChangesAsync();
                        _logger.LogDebug("{count} pending cot operations reset.", cots.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to reset pending cot operations.");
            }
        }

        private async Task ReleaseGlobalOperationLocksAsync()
        {
            // Do not release global locks that might be being used by other nodes, when multiple servers.
            if (_multipleServers == true)
            {
                return;
            }

            // Deletes the stored lock documents directly through storage instead of the lock
            // service. Unlike ResetPendingOperationsAsync, errors are not caught here, so they
            // propagate out of Initialize.
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var locksCommand = session.Query<GlobalLock>().Where(lck => lck.Value.Category == LockCategory);
                var lockIdList = await locksCommand.Select(lck => lck.Id).AsAsync(session).ToListAsync();
                if (lockIdList.Any())
                {
                    foreach (var lockId in lockIdList)
                    {
                        await session.DeleteAsync<GlobalLock>(lockId);
                    }
                    await session.ApplyChangesAsync();
                    _logger.LogDebug("{count} pending cot operation locks released.", lockIdList.Count);
                }
            }
        }

        /// <summary>
        /// Deletes the search entries of tenants that no longer exist. Entries with a null or empty
        /// TenantId, which belong to non-multi-tenant datasets, are kept.
        /// </summary>
        private async Task RemoveInvalidSearchEntriesAsync()
        {
            var validTenants = await _tenantService.GetTenantsAsync();
            var validTenantIds = validTenants.Select(t => t.Id).Distinct().ToList();
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var searchEntriesToDelete = await session.Query<CotSearchEntry>()
                    .Where(e => !string.IsNullOrEmpty(e.Value.TenantId) && !validTenantIds.Contains(e.Value.TenantId))
                    .Select(e => e.Id).AsAsync(session).ToListAsync();
                if (searchEntriesToDelete.Any())
                {
                    foreach (var entryId in searchEntriesToDelete)
                    {
                        await session.DeleteAsync<CotSearchEntry>(entryId);
                    }
                    await session.ApplyChangesAsync();
                    _logger.LogDebug("Purged {count} COT search entries on inexistent organizations.", searchEntriesToDelete.Count);
                }
            }
        }

        private async Task<CotWorkerPayloadDetail> Upsert_SearchEntry_Upsert_CotEntry_MultiTenantAsync(
            string datasetId, Dataset datasetExt, SearchEntryOperationGuide guide, bool forceOverwriteForIncrementalUpdate)
        {
            // supportsIncreUpdate starts true and is cleared only by AttachToExistSearchEntry.
            // When false, the result is a NoNeed payload, because that path needs no worker run.
            SearchEntryEnv needUpdateSearchEntry = null;
            CotEntryEnv cotEntryEnv = null;
            var now = DateTimeOffset.UtcNow;
            List<SearchEntryEnv> searchEntries = new();
            string newContextValue = guide.NewContextValue;
            bool supportsIncreUpdate = true;
            try
            {
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // The new entry copies the found entry's keys and CanRead, so this tenant can
                    // read the shared cache at once.
                    if (guide.SuggestedOperation == SearchEntryOperation.AttachToExistSearchEntry)
                    {
                        // 已经存在匹配CotKey的 SearchEntry，设置当前租户，即只更新 SearchEntry，而不更新 CotEntry
                        supportsIncreUpdate = false;
                        await session.AddAsync(new CotSearchEntry
                        {
                            DatasetId = datasetId,
                            TenantId = guide.NewTenant.Id,
                            TenantContextValue = newContextValue,
                            CotKey = guide.EntryEnv.Value.CotKey,
                            RunningCotKey = guide.EntryEnv.Value.RunningCotKey,
                            CanRead = guide.EntryEnv.Value.CanRead
                        });
                        if (guide.CotEntryOperationGuide.Exists)
                        {
                            cotEntryEnv = guide.CotEntryOperationGuide.EntryEnv;
                        }
                    } 
                    else if (guide.SuggestedOperation == SearchEntryOperation.CreateMissingSearchEntry)
                    {
                        // 创建新的SearchEntry，并attachCotEntry（存在的情况下）
                        var searchEntryEnv = await Add_SearchEntryAsync(session,
                            datasetId, guide.NewCotKey, guide.NewTenant.Id, guide.NewContextValue);
                        // The new entry's RunningCotKey is NewCotKey, and it is carried in the
                        // payload so EndTaskAsync sets its CotKey on success.
                        searchEntries.Add(searchEntryEnv);
                        if (guide.CotEntryOperationGuide.Exists)
                        {
                            cotEntryEnv = guide.CotEntryOperationGuide.EntryEnv;
                        }
                    }
                    else if (guide.SuggestedOperation == SearchEntryOperation.UpdateSearchEntry_AddCotEntry)
                    {
                        // 更新SearchEntry为新的CotKey，并添加CotEntry（不存在的情况下）
                        needUpdateSearchEntry = guide.EntryEnv;
                        // The tenant's existing entry. EndTaskAsync repoints it through the
                        // payload's NeedUpdateSearchEntry.
                        if (guide.CotEntryOperationGuide.Exists)
                        {
                            cotEntryEnv = guide.CotEntryOperationGuide.EntryEnv;
                        }
                    }
                    else if (guide.SuggestedOperation == SearchEntryOperation.UpdateCotEntry)
                    {
                        // 更新CotEntry
                        if (guide.CotEntryOperationGuide.Exists)
                        {
                            cotEntryEnv = guide.CotEntryOperationGuide.EntryEnv;
                        }
                    }

                    // Every guide without an existing entry lands here and gets a Create-state
                    // entry for NewCotKey, with its CotUseRecord in the same change set.
                    if (cotEntryEnv == null)
                    {
                        cotEntryEnv = await session.AddAsync(new CotEntry
                        {
                            CotKey = guide.NewCotKey,
                            CotCreatedAt = now,
                            LastUpdated = now,
                            Operation = CotOperation.Create,
                            PreviousIUCriteria = null,
                            RowCount = 0,
                            RowVersion = now.Ticks,
                            CanAppend = false,
                            HasSortColumns = _addSortColumns,
                            NodeId = _clusterNodeManager.GetSelf()?.Uid
                        });
                        //同步创建CotKey的引用计数
                        await session.AddAsync(new CotUseRecord()
                        {
                            CotKey = guide.NewCotKey
                        });

                        // The context-matching entries now show the key being built. For example,
                        // entries with RunningCotKey k1 move to k2, and entries already on k2 are
                        // left alone.
                        foreach (var related in guide.RelatedCotSearchEntries)
                        {
                            if (related.Value.RunningCotKey != guide.NewCotKey)
                            {
                                // update running cot key
                                related.Value.RunningCotKey = guide.NewCotKey;
                                await session.UpdateAsync(related);
                            }
                        }

                        // The tenant's own entry is moved too, unless it was already among the
                        // related entries handled just above.
                        if (needUpdateSearchEntry != null && !guide.RelatedCotSearchEntries.Any(r => r.Id == needUpdateSearchEntry.Id))
                        {
                            if (needUpdateSearchEntry.Value.RunningCotKey != guide.NewCotKey)
                            {
                                // update running cot key
                                needUpdateSearchEntry.Value.RunningCotKey = guide.NewCotKey;
                                await session.UpdateAsync(needUpdateSearchEntry);
                            }
                        }
                    }
                    else if (supportsIncreUpdate)
                    {
                        // An existing entry must be writable before its Operation changes.
                        // Otherwise the failed payload makes BeginTaskAsync release the lock.
                        if (!IsCotEntryReadyForTask(cotEntryEnv.Value))
                        {
                            return NewFailedPayload(FailReason.UnableToWriteCotEntry, new
                            {
                                operation = cotEntryEnv.Value.Operation
                            });
                        }
                        // A forced overwrite reuses this entry's key and table, unlike the
                        // non-multi-tenant path, which creates a new key for a rebuild.
                        if (forceOverwriteForIncrementalUpdate)
                        {
                            cotEntryEnv.Value.Operation = CotOperation.Overwrite;
                        } 
                        else
                        {
                            // Appends only when the dataset supports it and the entry allows it.
                            // Otherwise it overwrites.
                            cotEntryEnv.Value.Operation = datasetExt.SupportIncreUpdate && cotEntryEnv.Value.CanAppend
                                ? CotOperation.AppendData
                                : CotOperation.Overwrite;    
                        }
                        cotEntryEnv.Value.NodeId = _clusterNodeManager.GetSelf()?.Uid;
                        await session.UpdateAsync(cotEntryEnv);
                    }

                    // The new or updated entries, use record and search entries are all saved
                    // together.
                    await session.ApplyChangesAsync();
                }
            }
            catch (Exception exception)
            {
                return NewFailedPayload(FailReason.Exception, new { exception });
            }

            if (supportsIncreUpdate)
            {
                // Decided from the Operation just set. A newly created entry is in Create, so it
                // gets a full build.
                var appendData = cotEntryEnv.Value.Operation == CotOperation.AppendData;
                bool enableSortColumns = appendData
                    ? cotEntryEnv.Value.HasSortColumns.GetValueOrDefault(false)
                    : _addSortColumns;
                // The lock key recomputed from the guide's context value equals the one
                // BeginTaskAsync locked.
                var payload = NewSucceedPayload(GenerateLockKey(datasetId, newContextValue), cotEntryEnv.Value.CotKey,
                    cotEntryEnv.Value.PreviousIUCriteria, newContextValue,
                    cotEntryEnv.Value.RowCount, appendData, guide.NewTenant,
                    datasetExt.TenantContextProperties?.Split(";"),
                    enableSortColumns);
                if (appendData)
                {
                    payload.ColumnDescription = cotEntryEnv.Value.GetColumns();
                }
                payload.NeedUpdateSearchEntry = needUpdateSearchEntry;
                // The payload carries the new entry and the related entries, with duplicates by
                // document Id removed.
                payload.AddSearchEntry(searchEntries.Concat(guide.RelatedCotSearchEntries).Distinct(new CotSearchEntryComparer()));
                payload.SetDatasetSupportAppendData(datasetExt.SupportIncreUpdate);
                return payload;
            }
            else
            {
                // The attach path needs no worker. The lock key is still set on the NoNeed
                // payload, and BeginTaskAsync releases that lock because Succeeded is false.
                var payload = NewNoNeedPayload();
                payload.LockKey = GenerateLockKey(datasetId, newContextValue);
                return payload;
            }
        }

        /// <summary>
        /// The result of DetectSearchEntriesForMultiTenantsAsync: the suggested step plus the
        /// tenant, context value, key and entries that the upsert needs to carry it out.
        /// </summary>
        private class SearchEntryOperationGuide
        {
            /// <summary>
            /// The search entries sharing the tenant's context value. Every guide carries them,
            /// whatever the suggested step.
            /// </summary>
            public IList<SearchEntryEnv> RelatedCotSearchEntries { get; } = new List<SearchEntryEnv>();
            public CotEntryOperationGuide CotEntryOperationGuide { get; set; }
            /// <summary>
            /// The search entry the step works on: the matched entry for an attach, the tenant's
            /// own entry for UpdateSearchEntry_AddCotEntry, and otherwise null or unused.
            /// </summary>
            public SearchEntryEnv EntryEnv { get; set; }

            public string NewContextValue { get; set; }
            public string NewCotKey { get; set; }
            public TenantBizModel NewTenant { get; set; }
            public SearchEntryOperation SuggestedOperation { get; set; }
        }

        /// <summary>
        /// Tells the upsert whether an existing CotEntry should be reused. When Exists is false, a
        /// new one is created under NewCotKey.
        /// </summary>
        private class CotEntryOperationGuide
        {
            public bool Exists { get; set; }
            public CotEntryEnv EntryEnv { get; set; }
        }

        /// <summary>
        /// Compares search entries by document Id with ordinal string comparison; used to remove
        /// duplicate entries from the payload.
        /// </summary>
        private class CotSearchEntryComparer : IEqualityComparer<SearchEntryEnv>
        {
            public bool Equals(SearchEntryEnv x, SearchEntryEnv y)
            {
                return StringComparer.Ordinal.Equals(x?.Id, y?.Id);
            }

            public int GetHashCode(SearchEntryEnv obj)
            {
                return (obj?.Id).GetHashCode();
            }
        }

        private class CotEntryComparer : IEqualityComparer<CotEntryEnv>
        {
            public bool Equals(CotEntryEnv x, CotEntryEnv y)
            {
                return StringComparer.Ordinal.Equals(x?.Id, y?.Id);
            }

            public int GetHashCode(CotEntryEnv obj)
            {
                return (obj?.Id).GetHashCode();
            }
        }

        private class CotEntryEnvEqualityComparer : IEqualityComparer<CotEntryEnv>
        {
            public bool Equals(CotEntryEnv x, CotEntryEnv y)
            {
                return x.Id == y.Id;
            }

            public int GetHashCode(CotEntryEnv obj)
            {
                return obj.Id.GetHashCode();
            }
        }

        /// <summary>
        /// BeginTaskAsync switches on these values, and the upsert branches on the ones that need
        /// writes.
        /// </summary>
        private enum SearchEntryOperation
        {
            LockFail = 0,
            ImmediatelyFail,
            CreateMissingSearchEntry,
            AttachToExistSearchEntry,
            UpdateCotEntry,
            UpdateSearchEntry_AddCotEntry,
            NoNeedUpdate
        }

        #endregion
    }
}
