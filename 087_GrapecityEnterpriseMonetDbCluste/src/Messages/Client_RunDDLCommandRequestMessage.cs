/*
 * Request to run a DDL command text on a node, with a flag for whether to wait for a lock.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_RunDDLCommandRequestMessage : IServerRequestMessage
{
    public string QueryId { get; set; }

    public MonetDbNode Node { get; set; }

    public string Command { get; set; }

    public bool WaitingForLock { get; set; }
}
