/*
 * An acknowledged message carrying the current maximum worker count as an integer.
 */
namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;

internal class MaxWorkerCountChangeMessage : NeedAckMessage
{
    public int Current { get; set; }
}
