/*
 * Registers AnalysisServiceCache as a singleton IAnalysisServiceCache, so one memory cache and one
 * dataset index serve the whole container.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    internal static class ServiceCollectionExtensions
   {
        public static IServiceCollection AddAnalysisCache(this IServiceCollection services)
        {
            return services.AddSingleton<IAnalysisServiceCache, AnalysisServiceCache>();
        }
   }
}
