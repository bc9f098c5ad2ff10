/*
 * Provider name and connection string sent to list databases.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    public class GetDatabasesRequestModel
    {
        public string Provider { get; set; }

        public string ConnectionString { get; set; }
    }
}
