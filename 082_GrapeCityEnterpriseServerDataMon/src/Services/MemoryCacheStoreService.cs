/*
 * Keeps data monitoring models and their first trigger times in process memory, in two separate
 * thread-safe dictionaries keyed by data monitoring id. Entries last only as long as the process,
 * so each running instance of the application sees its own copy.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Server.DataMonitoring.Services;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Services
{
    /// <summary>
    /// in memory缓存，非分布式
    /// </summary>
    internal class MemoryCacheStoreService : ICacheStoreService
    {
        private readonly ConcurrentDictionary<string, DataMonitoringCacheModel> _cache = new ConcurrentDictionary<string, DataMonitoringCacheModel>();
        private readonly ConcurrentDictionary<string, DateTime> _firstTriggerTime = new ConcurrentDictionary<string, DateTime>();
        public DateTime? GetFirstTriggerTimeCache(string dataMonitoringId)
        {
            if (_firstTriggerTime.ContainsKey(dataMonitoringId)) 
            { 
                return _firstTriggerTime[dataMonitoringId]; 
            }
            return null;
        }

        /// <summary>
        /// Overwrites any earlier time and returns executionTime in both branches, so keeping the
        /// earliest trigger depends on callers reading GetFirstTriggerTimeCache first.
        /// </summary>
        public DateTime AddOrUpdateFirstTriggerTimeCache(string dataMonitoringId, DateTime executionTime)
        {
            return _firstTriggerTime.AddOrUpdate(dataMonitoringId,
                executionTime,
                (key, oldValue) =>
                {
                    return executionTime;
                });
        }

        public bool ClearFirstTriggerTimeCache(string dataMonitoringId)
        {
            return _firstTriggerTime.TryRemove(dataMonitoringId, out _);
        }

        public void AddOrUpdateDataMonitoringInfo(DataMonitoringCacheModel model)
        {
            // Replaces any stored model with the same Id by this instance; a null model.Id makes
            // ConcurrentDictionary throw ArgumentNullException.
            _cache.AddOrUpdate(
                model.Id,
                model,
                (key, oldValue) => model
            );
        }

        public void Clear()
        {
           // Only the model map is emptied; first trigger times survive a Clear.
           _cache.Clear();
        }

        public bool RemoveDataMonitoringInfo(string dataMonitoringId)
        {
            if (_cache.TryRemove(dataMonitoringId, out _))
                return true;
            return false;
        }

        public Dictionary<string, DataMonitoringCacheModel> GetDataMonitoringInfosMap(List<string> dataMonitoringIds)
        {
            if (_cache.IsEmpty || dataMonitoringIds == null || dataMonitoringIds.Count == 0)
            {
                return new Dictionary<string, DataMonitoringCacheModel>();
            }

            // Filters the stored keys against the requested list, so duplicate or unknown ids in
            // the request do no harm: ids ["a","b"] with only "a" stored give {"a": model}.
            var res = _cache
                .Where(c => dataMonitoringIds.Contains(c.Key))
                .ToDictionary(k => k.Key, v => v.Value);

            return res;
        }

        public DataMonitoringCacheModel GetDataMonitoringInfo(string dataMonitoringId)
        {
           if (_cache.TryGetValue(dataMonitoringId, out var model))
            {
                return model;
            }
            return null;
        }
    }
}
