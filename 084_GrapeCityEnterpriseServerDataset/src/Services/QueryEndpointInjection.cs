/*
 * Registers the query endpoint's services with dependency injection as singletons. Six data
 * providers share one interface and two formatters share another. Array registrations then resolve
 * every implementation of each interface at once, in registration order, so a consumer can take
 * them all as one array.
 */
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal static class QueryEndpointInjection
    {
        public static IServiceCollection AddQueryEndpoint(this IServiceCollection services)
        {
            // Registering the same interface several times keeps every implementation, but
            // resolving the single interface returns only the last one registered; the array
            // registrations are what expose the full lists.
            return services
                .AddSingleton<IResultSetDataProvider, DataModelDataProvider>()
                .AddSingleton<IResultSetDataProvider, CachedDatasetDataProvider>()
                .AddSingleton<IResultSetDataProvider, DirectDatasetDataProvider>()
                .AddSingleton<IResultSetDataProvider, PushDatasetDataProvider>()
                .AddSingleton<IResultSetDataProvider, StreamingDatasetDataProvider>()
                .AddSingleton<IResultSetDataProvider, GenericDataSourceDataProvider>()

                .AddSingleton<IResultSetFormatter, ArrowFormatter>()
                .AddSingleton<IResultSetFormatter, JsonFormatter>()

                .AddSingleton<IResultSetDataProvider[]>(serviceProvider =>
                    serviceProvider.GetServices<IResultSetDataProvider>().ToArray())
                .AddSingleton<IResultSetFormatter[]>(serviceProvider =>
                    serviceProvider.GetServices<IResultSetFormatter>().ToArray())

                .AddSingleton<IResultSetDataProviderFactory, DefaultResultSetDataProviderFactory>()
                .AddSingleton<IResultSetFormatterFactory, DefaultResultSetFormatterFactory>();
        }
    }
}
