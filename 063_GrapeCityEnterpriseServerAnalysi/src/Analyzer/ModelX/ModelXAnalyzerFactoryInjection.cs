/*
 * Registers ModelXAnalyzerFactory as a singleton behind IModelXAnalyzerFactory, so the container
 * builds one instance and reuses it, with its injected services, on every resolution.
 */
using Microsoft.Extensions.DependencyInjection;

using GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX
{
    internal static class ModelXAnalyzerFactoryInjection
    {
        public static IServiceCollection AddModelXAnalyzerFactory(this IServiceCollection services)
        {
            return services.AddSingleton<IModelXAnalyzerFactory, ModelXAnalyzerFactory>();
        }
    }
}
