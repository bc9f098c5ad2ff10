/*
 * Builds string cache keys for COT analysis results, then stores and fetches those results in
 * Redis or an in-memory cache, whichever the injected provider selects. A caller first gets a key
 * from ComputeCacheKey. It packs the dataset id, COT id, data version, hashes of the query model
 * and extension settings, and the context values into a struct, then serializes that struct to
 * JSON. The same key text is then passed to Set and TryGet. While the provider is disabled, Set
 * does nothing and TryGet reports a miss.
 */
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.COT
{
    /// <summary>
    /// Holds the parts that identify one analysis result. The struct is only ever serialized to
    /// JSON, so each public property becomes part of the key text, and two keys match only when
    /// every property value matches.
    /// </summary>
    struct COTAnalysisResultCacheKey
    {
        public string DatasetId { get; }
        public string CotId { get; }
        public long DataVersion { get; }
        public string QueryHash { get; }
        public string ExtensionHash { get; }

        public string UserContextValues { get; }
        public string OrganizationContextValues { get; }
        /// <summary>
        /// Null context arrays serialize to the same empty list as empty arrays; ["a,b"] and
        /// ["a","b"] give different values.
        /// </summary>
        public COTAnalysisResultCacheKey(string datasetId, string cotId, long dataVersion, AggregationModel queryModel, IReadOnlyDictionary<string, object> extensionInfo, string[] userContextValues, string[] organizationContextValue)
        {
            DatasetId = datasetId;
            CotId = cotId;
            DataVersion = dataVersion;
            // The query model is hashed rather than embedded, which keeps the key short.
            // queryModel must not be null, because its members are read directly.
            QueryHash = ComputeQueryModelHash(queryModel);
            ExtensionHash = ComputeExtensionHash(extensionInfo);
            UserContextValues = JsonConvert.SerializeObject(userContextValues ?? Array.Empty<string>());
            OrganizationContextValues = JsonConvert.SerializeObject(organizationContextValue ?? Array.Empty<string>());
        }

        private static string ComputeExtensionHash(IReadOnlyDictionary<string, object> extensionInfo)
        {
            // A null dictionary yields an empty hash. An empty dictionary serializes to "{}" and
            // gets a non-empty digest, so the two produce different keys.
            if (extensionInfo == null)
            {
                return "";
            }

            using (MD5 md5Hash = MD5.Create())
            {
                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(extensionInfo));
                // The digest bytes are encoded as Base64 text, so it is compared only as a key
                // value and never parsed back.
                return Convert.ToBase64String(md5Hash.ComputeHash(data));
            }
        }

        /// <summary>
        /// Hashes the model with every pivot and table Id blanked, so two models that differ only
        /// in those Ids get the same hash. The Ids are stashed in one list, pivots first and then
        /// tables, and are written back afterwards in that same order. The model is changed for the
        /// length of the call, so it must not be read elsewhere at the same time.
        /// </summary>
        private static string ComputeQueryModelHash(AggregationModel queryModel)
        {
            List<string> tableOrPivotIds = new List<string>();

            if (queryModel.Pivots != null)
            {
                foreach (var p in queryModel.Pivots)
                {
                    tableOrPivotIds.Add(p.Id);
                    p.Id = null;
                }
            }

            if (queryModel.Tables != null)
            {
                foreach (var t in queryModel.Tables)
                {
                    tableOrPivotIds.Add(t.Id);
                    t.Id = null;
                }
            }

            string modelHash;
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(queryModel));
                modelHash = Convert.ToBase64String(md5Hash.ComputeHash(data));
            }

            // Example: pivots P1 and P2 plus table T1 give the list [P1, P2, T1]. n takes 0 and 1
            // over the pivots and 2 over the table, so both loops must walk the collections in
            // their original order.
            var n = 0;
            if (queryModel.Pivots != null)
            {
                foreach (var p in queryModel.Pivots)
                {
                    p.Id = tableOrPivotIds[n++];
                }
            }

            if (queryModel.Tables != null)
            {
                foreach (var t in queryModel.Tables)
                {
                    t.Id = tableOrPivotIds[n++];
                }
            }

            return modelHash;
        }
    }

    internal class COTAnalysisResultCache : ICOTAnalysisResultCache
    {
        private readonly ILogger<COTAnalysisResultCache> _logger;
        private readonly IAnalysisResultCacheProvider _cacheProvider;

        public COTAnalysisResultCache(IAnalysisResultCacheProvider cacheProvider, ILoggerFactory loggerFactory)
        {
            // Falls back to a no-op logger if the factory returns null.
            _logger = loggerFactory.CreateLogger<COTAnalysisResultCache>() ?? NullLogger<COTAnalysisResultCache>.Instance;
            _cacheProvider = cacheProvider;

            if (_cacheProvider.Enabled)
            {
                _logger.LogInformation($"DashboardQueryCache is enabled for COT.");
            }
        }

        public string ComputeCacheKey(string datasetDocumentId, string cotKey, long dataVersion, AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensiveConfigs, string[] userContextValues, string[] organizationContextValues)
        {
            // SessionId is dropped so that requests differing only by session share one cache
            // entry. The filter builds a new dictionary and leaves the caller's unchanged.
            // extensiveConfigs must not be null here.
            IReadOnlyDictionary<string, object> cacheKeyAddtionalParms = extensiveConfigs;
            if (extensiveConfigs.ContainsKey("SessionId"))
            {
                cacheKeyAddtionalParms = extensiveConfigs.Where(x => x.Key != "SessionId").ToDictionary(k => k.Key, v => v.Value);
            }
            var parms = new COTAnalysisResultCacheKey(datasetDocumentId, cotKey, dataVersion, aggregationModel, cacheKeyAddtionalParms, userContextValues, organizationContextValues);
            // The key is the JSON text of the struct's public properties.
            return JsonConvert.SerializeObject(parms);
        }

        public void Set(string cacheKey, IAnalysisResultData resultData, long? approximateSize)
        {
            if (!_cacheProvider.Enabled)
            {
                return;
            }

            // Redis holds strings, so the result is serialized first. The in-memory branch keeps
            // the object itself.
            if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
            {
                string serialized = AnalysisResultDataSerializer.Serialize(resultData);
                _cacheProvider.RedisCache.Set(cacheKey, serialized, _cacheProvider.ConfiguratedExpiration);

                _logger.LogTrace($"COT analysis result was pushed to cache.");
            }
            else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
            {
                // Size counts toward any size limit on the memory cache. With no estimate, the
                // entry is charged 2 * 1024 = 2048 units.
                _cacheProvider.MemCache.Set(cacheKey, resultData, new MemoryCacheEntryOptions() { SlidingExpiration = _cacheProvider.ConfiguratedExpiration, Size = approximateSize ?? 2 * 1024 });

                _logger.LogTrace($"COT analysis result was pushed to cache.");
            }
            else
            {
                // Any other cache type fails both Set and TryGet with this exception.
                throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
            }
        }

        public bool TryGet(string cacheKey, out IAnalysisResultData analysisResultData)
        {
            // Cleared first so the out value is null on every miss and on the disabled path.
            analysisResultData = null;
            if (!_cacheProvider.Enabled)
            {
                return false;
            }

            if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
            {
                var retrieved = _cacheProvider.RedisCache.TryGetValue<string>(cacheKey, out string serialized);
                if (retrieved)
                {
                    // Resetting the expiry on each hit makes Redis entries expire only after a
                    // period without reads, matching the sliding expiration used in memory.
                    _cacheProvider.RedisCache.SetExpire(cacheKey, _cacheProvider.ConfiguratedExpiration);
                    analysisResultData = AnalysisResultDataSerializer.Deserialize(serialized);

                    _logger.LogTrace($"COT analysis result was retrieved from cache.");
                }

                return retrieved;
            }
            else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
            {
                var retrieved = _cacheProvider.MemCache.TryGetValue(cacheKey, out analysisResultData);
                if (retrieved)
                {
                    _logger.LogTrace($"COT analysis result was retrieved from cache.");
                }

                return retrieved;
            }
            else
            {
                throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
            }
        }
    }

    internal static class COTAnalysisResultCacheInjection
    {
        /// <summary>
        /// A singleton, so one instance and its provider serve all requests.
        /// </summary>
        public static IServiceCollection AddCOTAnalysisResultCache(this IServiceCollection services)
        {
            return services.AddSingleton<ICOTAnalysisResultCache, COTAnalysisResultCache>();
        }
    }
}
