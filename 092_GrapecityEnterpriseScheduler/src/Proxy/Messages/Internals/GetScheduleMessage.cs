/*
 * Empty request that ScheduleProxyActor forwards to its child, paired with an ack whose settable
 * Schedule property holds an actor reference in reply.
 */
using Akka.Actor;
using Grapecity.Enterprise.Scheduler.Proxy.Actors;

namespace Grapecity.Enterprise.Scheduler.Proxy.Messages.Internals
{
    internal class GetScheduleMessage
    {
        public GetScheduleMessage()
        {
        }

    }

    internal class GetScheduleAckMessage
    {
        public IActorRef Schedule
        {
            get;
            set;
        }
    }
}
