/*
 * Keeps values in Redis through the FullRedis client, serialized as JSON strings. It uses the same
 * "CVLicense:" key prefix as the memory cache variant, with an eight-hour expiry.
 */
using NewLife.Caching;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    /// <summary>
    /// Using NewLife.Redis
    /// </summary>
    public class CustomVisualLicenseRedisCacheService : ICustomVisualLicenseCacheStoreService
    {
        private readonly FullRedis _redis;
        public CustomVisualLicenseRedisCacheService(string connectionString)
        {
            _redis = new FullRedis();
            // The client is set up once from the connection string and reused by every call on
            // this instance.
            _redis.Init(connectionString);
        }

        public void AddOrUpdate<T>(string key, T value)
        {
            var redisString = JsonConvert.SerializeObject(value);
            // Null is not filtered here: it is serialized as the JSON text null and stored. The
            // eight-hour expiry counts from this write.
            _redis.Set(CacheKey(key), redisString, TimeSpan.FromHours(8));
        }

        public bool TryGet<T>(string key, out T value)
        {
            value = default;

            if (_redis.TryGetValue<string>(CacheKey(key), out var redisString))
            {
                try
                {
                    // A missing key, or a stored string that fails to deserialize to T, returns
                    // false with value left at default.
                    value = JsonConvert.DeserializeObject<T>(redisString);
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        public void Delete(string key)
        {
            _redis.Remove(CacheKey(key));
        }

        private static string CacheKey(string key)
        {
            return $"CVLicense:{key}";
        }
    }
}
