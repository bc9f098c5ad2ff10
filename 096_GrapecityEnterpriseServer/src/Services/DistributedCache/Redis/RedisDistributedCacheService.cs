using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using NewLife;
using StackExchange.Redis;

namespace Grapecity.Enterprise.Server.Services.DistributedCache.Redis
{
    /// <summary>
    /// Distributed cache in Redis. Each entry is a hash holding the data and its expiry settings
    /// (RedisDistributedCacheDefaults.CacheModelFields); the key itself expires when the entry
    /// does, and reading an entry renews a sliding expiration when auto sliding is on.
    /// </summary>
    public class RedisDistributedCacheService : IFennetixDistributedCacheService
    {
        private readonly string _connectionString;
        private readonly RedisDistributedCacheOptions _options;
        private readonly SemaphoreSlim _connectionLock = new SemaphoreSlim(1, 1);
        private volatile ConnectionMultiplexer _connection;

        public RedisDistributedCacheService(string connectionString, RedisDistributedCacheOptions options)
        {
            _connectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
            _options = options ?? new RedisDistributedCacheOptions();
        }

        /// <summary>
        /// The cache named by the Cache:DistributedMemoryCache settings ("Server=host;Port=6379;
        /// UserName=..;Password=..;Db=0", also comma separated), with the shared expiry settings.
        /// </summary>
        public static RedisDistributedCacheService FromConfiguration(IConfiguration configuration)
        {
            string redisConfigString = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
            if (string.IsNullOrWhiteSpace(redisConfigString))
            {
                throw new Exception($"Empty Redis configuration string.");
            }
            var dict = (redisConfigString.Contains(',') && !redisConfigString.Contains(';'))
                ? redisConfigString.SplitAsDictionary("=", ",")
                : redisConfigString.SplitAsDictionary("=", ";");
            string server = dict["Server"]?.Trim();
            int port = dict["Port"].ToInt();
            if (port > 0 && !server.Contains(":"))
            {
                server += ":" + port;
            }
            string connectionString = $"{server},user={dict["UserName"]?.Trim()},password={dict["Password"]?.Trim()}";
            var options = new RedisDistributedCacheOptions
            {
                ExpiredItemsDeletionInterval = TimeSpan.FromMinutes(configuration.GetValue<int?>(ConfigurationKeys.DistributedDatabaseCache_ExpiredItemsDeletionInterval, DistributedCacheServiceDefaults.DefaultExpiredItemsDeletionInterval).Value),
                DefaultSlidingExpiration = TimeSpan.FromMinutes(configuration.GetValue<int?>(ConfigurationKeys.DistributedDatabaseCache_DefaultSlidingExpiration, DistributedCacheServiceDefaults.DefaultSlidingExpiration).Value),
                EnableAutoSliding = configuration.GetValue<bool?>(ConfigurationKeys.DistributedDatabaseCache_EnableAutoSliding, DistributedCacheServiceDefaults.DefaultEnableAutoSliding).Value,
                InstanceName = configuration.GetValue(ConfigurationKeys.DistributedMemoryCache_InstanceName, RedisDistributedCacheDefaults.DefaultInstanceName),
                DatabaseIndex = dict["Db"].ToInt()
            };
            return new RedisDistributedCacheService(connectionString, options);
        }

        public bool EnableAutoSliding => _options.EnableAutoSliding;

        private IDatabase Connect()
        {
            if (_connection == null)
            {
                _connectionLock.Wait();
                try
                {
                    _connection ??= ConnectionMultiplexer.Connect(_connectionString);
                }
                finally
                {
                    _connectionLock.Release();
                }
            }
            return _connection.GetDatabase(_options.DatabaseIndex);
        }

        private async Task<IDatabase> ConnectAsync(CancellationToken token)
        {
            if (_connection == null)
            {
                await _connectionLock.WaitAsync(token);
                try
                {
                    _connection ??= await ConnectionMultiplexer.ConnectAsync(_connectionString);
                }
                finally
                {
                    _connectionLock.Release();
                }
            }
            return _connection.GetDatabase(_options.DatabaseIndex);
        }

