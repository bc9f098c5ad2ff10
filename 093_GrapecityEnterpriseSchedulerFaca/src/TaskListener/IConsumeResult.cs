/*
 * Result consumer: Support checks a context and response, and ReadResult reads the result stream
 * for them under a cancellation token.
 */
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Facade.TaskListener
{
    public interface IConsumeResult : IListener
    {
        bool Support(IExecutionContext context,TaskResponseMessage response);

        Task ReadResult(IExecutionContext context,TaskResponseMessage response,Stream stream,CancellationToken token);
    }
}
