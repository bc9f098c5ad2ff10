using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Services
{
    /// <summary>
    /// Run status of each data monitoring and the time its notification window started; kept in
    /// memory (MemoryCacheStoreService) or, with several servers, in Redis (RedisCacheStoreService).
    /// </summary>
    public interface ICacheStoreService
    {
        DateTime? GetFirstTriggerTimeCache(string dataMonitoringId);

        DateTime AddOrUpdateFirstTriggerTimeCache(string dataMonitoringId, DateTime executionTime);

        bool ClearFirstTriggerTimeCache(string dataMonitoringId);

        void AddOrUpdateDataMonitoringInfo(DataMonitoringCacheModel model);

        void Clear();

        bool RemoveDataMonitoringInfo(string dataMonitoringId);

        Dictionary<string, DataMonitoringCacheModel> GetDataMonitoringInfosMap(List<string> dataMonitoringIds);

        DataMonitoringCacheModel GetDataMonitoringInfo(string dataMonitoringId);
    }
}
