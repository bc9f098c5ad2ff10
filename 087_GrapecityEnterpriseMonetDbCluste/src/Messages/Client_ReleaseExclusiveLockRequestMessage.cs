/*
 * Request to release an exclusive lock on a node, naming the key and the lock number to release.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_ReleaseExclusiveLockRequestMessage : IServerRequestMessage
{
    public string QueryId { get; set; }

    public MonetDbNode Node { get; set; }

    public string Key { get; set; }

    public string LockNo { get; set; }
}
