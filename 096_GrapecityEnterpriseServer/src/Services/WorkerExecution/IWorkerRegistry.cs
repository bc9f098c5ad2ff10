/*
 * Tracks workers by WorkerInfo: they register, report alive, adjust task counts by a delta and
 * leave by URI, and StartWorkerQueue opens a queue for a set of requirement strings.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.WorkerExecution
{
    public interface IWorkerRegistry
    {
        WorkerInfo[] GetWorkers();

        IWorkerQueue StartWorkerQueue(IEnumerable<string> requirements);

        void SetWorkerAlive(WorkerInfo worker);

        void Register(WorkerInfo workerInfo);

        void Leave(System.Uri uri);

        void UpdateWorkerTaskCount(WorkerInfo worker, int delta);
    }
}
