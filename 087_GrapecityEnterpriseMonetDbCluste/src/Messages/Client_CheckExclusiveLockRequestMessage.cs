/*
 * Request asking a node whether the lock under a key and lock number is active, optionally
 * extending its expiry when it exists.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_CheckExclusiveLockRequestMessage : IServerRequestMessage
{
    public string QueryId { get; set; }

    public MonetDbNode Node { get; set; }

    public string Key { get; set; }

    public string LockNo { get; set; }

    public bool RefreshExpireTimeIfExist { get; set; }
}
