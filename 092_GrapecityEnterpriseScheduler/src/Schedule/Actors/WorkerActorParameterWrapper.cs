/*
 * Bundles a task processor registry, an actor reference and a timeout into one mutable object, so
 * the three can be handed over together.
 */
using Akka.Actor;

using System;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors
{
    using Grapecity.Enterprise.Scheduler.Facade.Models;
    using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
    using Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals;

    internal class WorkerActorParameterWrapper : IJsonSerializer
    {
        public TaskProcessorRegistry registry { get; set; }

        public IActorRef dispatch { get; set; }

        public TimeSpan timeout { get; set; }
    }
}
