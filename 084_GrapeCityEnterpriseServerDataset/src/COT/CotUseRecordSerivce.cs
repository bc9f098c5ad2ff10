/*
 * Throttles storage writes of cot usage records per key. AddOrUpdateLastUsedTime keeps the ticks
 * of each key's last write in a private size-limited MemoryCache. While it checks that time and
 * writes, it holds one of a fixed set of striped locks, chosen by the key's hash. A write runs as
 * local admin and either inserts a CotUseRecord or updates the existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using Grapecity.Enterprise.Server.Dataset.GlobalLockService;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    internal class CotUseRecordSerivce : ICotUseRecordService
    {
        private readonly IMemoryCache _cache;
        private readonly ILogger _logger;
        private readonly IConfiguration _configuration;
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly IGlobalLockService _lockService;
        /// <summary>
        /// One lock per processor: calls for the same key are serialized, while different keys
        /// mostly map to different locks.
        /// </summary>
        private readonly object[] _locks;
        private const string ConfigPath = "server:queue";
        /// <summary>
        /// One hour in ticks, 36,000,000,000, the gap that must pass before a key is written again.
        /// </summary>
        private static long _durationTicks = TimeSpan.FromHours(1).Ticks;
        private static TimeSpan _expiryTime = TimeSpan.FromDays(3);
        private readonly MemoryCacheEntryOptions _cacheEntryOptions;
        private readonly object _cleanLock = new object();                                            
        private const string LockCategory = "CotEntry";

        public CotUseRecordSerivce(IConfiguration configuration, ILoggerFactory loggerFactory, 
            IStorageSessionFactory sessionFactory,IGlobalLockService lockService)
        {

            _logger = loggerFactory.CreateLogger<CotUseRecordSerivce>();
            _configuration = configuration;
            _sessionFactory = sessionFactory;
            _lockService = lockService;

            // Each entry has Size 8, so the limit of 10,485,760 holds at most 1,310,720 keys at
            // once.
            _cache = new MemoryCache(new MemoryCacheOptions()
            {
                SizeLimit = 1024 * 1024 * 10
            });

            // Sliding expiration: reading or setting a key within three days keeps it cached, so
            // only a key idle that long gets an immediate write on its next use.
            _cacheEntryOptions = new MemoryCacheEntryOptions()
            {
                Size = 8,
                SlidingExpiration = _expiryTime
            };
            _cacheEntryOptions.PostEvictionCallbacks.Add(new PostEvictionCallbackRegistration()
            {
                EvictionCallback = OnCotEvicted,
                State = null
            });
            var lockerCount = Environment.ProcessorCount;
            _locks = new object[lockerCount];
            for (int i = 0; i < lockerCount; i++)
            {
                _locks[i] = new object();
            }
        }



        public void AddOrUpdateLastUsedTime(string cotKey)
        {
            lock (GetLock(cotKey))
            {
                // A hit writes only once more than an hour has passed since the cached time, while
                // a miss writes at once. Either way the cache is then set even if the write
                // failed, because failures are only logged below.
                var existValue = _cache.TryGetValue(cotKey, out var v);
                if (existValue)
                {
                    // The cached value is refreshed after each storage write here, so storage is
                    // written at most once per hour.
                    var time = (long)v;
                    //每隔一小时更新一次数据库
                    if (DateTime.Now.Ticks - time > _durationTicks)
                    {
                        AddOrUpdateCotUseRecord(cotKey);
                        _cache.Set(cotKey, (DateTime.Now.Ticks), _cacheEntryOptions);
                    };
                }
                else
                {
                    AddOrUpdateCotUseRecord(cotKey);
                    _cache.Set(cotKey, (DateTime.Now.Ticks), _cacheEntryOptions);
                }
            }
        }

        private void AddOrUpdateCotUseRecord(string cotKey)
        {
            using (var storageSession = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                // The lookup runs outside the try, so a failing query reaches the caller, while
                // failures in Add, Update or ApplyChanges are only logged.
                var updateEntry = storageSession.Query<CotUseRecord>().Where(c => c.Value.CotKey == cotKey).FirstOrDefault();
                try
                {
                    if (updateEntry == null)
                    {
                        storageSession.Add(new CotUseRecord
                        {
                            CotKey = cotKey
                        });
                    }
                    else
                    {
                        // The existing record is passed back to Update with its current value.
                        storageSession.Update(updateEntry.Id, updateEntry.Value, null, null, true);
                    }
                    storageSession.ApplyChanges();
                }
                catch (Exception e)
                {
                    _logger.LogWarning("Add or update cot use record failed, cotKey:" + cotKey + ", exception:" + e.Message);
                }
            }
        }

        /// <summary>
        /// Deletes every listed record and applies them in one ApplyChanges; an empty list does
        /// nothing, and a failure is logged and rethrown.
        /// </summary>
        private void DeleteCotUseRecord(IStorageSession adminSession, List<string> toBeDeletedIds)
        {
            if (toBeDeletedIds.Any())
            {
                try
                {
                    foreach (var id in toBeDeletedIds)
                    {
                        adminSession.Delete<CotUseRecord>(id);
                    }
                    adminSession.ApplyChanges();
                }
                catch (Exception e)
                {
                    _logger.LogWarning("Delete cot use record failed, ids:" + string.Join(",", toBeDeletedIds) + ", exception:" + e.Message);
                    throw e;
                }
            }
        }

        private object GetLock(string key)
        {
            // Clearing the sign bit keeps the index non-negative: hash -5 becomes 2147483643,
            // which with 8 locks gives index 3. String hashes vary between processes, so an index
            // holds only within one.
            var hashCode = key.GetHashCode() & int.MaxValue;
            var lockerIndex = hashCode % _locks.Length;
            return _locks[lockerIndex];
        }

        private void OnCotEvicted(object key, object value, EvictionReason reason, object state)
        {
            _logger.LogDebug($"Removed Cot {key} use record cache. Reason = {reason}.");
        }

        private TimeSpan GetExecuteLimit()
        {
            // Reads server:queue:maxExecLimit as whole seconds; a missing value gives zero.
            return TimeSpan.FromSeconds(_configuration.GetSection(ConfigPath).GetValue<int>("maxExecLimit"));
        }

    }
}
