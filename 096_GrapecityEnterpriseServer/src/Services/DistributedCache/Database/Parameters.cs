/*
 * Names the SQL command parameters for the current UTC time and the table schema.
 */
namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database
{
    public static class Parameters
    {
        public const string UtcNow = "utc_now";
        public const string TableSchema = "table_schema";
    }
}