        private RedisKey Key(string key) => (_options.InstanceName ?? string.Empty) + key;

        /// <summary>
        /// Sliding expiration in seconds and absolute expiry of an entry set with these options;
        /// without options the default sliding expiration applies.
        /// </summary>
        private (int? sliding, DateTimeOffset? absolute) Expiry(DistributedCacheEntryOptions options)
        {
            if (options == null)
            {
                return ((int)_options.DefaultSlidingExpiration.TotalSeconds, null);
            }
            DateTimeOffset? absolute = options.AbsoluteExpiration;
            if (options.AbsoluteExpirationRelativeToNow.HasValue)
            {
                absolute = DateTimeOffset.UtcNow + options.AbsoluteExpirationRelativeToNow.Value;
            }
            int? sliding = options.SlidingExpiration.HasValue ? (int)options.SlidingExpiration.Value.TotalSeconds : null;
            if (sliding == null && absolute == null)
            {
                sliding = (int)_options.DefaultSlidingExpiration.TotalSeconds;
            }
            return (sliding, absolute);
        }

        /// <summary>
        /// Time the key lives from now: the sliding window, cut at the absolute expiry.
        /// </summary>
        private static TimeSpan? TimeToLive(int? sliding, DateTimeOffset? absolute)
        {
            TimeSpan? ttl = sliding.HasValue ? TimeSpan.FromSeconds(sliding.Value) : null;
            if (absolute.HasValue)
            {
                var left = absolute.Value - DateTimeOffset.UtcNow;
                ttl = ttl.HasValue && ttl.Value < left ? ttl : left;
            }
            return ttl;
        }

        private static HashEntry[] Entries(RedisDistributedCacheModel model)
        {
            return new[]
            {
                new HashEntry(RedisDistributedCacheDefaults.CacheModelFields.Data, model.GetData(model.StreamData != null)),
                new HashEntry(RedisDistributedCacheDefaults.CacheModelFields.SlidingExpiration, model.SlidingExpirationInSeconds ?? RedisDistributedCacheDefaults.NotPresent),
                new HashEntry(RedisDistributedCacheDefaults.CacheModelFields.AbsoluteExpiration, model.AbsoluteExpiration?.UtcTicks ?? RedisDistributedCacheDefaults.NotPresent)
            };
        }

        private static readonly RedisValue[] ExpiryFields = { RedisDistributedCacheDefaults.CacheModelFields.SlidingExpiration, RedisDistributedCacheDefaults.CacheModelFields.AbsoluteExpiration };
        private static readonly RedisValue[] AllFields = { RedisDistributedCacheDefaults.CacheModelFields.Data, RedisDistributedCacheDefaults.CacheModelFields.SlidingExpiration, RedisDistributedCacheDefaults.CacheModelFields.AbsoluteExpiration };

        private static (int? sliding, DateTimeOffset? absolute) ReadExpiry(RedisValue sliding, RedisValue absolute)
        {
            int? s = sliding.HasValue && (long)sliding != RedisDistributedCacheDefaults.NotPresent ? (int)(long)sliding : null;
            DateTimeOffset? a = absolute.HasValue && (long)absolute != RedisDistributedCacheDefaults.NotPresent ? new DateTimeOffset((long)absolute, TimeSpan.Zero) : null;
            return (s, a);
        }

        public byte[] Get(string key) => GetAsync(key).GetAwaiter().GetResult();

        public async Task<byte[]> GetAsync(string key, CancellationToken token = default)
        {
            var db = await ConnectAsync(token);
            var values = await db.HashGetAsync(Key(key), AllFields);
            if (!values[0].HasValue)
            {
                return null;
            }
            if (EnableAutoSliding)
            {
                var (sliding, absolute) = ReadExpiry(values[1], values[2]);
                if (sliding.HasValue)
                {
                    await db.KeyExpireAsync(Key(key), TimeToLive(sliding, absolute));
                }
            }
            return values[0];
        }

