/*
 * Registers StreamDatasetAnalyzer as the scoped implementation of IStreamDatasetAnalyzer, one
 * instance per dependency-injection scope.
 */
using Microsoft.Extensions.DependencyInjection;
namespace Grapecity.Enterprise.Server.Dataset.Analyzer.StreamDataset
{
    internal static class StreamDatasetAnalyzerInjection
    {
        public static IServiceCollection AddStreamDatasetAnalyzer(this IServiceCollection services)
        {
            return services.AddScoped<global::GrapeCity.Enterprise.AnalysisService.Facade.IStreamDatasetAnalyzer, StreamDatasetAnalyzer>();
        }
    }
}
