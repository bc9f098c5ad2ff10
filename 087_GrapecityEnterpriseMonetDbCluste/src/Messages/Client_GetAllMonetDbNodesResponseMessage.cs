/*
 * Reply listing nodes as an array with success and error fields; because it does not implement
 * IServerResponseMessage, CreateFailResponse cannot build it.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_GetAllMonetDbNodesResponseMessage
{
    public string QueryId { get; set; }

    public MonetDbNode[] Nodes { get; set; }

    public bool Success { get; set; }

    public int ErrorCode { get; set; }

    public string FailureCause { get; set; }
}
