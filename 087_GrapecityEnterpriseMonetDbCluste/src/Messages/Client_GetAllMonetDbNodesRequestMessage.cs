/*
 * Request for every known node, carrying only a correlation QueryId.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_GetAllMonetDbNodesRequestMessage
{
    public string QueryId { get; set; }
}
