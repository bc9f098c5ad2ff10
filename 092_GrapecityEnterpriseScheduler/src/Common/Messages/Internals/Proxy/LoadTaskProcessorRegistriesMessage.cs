/*
 * Asks for task processor registries to be loaded and carries the schedule actor's reference.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;

internal class LoadTaskProcessorRegistriesMessage
{
    public IActorRef ScheduleActor { get; set; }
}
