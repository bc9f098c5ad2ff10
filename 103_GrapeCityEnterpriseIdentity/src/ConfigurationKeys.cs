/*
 * Collects configuration key strings. Colon-separated keys address nested sections, for example
 * Cache → DistributedMemoryCache → ConfigString.
 */
namespace GrapeCity.Enterprise.Identity
{
    /// <summary>
    /// Configuration keys.
    /// </summary>
    public static class ConfigurationKeys
    {
        public const string EnableMultipleServers = "EnableMultipleServers";

        #region distributed memory cache
        /// <summary>
        /// 微软分布式缓存方案，基于内存或本地连接
        /// </summary>
        public const string DistributedMemoryCache_ConfigString = "Cache:DistributedMemoryCache:ConfigString";
        #endregion
    }
}
