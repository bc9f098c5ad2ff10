/*
 * An acknowledgement with one string ID for a Quartz sync message.
 */
namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;

internal class RemotingSyncQuartzAckMessage
{
    public string ID { get; set; }
}
