/*
 * Caches dashboard analysis results under a string key built from the request's identifying
 * inputs. Callers first get a key from ComputeCacheKey and then call TryGet or Set with it. The
 * provider's Enabled flag and CacheType choose the behaviour: nothing is cached when the flag is
 * off, a Redis store keeps the result as serialized text, and an in-memory store keeps the result
 * object itself. The class is registered as a singleton, so every caller goes through one instance
 * and one provider.
 */
using CorrelationId;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using NewLife.Caching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX
{
    internal class ModelXAnalysisResultCache : IModelXAnalysisResultCache
    {
        private readonly ILogger<ModelXAnalysisResultCache> _logger;
        private readonly IAnalysisResultCacheProvider _cacheProvider;

        public ModelXAnalysisResultCache(
            IAnalysisResultCacheProvider cacheProvider,
            ILoggerFactory loggerFactory)
        {
            // Falls back to a no-op logger if the factory returns null, so the logging calls below
            // never need a null check.
            _logger = loggerFactory.CreateLogger<ModelXAnalysisResultCache>() ?? NullLogger<ModelXAnalysisResultCache>.Instance;
            _cacheProvider = cacheProvider;

            // This runs once, at construction, so the setting is logged when the singleton is
            // first created.
            if (cacheProvider.Enabled)
            {
                _logger.LogInformation($"DashboardQueryCache is enabled for AnalyticModel (DirectQuery mode).");
            }
        }

        /// <summary>
        /// Builds the key without checking Enabled, so keys can be computed even when caching is
        /// off. The extensiveConfigs argument must not be null, because ContainsKey is called on it
        /// directly.
        /// </summary>
        public string ComputeCacheKey(
            string dashboardId,
            long dashboardLastModified,
            string modelDocumentId,
            AggregationModel aggregationModel,
            IReadOnlyDictionary<string, object> extensiveConfigs,
            string[] userContextValues,
            string[] organizationContextValues)
        {
            // HACK: In the ReportService of Zeta Dashboard, an “extensiveConfigs” parameter containing a session-unique 
            // ID will be transmitted to A-Server (AnalyticModel (DirectQuery mode / import mode ) request). As a result, 
            // the same dashboard request becomes different between sessions, resulting in a low hit rate in cache lookup. 
            // In order to improve the hit rate of dashboard data query cache and minimize transmission, we need to ignore 
            // the “sessonId” parameter in “extensiveConfigs” to make it producing the same cache key, even if it is 
            // generated in different sessions.
            IReadOnlyDictionary<string, object> econfigs = extensiveConfigs;
            if (extensiveConfigs.ContainsKey("SessionId"))
            {
                // Copies the entries only when a SessionId entry is present; otherwise the
                // caller's dictionary is passed through unchanged.
                econfigs = extensiveConfigs.Where(x => x.Key != "SessionId").ToDictionary(k => k.Key, v => v.Value);
            }

            var cacheKey = new ModelXAnalysisResultCacheKey(
                    dashboardId,
                    dashboardLastModified,
                    modelDocumentId,
                    aggregationModel,
                    econfigs,
                    userContextValues,
                    organizationContextValues);

            // The key is the JSON text of the key object. Requests whose captured values serialize
            // identically share one cache entry, and a new dashboardLastModified value produces a
            // new key.
            return JsonConvert.SerializeObject(cacheKey);
        }

        public void Set(
            string cacheKey,
            IAnalysisResultData result,
            long? approximateSize,
            TimeSpan relativeExpiration)
        {
            // When the cache is disabled, storing does nothing and throws nothing.
            if (!_cacheProvider.Enabled) { return; }

            if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
            {
                string serializedResult = AnalysisResultDataSerializer.Serialize(result);

                // In the Redis cache provided by NewLife.Redis@v6.2.2023.1001, the TTL of cached result should be specified in second.
                _cacheProvider.RedisCache.Set(cacheKey, serializedResult, (int)(relativeExpiration.TotalSeconds));
                _logger.LogTrace($"AnalyticModel (DirectQuery) analysis result was pushed to cache.");
            }
            else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
            {
                // The result is stored without serialization, so later hits return this same
                // instance.
                _cacheProvider.MemCache.Set(
                    key: cacheKey,
                    value: result,
                    new MemoryCacheEntryOptions
                    {
                        AbsoluteExpirationRelativeToNow = relativeExpiration,
                        Size = approximateSize ?? 8192L
                    });
                _logger.LogTrace($"AnalyticModel (DirectQuery) analysis result was pushed to cache.");
            }
            else
            {
                // Any cache type other than Redis or InMemory fails here, but only while the cache
                // is enabled.
                throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
            }
        }

        public bool TryGet(string cacheKey, out IAnalysisResultData analysisResult)
        {
            // The out value is null on every miss and whenever the cache is disabled.
            analysisResult = null;

            if (!_cacheProvider.Enabled) { return false; }

            if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
            {
                var found = _cacheProvider.RedisCache.TryGetValue(cacheKey, out string serializedResult);
                if (found)
                {
                    // Each Redis hit is deserialized again, so each caller gets its own object
                    // built from the stored text.
                    analysisResult = AnalysisResultDataSerializer.Deserialize(serializedResult);
                    _logger.LogTrace($"AnalyticModel (DirectQuery) analysis result was retrieved from cache.");
                }
                return found;
            }
            else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
            {
                // Returns the stored object directly, so every caller receives the same shared
                // instance.
                var found = _cacheProvider.MemCache.TryGetValue(cacheKey, out analysisResult);
                if (found)
                {
                    _logger.LogTrace($"AnalyticModel (DirectQuery) analysis result was retrieved from cache.");
                }
                return found;
            }
            else
            {
                throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
            }
        }
    }

    internal static class ModelXAnalysisResultCacheInjection
    {
        public static IServiceCollection AddModelXAnalysisResultCache(this IServiceCollection services)
        {
            // Registered as a singleton, so all requests share one cache front and one provider
            // reference.
            return services.AddSingleton<IModelXAnalysisResultCache, ModelXAnalysisResultCache>();
        }
    }
}
