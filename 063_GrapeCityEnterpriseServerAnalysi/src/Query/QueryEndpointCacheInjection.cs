/*
 * Registers the cache provider and the cache as singletons, so the application shares one provider
 * and therefore one memory cache or Redis client.
 */
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    internal static class QueryEndpointCacheInjection
    {
        public static IServiceCollection AddQueryEndpointCache(this IServiceCollection services)
        {
            return services
                .AddSingleton<IQueryEndpointCacheProvider, QueryEndpointCacheProvider>()
                .AddSingleton<IQueryEndpointCache, QueryEndpointCache>();
        }
    }
}
