using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Worker.Messages.Internals
{
    /// <summary>
    /// Hands the task request to the runner created for it on the worker node.
    /// </summary>
    internal class RunTaskMessage
    {
        public TaskSimpleRequestMessage Task { get; set; }
    }

    /// <summary>
    /// Cancels every task running or transporting its result on the worker node.
    /// </summary>
    internal class CancelAllTasksMessage
    {
    }

    internal class ConfirmCancelAllTasksMessage
    {
    }
}
