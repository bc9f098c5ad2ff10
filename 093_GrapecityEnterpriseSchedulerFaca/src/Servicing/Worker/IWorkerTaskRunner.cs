/*
 * A worker runs a simple request to a response; ISupportStreams is a separate contract for writing
 * a response to a stream.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Facade.Servicing.Worker
{
    public interface IWorkerTaskRunner : IDisposable
    {
        Task<TaskResponseMessage> RunAsync(TaskSimpleRequestMessage task, CancellationToken token);

    }
    public interface ISupportStreams
    {
        Task ResponseTo(Stream stream, CancellationToken token);
    }
}
