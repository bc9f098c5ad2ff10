/*
 * Asks that the task with the given ID be cancelled.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals
{
    internal class CancelTaskMessage
    {
        public TaskID TaskID { get; set; }
    }
}
