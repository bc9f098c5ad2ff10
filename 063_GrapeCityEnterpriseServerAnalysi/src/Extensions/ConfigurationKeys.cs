/*
 * Holds the configuration key strings for multi-server mode and for the distributed memory cache's
 * connection string and instance name.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.Extensions
{
    internal class ConfigurationKeys
    {
        public static readonly string EnableMultipleServers = "EnableMultipleServers";

        public static readonly string DistributedMemoryCache_ConfigString = "Cache:DistributedMemoryCache:ConfigString";

        public static readonly string DistributedMemoryCache_InstanceName = "Cache:DistributedMemoryCache:InstanceName";
    }
}
