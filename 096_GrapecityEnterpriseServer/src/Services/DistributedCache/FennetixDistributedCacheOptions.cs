using System;

namespace Grapecity.Enterprise.Server.Services.DistributedCache
{
    /// <summary>
    /// Expiry settings shared by the distributed cache back ends (DistributedDatabaseCache
    /// settings).
    /// </summary>
    public class FennetixDistributedCacheOptions
    {
        /// <summary>
        /// How often expired entries are swept out.
        /// </summary>
        public TimeSpan ExpiredItemsDeletionInterval { get; set; } = TimeSpan.FromMinutes(DistributedCacheServiceDefaults.DefaultExpiredItemsDeletionInterval);

        /// <summary>
        /// Sliding expiration of entries set without expiry options.
        /// </summary>
        public TimeSpan DefaultSlidingExpiration { get; set; } = TimeSpan.FromMinutes(DistributedCacheServiceDefaults.DefaultSlidingExpiration);

        /// <summary>
        /// Whether reading an entry renews its sliding expiration.
        /// </summary>
        public bool EnableAutoSliding { get; set; } = DistributedCacheServiceDefaults.DefaultEnableAutoSliding;
    }
}
