/*
 * Request to a node to clean up the files of a transfer, identified by its transport ID.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_CleanupTransportFilesRequestMessage : IServerRequestMessage
{
    public string QueryId { get; set; }

    public string TransportId { get; set; }

    public MonetDbNode Node { get; set; }
}
