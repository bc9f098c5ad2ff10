/*
 * Per-task record of entity work. Each entity is registered by id, then updated with progress, a
 * success row count or a failure exception. GetAllEntityProcesses lists those records and GetTask
 * returns the task.
 */
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    public interface ICacheModeTaskInfo
    {
        void RecordEntity(string entityId);

        void RecordEntitySuccess(string entityId, long rowCount);
        void RecordEntityProcess(string entityId, Progress progress);
        void RecordEntityFail(string entityId, Exception exception);
        
        IReadOnlyList<IEntityProcess> GetAllEntityProcesses();

        ICacheModeTask GetTask();
    }
}
