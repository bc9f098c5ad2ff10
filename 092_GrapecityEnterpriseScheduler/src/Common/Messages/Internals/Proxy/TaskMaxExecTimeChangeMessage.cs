/*
 * An acknowledged message carrying a task's current maximum execution time as an integer.
 */
namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;

internal class TaskMaxExecTimeChangeMessage : NeedAckMessage
{
    public int Current { get; set; }
}
