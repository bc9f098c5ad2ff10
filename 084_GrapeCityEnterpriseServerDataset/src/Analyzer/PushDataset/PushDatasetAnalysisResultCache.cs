/*
 * Caches analysis results for push datasets, keyed so that any change to a dataset makes its old
 * entries unreachable. ComputeCacheKey builds a JSON key from the dataset id, a per-dataset data
 * version, an MD5 hash of the query model and an MD5 hash of the extension settings without
 * SessionId, and callers pass that key to TryGet and Set. The data version is a tick count stored
 * in the same Redis or in-memory cache under its own key. NotifyChanges deletes it, so the next
 * key computation stores a fresh version, and earlier result keys are never produced again and
 * simply expire. When caching is disabled every operation returns early or does nothing; when
 * enabled, a cache type other than Redis or InMemory throws InvalidOperationException.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.PushDataset
{
    /// <summary>
    /// Value whose JSON form is the result cache key; two requests share cached results only when
    /// all four properties serialize equally.
    /// </summary>
    internal struct PushDatasetAnalysisResultCacheKey
    {
        public string DatasetId { get; }

        /// <summary>
        /// Tick count from GetDataVersion; it changes whenever the dataset's version entry was
        /// removed and recreated, which separates results computed before and after a data change.
        /// </summary>
        public long DataVersion { get; }

        public string QueryHash { get; }

        public string ExtensionHash { get; }

        public PushDatasetAnalysisResultCacheKey(string datasetId, long dataVersion, AggregationModel queryModel, IReadOnlyDictionary<string, object> extensionInfo)
        {
            DatasetId = datasetId;
            DataVersion = dataVersion;
            QueryHash = ComputeQueryModelHash(queryModel);
            ExtensionHash = ComputeExtensionHash(extensionInfo);
        }

        /// <summary>
        /// A null dictionary yields an empty hash; otherwise the dictionary is serialized to JSON
        /// and hashed, so equal contents in the same enumeration order give the same hash.
        /// </summary>
        static string ComputeExtensionHash(IReadOnlyDictionary<string, object> extensionInfo)
        {
            if (extensionInfo == null)
            {
                return "";
            }

            using (var md5 = MD5.Create())
            {
                var extensionInfoBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(extensionInfo));
                // The raw digest bytes are encoded as Base64 text, so distinct digests give
                // distinct strings.
                return Convert.ToBase64String(md5.ComputeHash(extensionInfoBytes));
            }
        }

        /// <summary>
        /// Hashes the query model with every pivot and table Id blanked, so queries that differ
        /// only in those Ids map to the same key. The model passed in is modified in place during
        /// hashing and its Ids are put back afterwards.
        /// </summary>
        static string ComputeQueryModelHash(AggregationModel queryModel)
        {
            // Ids are saved in pivot-then-table order; the restore loops below must walk the same
            // order for each Id to return to its own model.
            var ids = new List<string>();
            if (queryModel.Pivots != null)
            {
                foreach (var model in queryModel.Pivots)
                {
                    ids.Add(model.Id);
                    model.Id = null;
                }
            }
            if (queryModel.Tables != null)
            {
                foreach (var model in queryModel.Tables)
                {
                    ids.Add(model.Id);
                    model.Id = null;
                }
            }

            string queryModelHash;
            using (var md5 = MD5.Create())
            {
                var queryModelBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(queryModel));
                queryModelHash = Convert.ToBase64String(md5.ComputeHash(queryModelBytes));
            }

            // Example: pivots with Ids a and b and one table with Id c give ids [a, b, c]; j then
            // restores a and b to the pivots and c to the table.
            int j = 0;
            if (queryModel.Pivots != null)
            {
                foreach (var model in queryModel.Pivots)
                {
                    model.Id = ids[j++];
                }
            }
            if (queryModel.Tables != null)
            {
                foreach (var model in queryModel.Tables)
                {
                    model.Id = ids[j++];
                }
            }

            return queryModelHash;
        }
    }

    internal class PushDatasetAnalysisResultCache : IPushDatasetAnalysisResultCache
    {
        private readonly ILogger<PushDatasetAnalysisResultCache> _logger;
        private readonly IAnalysisResultCacheProvider _cacheProvider;

        public PushDatasetAnalysisResultCache(IAnalysisResultCacheProvider cacheProvider, ILoggerFactory loggerFactory)
        {
            // Falls back to a no-op logger if the factory yields null.
            _logger = loggerFactory.CreateLogger<PushDatasetAnalysisResultCache>() ?? NullLogger<PushDatasetAnalysisResultCache>.Instance;
            _cacheProvider = cacheProvider;

            if (_cacheProvider.Enabled)
            {
                _logger.LogInformation("DashboardQueryCache is enabled for Push-Dataset.");
            }
        }

        public bool EnableCache => _cacheProvider.Enabled;

        /// <summary>
        /// Must be called before Set or TryGet to obtain the key they take. It reads or creates the
        /// data version, so it can write to the cache as a side effect.
        /// </summary>
        public string ComputeCacheKey(string datasetDocumentId, AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensiveConfigs)
        {
            if (!_cacheProvider.Enabled)
            {
                // Return an empty cache key to bypass caching.
                return string.Empty;
            }

            var dataVersion = GetDataVersion(datasetDocumentId);

            // extensiveConfigs must be non-null here because ContainsKey is called on it directly.
            // SessionId is dropped so that identical queries from different sessions share one
            // cache entry; the filtered copy leaves the caller's dictionary unchanged.
            var extensiveConfigsWithoutSessionId = extensiveConfigs;
            if (extensiveConfigs.ContainsKey("SessionId"))
            {
                extensiveConfigsWithoutSessionId = extensiveConfigs.Where(x => x.Key != "SessionId").ToDictionary(k => k.Key, v => v.Value);
            }

            var cacheKeyObj = new PushDatasetAnalysisResultCacheKey(datasetDocumentId, dataVersion, aggregationModel, extensiveConfigsWithoutSessionId);
            // The four key properties are serialized as a JSON object, and that text itself is the
            // cache key.
            return JsonConvert.SerializeObject(cacheKeyObj);
        }

        /// <summary>
        /// Called after a push dataset's data changes; removing the version entry is enough to
        /// invalidate all its cached results, because no existing key carries the version generated
        /// next.
        /// </summary>
        public void NotifyChanges(string pushDatasetDocumentId)
        {
            if (_cacheProvider.Enabled)
            {
                ResetDataVersion(pushDatasetDocumentId);
            }
        }

        /// <summary>
        /// approximateSize only applies to the in-memory cache, where it sets the entry size.
        /// </summary>
        public void Set(string cacheKey, IAnalysisResultData result, long? approximateSize)
        {
            if (!_cacheProvider.Enabled)
            {
                return;
            }

            if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
            {
                // Redis stores text, so the result is serialized here and deserialized in TryGet.
                var serialized = AnalysisResultDataSerializer.Serialize(result);
                _cacheProvider.RedisCache.Set(cacheKey, serialized, _cacheProvider.ConfiguratedExpiration);

                _logger.LogTrace("PushDataset analysis result was pushed to cache.");
            }
            else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
            {
                // In-memory entries hold the result object itself, with no serialization. A null
                // approximateSize gives 16 << 9 = 8192.
                _cacheProvider.MemCache.Set(cacheKey, result, new MemoryCacheEntryOptions
                {
                    SlidingExpiration = _cacheProvider.ConfiguratedExpiration,
                    Size = approximateSize ?? (long)16 << 9, //8k by default.
                });

                _logger.LogTrace("PushDataset analysis result was pushed to cache.");
            }
            else
            {
                throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
            }
        }

        public bool TryGet(string cacheKey, out IAnalysisResultData analysisResult)
        {
            // analysisResult stays null whenever false is returned.
            analysisResult = null;
            if (!_cacheProvider.Enabled)
            {
                return false;
            }

            if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
            {
                var found = _cacheProvider.RedisCache.TryGetValue(cacheKey, out string serialized);
                if (found)
                {
                    // Resetting the expiry on each hit gives Redis entries the same sliding
                    // lifetime that in-memory entries get from SlidingExpiration.
                    _cacheProvider.RedisCache.SetExpire(cacheKey, _cacheProvider.ConfiguratedExpiration);

                    analysisResult = AnalysisResultDataSerializer.Deserialize(serialized);

                    _logger.LogTrace("PushDataset analysis result was retrieved from cache.");
                }
                return found;
            }
            else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
            {
                var found = _cacheProvider.MemCache.TryGetValue(cacheKey, out analysisResult);

                if (found)
                {
                    _logger.LogTrace("PushDataset analysis result was retrieved from cache.");
                }

                return found;
            }
            else
            {
                throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
            }
        }

        /// <summary>
        /// Both backends keep the version under pushdataset:{id}:dataversion, the same key
        /// ResetDataVersion removes. When no version exists, the current local time in ticks
        /// becomes the new one.
        /// </summary>
        private long GetDataVersion(string datasetDocumentId)
        {
            var cacheKey = $"pushdataset:{datasetDocumentId}:dataversion";

            if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
            {
                var found = _cacheProvider.RedisCache.TryGetValue<long>(cacheKey, out long dataVersion);
                if (!found)
                {
                    dataVersion = DateTime.Now.Ticks;
                    _cacheProvider.RedisCache.Set(cacheKey, dataVersion, _cacheProvider.ConfiguratedExpiration);
                }
                // Runs on hit and on miss, so each key computation extends the version's lifetime,
                // and the version of a dataset that keeps being queried does not expire.
                _cacheProvider.RedisCache.SetExpire(cacheKey, _cacheProvider.ConfiguratedExpiration);

                return dataVersion;
            }
            else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
            {
                var found = _cacheProvider.MemCache.TryGetValue<long>(cacheKey, out var dataVersion);
                if (!found)
                {
                    dataVersion = DateTime.Now.Ticks;
                    // Size is given because a MemoryCache with a SizeLimit refuses entries that
                    // lack one; the version counts as one unit.
                    _cacheProvider.MemCache.Set(cacheKey, dataVersion, new MemoryCacheEntryOptions
                    {
                        Size = 1,
                        SlidingExpiration = _cacheProvider.ConfiguratedExpiration,
                    });
                }

                return dataVersion;
            }
            else
            {
                throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
            }
        }

        private void ResetDataVersion(string datasetDocumentId)
        {
            var cacheKey = $"pushdataset:{datasetDocumentId}:dataversion";

            if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
            {
                _cacheProvider.RedisCache.Remove(cacheKey);
            }
            else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
            {
                _cacheProvider.MemCache.Remove(cacheKey);
            }
            else
            {
                throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
            }
        }
    }

    internal static class PushDatasetAnalysisResultCacheInjection
    {
        public static IServiceCollection AddPushDatasetAnalysisResultCache(this IServiceCollection services)
        {
            // Registered as a singleton, so one instance and its cache provider serve all callers.
            return services.AddSingleton<IPushDatasetAnalysisResultCache, PushDatasetAnalysisResultCache>();
        }
    }
}
