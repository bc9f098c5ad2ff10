/*
 * Picks one cache back end when constructed, using configuration, and then passes every cache call
 * on to it. The mode setting defaults to Database and is parsed without regard to case. Database
 * mode chooses a provider from the storage type and connection string. Redis mode builds a
 * connection string from a key=value setting. InMemory mode throws. Both builders read the same
 * deletion interval, sliding expiration and auto-sliding settings, so one set of values applies
 * whichever back end is chosen. The inner service is set only in the constructor, so all members
 * read through the same instance.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services.DistributedCache.Database;
using Grapecity.Enterprise.Server.Services.DistributedCache.Database.Kingbase;
using Grapecity.Enterprise.Server.Services.DistributedCache.Database.MySql;
using Grapecity.Enterprise.Server.Services.DistributedCache.Database.Oracle;
using Grapecity.Enterprise.Server.Services.DistributedCache.Database.Postgres;
using Grapecity.Enterprise.Server.Services.DistributedCache.Database.SqlServer;
using Grapecity.Enterprise.Server.Services.DistributedCache.Redis;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using GrapeCity.Enterprise.Storage;
using NewLife;

namespace Grapecity.Enterprise.Server.Services.DistributedCache
{
    public class FennetixDistributedCacheService : IFennetixDistributedCacheService, IDistributedCache
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced; every interface member below passes
        /// its call to this object.
        /// </summary>
        private readonly IFennetixDistributedCacheService _distributedCache;

        public FennetixDistributedCacheService(IConfiguration configuration)
        {
            // If the key is absent, the text "Database" is parsed instead, so an unconfigured
            // server uses the database cache. Because parsing ignores case, "redis" and "REDIS"
            // both select Redis.
            string distributedCacheModeConfig = configuration.GetValue<string>(ConfigurationKeys.DistributedDatabaseCache_Mode, DistributedCacheMode.Database.ToString());
            if (!Enum.TryParse(distributedCacheModeConfig, true, out DistributedCacheMode distributedCacheMode))
            {
                // A mode that cannot be parsed stops construction, so no cache instance exists
                // afterwards.
                throw new Exception($"Invalid distributed cache mode.");
            }

            switch (distributedCacheMode)
            {
                case DistributedCacheMode.Database:
                    _distributedCache = BuildDatabaseDistributedCacheService(configuration);
                    break;
                case DistributedCacheMode.Redis:
                    _distributedCache = BuildRedisDistributedCacheService(configuration);
                    break;
                case DistributedCacheMode.InMemory:
                    _distributedCache = BuildInMemoryDistributedCacheService(configuration);
                    break;
                // Reached when Enum.TryParse accepts a numeric string that matches no named mode,
                // since such strings still parse successfully.
                default:
                    throw new Exception($"Unsupported distributed cache mode.");
            }
        }

        private IFennetixDistributedCacheService BuildDatabaseDistributedCacheService(IConfiguration configuration)
        {
            // The storage type is required here. A missing key gives null, which fails to parse
            // and throws below.
            string storageTypeConfig = configuration[ConfigurationKeys.DataExtraction_StorageType];
            if (!Enum.TryParse(storageTypeConfig, true, out StorageEngineDatabaseType storageType))
            {
                throw new Exception($"Invalid data extraction storage database type.");
            }

            string connectionString = configuration[ConfigurationKeys.DataExtraction_ConnectionString];
            // A blank or whitespace-only connection string is rejected before any provider is
            // built.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new Exception($"Empty data extraction storage database connection string.");
            }

            // Absent keys give a 30-minute deletion interval, a 20-minute sliding expiration and
            // auto-sliding turned on. The numbers are minutes, so 30 becomes a TimeSpan of
            // 00:30:00.
            int? expiredItemDeletionIntervalInMinutes = configuration.GetValue<int?>(ConfigurationKeys.DistributedDatabaseCache_ExpiredItemsDeletionInterval, 30);
            int? defaultSlidingExpirationInMinutes = configuration.GetValue<int?>(ConfigurationKeys.DistributedDatabaseCache_DefaultSlidingExpiration, 20);
            bool? enableAutoSliding = configuration.GetValue<bool?>(ConfigurationKeys.DistributedDatabaseCache_EnableAutoSliding, true);

            DatabaseCacheOptions databaseCacheOptions = new DatabaseCacheOptions
            {
                ExpiredItemsDeletionInterval = TimeSpan.FromMinutes(expiredItemDeletionIntervalInMinutes.Value),
                DefaultSlidingExpiration = TimeSpan.FromMinutes(defaultSlidingExpirationInMinutes.Value),
                EnableAutoSliding = enableAutoSliding.Value
            };

            // build the database distributed cache service
            switch (storageType)
            {
                // Each storage type maps to its own provider class, and each receives the same
                // connection string, options and configuration.
                case StorageEngineDatabaseType.SqlServer:
                    return new SqlServerDistributedCache(connectionString, databaseCacheOptions, configuration);
                case StorageEngineDatabaseType.MySql:
                    return new MySqlDistributedCache(connectionString, databaseCacheOptions, configuration);
                case StorageEngineDatabaseType.Postgres:
                    return new PostgresDistributedCache(connectionString, databaseCacheOptions, configuration);
                case StorageEngineDatabaseType.Oracle:
                    return new OracleDistributedCache(connectionString, databaseCacheOptions, configuration);
                case StorageEngineDatabaseType.Kingbase:
                    return new KingbaseDistributedCache(connectionString, databaseCacheOptions, configuration);
                default:
                    // Reached for a storage type that parsed but has no provider case above.
                    throw new Exception($"Invalid data extraction storage type '{storageType}'.");
            }
        }

        private IFennetixDistributedCacheService BuildRedisDistributedCacheService(IConfiguration configuration)
        {
            string redisConfigString = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
            if (string.IsNullOrWhiteSpace(redisConfigString))
            {
                throw new Exception($"Empty Redis configuration string.");
            }

            // Commas with no semicolon mean comma-separated pairs; otherwise semicolons separate
            // them. "Server=a,Port=6379" splits on commas, while "Server=a;Password=x,y" splits on
            // semicolons, which keeps the comma inside the password.
            var dict = (redisConfigString.Contains(',') && !redisConfigString.Contains(';'))
                ? redisConfigString.SplitAsDictionary("=", ",")
                : redisConfigString.SplitAsDictionary("=", ";");
            // The pairs are looked up by the exact names Server, UserName, Password, Db and Port,
            // and the text values are trimmed.
            string server = dict["Server"]?.Trim();
            string user = dict["UserName"]?.Trim();
            string password = dict["Password"]?.Trim();
            int databaseIndex = dict["Db"].ToInt();
            int port = dict["Port"].ToInt();
            // The port is appended only when it is positive and the server has no colon yet. For
            // example, Server=cache1 and Port=6380 give "cache1:6380", while Server=cache1:6379 is
            // left as it is.
            if (port > 0 && !server.Contains(":"))
            {
                server += ":" + port;
            }
            // Produces StackExchange.Redis comma-separated configuration, for example
            // "cache1:6380,user=u,password=p". The database index is not part of this string; it
            // travels in the options instead.
            string connectionString = $"{server},user={user},password={password}";

            // These are the same DistributedDatabaseCache keys and defaults that the database path
            // uses, so the Redis cache shares those expiration settings.
            int? expiredItemDeletionIntervalInMinutes = configuration.GetValue<int?>(ConfigurationKeys.DistributedDatabaseCache_ExpiredItemsDeletionInterval, 30);
            int? defaultSlidingExpirationInMinutes = configuration.GetValue<int?>(ConfigurationKeys.DistributedDatabaseCache_DefaultSlidingExpiration, 20);
            bool? enableAutoSliding = configuration.GetValue<bool?>(ConfigurationKeys.DistributedDatabaseCache_EnableAutoSliding, true);
            // Defaults to an empty instance name when the key is absent.
            string instanceName = configuration.GetValue(ConfigurationKeys.DistributedMemoryCache_InstanceName, "");

            RedisDistributedCacheOptions redisDistributedCacheOptions = new RedisDistributedCacheOptions
            {
                ExpiredItemsDeletionInterval = TimeSpan.FromMinutes(expiredItemDeletionIntervalInMinutes.Value),
                DefaultSlidingExpiration = TimeSpan.FromMinutes(defaultSlidingExpirationInMinutes.Value),
                EnableAutoSliding = enableAutoSliding.Value,
                InstanceName = instanceName,
                DatabaseIndex = databaseIndex
            };

            return new RedisDistributedCacheService(connectionString, redisDistributedCacheOptions);
        }

        /// <summary>
        /// Always throws, so selecting InMemory mode makes the constructor fail.
        /// </summary>
        private IFennetixDistributedCacheService BuildInMemoryDistributedCacheService(IConfiguration configuration)
        {
            // 平台配置中留有这部分以防将来扩展，但是现在无法直接支持
            throw new Exception($"InMemory distributed cache is not supported now.");
        }

        #region IFennetixDistributedCacheService

        /// <summary>
        /// This member and all the members below it pass their arguments straight to the chosen
        /// provider, so results and exceptions are those of that provider.
        /// </summary>
        public bool EnableAutoSliding 
            => _distributedCache.EnableAutoSliding;

        public bool Exist(string key) 
            => _distributedCache.Exist(key);
        public Task<bool> ExistAsync(string key, CancellationToken token = default) 
            => _distributedCache.ExistAsync(key, token);

        public byte[] Get(string key) 
            => _distributedCache.Get(key);
        public Task<byte[]> GetAsync(string key, CancellationToken token = default) 
            => _distributedCache.GetAsync(key, token);

        public Stream GetStream(string key) 
            => _distributedCache.GetStream(key);
        public Task<Stream> GetStreamAsync(string key, CancellationToken token = default) 
            => _distributedCache.GetStreamAsync(key, token);

        public void Refresh(string key) 
            => _distributedCache.Refresh(key);
        public void Refresh(string key, DistributedCacheEntryOptions options) 
            => _distributedCache.Refresh(key, options);
        public Task RefreshAsync(string key, CancellationToken token = default) 
            => _distributedCache.RefreshAsync(key, token);
        public Task RefreshAsync(string key, DistributedCacheEntryOptions options, CancellationToken token = default) 
            => _distributedCache.RefreshAsync(key, options, token);

        public void Remove(string key) 
            => _distributedCache.Remove(key);
        public Task RemoveAsync(string key, CancellationToken token = default) 
            => _distributedCache.RemoveAsync(key, token);

        public void Set(string key, byte[] value, DistributedCacheEntryOptions options) 
            => _distributedCache.Set(key, value, options);
        public Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default) 
            => _distributedCache.SetAsync(key, value, options, token);

        public void SetStream(string key, Stream stream, DistributedCacheEntryOptions options) 
            => _distributedCache.SetStream(key, stream, options);
        public Task SetStreamAsync(string key, Stream stream, DistributedCacheEntryOptions options, CancellationToken token = default) 
            => _distributedCache.SetStreamAsync(key, stream, options, token);

        #endregion
    }
}
