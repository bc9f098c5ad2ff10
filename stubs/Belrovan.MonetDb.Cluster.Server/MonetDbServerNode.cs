// Stand-in for the MonetDB cluster server node: joins the cluster with the "monetdb-server" role
// and hosts the bus actor and the MAPI listener; file transfers land here through the streaming receiver of part 013.
using System;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Configuration;
using Akka.DependencyInjection;
using Grapecity.Enterprise.MonetDb.Cluster.Common;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Configuration;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Tools;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Belrovan.MonetDb.Cluster.Server
{
    public static class MonetDbServerNode
    {
        public static IServiceCollection AddMonetDbClusterServer(this IServiceCollection services, IConfiguration configuration)
        {
            services.Configure<StreamingSenderConfig>(configuration.GetSection(ClusterConfiguration.GetSection("Server", "StreamingSenderConfig")));
            services.Configure<StreamingReceiverConfig>(configuration.GetSection(ClusterConfiguration.GetSection("Server", "StreamingReceiverConfig")));
            services.Configure<FileTransportConfig>(configuration.GetSection(ClusterConfiguration.GetSection("Server", "FileTransportConfig")));
            services.Configure<MonetDbServerConfig>(configuration.GetSection(ClusterConfiguration.GetSection("Server", "MonetDbServerConfig")));
            services.AddTransient<IStreamingSender, StreamingSenderImpl>();
            services.AddTransient<IStreamingReceiver, StreamingReceiverImpl>();
            return services;
        }

        public static ActorSystem Start(IServiceProvider serviceProvider, MonetDbServerConfig config, ILogger logger)
        {
            Config clusterConfig = AkkaBaseConfig.LoadConfig(ClusterConstants.DefaultServerRole, config, logger);
            Config focusBootstrapRoleConfig = @"
akka.cluster {
	downing-provider-class = ""Akka.Cluster.SBR.SplitBrainResolverProvider, Akka.Cluster""
	split-brain-resolver {
		active-strategy = keep-oldest
		keep-oldest {
			down-if-alone = off
			role = ""bootstrap""
		}
	}
	role.bootstrap.min-nr-of-members = 1
}";
            var system = ActorSystem.Create(ClusterConstants.DefaultClusterName,
                ActorSystemSetup.Create(BootstrapSetup.Create().WithConfig(focusBootstrapRoleConfig.WithFallback(clusterConfig)))
                    .And(ServiceProviderSetup.Create(serviceProvider)));
            var mapi = new MapiServer(config.MonetDbConnectionString, config.HostName, config.MapiPort);
            system.RegisterOnTermination(mapi.Dispose);
            var store = new MonetDbStore(config.MonetDbConnectionString, mapi.ConnectionString);
            store.CreateCatalog();
            system.ActorOf(ServerBusActor.Props(store, new ExclusiveLocks()), "bus");
            return system;
        }
    }
}
