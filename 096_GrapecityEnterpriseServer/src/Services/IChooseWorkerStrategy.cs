/*
 * Strategy contract that picks a worker from a set of requirement strings.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IChooseWorkerStrategy
    {
        WorkerExecution.WorkerInfo GetWorker(IEnumerable<string> requirements);
    }
}
