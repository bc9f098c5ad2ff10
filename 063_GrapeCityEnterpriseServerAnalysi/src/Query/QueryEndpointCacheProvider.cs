/*
 * Reads the query cache settings once, at construction, and exposes the chosen backing store.
 * Caching is on unless Enabled parses as false. When it is on, the store is Redis if
 * EnableMultipleServers is true, and a size-limited MemoryCache otherwise. When caching is off
 * nothing else is set, so both store properties are null and the expiration is zero.
 */
using System;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NewLife.Caching;
using MemoryCache = Microsoft.Extensions.Caching.Memory.MemoryCache;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    internal class QueryEndpointCacheProvider : IQueryEndpointCacheProvider
    {
        private readonly bool _enabled;
        private readonly QueryEndpointCacheType _cacheType;
        private readonly Redis _redis;
        private readonly MemoryCache _memCache;
        private readonly TimeSpan _expiration;
        public QueryEndpointCacheProvider(IConfiguration configuration, ILoggerFactory loggerFactory)
        {
            var logger = loggerFactory.CreateLogger<QueryEndpointCacheProvider>() ?? NullLogger<QueryEndpointCacheProvider>.Instance;
            var enabledString = configuration["Cache:QueryEndpointCache:Enabled"];
            // Missing or unparseable text leaves caching on, and only a value that parses as false
            // turns it off.
            _enabled = !(enabledString is not null
                && bool.TryParse(enabledString, out bool enabled)
                && !enabled);
            if (_enabled)
            {
                var expirationString = configuration["Cache:QueryEndpointCache:Expiration"];
                // In minutes. Missing, non-numeric, zero or negative values fall back to 1.
                var expiration = expirationString is not null
                    && int.TryParse(expirationString, out int value)
                    && value > 0
                    ? value
                    : 1;
                _expiration = TimeSpan.FromMinutes(expiration);
                var enableMultiServerString = configuration["EnableMultipleServers"];
                var enableMultiServer = enableMultiServerString is not null
                    && bool.TryParse(enableMultiServerString, out bool mulitServer) && mulitServer;
                if (enableMultiServer)
                {
                    _cacheType = QueryEndpointCacheType.Redis;
                    _redis = new Redis();
                    var configString = configuration["Cache:DistributedMemoryCache:ConfigString"];
                    // Construction fails when Redis is chosen but no connection string is
                    // configured.
                    if (string.IsNullOrEmpty(configString))
                    {
                        throw new InvalidOperationException("Missing configuration: [Cache:DistributedMemoryCache:ConfigString]");
                    }
                    _redis.Init(configString);
                }
                else
                {
                    _cacheType = QueryEndpointCacheType.InMemory;
                    var sizeString = configuration["Cache:QueryEndpointCache:Size"];
                    // In megabytes. Invalid or non-positive values fall back to 100.
                    var size = sizeString is not null
                    && int.TryParse(sizeString, out int sizeValue)
                    && sizeValue > 0
                    ? sizeValue
                    : 100; // Default: 100 MB
                    // SizeLimit is in bytes, so the default 100 gives 104,857,600. Every entry
                    // must then carry a Size, which QueryEndpointCache.Set supplies. Expired
                    // entries are swept every 30 seconds.
                    _memCache = new MemoryCache(new MemoryCacheOptions
                    {
                        ExpirationScanFrequency = TimeSpan.FromSeconds(30),
                        SizeLimit = size * 1024L * 1024
                    });
                }
                logger.LogInformation("QueryEndpointCacheProvider initialized. Type = {@cacheType}.", _cacheType);
            }
        }

        public bool Enabled => _enabled;

        public IMemoryCache MemCache => _memCache;

        public QueryEndpointCacheType CacheType => _cacheType;

        public TimeSpan ConfiguratedExpiration => _expiration;

        public Redis RedisCache => _redis;
    }
}
