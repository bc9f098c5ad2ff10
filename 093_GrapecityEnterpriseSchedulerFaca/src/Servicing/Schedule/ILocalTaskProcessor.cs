/*
 * Local task processing: ProcessAsync turns a request into a response, GetResult uses both to get
 * a disposable result reader, and HandleComplete receives the response.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule
{
    public interface ILocalTaskProcessor : IDisposable
    {
        Task<TaskResponseMessage> ProcessAsync(TaskRequestMessage task, CancellationToken token);

        Task<IReadResultDirective> GetResult(TaskRequestMessage task,TaskResponseMessage response, CancellationToken token);

        Task HandleComplete(TaskResponseMessage result);
    }
}
