/*
 * Empty request that ScheduleProxyActor forwards to its child, paired with an ack whose settable
 * Metrics property carries an actor reference.
 */
using Akka.Actor;
using Grapecity.Enterprise.Scheduler.Proxy.Actors;

namespace Grapecity.Enterprise.Scheduler.Proxy.Messages.Internals
{
    internal class GetMetricsMessage
    {
        public GetMetricsMessage()
        {
        }

    }

    internal class GetMetricsAckMessage
    {
        public IActorRef Metrics
        {
            get;
            set;
        }
    }
}
