/*
 * Registers ModelXAnalyzer as a scoped IModelXAnalyzer: the container creates one per service
 * scope. This is separate from the analyzers that the factory's Create builds.
 */
using Microsoft.Extensions.DependencyInjection;

using GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX
{
    internal static class ModelXAnalyzerInjection
    {
        public static IServiceCollection AddModelXAnalyzer(this IServiceCollection services)
        {
            return services.AddScoped<IModelXAnalyzer, ModelXAnalyzer>();
        }
    }
}
