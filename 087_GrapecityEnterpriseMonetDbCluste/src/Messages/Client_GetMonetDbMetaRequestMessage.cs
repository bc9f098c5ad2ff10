/*
 * Request for the metadata of one specific node, correlated by QueryId.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_GetMonetDbMetaRequestMessage
{
    public string QueryId { get; set; }

    public MonetDbNode Node { get; set; }
}
