// Stand-in for App.Metrics.AspNetCore (not served by NuGet): the host-builder extensions the code base calls.
// The metrics root itself is App.Metrics' own; this only registers it with the host's services.
using App.Metrics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;

namespace App.Metrics.AspNetCore
{
    public static class MetricsHostBuilderExtensions
    {
        /// <summary>
        /// Registers the given metrics root as IMetricsRoot and IMetrics.
        /// </summary>
        public static IHostBuilder ConfigureMetrics(this IHostBuilder hostBuilder, IMetricsRoot metrics)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                services.TryAddSingleton(metrics);
                services.TryAddSingleton<IMetrics>(metrics);
            });
        }

        /// <summary>
        /// Makes sure a metrics root is registered; the HTTP endpoints of the real package need a web
        /// host, which a generic host does not have.
        /// </summary>
        public static IHostBuilder UseMetrics(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                services.TryAddSingleton<IMetricsRoot>(_ => AppMetrics.CreateDefaultBuilder().Build());
                services.TryAddSingleton<IMetrics>(provider => provider.GetRequiredService<IMetricsRoot>());
            });
        }
    }
}

