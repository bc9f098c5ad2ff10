/*
 * Reply carrying a node's metadata, meaning its schemas with their tables and its connection
 * string, plus success and error fields.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_GetMonetDbMetaResponseMessage
{
    public string QueryId { get; set; }

    public MonetDbMeta MonetDbMeta { get; set; }

    public bool Success { get; set; }

    public int ErrorCode { get; set; }

    public string FailureCause { get; set; }
}
