namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database
{
    /// <summary>
    /// Options of the database-table distributed caches.
    /// </summary>
    public class DatabaseCacheOptions : FennetixDistributedCacheOptions
    {
    }
}
