/*
 * Backing store for the distributed cache: Database (0), Redis (1) or InMemory (2).
 */
namespace Grapecity.Enterprise.Server.Services.DistributedCache
{
    public enum DistributedCacheMode
    {
        Database,
        Redis,
        InMemory
    }
}
