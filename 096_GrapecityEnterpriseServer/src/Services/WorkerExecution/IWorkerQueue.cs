/*
 * Waits asynchronously for the next worker, with an optional cancellation token and a progress
 * callback that takes strings.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.WorkerExecution
{
    public interface IWorkerQueue
    {
        Task<WorkerInfo> WaitNextWorker(
            CancellationToken? cancellationToken,
            System.Action<string> progress = null);
    }
}
