/*
 * Watches the event stream for quarantine events and logs each as a warning. When the quarantined
 * local address is this cluster node's own address, it runs a coordinated shutdown that terminates
 * the actor system. The subscription is made in PreStart and removed in PostStop.
 */
using Akka.Actor;
using Akka.Cluster;
using Akka.Event;
using Akka.Remote;
using System;

namespace Grapecity.Enterprise.Scheduler.Common.Actors;

internal class QuarantinedMonitor : ReceiveActor
{
    private readonly ILoggingAdapter _logger;
    private readonly Cluster _cluster;

    public QuarantinedMonitor()
    {
        _logger = Context.GetLogger();
        _cluster = Cluster.Get(Context.System);

        Receive<ThisActorSystemQuarantinedEvent>(m =>
        {
            _logger.Warning("This system {local} has been quarantined by the remote system {remote} and it will be restarted.", m.LocalAddress,
                m.RemoteAddress);

            // 隔离信息只针对提及的系统，只有系统A隔离了B的信息时，A才开始处理。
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
        // Unsubscribe without a type removes every subscription this actor holds on the event
        // stream.
        Context.System.EventStream.Unsubscribe(Context.Self);
    }
}
