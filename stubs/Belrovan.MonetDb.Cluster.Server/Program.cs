// Stand-in for the MonetDB cluster server node (AnalysisDBService): starts the node from
// appsettings.json / environment (MonetDbCluster:Server:*) and runs until Ctrl+C.
using System;
using System.Threading;
using Akka.Actor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;
using Microsoft.Extensions.Options;

namespace Belrovan.MonetDb.Cluster.Server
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
            var provider = new ServiceCollection()
                .AddLogging(b => b.AddConsole())
                .AddMonetDbClusterServer(configuration)
                .BuildServiceProvider();
            var logger = provider.GetRequiredService<ILogger<MonetDbStore>>();
            var system = MonetDbServerNode.Start(provider, provider.GetRequiredService<IOptions<MonetDbServerConfig>>().Value, logger);
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                CoordinatedShutdown.Get(system).Run(CoordinatedShutdown.ClrExitReason.Instance);
            };
            system.WhenTerminated.Wait();
        }
    }
}
