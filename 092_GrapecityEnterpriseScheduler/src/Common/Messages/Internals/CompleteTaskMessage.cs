/*
 * Wraps a finished task's response message as its result.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals
{
    internal class CompleteTaskMessage
    {
        public TaskResponseMessage Result { get; set; }
    }
}
