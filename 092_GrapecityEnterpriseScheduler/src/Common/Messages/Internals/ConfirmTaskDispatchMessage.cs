/*
 * Confirms a task's dispatch with its ID, task type and calling actor; the type is marked
 * IJsonSerializer.
 */
using Akka.Actor;
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals;

internal class ConfirmTaskDispatchMessage : IJsonSerializer
{
    public TaskID TaskID { get; set; }
    public TaskType Type { get; set; }
    public IActorRef Caller { get; set; }
}
