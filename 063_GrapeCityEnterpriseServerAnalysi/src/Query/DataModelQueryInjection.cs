/*
 * Registers the DAX query service for dependency injection as a single instance shared for the
 * application's lifetime.
 */
using GrapeCity.Enterprise.Query.Interface;
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    internal static class DataModelQueryInjection
    {
        public static IServiceCollection AddDataModelQuery(this IServiceCollection services)
        {
            return services.AddSingleton<IDataModelQuery, DataModelQuery>();
        }
    }
}
