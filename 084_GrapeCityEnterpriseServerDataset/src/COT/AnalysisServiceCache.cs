/*
 * Caches dataset documents, dataset context properties and query results in one size-limited
 * MemoryCache. Each GetOrAdd method returns the cached value. On a miss it runs the caller's
 * factory and stores the result with a size. When DashboardQueryCache:Enabled is false, the
 * factory runs on every call and nothing is stored. Query-result keys are also indexed per dataset
 * id under a lock. A DatasetRefreshed notification with CacheDataChanged set can then remove that
 * dataset's document, its context properties and every indexed query result together.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    /// <summary>
    /// Cached resources.
    /// </summary>
    internal struct DatasetModelCacheKey
    {
       /// <summary>
       /// Default struct equality compares this one string, so two keys made from the same dataset
       /// id address the same cached DataSetDocument.
       /// </summary>
       public string DatasetId { get;}
       public DatasetModelCacheKey(string datasetId) => DatasetId = datasetId;
    };

    /// <summary>
    /// Key for one cached query result. Default struct equality compares all six strings, both in
    /// the MemoryCache and in the per-dataset HashSet index. A result is shared only when the
    /// dataset, cot id, query digest, extension digest and both serialized context value lists all
    /// match.
    /// </summary>
    internal struct DbdQueryResultCacheKey
    {
        public string DatasetId { get; }
        public string CotId { get; }
        public string QueryHash { get; }
        public string ExtensionHash { get; }
        public string UserContextValues { get; }
        public string OrganizationContextValues { get; }
        /// <summary>
        /// Both digests are computed once, here. queryModel must not be null because its Pivots
        /// property is read without a check, while extensionInfo and both arrays may be null.
        /// </summary>
        public DbdQueryResultCacheKey(string datasetId, string cotId, AggregationModel queryModel, ExtensionInfo extensionInfo, string[] userContextValues, string[] organizationContextValue)
        {
            DatasetId = datasetId;
            CotId = cotId;
            QueryHash = ComputeQueryModelHash(queryModel);
            ExtensionHash = ComputeExtensionHash(extensionInfo);
            // A null array and an empty array both serialize to the same empty list. Values are
            // serialized as a JSON array, so ["a,b"] and ["a","b"] give different keys.
            UserContextValues = JsonConvert.SerializeObject(userContextValues ?? new string[] { });
            OrganizationContextValues = JsonConvert.SerializeObject(organizationContextValue ?? new string[] { });
        }
        /// <summary>
        /// Hashes the UTF-8 bytes of the info's JSON, so two infos that serialize to the same JSON
        /// give the same key; a null info skips hashing.
        /// </summary>
        private static string ComputeExtensionHash(ExtensionInfo extensionInfo)
        {
            if (extensionInfo == null)
            {
                return "";
            }
            using MD5 md5 = MD5.Create();
            var extensionInfoToByteArray = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(extensionInfo));
            // The 16 digest bytes are encoded as Base64 text. This string is only compared for
            // equality within this cache.
            return System.Convert.ToBase64String(md5.ComputeHash(extensionInfoToByteArray));
        }

        /// <summary>
        /// Returns a Base64 MD5 digest of the model's JSON taken with every pivot and table Id set
        /// to null, so models that differ only in those ids map to one cached result. The ids are
        /// removed from the caller's model for the serialization and written back before returning.
        /// </summary>
        private static string ComputeQueryModelHash(AggregationModel queryModel)
        {
            //Init pivot and raw models ids
            var modelIds = new List<string>();
            if (queryModel.Pivots != null)
            {
                foreach (var pivot in queryModel.Pivots)
                {
                    modelIds.Add(pivot.Id);
                    pivot.Id = null;
                }
            }

            if (queryModel.Tables != null)
            {
                foreach (var table in queryModel.Tables)
                {
                    modelIds.Add(table.Id);
                    table.Id = null;
                }
            }
            string fingerprint;
            using (MD5 md5 = MD5.Create())
            {
                var byteArray = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(queryModel));
                fingerprint = System.Convert.ToBase64String(md5.ComputeHash(byteArray));
            }
            // Ids go back in the order they were taken out, pivots then tables: with pivot ids p1,
            // p2 and table id t1, modelIds is [p1, p2, t1], and idx gives 0 and 1 to the pivots
            // and 2 to the table.
            var idx = 0;
            //Resotre ids.
            if (queryModel.Pivots != null)
            {
                foreach (var pivot in queryModel.Pivots)
                {
                    pivot.Id = modelIds[idx++];
                }
            }
            if (queryModel.Tables != null)
            {
                foreach (var table in queryModel.Tables)
                {
                    table.Id = modelIds[idx++];
                }
            }

            return fingerprint;
        }

    }

    /// <summary>
    /// A separate struct type from DatasetModelCacheKey, so the same dataset id still yields two
    /// distinct cache entries.
    /// </summary>
    internal struct DatasetContextPropertiesCacheKey
    {
        public string DatasetId { get; }
        public DatasetContextPropertiesCacheKey(string datasetId) => DatasetId = datasetId;

    }

    internal sealed class AnalysisServiceCache : IAnalysisServiceCache
    {
        /// <summary>
        /// Stays null when the cache is disabled; each public GetOrAdd method returns early on
        /// !_enabled before touching it.
        /// </summary>
        private readonly IMemoryCache _cache;
        //Map dataset id to a list of cached query results.
        private readonly Dictionary<string, HashSet<DbdQueryResultCacheKey>> _dstToQueryKeyDict = new Dictionary<string, HashSet<DbdQueryResultCacheKey>>();
        /// <summary>
        /// Guards _dstToQueryKeyDict; OnNotify also holds it while removing cache entries, so
        /// indexing a new query key and clearing a dataset never interleave.
        /// </summary>
        private readonly object _dictLock = new object();
        private readonly ILogger _logger;
        private readonly PostEvictionCallbackRegistration _onDatasetModelEvicted;
        private readonly PostEvictionCallbackRegistration _onDatasetContextPropertiesEvicted;
        private readonly PostEvictionCallbackRegistration _onQueryResultEvicted;
        private readonly bool _enabled = true;

        public AnalysisServiceCache(INotifyCenter notify, IConfiguration configuration, ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<AnalysisServiceCache>();
            // A missing setting means enabled; bool.Parse accepts only true or false text, in any
            // case, and throws on anything else.
            _enabled = bool.Parse(configuration["DashboardQueryCache:Enabled"] ?? bool.TrueString);
            if (_enabled)
            {
                // Configured in megabytes and multiplied by 1024 * 1024 for SizeLimit: the default
                // 300 gives 314572800.
                var sizeLimit = int.Parse(configuration["DashboardQueryCache:SizeLimitInMb"] ?? "300");
                _logger.LogInformation("AnalysisServiceCache is {@enabled} with SizeLimitInMb set to {@sizelimit} Mb.", "enabled", sizeLimit);
                var cacheOptions = new MemoryCacheOptions
                {
                    SizeLimit = sizeLimit * 1024 * 1024
                };
                // With SizeLimit set, MemoryCache refuses entries that have no Size, which is why
                // each factory below assigns entry.Size.
                _cache = new MemoryCache(cacheOptions);
                _onDatasetModelEvicted = new PostEvictionCallbackRegistration
                {
                    EvictionCallback = OnDatasetModelEvicted,
                    State = null
                };
                _onDatasetContextPropertiesEvicted = new PostEvictionCallbackRegistration
                {
                    EvictionCallback = OnDatasetContextPropertiesEvicted,
                    State = null
                };
                _onQueryResultEvicted = new PostEvictionCallbackRegistration
                {
                    EvictionCallback = OnQueryResultEvicted,
                    State = null
                };
                notify.Subscribe("DatasetRefreshed", OnNotify);
            }
        }

        void OnDatasetModelEvicted(object key, object value, EvictionReason reason, object state)
        {
            var datasetId = key is DatasetModelCacheKey k ? k.DatasetId : "UNKNOWN";
            _logger.LogDebug($"Removed DatasetDocument cache for dataset {datasetId}. Reason = {reason}.");
        }

        void OnDatasetContextPropertiesEvicted(object key, object value, EvictionReason reason, object state)
        {
            var datasetId = key is DatasetContextPropertiesCacheKey k ? k.DatasetId : "UNKNOWN";
            _logger.LogDebug($"Removed DatasetContextProperties cache for dataset {datasetId}. Reason = {reason}.");
        }

        /// <summary>
        /// Eviction only logs. An evicted query key stays in _dstToQueryKeyDict until its dataset's
        /// next refresh, and removing a key that is no longer cached does nothing.
        /// </summary>
        void OnQueryResultEvicted(object key, object value, EvictionReason reason, object state)
        {
            var datasetId = key is DbdQueryResultCacheKey k ? k.DatasetId : "UNKNOWN";
            _logger.LogDebug($"Removed a DashboardQueryResult cache for dataset {datasetId}. Reason = {reason}.");
        }
        
        /// <summary>
        /// On a miss, add runs within this call and its dst is cached with size as the entry size;
        /// when disabled, add runs on every call and nothing is stored.
        /// </summary>
        public DataSetDocument GetOrAddDataset(DatasetModelCacheKey key, System.Func<(DataSetDocument dst, long size)> add)
        {
            if (!_enabled)
            {
                return add().dst;
            }
            bool isNew = false;
            var result = _cache.GetOrCreate(key, entry =>
            {
                isNew = true;
                entry.PostEvictionCallbacks.Add(_onDatasetModelEvicted);
                var t = add();
                entry.Size = t.size;
                return t.dst;
            });
            if (isNew)
            {
                _logger.LogDebug($"Adding DatasetDocument cache for dataset {key.DatasetId}.");
            }
            else
            {
                _logger.LogDebug($"Loaded DatasetDocument cache for dataset {key.DatasetId}.");
            }
            return result;
        }

        /// <summary>
        /// Works like GetOrAddDataset, except that on a miss the key is also added to the set of
        /// query keys indexed under its dataset id, which OnNotify uses to find every result of a
        /// refreshed dataset.
        /// </summary>
        public IReadOnlyList<SourceTable> GetOrAddQueryResult(DbdQueryResultCacheKey key, System.Func<(IReadOnlyList<SourceTable>, long)> add)
        {
            if (!_enabled)
            {
                return add().Item1;
            }
            bool isNew = false;
            HashSet<DbdQueryResultCacheKey> indexedKeys = null;
            var result = _cache.GetOrCreate(key, entry =>
            {
                isNew = true;
                entry.PostEvictionCallbacks.Add(_onQueryResultEvicted);
                // The key is indexed before add() runs; if a refresh replaces the index during the
                // query, the stored entry is removed again after GetOrCreate returns.
                lock (_dictLock)
                {
                    if (_dstToQueryKeyDict.TryGetValue(key.DatasetId, out var queryKeys))
                    {
                        queryKeys.Add(key);
                    }
                    else
                    {
                        queryKeys = new HashSet<DbdQueryResultCacheKey> { key };
                        _dstToQueryKeyDict[key.DatasetId] = queryKeys;
                    }
                    indexedKeys = queryKeys;
                }

                var t = add();
                entry.Size = t.Item2;
                return t.Item1;
            });
            if (isNew)
            {
                lock (_dictLock)
                {
                    // The entry becomes visible only when the factory returns, so OnNotify's
                    // removals during add() cannot reach it. If the dataset's set is gone or is a
                    // different object, a refresh came after indexing. The new entry, which may
                    // hold pre-refresh data, is then evicted, though this caller still gets it.
                    if (!_dstToQueryKeyDict.TryGetValue(key.DatasetId, out var currentKeys) || !ReferenceEquals(currentKeys, indexedKeys))
                    {
                        _cache.Remove(key);
                    }
                }
                _logger.LogDebug($"Adding DashboardQueryResult cache for dataset {key.DatasetId}.");
            }
            else
            {
                _logger.LogDebug($"Loaded DashboardQueryResult cache for dataset {key.DatasetId}.");
            }
            return result;
        }
        public DatasetContextProperties GetOrAddDatasetContextProperties(DatasetContextPropertiesCacheKey key, System.Func<DatasetContextProperties> add)
        {
            if (!_enabled)
            {
                return add();
            }
            bool isNew = false;
            var result = _cache.GetOrCreate(key, entry =>
            {
                isNew = true;
                entry.PostEvictionCallbacks.Add(_onDatasetContextPropertiesEvicted);
                var t = add();
                // Size is the total length of the strings in each array, with 1 for a null or
                // empty array: users ["ab", "cde"] and no organization values give 5 + 1 = 6.
                entry.Size = (t.UserContextProperties != null && t.UserContextProperties.Any()? t.UserContextProperties.Sum(p => p.Length) : 1) + (t.OrganizationContextProperties != null && t.OrganizationContextProperties.Any()? t.OrganizationContextProperties.Sum(p => p.Length) : 1);
                return t;
            });
            if (isNew)
            {
                _logger.LogDebug($"Adding DatasetContextProperties cache for dataset {key.DatasetId}.");
            }
            else
            {
                _logger.LogDebug($"Loaded DatasetContextProperties cache for dataset {key.DatasetId}.");
            }
            return result;
        }

        /// <summary>
        /// eventArg must be a dictionary holding a bool under CacheDataChanged. When that is true,
        /// it must also hold the dataset id under DatasetDocId. A missing key or a value of another
        /// type throws.
        /// </summary>
        private void OnNotify(object eventArg)
        {
            var dict = (IDictionary<string, object>)eventArg;
            if ((bool)dict["CacheDataChanged"])
            {
                string dbdId = (string)dict["DatasetDocId"];
                // Removing under _dictLock means GetOrAddQueryResult cannot index a key for this
                // dataset midway through; its later reference check then finds the set gone.
                lock (_dictLock)
                {
                    _cache.Remove(new DatasetModelCacheKey(dbdId));
                    _cache.Remove(new DatasetContextPropertiesCacheKey(dbdId));
                    if (_dstToQueryKeyDict.ContainsKey(dbdId))
                    {
                        foreach(var key in _dstToQueryKeyDict[dbdId])
                        {
                            _cache.Remove(key);
                        }
                        _dstToQueryKeyDict[dbdId].Clear();
                        _dstToQueryKeyDict.Remove(dbdId);
                    }
                }
                _logger.LogDebug($"Removed caches on dataset {dbdId}: DatasetDocument /  DashboardQueryResults.");
            }
        }
    }
}
