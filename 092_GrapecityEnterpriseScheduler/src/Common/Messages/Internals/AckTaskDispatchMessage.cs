/*
 * Reports whether a task's dispatch succeeded, with its error on failure and the runner's actor
 * reference.
 */
using Akka.Actor;
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals
{
    internal class AckTaskDispatchMessage
    {
        public TaskID TaskID { get; set; }
        public bool Succeeded { get; set; }
        public TaskError Error { get; set; }
        public IActorRef Runner { get; set; }
    }
}
