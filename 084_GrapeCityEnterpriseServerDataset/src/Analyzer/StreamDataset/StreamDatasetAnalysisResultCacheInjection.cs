/*
 * Registers the cache as a singleton, so every consumer shares one instance and its cache
 * provider.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.StreamDataset
{
    internal static class StreamDatasetAnalysisResultCacheInjection
    {
        public static IServiceCollection AddStreamDatasetAnalysisResultCache(this IServiceCollection services)
        {
            return services.AddSingleton<IStreamDatasetAnalysisResultCache, StreamDatasetAnalysisResultCache>();
        }
    }
}
