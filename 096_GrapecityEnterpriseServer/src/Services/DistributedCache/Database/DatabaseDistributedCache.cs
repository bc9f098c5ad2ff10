using System;
using System.Data.Common;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;

namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database
{
    /// <summary>
    /// Distributed cache in a table (Tables.CacheTableName) of the data extraction database. Each
    /// engine supplies its connection and its SQL (ISqlQueries); the table is created on first use
    /// and expired rows are deleted every ExpiredItemsDeletionInterval.
    /// </summary>
    public abstract class DatabaseDistributedCache : IDatabaseDistributedCacheService
    {
        private readonly DatabaseCacheOptions _options;
        private readonly ISqlQueries _queries;
        private readonly SemaphoreSlim _schemaLock = new SemaphoreSlim(1, 1);
        private volatile bool _schemaReady;
        private readonly Timer _deletionTimer;

        protected DatabaseDistributedCache(string connectionString, DatabaseCacheOptions options, IConfiguration configuration, ISqlQueries queries)
        {
            ConnectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
            _options = options ?? new DatabaseCacheOptions();
            _queries = queries;
            var interval = _options.ExpiredItemsDeletionInterval;
            if (interval < TimeSpan.FromMinutes(DistributedCacheServiceDefaults.MinumumExpiredItemsDeletionInterval))
            {
                interval = TimeSpan.FromMinutes(DistributedCacheServiceDefaults.MinumumExpiredItemsDeletionInterval);
            }
            _deletionTimer = new Timer(_ => DeleteExpiredItems(), null, interval, interval);
        }

        public abstract StorageEngineDatabaseType StorageEngineType { get; }

        public string ConnectionString { get; }

        public bool EnableAutoSliding => _options.EnableAutoSliding;

        protected abstract DbConnection CreateConnection();

        /// <summary>
        /// Extra objects the engine's queries need besides the table (for example a stored
        /// function), made once after the table.
        /// </summary>
        protected virtual void CreateSchemaObjects(DbConnection connection)
        {
        }

        private DbConnection Open()
        {
            var connection = CreateConnection();
            connection.Open();
            if (!_schemaReady)
            {
                _schemaLock.Wait();
                try
                {
                    if (!_schemaReady)
                    {
                        using (var command = Command(connection, _queries.GetTableInfo))
                        {
                            if (command.ExecuteScalar() == null)
                            {
                                using var create = Command(connection, string.Format(_queries.CreateTable, Tables.CacheTableName));
                                create.ExecuteNonQuery();
                            }
                        }
                        CreateSchemaObjects(connection);
                        _schemaReady = true;
                    }
                }
                finally
                {
                    _schemaLock.Release();
                }
            }
            return connection;
        }

        protected static DbCommand Command(DbConnection connection, string sql, params (string name, object value)[] parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = value ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        /// <summary>
        /// Sliding seconds and absolute expiry of an entry set with these options; without options
        /// the default sliding expiration applies.
        /// </summary>
        private (long? sliding, DateTimeOffset? absolute) Expiry(DistributedCacheEntryOptions options, DateTimeOffset utcNow)
        {
            if (options == null)
            {
                return ((long)_options.DefaultSlidingExpiration.TotalSeconds, null);
            }
            DateTimeOffset? absolute = options.AbsoluteExpiration;
            if (options.AbsoluteExpirationRelativeToNow.HasValue)
            {
                absolute = utcNow + options.AbsoluteExpirationRelativeToNow.Value;
            }
            long? sliding = options.SlidingExpiration.HasValue ? (long)options.SlidingExpiration.Value.TotalSeconds : null;
            if (sliding == null && absolute == null)
            {
                sliding = (long)_options.DefaultSlidingExpiration.TotalSeconds;
            }
            return (sliding, absolute);
        }

        protected virtual object TimeValue(DateTimeOffset value) => value.UtcDateTime;

        public byte[] Get(string key)
        {
            using var connection = Open();
            var now = TimeValue(DateTimeOffset.UtcNow);
            byte[] value;
            using (var command = Command(connection, _queries.GetCacheItemValue, ("cache_key", key), (Parameters.UtcNow, now)))
            {
                value = command.ExecuteScalar() as byte[];
            }
            if (value != null && EnableAutoSliding)
            {
                using var refresh = Command(connection, _queries.RefreshCacheItem, ("cache_key", key), (Parameters.UtcNow, now));
                refresh.ExecuteNonQuery();
            }
            return value;
        }

        public Task<byte[]> GetAsync(string key, CancellationToken token = default) => Task.Run(() => Get(key), token);

        public Stream GetStream(string key)
        {
            var value = Get(key);
            return value == null ? null : new MemoryStream(value);
        }

        public async Task<Stream> GetStreamAsync(string key, CancellationToken token = default)
        {
            var value = await GetAsync(key, token);
            return value == null ? null : new MemoryStream(value);
        }

        public void Set(string key, byte[] value, DistributedCacheEntryOptions options)
        {
            var utcNow = DateTimeOffset.UtcNow;
            var (sliding, absolute) = Expiry(options, utcNow);
            using var connection = Open();
            using var command = Command(connection, _queries.SetCacheItem,
                ("cache_key", key), ("cache_value", value), (Parameters.UtcNow, TimeValue(utcNow)),
                ("sliding_expiration_in_seconds", sliding), ("absolute_expiration", absolute.HasValue ? TimeValue(absolute.Value) : null));
            command.ExecuteNonQuery();
        }

        public Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default)
            => Task.Run(() => Set(key, value, options), token);

        /// <summary>
        /// A null stream clears the entry.
        /// </summary>
        public void SetStream(string key, Stream stream, DistributedCacheEntryOptions options)
        {
            if (stream == null)
            {
                Remove(key);
                return;
            }
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            Set(key, memory.ToArray(), options);
        }

        public Task SetStreamAsync(string key, Stream stream, DistributedCacheEntryOptions options, CancellationToken token = default)
            => Task.Run(() => SetStream(key, stream, options), token);

        public bool Exist(string key)
        {
            using var connection = Open();
            using var command = Command(connection, _queries.ExistCacheKey, ("cache_key", key), (Parameters.UtcNow, TimeValue(DateTimeOffset.UtcNow)));
            return command.ExecuteScalar() != null;
        }

        public Task<bool> ExistAsync(string key, CancellationToken token = default) => Task.Run(() => Exist(key), token);

        public void Refresh(string key)
        {
            using var connection = Open();
            using var command = Command(connection, _queries.RefreshCacheItem, ("cache_key", key), (Parameters.UtcNow, TimeValue(DateTimeOffset.UtcNow)));
            command.ExecuteNonQuery();
        }

        public Task RefreshAsync(string key, CancellationToken token = default) => Task.Run(() => Refresh(key), token);

        /// <summary>
        /// Gives the entry new expiry settings, counted from now.
        /// </summary>
        public void Refresh(string key, DistributedCacheEntryOptions options)
        {
            var utcNow = DateTimeOffset.UtcNow;
            var (sliding, absolute) = Expiry(options, utcNow);
            using var connection = Open();
            using var command = Command(connection, _queries.RefreshCacheByOptions,
                ("cache_key", key), (Parameters.UtcNow, TimeValue(utcNow)),
                ("sliding_expiration_in_seconds", sliding), ("absolute_expiration", absolute.HasValue ? TimeValue(absolute.Value) : null));
            command.ExecuteNonQuery();
        }

        public Task RefreshAsync(string key, DistributedCacheEntryOptions options, CancellationToken token = default)
            => Task.Run(() => Refresh(key, options), token);

        public void Remove(string key)
        {
            using var connection = Open();
            using var command = Command(connection, _queries.RemoveCacheItem, ("cache_key", key));
            command.ExecuteNonQuery();
        }

        public Task RemoveAsync(string key, CancellationToken token = default) => Task.Run(() => Remove(key), token);

        private void DeleteExpiredItems()
        {
            try
            {
                using var connection = Open();
                using var command = Command(connection, string.Format(_queries.RemoveExpiredCacheItems, Tables.CacheTableName), (Parameters.UtcNow, TimeValue(DateTimeOffset.UtcNow)));
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Serilog.Log.Warning(e, "Deleting expired distributed cache items failed.");
            }
        }
    }
}
