// Copy of Grapecity.Enterprise.MonetDb.Cluster.Common.Tools.DockerBootstrap (013) in the scheduler namespace.
using System.Net;
using Akka.Configuration;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Scheduler.Common.Tools;

internal static class DockerBootstrap
{
    public static Config BootstrapFromDocker(this Config input, string hostName,  ILogger logger)
    {
        // An empty host name falls back to localhost, which keeps the input config unchanged.
        if (string.IsNullOrEmpty(hostName))
        {
            hostName = "localhost";
        }
        
        var uriHostNameType = Uri.CheckHostName(hostName);
        
        var output = input;
        // Only a DNS name other than localhost is overridden; IP addresses and localhost keep the
        // input settings.
        if (uriHostNameType == UriHostNameType.Dns && !hostName.Equals("localhost",StringComparison.OrdinalIgnoreCase))
        {
            // Binds on all interfaces and advertises the container's host name, so remote nodes
            // can reach it through the public name.
            var overrideConfig = ConfigurationFactory.ParseString($@"
						akka.remote.dot-netty.tcp {{
							hostname=0.0.0.0
							public-hostname={hostName}
						}}
					");
            
            // The override takes precedence and every other key still comes from the input.
            output = overrideConfig.WithFallback(input);

        }
        
        logger.LogInformation($"[Initialization] PUBLIC IP={output.GetString("akka.remote.dot-netty.tcp.public-hostname")}");
        logger.LogInformation($"[Initialization] IP={output.GetString("akka.remote.dot-netty.tcp.hostname")}");
        logger.LogInformation($"[Initialization] PORT={output.GetString("akka.remote.dot-netty.tcp.port")}");
        // Seeds and roles are quoted and comma-joined only for the log line; the config itself is
        // not changed.
        var seeds = string.Join(",", output.GetStringList("akka.cluster.seed-nodes").Select(s => $"\"{s}\""));
        logger.LogInformation($"[Initialization] SEEDS=[{seeds}]");
        
        var roles = string.Join(",", output.GetStringList("akka.cluster.roles").Select(s => $"\"{s}\""));
        logger.LogInformation($"[Initialization] ROLES=[{roles}]");
        
        return output;
    }
}
