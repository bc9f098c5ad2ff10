/*
 * Replies to a cancel request for a task; Confirmed tells whether cancellation was accepted.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals
{
    internal class ConfirmCancelTaskMessage
    {
        public TaskID TaskID { get; set; }
        public bool Confirmed { get; set; }
    }
}