        public Stream GetStream(string key)
        {
            var data = Get(key);
            return data == null ? null : new MemoryStream(data);
        }

        public async Task<Stream> GetStreamAsync(string key, CancellationToken token = default)
        {
            var data = await GetAsync(key, token);
            return data == null ? null : new MemoryStream(data);
        }

        public void Set(string key, byte[] value, DistributedCacheEntryOptions options) => SetAsync(key, value, options).GetAwaiter().GetResult();

        public async Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default)
        {
            var (sliding, absolute) = Expiry(options);
            await WriteAsync(new RedisDistributedCacheModel(key, value, sliding, absolute), token);
        }

        public void SetStream(string key, Stream stream, DistributedCacheEntryOptions options) => SetStreamAsync(key, stream, options).GetAwaiter().GetResult();

        /// <summary>
        /// A null stream clears the entry.
        /// </summary>
        public async Task SetStreamAsync(string key, Stream stream, DistributedCacheEntryOptions options, CancellationToken token = default)
        {
            if (stream == null)
            {
                await RemoveAsync(key, token);
                return;
            }
            var (sliding, absolute) = Expiry(options);
            await WriteAsync(new RedisDistributedCacheModel(key, stream, sliding, absolute), token);
        }

        private async Task WriteAsync(RedisDistributedCacheModel model, CancellationToken token)
        {
            var db = await ConnectAsync(token);
            var key = Key(model.Key);
            var transaction = db.CreateTransaction();
            _ = transaction.KeyDeleteAsync(key);
            _ = transaction.HashSetAsync(key, Entries(model));
            var ttl = TimeToLive(model.SlidingExpirationInSeconds, model.AbsoluteExpiration);
            if (ttl.HasValue)
            {
                _ = transaction.KeyExpireAsync(key, ttl);
            }
            await transaction.ExecuteAsync();
        }

        public bool Exist(string key) => Connect().KeyExists(Key(key));

        public async Task<bool> ExistAsync(string key, CancellationToken token = default)
        {
            var db = await ConnectAsync(token);
            return await db.KeyExistsAsync(Key(key));
        }

        public void Refresh(string key) => RefreshAsync(key).GetAwaiter().GetResult();

        public async Task RefreshAsync(string key, CancellationToken token = default)
        {
            var db = await ConnectAsync(token);
            var values = await db.HashGetAsync(Key(key), ExpiryFields);
            var (sliding, absolute) = ReadExpiry(values[0], values[1]);
            if (sliding.HasValue)
            {
                await db.KeyExpireAsync(Key(key), TimeToLive(sliding, absolute));
            }
        }

        public void Refresh(string key, DistributedCacheEntryOptions options) => RefreshAsync(key, options).GetAwaiter().GetResult();

        /// <summary>
        /// Gives the entry new expiry settings, counted from now.
        /// </summary>
        public async Task RefreshAsync(string key, DistributedCacheEntryOptions options, CancellationToken token = default)
        {
            var db = await ConnectAsync(token);
            if (!await db.KeyExistsAsync(Key(key)))
            {
                return;
            }
            var (sliding, absolute) = Expiry(options);
            await db.HashSetAsync(Key(key), new[]
            {
                new HashEntry(RedisDistributedCacheDefaults.CacheModelFields.SlidingExpiration, sliding ?? RedisDistributedCacheDefaults.NotPresent),
                new HashEntry(RedisDistributedCacheDefaults.CacheModelFields.AbsoluteExpiration, absolute?.UtcTicks ?? RedisDistributedCacheDefaults.NotPresent)
            });
            await db.KeyExpireAsync(Key(key), TimeToLive(sliding, absolute));
        }

        public void Remove(string key) => Connect().KeyDelete(Key(key));

        public async Task RemoveAsync(string key, CancellationToken token = default)
        {
            var db = await ConnectAsync(token);
            await db.KeyDeleteAsync(Key(key));
        }
    }
}
