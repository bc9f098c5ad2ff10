/*
 * A request for an available proxy actor for a task of a given type, and the reply that returns
 * that actor with the task ID.
 */
using Akka.Actor;
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals
{
    internal class GetAvailableProxyMessage
    {
        public TaskID TaskID { get; set; }
        public TaskType Type { get; set; }
    }

    internal class GetAvailableProxyAckMessage
    {
        public TaskID TaskID { get; set; }
        public IActorRef Proxy { get; set; }
    }
}
