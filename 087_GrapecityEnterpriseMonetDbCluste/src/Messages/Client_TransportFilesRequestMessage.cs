/*
 * Request to transfer the listed file paths to a node, correlated by QueryId.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_TransportFilesRequestMessage : IServerRequestMessage
{
    public string QueryId { get; set; }

    public string[] FilePaths { get; set; }

    public MonetDbNode Node { get; set; }
}
