/*
 * Request for the metadata of one schema, given by name.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_GetMonetDbSchemaMetaRequestMessage
{
    public string QueryId { get; set; }

    public string SchemaName { get; set; }
}
