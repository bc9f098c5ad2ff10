/*
 * Redis options that add an instance name and database index to the shared cache options, and
 * serve themselves as their IOptions value.
 */
using Microsoft.Extensions.Options;

namespace Grapecity.Enterprise.Server.Services.DistributedCache.Redis
{
    public class RedisDistributedCacheOptions : FennetixDistributedCacheOptions, IOptions<RedisDistributedCacheOptions>
    {
        public string InstanceName { get; set; }
        public int DatabaseIndex { get; set; }

        public RedisDistributedCacheOptions Value => this;
    }
}
