/*
 * Hands out shared MemoryCache instances, one per expiration scan frequency, so connections with
 * equal frequencies share a cache.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Caching.Memory;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Cache
{
    internal static class GCCacheFactory
    {
        static readonly double DefaultCompactionPercentage = 0.2;

        static IDictionary<int, IMemoryCache> _memoryCaches = new Dictionary<int, IMemoryCache>();

        static object _lockObj = new object();

        public static IMemoryCache GetCacheManager(GCCacheSettings cacheSettings)
        {
            // Null means "no caching"; the connection's GetCache and SetCache treat a null manager
            // as a no-op.
            if (cacheSettings == null || !cacheSettings.Enabled)
            {
                return null;
            }

            IMemoryCache memoryCache;
            // The lock makes lookup and add one step, so two threads cannot create two caches for
            // the same frequency.
            lock (_lockObj)
            {
                if (_memoryCaches.ContainsKey(cacheSettings.ExpirationScanFrequence))
                {
                    memoryCache = _memoryCaches[cacheSettings.ExpirationScanFrequence];
                }
                else
                {
                    memoryCache = new MemoryCache(new MemoryCacheOptions()
                    {
                        ExpirationScanFrequency = TimeSpan.FromMinutes(cacheSettings.ExpirationScanFrequence),
                        CompactionPercentage = DefaultCompactionPercentage,
                    });
                    _memoryCaches.Add(cacheSettings.ExpirationScanFrequence, memoryCache);
                }
            }
            return memoryCache;
        }
    }
}
