/*
 * Shared shapes for internal server messages: requests name a target node, responses report
 * success, an error code and a failure cause, and both carry a QueryId.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal interface IServerRequestMessage
{
    public string QueryId { get; set; }
    public MonetDbNode Node { get; set; }
}

internal interface IServerResponseMessage
{
    public string QueryId { get; set; }
    public bool Success { get; set; }
    public int ErrorCode { get; set; }
    public string FailureCause { get; set; }
}
