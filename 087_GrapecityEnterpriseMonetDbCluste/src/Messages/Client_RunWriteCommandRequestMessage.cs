/*
 * Request to run a write command on a node against a named schema and table, with flags for adding
 * statistics and for waiting on a lock.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_RunWriteCommandRequestMessage : IServerRequestMessage
{
    public string QueryId { get; set; }

    public MonetDbNode Node { get; set; }

    public string Command { get; set; }

    public string SchemaName { get; set; }

    public string TableName { get; set; }

    public bool AddStatistics { get; set; }

    public bool WaitingForLock { get; set; }
}
