/*
 * Reply to a lock request: Success covers the call itself, while LockTaken and LockNo say whether
 * the lock was granted and under which number.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_GetExclusiveLockResponseMessage : IServerResponseMessage
{
    public string QueryId { get; set; }

    public bool Success { get; set; }

    public bool LockTaken { get; set; }

    public string LockNo { get; set; }

    public int ErrorCode { get; set; }

    public string FailureCause { get; set; }
}
