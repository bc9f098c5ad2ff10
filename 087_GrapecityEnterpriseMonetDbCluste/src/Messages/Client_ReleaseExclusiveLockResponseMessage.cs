/*
 * Reply to a release request: Released says whether a lock was freed, which is separate from the
 * call's Success.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_ReleaseExclusiveLockResponseMessage : IServerResponseMessage
{
    public string QueryId { get; set; }

    public bool Success { get; set; }

    public bool Released { get; set; }

    public int ErrorCode { get; set; }

    public string FailureCause { get; set; }
}
