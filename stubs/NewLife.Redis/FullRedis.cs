// Stand-in for NewLife.Caching.FullRedis (package NewLife.Redis, not served by NuGet): the full client
// the identity service's licence cache and the server's caches create; every member they call is
// Redis's, handed on to StackExchange.Redis.
namespace NewLife.Caching
{
    public class FullRedis : Redis
    {
    }
}
