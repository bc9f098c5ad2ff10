/*
 * Plain message classes that carry task request and response data, target states, sub-task
 * boundaries and termination details between actors. None has behaviour; each is a settable data
 * holder, and two reuse a base type's fields through inheritance.
 */
using Newtonsoft.Json;
using Grapecity.Enterprise.Scheduler.Facade.Models;


namespace Grapecity.Enterprise.Scheduler.Schedule.Actors
{
    // 消息类型定义
    internal class RunStepMessage
    {
        public RunStepMessage(string step)
        {
            Step = step;
        }
        public string Step { get; set; }
    }

    internal class NextStateMessage
    {
        public TaskRequestMessage Data { get; set; }
        public TaskState Next { get; set; }
    }

    /// <summary>
    /// Adds no members, so it carries the same Data and Next as its base and only its type tells it
    /// apart.
    /// </summary>
    internal class StopStateMessage : NextStateMessage
    {
    }

    internal class ForceStopMessage
    {
        public TaskResponseMessage Reason { get; set; }
    }

    /// <summary>
    /// Has no fields; the message type alone is the signal.
    /// </summary>
    internal class BeginSubTasksMessage
    {
    }

    internal class EndSubTasksMessage
    {
        public TaskRequestMessage NewState { get; set; }
    }

    /// <summary>
    /// Adds nothing to the inherited run-task message, so only the type differs.
    /// </summary>
    internal class RunSubTaskMessage : Messages.Internals.RunTaskMessage
    {
    }

    internal class TerminateAckMessage
    {
        public Akka.Actor.IActorRef TerminateActor { get; set; }
        public string Cause { get; set; }
    }
}
