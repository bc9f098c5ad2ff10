/*
 * Caches streaming-dataset analysis results under a JSON key built from the dataset id, the
 * aggregation model and the extensive configs. Callers get a key from ComputeCacheKey and pass it
 * to TryGet and Set. The provider's CacheType picks the store. Redis holds a serialized string
 * with an expiry in whole seconds. The in-memory cache holds the result object itself, with a size
 * estimate. Each public method checks _enabled first; when it is off, they return an empty key, a
 * miss, or do nothing.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NewLife.Caching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.StreamDataset
{
    internal class StreamDatasetAnalysisResultCache : IStreamDatasetAnalysisResultCache
    {
        private readonly ILogger<StreamDatasetAnalysisResultCache> _logger;
        private readonly IAnalysisResultCacheProvider _cacheProvider;
        /// <summary>
        /// Gates every public method; it is assigned only in the constructor, which sets it to
        /// false.
        /// </summary>
        private readonly bool _enabled;

        public bool EnableCache => _enabled;

        public StreamDatasetAnalysisResultCache(IAnalysisResultCacheProvider cacheProvider, ILoggerFactory loggerFactory)
        {
            // Uses the null logger if the factory returns null, so later log calls need no null
            // checks.
            _logger = loggerFactory.CreateLogger<StreamDatasetAnalysisResultCache>() ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<StreamDatasetAnalysisResultCache>.Instance;
            _cacheProvider = cacheProvider;
            _enabled = false;
            if (_enabled)
            {
                _logger.LogInformation("DashboardQueryCache is enabled for Streaming-Dataset.");
            }
        }

        public string ComputeCacheKey(string datasetDocumentId, AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensiveConfigs)
        {
            if (!_enabled)
            {
                // An empty key is harmless here because Set and TryGet also return early while
                // disabled.
                return string.Empty;
            }
            IReadOnlyDictionary<string, object> exconfigs = extensiveConfigs;
            // SessionId is dropped so that requests differing only by session share an entry, e.g.
            // {SessionId:"a", X:1} and {SessionId:"b", X:1} give the same key.
            if (extensiveConfigs.ContainsKey("SessionId"))
            {
                // fix ExConfig for cache-key computing.
                // (exclude SessionId)
                exconfigs = extensiveConfigs.Where(x => x.Key != "SessionId")
                    .ToDictionary(k => k.Key, v => v.Value);
            }
            var datasetKey = new StreamDatasetAnalysisResultCacheKey(datasetDocumentId, aggregationModel, exconfigs);
            // The key is the readable JSON of the struct's three properties: id, query hash and
            // extension hash.
            return JsonConvert.SerializeObject(datasetKey);
        }

        public void Set(string cacheKey, IAnalysisResultData result, long? approximateSize, TimeSpan relativeExpiration)
        {
            if (!_enabled)
            {
                return ;
            }
            if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
            {
                // Redis stores strings, so the result is serialized, and the expiry is cut to
                // whole seconds, e.g. 1.9 s becomes 1.
                var content = AnalysisResultDataSerializer.Serialize(result);
                _cacheProvider.RedisCache.Set<string>(cacheKey, content, (int)relativeExpiration.TotalSeconds);
                _logger.LogTrace("StreamDataset analysis result was pushed to cache.");
                return ;
            }
            else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
            {
                _cacheProvider.MemCache.Set<IAnalysisResultData>(
                    cacheKey,
                    result,
                    new Microsoft.Extensions.Caching.Memory.MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = relativeExpiration, Size = approximateSize ?? 2048 }
                );
                _logger.LogTrace("StreamDataset analysis result was pushed to cache.");
                return ;
            }
            // Any other cache type fails here rather than silently skipping the write.
            throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
        }

        public bool TryGet(string cacheKey, out IAnalysisResultData analysisResult)
        {
            // Stays null on every miss, disabled or unsupported path.
            analysisResult = null;
            if (!_enabled)
            {
                return false;
            }
            if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
            {
                var ret = _cacheProvider.RedisCache.TryGetValue<string>(cacheKey, out var value);
                if (ret)
                {
                    // Deserializes only on a hit, rebuilding the object that Set serialized.
                    analysisResult = AnalysisResultDataSerializer.Deserialize(value);
                    _logger.LogTrace("StreamDataset analysis result was retrieved from cache.");

                }
                return ret;
            }
            else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
            {
                // Returns the stored instance itself, not a copy made through the serializer.
                var ret = _cacheProvider.MemCache.TryGetValue<IAnalysisResultData>(cacheKey, out analysisResult);
                if (ret)
                {
                    _logger.LogTrace("StreamDataset analysis result was retrieved from cache.");
                }
                return ret;
            }
            throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
        }
    }
}
