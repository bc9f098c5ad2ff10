/*
 * Request to take an exclusive lock on a key at a node; the wait timeout and the expiry are both
 * nullable, so either can be left out.
 */
using System;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_GetExclusiveLockRequestMessage : IServerRequestMessage
{
    public string QueryId { get; set; }

    public MonetDbNode Node { get; set; }

    public string Key { get; set; }

    public string LockNo { get; set; }

    public TimeSpan? Timeout { get; set; }

    public TimeSpan? ExpireTime { get; set; }
}
