/*
 * Provider and connection string used to request a schema definition.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    public class GetSchemaDefinitionViewModel
    {
        public string Provider { get; set; }

        public string ConnectionString { get; set; }
    }
}
