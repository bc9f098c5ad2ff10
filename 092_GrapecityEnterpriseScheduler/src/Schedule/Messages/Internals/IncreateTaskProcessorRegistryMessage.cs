/*
 * Messages that add task processor registries, together with dispatcher actor references, or that
 * remove registries; the removal message carries only the registries.
 */
using Akka.Actor;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using System.Collections.Concurrent;

namespace Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals
{
    internal class IncreateTaskProcessorRegistryMessage
    {
        public TaskProcessorRegistry[] Registries { get; set; }

        public IActorRef[] Dispatches { get; set; }
    }

    internal class DecreaseTaskProcessorRegistryMessage
    {
        public TaskProcessorRegistry[] Registries { get; set; }
    }
}
