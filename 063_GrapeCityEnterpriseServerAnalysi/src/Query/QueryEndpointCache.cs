/*
 * Builds cache keys for query results and stores and fetches those results through the shared
 * cache provider. ComputeCacheKey packs the document, query text, modification stamp, parameters,
 * context values and options into a QueryEndpointCacheKey and serializes it to JSON, and that
 * string is the key passed to Set and TryGet. Set and TryGet do nothing when the provider is
 * disabled. Otherwise Redis holds JSON text made by QueryResultSerializer, while the in-memory
 * cache holds the result object itself with a size charge. Both stores use the provider's
 * configured expiration, and any other cache type throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Query.Interface;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    /// <summary>
    /// Every property is a normalized string, so two requests that differ only in parameter order,
    /// or in null versus empty context arrays, serialize to the same JSON key.
    /// </summary>
    internal struct QueryEndpointCacheKey
    {
        public string DocumentId { get; }
        public string Query { get; }
        public long LastModified { get; }

        public string ParameterHash { get; }

        public string UserContextValues { get; }
        public string OrganizationContextValues { get; }
        public string Options { get; }
        public QueryEndpointCacheKey(
            string documentId,
            string query,
            long lastModified,
            Dictionary<string, string[]> runtimeParameters,
            string[] userContextValues,
            string[] organizationContextValues,
            object options)
        {
            DocumentId = documentId;
            Query = query;
            LastModified = lastModified;
            ParameterHash = ComputeParameterHash(runtimeParameters);
            // A null array and an empty array both become the same string, so they map to the same key.
            UserContextValues = JsonConvert.SerializeObject(userContextValues ?? Array.Empty<string>());
            OrganizationContextValues = JsonConvert.SerializeObject(organizationContextValues ?? Array.Empty<string>());
            // No options gives an empty string, and any object is stored as its JSON text, so
            // options with equal serialized forms share a key.
            Options = options != null ? JsonConvert.SerializeObject(options) : string.Empty;
        }

        /// <summary>
        /// 1. "p1=v1;p2=v2,v3" --- Normal cases.
        ///                        Ignore parameter's case.
        /// 2. "p1="            --- p1=string.Empty
        /// 3. ""               --- runtimeParameters is null or empty. (RuntimeParameters is not by AcquireQueryResult API.)
        /// 4. "p1=;p2="        --- p1=null & p2=null. (Impossible)
        ///                        Ignore parameter's case.
        ///  
        /// IMPORTANT!!!!! <paramref name="runtimeParameters"/> has been unescaped.
        /// </summary>
        private static string ComputeParameterHash(Dictionary<string, string[]> runtimeParameters)
        {
            // Example: {"b": ["y", "X"], "A": null} orders the keys as A, b and the values as X,
            // y, giving "A=;b=X,y". Ordering ignores case, but the text keeps its original case. A
            // null value array and an empty one both give "key=" with nothing after it.
            if (runtimeParameters == null || !runtimeParameters.Any())
            {
                return string.Empty;
            }

            var orderedPsp = runtimeParameters.OrderBy(p => p.Key, StringComparer.InvariantCultureIgnoreCase);
            var parameterStrings = orderedPsp.Select(
                p => $"{p.Key}=" + (
                    p.Value == null || !p.Value.Any()
                    ? string.Empty
                    : string.Join(',', p.Value.OrderBy(pp => pp, StringComparer.InvariantCultureIgnoreCase))));
            return string.Join(';', parameterStrings);
        }
    }
    internal class QueryEndpointCache : IQueryEndpointCache
    {
        private readonly ILogger<QueryEndpointCache> _logger;
        private readonly IQueryEndpointCacheProvider _cacheProvider;
        public bool Enabled => _cacheProvider.Enabled;

        public QueryEndpointCache(IQueryEndpointCacheProvider cacheProvider, ILoggerFactory loggerFactory)
        {
            // Falls back to a no-op logger if the factory returns null.
            _logger = loggerFactory.CreateLogger<QueryEndpointCache>() ?? NullLogger<QueryEndpointCache>.Instance;
            _cacheProvider = cacheProvider;
            if (cacheProvider.Enabled)
            {
                _logger.LogInformation("DashboardQueryCache is enabled for AnalyticModel (DirectQuery mode).");
            }
        }

        public string ComputeCacheKey(
            string documentId,
            string query,
            long lastModified,
            Dictionary<string, string[]> runtimeParameters,
            string[] userContextValues,
            string[] organizationContextValues,
            object options)
        {
            var cacheKey = new QueryEndpointCacheKey(
                documentId,
                query,
                lastModified,
                runtimeParameters,
                userContextValues,
                organizationContextValues,
                options);
            // Json.NET writes the struct's public properties in declaration order, so equal inputs
            // give the identical key string.
            return JsonConvert.SerializeObject(cacheKey);
        }

        public void Set(string cacheKey, IQueryResult queryResult, long approximateSize)
        {
            if (!_cacheProvider.Enabled)
            {
                return;
            }

            if (_cacheProvider.CacheType == QueryEndpointCacheType.Redis)
            {
                string content = QueryResultSerializer.Serialize(queryResult);
                // Redis stores text, so the result is serialized first, and the configured
                // expiration runs from this write.
                _cacheProvider.RedisCache.Set<string>(cacheKey, content, _cacheProvider.ConfiguratedExpiration);
                _logger.LogTrace("Query data model result was pushed to cache.");
            }
            else if (_cacheProvider.CacheType == QueryEndpointCacheType.InMemory)
            {
                // Size is required because the provider's MemoryCache has a SizeLimit. The
                // approximate size is in bytes, matching that limit's byte count. The entry's
                // expiry slides, resetting on each read.
                _ = _cacheProvider.MemCache.Set(
                    cacheKey,
                    queryResult,
                    new MemoryCacheEntryOptions
                    {
                        SlidingExpiration = _cacheProvider.ConfiguratedExpiration,
                        Size = approximateSize
                    });
                _logger.LogTrace("Query data model result was pushed to cache.");
            }
            else
            {
                throw new InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
            }
        }

        public bool TryGet(string cacheKey, out IQueryResult queryResult)
        {
            queryResult = null;
            if (!_cacheProvider.Enabled)
            {
                return false;
            }
            if (_cacheProvider.CacheType == QueryEndpointCacheType.Redis)
            {
                bool found = _cacheProvider.RedisCache.TryGetValue<string>(cacheKey, out string result);
                if (found)
                {
                    // Pushing the expiry forward on each hit gives Redis entries the same sliding
                    // lifetime as in-memory entries.
                    _cacheProvider.RedisCache.SetExpire(cacheKey, _cacheProvider.ConfiguratedExpiration);
                    queryResult = QueryResultSerializer.Deserialize(result);
                    _logger.LogTrace("Query data model result was retrieved from cache.");
                }
                return found;
            }
            else if (_cacheProvider.CacheType == QueryEndpointCacheType.InMemory)
            {
                // Returns the stored object directly, with no deserialization.
                bool found = _cacheProvider.MemCache.TryGetValue(cacheKey, out queryResult);
                if (found)
                {
                    _logger.LogTrace("Query data model result was retrieved from cache.");
                }
                return found;
            }
            else
            {
                throw new InvalidOperationException("Unsupported QueryEndpointCache cache-type.");
            }
        }
    }
}
