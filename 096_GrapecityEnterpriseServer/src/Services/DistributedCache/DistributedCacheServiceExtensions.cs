using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Services.DistributedCache
{
    public static class DistributedCacheServiceExtensions
    {
        /// <summary>
        /// One distributed cache for the server, of the kind the Cache:DistributedDatabaseCache
        /// settings choose, served both as IFennetixDistributedCacheService and IDistributedCache.
        /// </summary>
        public static IServiceCollection AddFennetixDistributedCacheService(this IServiceCollection services)
        {
            services.AddSingleton<FennetixDistributedCacheService>();
            services.AddSingleton<IFennetixDistributedCacheService>(sp => sp.GetRequiredService<FennetixDistributedCacheService>());
            services.AddSingleton<IDistributedCache>(sp => sp.GetRequiredService<FennetixDistributedCacheService>());
            return services;
        }
    }
}
