using Microsoft.Extensions.Caching.Distributed;
using GrapeCity.Enterprise.Storage;

namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database
{
    /// <summary>
    /// Adds the engine type and connection string to the standard IDistributedCache operations, so
    /// callers can see which database backs the cache.
    /// </summary>
    public interface IDatabaseDistributedCacheService : IFennetixDistributedCacheService, IDistributedCache
    {
        /// <summary>
        /// Gets the database storage engine type.
        /// </summary>
        StorageEngineDatabaseType StorageEngineType { get; }

        /// <summary>
        /// Gets the database connection string.
        /// </summary>
        string ConnectionString { get; }
    }
}
