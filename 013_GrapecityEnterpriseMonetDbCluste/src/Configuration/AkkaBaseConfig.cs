/*
 * Builds the node's Akka HOCON configuration from ClusterBaseConfig and a single role. It enables
 * the cluster provider, DotNetty TCP remoting and Serilog logging. The parsed config, host name
 * and logger are then passed to DockerBootstrap.BootstrapFromDocker, and its result is returned.
 */
using Akka.Configuration;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Tools;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration
{
    internal static class AkkaBaseConfig
    {
        public static Config LoadConfig(string role, ClusterBaseConfig clusterBaseConfig,ILogger logger)
        {
            // Double braces are literal braces in the interpolated string. Each seed node is
            // quoted and the list is comma-joined, so seed nodes a and b become ["a","b"].
            var config = ConfigurationFactory.ParseString($@"
akka {{
	loglevel ={ clusterBaseConfig.LogLevel}
	loggers = [""Akka.Logger.Serilog.SerilogLogger, Akka.Logger.Serilog""]
	actor {{
		provider = cluster
	}}
	remote {{
		dot-netty {{
			tcp {{
				port = {clusterBaseConfig.Port}
				hostname = {clusterBaseConfig.HostName}
				maximum-frame-size = 1048576b # 1MB
			}}
		}}
	}}
	cluster {{
		seed-nodes = [{string.Join(",", clusterBaseConfig.SeedNodes.Select(p => "\"" + p + "\""))}]
		roles = [""{role}""]
		failure-detector {{
			heartbeat-interval = { clusterBaseConfig.HeartbeatInterval} s
			acceptable-heartbeat-pause = {clusterBaseConfig.AcceptableHeartbeatPause} s
			threshold = {clusterBaseConfig.Threshold}
		}}
 	}}
}}
".Trim(new[] {' ','\r','\n','\t' }));
            return DockerBootstrap.BootstrapFromDocker(config,clusterBaseConfig.HostName,logger);
        }
    }

    public class ClusterBaseConfig
    {
        public string LogLevel { get; set; }

        public string HostName { get; set; }

        public int Port { get; set; }

        public string[] SeedNodes { get; set; }

        /// <summary>
        /// Failure detector settings are in seconds, except Threshold. The defaults are a 1 s
        /// heartbeat, a 3 s acceptable pause and a threshold of 8.
        /// </summary>
        public int? HeartbeatInterval { get; set; } = 1;

        public int? AcceptableHeartbeatPause { get; set; } = 3;

        public double? Threshold { get; set; } = 8;
    }
}
