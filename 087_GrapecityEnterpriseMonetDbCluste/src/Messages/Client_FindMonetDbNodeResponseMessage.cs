/*
 * Reply to a node lookup carrying the chosen node with success and error fields; it sits outside
 * the IServerResponseMessage contract.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_FindMonetDbNodeResponseMessage
{
    public string QueryId { get; set; }

    public MonetDbNode Node { get; set; }

    public bool Success { get; set; }

    public int ErrorCode { get; set; }

    public string FailureCause { get; set; }
}
