/*
 * Reply to a lock check: Success covers the call itself, IsActive the lock state, and the error
 * fields explain failures.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_CheckExclusiveLockResponseMessage : IServerResponseMessage
{
    public string QueryId { get; set; }

    public bool Success { get; set; }

    public bool IsActive { get; set; }

    public int ErrorCode { get; set; }

    public string FailureCause { get; set; }
}
