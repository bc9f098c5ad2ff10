/*
 * Groups five cache sections: three basic caches share BasicCacheOptions, which defaults to
 * enabled, 100 and 1440. Migration builds each child from its 5.1 counterpart. NeedSerialize is
 * true when any child differs from its defaults, and Simplize keeps only such children, as
 * simplified copies.
 */
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    public class CacheOptions : IConfigNode
    {
        public BasicCacheOptions DocumentRecordCache { get; set; } = new BasicCacheOptions();

        public BasicCacheOptions AttachmentCache { get; set; } = new BasicCacheOptions();

        public BasicCacheOptions DashboardQueryCache { get; set; } = new BasicCacheOptions();

        public DistributedDatabaseCacheOptions DistributedDatabaseCache { get; set; } = new DistributedDatabaseCacheOptions();

        public DistributedMemoryCacheOptions DistributedMemoryCache { get; set; } = new DistributedMemoryCacheOptions();

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // When prevNode is not a V51.CacheOptions, the node keeps its default children and is
            // still returned.
            if (prevNode is V51.CacheOptions prevCacheOtpions)
            {
                // Each child is built fresh. BasicCacheOptions.MigrateFromPrevious returns itself
                // even when the 5.1 child is null, so a missing 5.1 cache keeps its defaults.
                DocumentRecordCache = new BasicCacheOptions().MigrateFromPrevious(prevCacheOtpions.DocumentRecordCache, root) as BasicCacheOptions;
                AttachmentCache = new BasicCacheOptions().MigrateFromPrevious(prevCacheOtpions.AttachmentCache, root) as BasicCacheOptions;
                DashboardQueryCache = new BasicCacheOptions().MigrateFromPrevious(prevCacheOtpions.DashboardQueryCache, root) as BasicCacheOptions;
                DistributedDatabaseCache = new DistributedDatabaseCacheOptions().MigrateFromPrevious(prevCacheOtpions.DistributedDatabaseCache, root) as DistributedDatabaseCacheOptions;
                DistributedMemoryCache = new DistributedMemoryCacheOptions().MigrateFromPrevious(prevCacheOtpions.DistributedMemoryCache, root) as DistributedMemoryCacheOptions;
                return this;
            }
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // Dereferences all five children without null checks, so they must all be non-null
            // when this runs.
            if (DistributedMemoryCache.NeedSerialize(root)) return true;
            if (DistributedDatabaseCache.NeedSerialize(root)) return true;
            if (DocumentRecordCache.NeedSerialize(root)) return true;
            if (AttachmentCache.NeedSerialize(root)) return true;
            if (DashboardQueryCache.NeedSerialize(root)) return true;
            return false;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            // Unlike NeedSerialize, this tolerates null children, which simply stay null.
            var simplizedNode = new CacheOptions()
            {
                DocumentRecordCache = (DocumentRecordCache != null && DocumentRecordCache.NeedSerialize(root)) ? DocumentRecordCache.Simplize(root) as BasicCacheOptions : null,
                AttachmentCache = (AttachmentCache != null && AttachmentCache.NeedSerialize(root)) ? AttachmentCache.Simplize(root) as BasicCacheOptions : null,
                DashboardQueryCache = (DashboardQueryCache != null && DashboardQueryCache.NeedSerialize(root)) ? DashboardQueryCache.Simplize(root) as BasicCacheOptions : null,
                DistributedDatabaseCache = (DistributedDatabaseCache != null && DistributedDatabaseCache.NeedSerialize(root)) ? DistributedDatabaseCache.Simplize(root) as DistributedDatabaseCacheOptions : null,
                DistributedMemoryCache = (DistributedMemoryCache != null && DistributedMemoryCache.NeedSerialize(root)) ? DistributedMemoryCache.Simplize(root) as DistributedMemoryCacheOptions : null,
            };

            return simplizedNode;
        }
    }

    /// <summary>
    /// One cache's enabled flag, size and expiration, where null or the default value means not
    /// set.
    /// </summary>
    public class BasicCacheOptions : IConfigNode
    {
        private const bool DefaultEnabled = true;
        private const int DefaultSize = 100;
        private const int DefaultExpiration = 1440;

        [DefaultValue(DefaultEnabled)]
        public bool? Enabled { get; set; } = DefaultEnabled;
        [DefaultValue(DefaultSize)]
        public int? Size { get; set; } = DefaultSize;
        [DefaultValue(DefaultExpiration)]
        public int? Expiration { get; set; } = DefaultExpiration;

        public virtual IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            var current = prevNode as V51.BasicCacheOptions;
            if (current != null && current is V51.BasicCacheOptions)
            {
                // Values are copied as-is, so a null in the 5.1 node stays null here.
                Enabled = current.Enabled;
                Size = current.Size;
                Expiration = current.Expiration;
                return this;
            }
            return this;
        }

        public virtual bool NeedSerialize(IConfigNode root)
        {
            // Example: Size 200 gives true, while Enabled null with Size 100 and Expiration 1440
            // gives false.
            if (Enabled != null && Enabled.Value != DefaultEnabled) return true;
            if (Size != null && Size.Value != DefaultSize) return true;
            if (Expiration != null && Expiration.Value != DefaultExpiration) return true;
            return false;
        }

        public virtual IConfigNode Simplize(IConfigNode root)
        {
            // Example: Enabled false, Size 100 and Expiration 60 give Enabled false, Size null and
            // Expiration 60.
            return new BasicCacheOptions()
            {
                Enabled = (Enabled == null || Enabled == DefaultEnabled) ? null : Enabled,
                Size = (Size == null || Size == DefaultSize) ? null : Size,
                Expiration = (Expiration == null || Expiration == DefaultExpiration) ? null : Expiration
            };
        }
    }
}
