/*
 * Stores values in the process-wide default MemoryCache under keys prefixed "CVLicense:". Each
 * entry has an eight-hour sliding expiration, so it stays cached as long as it is read within
 * eight hours of the last access.
 */
using System;
using System.Runtime.Caching;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    /// <summary>
    /// Based on memory cache
    /// </summary>
    public class CustomVisualLicenseMemoryCacheService : ICustomVisualLicenseCacheStoreService
    {

        public void AddOrUpdate<T>(string key, T value)
        {
            // A null value is ignored: the old entry, if any, stays in place.
            if (value == null) return;

            var item = new System.Runtime.Caching.CacheItem(CacheKey(key), value);
            System.Runtime.Caching.MemoryCache.Default.Set(item, new CacheItemPolicy { SlidingExpiration = TimeSpan.FromHours(8) });
        }

        public bool TryGet<T>(string key, out T value)
        {
            var result = System.Runtime.Caching.MemoryCache.Default.Get(CacheKey(key));
            // A cached value of a different type counts as a miss, giving false and default.
            if (result != null && result is T typedValue)
            {
                value = typedValue;
                return true;
            }

            value = default;

            return false;
        }

        public void Delete(string key)
        {
            System.Runtime.Caching.MemoryCache.Default.Remove(CacheKey(key));
        }

        private static string CacheKey(string key)
        {
            return $"CVLicense:{key}";
        }
    }
}
