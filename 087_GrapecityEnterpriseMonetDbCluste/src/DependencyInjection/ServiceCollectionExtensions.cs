/*
 * Registers the cluster client and its streaming services in a dependency-injection container, and
 * binds four option types to configuration sections whose paths come from
 * ClusterConfiguration.GetSection with a "Client" prefix and a per-type key. The client and the
 * routing logic are singletons. The streaming sender and receiver implementations are registered
 * twice each: transient when resolved through the plain interface, scoped when resolved through
 * the scope interface.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Configuration;
using Grapecity.Enterprise.MonetDb.Cluster.Client.InternalService;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Configuration;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Tools;
using JetBrains.Annotations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.DependencyInjection;

[PublicAPI]
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddMonetDbClusterClient(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.AddSingleton<IMonetDbClusterClient, AkkaMonetDbClusterClient>();
        services.Configure<StreamingSenderConfig>(configuration.GetSection(ClusterConfiguration.GetSection("Client", "StreamingSenderConfig")));
        services.Configure<StreamingReceiverConfig>(configuration.GetSection(ClusterConfiguration.GetSection("Client", "StreamingReceiverConfig")));
        services.Configure<FileTransportConfig>(configuration.GetSection(ClusterConfiguration.GetSection("Client", "FileTransportConfig")));
        services.Configure<MonetDbClientConfig>(configuration.GetSection(ClusterConfiguration.GetSection("Client", "MonetDbClientConfig")));
        // Each interface has its own registration, so resolving the plain interface and the scope
        // interface within one scope gives separate instances of the same implementation.
        services.AddTransient<IStreamingSender, StreamingSenderImpl>();
        services.AddScoped<IStreamingSenderScope, StreamingSenderImpl>();
        services.AddTransient<IStreamingReceiver, StreamingReceiverImpl>();
        services.AddScoped<IStreamingReceiverScope, StreamingReceiverImpl>();

        services.AddSingleton<IRoutingLogic, DefaultRoutingLogic>();
        return services;
    }
}
