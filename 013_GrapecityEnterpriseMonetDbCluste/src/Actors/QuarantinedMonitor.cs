/*
 * Listens on the actor system's event stream for notice that this system was quarantined by a
 * remote system. In that case it runs coordinated shutdown with the actor-system-terminate reason.
 * The subscription is made in PreStart and removed in PostStop.
 */
using Akka.Actor;
using Akka.Cluster;
using Akka.Event;
using Akka.Remote;
using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Actors
{
    internal class QuarantinedMonitor : ReceiveActor
    {
        private readonly ILoggingAdapter _logger;
        private readonly Akka.Cluster.Cluster _cluster;

        public QuarantinedMonitor()
        {
            _logger = Logging.GetLogger(Context);
            _cluster = Akka.Cluster.Cluster.Get(Context.System);
            Receive<ThisActorSystemQuarantinedEvent>(m =>
            {
                _logger.Warning("This system {local} has been quarantined by the remote system {remote} and it will be restarted.", m.LocalAddress, m.RemoteAddress);
                // Only an event whose local address equals this node's cluster address triggers
                // shutdown. Other events are just logged.
                if (_cluster.SelfAddress.Equals(m.LocalAddress))
                {
                    _logger.Warning("restart actor system due to quarantine state");
                    CoordinatedShutdown.Get(Context.System).Run(CoordinatedShutdown.ActorSystemTerminateReason.Instance);
                }
            });
        }

        protected override void PreStart()
        {
            Context.System.EventStream.Subscribe(Context.Self, typeof(ThisActorSystemQuarantinedEvent));
        }

        protected override void PostStop()
        {
            Context.System.EventStream.Unsubscribe(Context.Self);
        }
    }
}
