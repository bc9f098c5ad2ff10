/*
 * Fixes the name of the database table that holds cached entries.
 */
namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database
{
    public static class Tables
    {
        public const string CacheTableName = "cyravex_data_cache";
    }
}
