// Stand-in for the MonetDB cluster bootstrap node (AnalysisDBPrimaryNode): starts the seed node from
// appsettings.json / environment (MonetDbCluster:Bootstrap:MonetDbBootstrapConfig) and runs until Ctrl+C.
using System;
using Akka.Actor;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Serilog;

namespace Belrovan.MonetDb.Cluster.Bootstrap.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The cluster logs through Akka.Logger.Serilog.
            Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
            var configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: true)
                .AddEnvironmentVariables()
                .AddCommandLine(args)
                .Build();
            var config = configuration.GetSection("MonetDbCluster:Bootstrap:MonetDbBootstrapConfig").Get<ClusterBaseConfig>();
            using var loggerFactory = LoggerFactory.Create(b => b.AddConsole());
            var system = BootstrapNode.Start(config, loggerFactory.CreateLogger("Bootstrap"));
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                CoordinatedShutdown.Get(system).Run(CoordinatedShutdown.ClrExitReason.Instance);
            };
            system.WhenTerminated.Wait();
        }
    }
}
