/*
 * An Akka actor that sends three kinds of request to a single child actor named "proxy-sync",
 * which it builds from the configuration in PreStart. The three requests are schedule lookup,
 * metrics lookup and task processor registry loading. It uses Forward, so replies go straight to
 * whoever sent the request, and the handlers rely on PreStart having already set the child
 * reference.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Remote;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;
using Grapecity.Enterprise.Scheduler.Configuration;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Proxy.Exceptions;
using Grapecity.Enterprise.Scheduler.Proxy.Messages.Internals;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Grapecity.Enterprise.Scheduler.Proxy.Actors
{
    internal class ScheduleProxyActor : ReceiveActor
    {
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Null until PreStart assigns it, so every receive handler depends on PreStart having run
        /// first.
        /// </summary>
        private IActorRef? _syncActor;

        public ScheduleProxyActor(IConfiguration configuration)
        {
            _configuration = configuration;
            Receive<GetScheduleMessage>(p =>
            {
                // Forward keeps the original sender, so the child's reply reaches the requester
                // rather than this actor.
                _syncActor.Forward(p);
            });
            Receive<GetMetricsMessage>(p =>
            {
                _syncActor.Forward(p);
            });
            Receive<LoadTaskProcessorRegistriesMessage>(p =>
            {
                _syncActor.Forward(p);
            });
        }

        protected override void PreStart()
        {
            _syncActor = GetOrAddActorRef("proxy-sync", SyncActor.Props(_configuration));
        }

        private IActorRef GetOrAddActorRef(string name, Props props)
        {
#pragma warning disable CS8604
            // Reuses a child that already has this name, because ActorOf throws when the name is
            // taken. Context.Child returns Nobody when no such child exists.
            if (!Context.Child(name).Equals(ActorRefs.Nobody)) return Context.Child(name);
            return Context.ActorOf(props, name);
#pragma warning restore CS8604
        }

        protected override void PreRestart(Exception reason, object message)
        {
            // Skips the base PreRestart, which would stop all children, so the existing child
            // survives and GetOrAddActorRef picks it up again after restart.
            this.PostStop();
        }

        public static Props Props(IConfiguration configuration)
        {
            return Akka.Actor.Props.Create<ScheduleProxyActor>(() => new ScheduleProxyActor(configuration));
        }
    }
}
