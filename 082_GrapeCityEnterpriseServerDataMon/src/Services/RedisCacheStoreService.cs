/*
 * Stores the same cache data in Redis, so several server processes share one view of data
 * monitoring state. Models live in the Redis hash at DataMonitoringCacheStoreKey and first trigger
 * times in the hash at DataMonitoringTriggerCacheStoreKey, each field named by data monitoring id.
 * Every method opens the hash afresh through GetDictionary and works on it directly.
 */
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using Microsoft.Extensions.Logging;
using NewLife.Caching;
using NewLife.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Services
{
    internal class RedisCacheStoreService : ICacheStoreService
    {
        private readonly Redis _redis;
        private readonly ILogger _logger;
        private const string DataMonitoringCacheStoreKey = "Data:Monitoring:Store";
        private const string DataMonitoringTriggerCacheStoreKey = "Data:Monitoring:Trigger:Store";
        /// <summary>
        /// 初始化redis客户端
        /// </summary>
        /// <param name="connectionString"></param>
        public RedisCacheStoreService(string connectionString, ILogger logger)
        {
            // The client is created and initialised once from the connection string, and every
            // later call reuses it.
            _redis = new FullRedis();
            _redis.Init(connectionString);
            _logger = logger;
        }

        public void AddOrUpdateDataMonitoringInfo(DataMonitoringCacheModel info)
        {
            var dic = _redis.GetDictionary<DataMonitoringCacheModel>(DataMonitoringCacheStoreKey);
            dic.Add(info.Id, info);
        }

        public Dictionary<string, DataMonitoringCacheModel> GetDataMonitoringInfosMap(List<string> dataMonitoringIds)
        {
            // The cast to RedisHash is needed for HMGet; if it yields null, the method returns an
            // empty map, just as it does for an empty store or an empty id list.
            var dic = _redis.GetDictionary<DataMonitoringCacheModel>(DataMonitoringCacheStoreKey) as NewLife.Caching.RedisHash<string, DataMonitoringCacheModel>;
            if (dic == null || dic.Count == 0 || dataMonitoringIds == null || dataMonitoringIds.Count == 0)
            {
                return new Dictionary<string, DataMonitoringCacheModel>();
            }
            // HMGet fetches all requested fields in one round trip and returns null for ids not
            // stored, and those nulls are dropped. Results are keyed by each model's own Id, so a
            // repeated id in the request makes ToDictionary throw on the duplicate key.
            var res = dic.HMGet(dataMonitoringIds.ToArray())
                .Where(d => d != null)
                .ToDictionary(k => k.Id);

            return res;
        }

        public DataMonitoringCacheModel GetDataMonitoringInfo(string dataMonitoringId)
        {
            var dic = _redis.GetDictionary<DataMonitoringCacheModel>(DataMonitoringCacheStoreKey);
            dic.TryGetValue(dataMonitoringId, out var model);
            return model;
        }

        public bool RemoveDataMonitoringInfo(string dataMonitoringId)
        {
            var dic = _redis.GetDictionary<DataMonitoringCacheModel>(DataMonitoringCacheStoreKey);
            return dic.Remove(dataMonitoringId);
        }

        public void Clear()
        {
            // Deletes the whole model hash; the trigger time hash is left as is.
            _redis.Remove(DataMonitoringCacheStoreKey);
        }


        public DateTime? GetFirstTriggerTimeCache(string dataMonitoringId)
        {
            var dic = _redis.GetDictionary<DateTime?>(DataMonitoringTriggerCacheStoreKey);
            dic.TryGetValue(dataMonitoringId, out var res);
            return res;
        }

        public DateTime AddOrUpdateFirstTriggerTimeCache(string dataMonitoringId, DateTime executionTime)
        {
            var dic = _redis.GetDictionary<DateTime?>(DataMonitoringTriggerCacheStoreKey);
            dic.Add(dataMonitoringId, executionTime);
            return executionTime;
        }

        public bool ClearFirstTriggerTimeCache(string dataMonitoringId)
        {
            var dic = _redis.GetDictionary<DateTime?>(DataMonitoringTriggerCacheStoreKey);
            return dic.Remove(dataMonitoringId);
        }
    }
}
