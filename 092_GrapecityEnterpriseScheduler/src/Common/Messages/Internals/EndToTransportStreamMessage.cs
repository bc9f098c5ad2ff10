/*
 * Signals the end of a stream transfer for a task and names the downstream receiving actor.
 */
using Akka.Actor;
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals;

internal class EndToTransportStreamMessage
{
    public TaskID TaskID { get; set; }
    public IActorRef DownStreamActor { get; set; }
}
