/*
 * Reply carrying the requested schema's metadata with success and error fields; it is outside the
 * IServerResponseMessage contract that CreateFailResponse relies on.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_GetMonetDbSchemaMetaResponseMessage
{
    public string QueryId { get; set; }

    public MonetDbSchemaMeta MonetDbSchemaMeta { get; set; }

    public bool Success { get; set; }

    public int ErrorCode { get; set; }

    public string FailureCause { get; set; }
}
