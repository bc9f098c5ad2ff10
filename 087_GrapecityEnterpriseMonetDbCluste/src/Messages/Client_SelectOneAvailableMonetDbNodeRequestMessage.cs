/*
 * Request to pick one available node for a schema and table, bounded by a timeout in milliseconds.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_SelectOneAvailableMonetDbNodeRequestMessage
{
    public string QueryId { get; set; }

    public string SchemaName { get; set; }

    public string TableName { get; set; }

    public int MillisecondsTimeout { get; set; }
}
