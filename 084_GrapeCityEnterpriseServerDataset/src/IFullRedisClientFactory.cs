/*
 * Hands out a NewLife FullRedis client and exposes a multi-server flag.
 */
using NewLife.Caching;

namespace Grapecity.Enterprise.Server.Dataset
{
    public interface IFullRedisClientFactory
    {
        bool MultiServerEnabled { get; }

        FullRedis GetClient();
    }
}
