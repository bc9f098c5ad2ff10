using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Akka.Actor;
using Belrovan.MonetDb.Cluster.Bootstrap.Host;
using Belrovan.MonetDb.Cluster.Server;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace MonetDbCluster.Tests
{
    /// <summary>
    /// The MonetDB cluster stand-ins in this process, as the README starts them: a seed node and
    /// one database node over the given PostgreSQL database, on the given loopback ports. Test projects
    /// that run the server beside a cluster link this file and hand <see cref="Seed"/> to the
    /// server's cluster client.
    /// </summary>
    public sealed class ClusterStandIns : IAsyncDisposable
    {
        private readonly ActorSystem _bootstrap, _node;
        private readonly ServiceProvider _services;

        public ClusterStandIns(string connectionString, int seedPort, int nodePort)
        {
            Seed = $"akka.tcp://MonetDbCluster@127.0.0.1:{seedPort}";
            _bootstrap = BootstrapNode.Start(new ClusterBaseConfig { LogLevel = "WARNING", HostName = "127.0.0.1", Port = seedPort, SeedNodes = new[] { Seed } }, NullLogger.Instance);
            _services = new ServiceCollection().AddLogging().AddMonetDbClusterServer(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["MonetDbCluster:Server:MonetDbServerConfig:LogLevel"] = "WARNING",
                ["MonetDbCluster:Server:MonetDbServerConfig:HostName"] = "127.0.0.1",
                ["MonetDbCluster:Server:MonetDbServerConfig:Port"] = nodePort.ToString(),
                ["MonetDbCluster:Server:MonetDbServerConfig:SeedNodes:0"] = Seed,
                ["MonetDbCluster:Server:MonetDbServerConfig:MonetDbConnectionString"] = connectionString,
            }).Build()).BuildServiceProvider();
            _node = MonetDbServerNode.Start(_services, _services.GetRequiredService<IOptions<MonetDbServerConfig>>().Value, NullLogger.Instance);
        }

        /// <summary>The seed node's address, for MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0.</summary>
        public string Seed { get; }

        public async ValueTask DisposeAsync()
        {
            await Task.WhenAll(_node.Terminate(), _bootstrap.Terminate());
            await _services.DisposeAsync();
        }
    }
}
