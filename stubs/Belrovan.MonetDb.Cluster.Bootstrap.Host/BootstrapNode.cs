// Stand-in for the MonetDB cluster bootstrap (seed) node: joins the cluster with the "bootstrap"
// role, which the client and server nodes need before the cluster counts as up.
using Akka.Actor;
using Akka.Configuration;
using Grapecity.Enterprise.MonetDb.Cluster.Common;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration;
using Microsoft.Extensions.Logging;

namespace Belrovan.MonetDb.Cluster.Bootstrap.Host
{
    public static class BootstrapNode
    {
        public static ActorSystem Start(ClusterBaseConfig config, ILogger logger)
        {
            Config clusterConfig = AkkaBaseConfig.LoadConfig(ClusterConstants.DefaultBootstrapRole, config, logger);
            Config keepOldestConfig = @"
akka.cluster {
	downing-provider-class = ""Akka.Cluster.SBR.SplitBrainResolverProvider, Akka.Cluster""
	split-brain-resolver {
		active-strategy = keep-oldest
		keep-oldest {
			down-if-alone = off
			role = ""bootstrap""
		}
	}
}";
            return ActorSystem.Create(ClusterConstants.DefaultClusterName, keepOldestConfig.WithFallback(clusterConfig));
        }
    }
}
