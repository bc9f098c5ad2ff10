/*
 * Reply carrying the selected node with success and error fields; it is not an
 * IServerResponseMessage, so CreateFailResponse cannot build it.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_SelectOneAvailableMonetDbNodeResponseMessage
{
    public string QueryId { get; set; }

    public MonetDbNode Node { get; set; }

    public bool Success { get; set; }

    public int ErrorCode { get; set; }

    public string FailureCause { get; set; }
}
