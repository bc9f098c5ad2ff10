/*
 * Holds an embedded data source's provider, database version and connection string as plain
 * settable properties. It also registers COTAnalyzer as the scoped implementation of the
 * analysis-service analyzer interface.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.COT;

internal class EmbeddedDataSource : IEmbeddedDataSource
{
    public string Provider { get; set; }

    public string DatabaseVersion { get; set; }

    public string ConnectionString { get; set; }
}

internal static class COTAnalyzerInjection
{
    public static IServiceCollection AddCOTAnalyzer(this IServiceCollection services)
    {
        return services.AddScoped<GrapeCity.Enterprise.AnalysisService.Facade.ICOTAnalyzer, COTAnalyzer>();
    }
}
