/*
 * Holds the SQL text for each database cache operation as a string property, so the cache code
 * runs whatever dialect the implementation supplies; only CreateTable, RemoveExpiredCacheItems and
 * SelectAllExpiredCacheKeys document format placeholders.
 */
namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database
{
    public interface ISqlQueries
    {
        string GetTableInfo { get; }

        /// <summary>
        /// {0} = table name.
        /// </summary>
        string CreateTable { get; }

        string GetCacheItemValue { get; }

        string SetCacheItem { get; }

        string RefreshCacheItem { get; }

        string RefreshCacheByOptions { get; }

        string RemoveCacheItem { get; }

        /// <summary>
        /// {0} = table name.
        /// </summary>
        string RemoveExpiredCacheItems { get; }

        /// <summary>
        /// {0} = table name
        /// {1} = element count
        /// </summary>
        string SelectAllExpiredCacheKeys { get; }

        string ExistCacheKey { get; }
    }
}
