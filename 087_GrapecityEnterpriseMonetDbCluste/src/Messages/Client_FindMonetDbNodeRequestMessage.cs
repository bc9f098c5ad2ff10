/*
 * Lookup request for the node serving a schema and table; it is not an IServerRequestMessage.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_FindMonetDbNodeRequestMessage
{
    public string QueryId { get; set; }

    public string SchemaName { get; set; }

    public string TableName { get; set; }
}
