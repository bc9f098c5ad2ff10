namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared;

static class AnalysisResultCacheProviderInjection
{
    /// <summary>
    /// Add IAnalysisResultCacheProvider to the service collection
    /// </summary>
    public static IServiceCollection AddAnalysisResultCacheProvider(this IServiceCollection services)
    {
        // A singleton, so the Redis client or MemoryCache is created once and shared by all
        // requests.
        return services.AddSingleton<IAnalysisResultCacheProvider, AnalysisResultCacheProvider>();
    }
}
