/*
 * Holds default and minimum settings for the distributed cache: the database mode name, the
 * interval between purges of expired entries, the sliding expiration and whether sliding is on.
 * The units of the numeric values aren't fixed here.
 */
namespace Grapecity.Enterprise.Server.Services.DistributedCache
{
    public static class DistributedCacheServiceDefaults
    {
        public const string DefaultDistributedDatabaseCacheMode = "Database";

        /// <summary>
        /// 缓存中数据清除间隔的最小值
        /// </summary>
        public const int MinumumExpiredItemsDeletionInterval = 5;

        /// <summary>
        /// 缓存中数据清除间隔的默认值
        /// </summary>
        public const int DefaultExpiredItemsDeletionInterval = 30;

        /// <summary>
        /// 滑动过期的默认值
        /// </summary>
        public const int DefaultSlidingExpiration = 20;

        /// <summary>
        /// 是否自动使缓存过期的默认开关状态
        /// </summary>
        public const bool DefaultEnableAutoSliding = true;
    }
}
