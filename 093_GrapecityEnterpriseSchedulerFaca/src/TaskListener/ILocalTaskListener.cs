/*
 * Interceptor hooks for local task execution, covering processing, result retrieval and completion
 * handling. Each hook receives the execution context, its inputs and a next delegate, and by
 * default forwards the same arguments to next. An implementation can therefore act before or after
 * next, change arguments or results, or return without calling next to stop the chain.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Scheduler.Facade.Context;

namespace Grapecity.Enterprise.Scheduler.Facade.TaskListener
{
    public interface ILocalTaskListener : IListener
    {
        Task<TaskResponseMessage> ProcessAsync(IExecutionContext context, TaskRequestMessage task,
            CancellationToken token, Listener_ProcessAsyncDelegate next) => next(context, task, token);

        /// <summary>
        /// Each nested delegate has the hook's parameters minus next, so a listener calls next
        /// exactly as its own caller called it.
        /// </summary>
        public delegate Task<TaskResponseMessage>
            Listener_ProcessAsyncDelegate(IExecutionContext context,
                TaskRequestMessage task,
                CancellationToken token);

        Task<IReadResultDirective> GetResult(IExecutionContext context, TaskRequestMessage task,
            TaskResponseMessage response,
            CancellationToken token, Listener_GetResultDelegate next) => next(context, task, response, token);

        /// <summary>
        /// GetResult's continuation also receives the response, letting a listener inspect or
        /// replace it before the result directive is produced.
        /// </summary>
        public delegate Task<IReadResultDirective> Listener_GetResultDelegate(IExecutionContext context,
            TaskRequestMessage task,
            TaskResponseMessage response,
            CancellationToken token);

        /// <summary>
        /// Completion takes no token, so this stage cannot be cancelled through the chain.
        /// </summary>
        Task HandleComplete(IExecutionContext context, TaskResponseMessage result,
            Listener_HandleCompleteDelegate next) => next(context, result);

        public delegate Task Listener_HandleCompleteDelegate(IExecutionContext context,
            TaskResponseMessage result);
    }
}
