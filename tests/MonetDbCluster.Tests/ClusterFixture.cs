using Akka.Actor;
using Belrovan.MonetDb.Cluster.Bootstrap.Host;
using Belrovan.MonetDb.Cluster.Server;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.DependencyInjection;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Npgsql;

namespace MonetDbCluster.Tests;

/// <summary>
/// Bootstrap, server and client nodes of the cluster on loopback. The server node listens on
/// 127.0.0.2, which the client does not take for this machine, so files go over the stream refs.
/// Its database is a fresh PostgreSQL database.
/// </summary>
public sealed class ClusterFixture : IAsyncLifetime
{
    private static readonly int SeedPort = FreePort("127.0.0.1");
    private static readonly string Seed = $"akka.tcp://MonetDbCluster@127.0.0.1:{SeedPort}";
    private const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
    private readonly string _database = "mdbcluster_" + Guid.NewGuid().ToString("N");
    private readonly CancellationTokenSource _stop = new();
    private ActorSystem _bootstrap;
    private ActorSystem _server;
    private ServiceProvider _serverProvider;
    private ServiceProvider _clientProvider;

    public IMonetDbClusterClient Client { get; private set; }

    public MonetDbNode Node { get; private set; }

    public async Task InitializeAsync()
    {
        await using (var conn = new NpgsqlConnection(Admin))
        {
            await conn.OpenAsync();
            await using var cmd = new NpgsqlCommand($"CREATE DATABASE \"{_database}\"", conn);
            await cmd.ExecuteNonQueryAsync();
        }

        _bootstrap = BootstrapNode.Start(new ClusterBaseConfig
        {
            LogLevel = "WARNING", HostName = "127.0.0.1", Port = SeedPort, SeedNodes = new[] { Seed }
        }, NullLogger.Instance);

        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["MonetDbCluster:Server:MonetDbServerConfig:LogLevel"] = "WARNING",
            ["MonetDbCluster:Server:MonetDbServerConfig:HostName"] = "127.0.0.2",
            ["MonetDbCluster:Server:MonetDbServerConfig:Port"] = FreePort("127.0.0.2").ToString(),
            ["MonetDbCluster:Server:MonetDbServerConfig:SeedNodes:0"] = Seed,
            ["MonetDbCluster:Server:MonetDbServerConfig:MonetDbConnectionString"] =
                $"Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database={_database}",
            ["MonetDbCluster:Client:MonetDbClientConfig:LogLevel"] = "WARNING",
            ["MonetDbCluster:Client:MonetDbClientConfig:HostName"] = "127.0.0.1",
            ["MonetDbCluster:Client:MonetDbClientConfig:Port"] = FreePort("127.0.0.1").ToString(),
            ["MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0"] = Seed,
            ["MonetDbCluster:Client:MonetDbClientConfig:WaitingForClusterReadyTimeout"] = "30",
        }).Build();

        _serverProvider = new ServiceCollection().AddLogging().AddMonetDbClusterServer(config).BuildServiceProvider();
        _server = MonetDbServerNode.Start(_serverProvider,
            _serverProvider.GetRequiredService<IOptions<MonetDbServerConfig>>().Value, NullLogger.Instance);

        _clientProvider = new ServiceCollection().AddLogging().AddMonetDbClusterClient(config).BuildServiceProvider();
        Client = _clientProvider.GetRequiredService<IMonetDbClusterClient>();
        Client.RegisterStop(_stop.Token);
        Node = await Client.SelectOneAvailableNodeAsync("test", TimeSpan.FromSeconds(30));
    }

    private static int FreePort(string host)
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Parse(host), 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public async Task DisposeAsync()
    {
        _stop.Cancel();
        await Task.WhenAll(_server.Terminate(), _bootstrap.Terminate());
        await _clientProvider.DisposeAsync();
        await _serverProvider.DisposeAsync();
        NpgsqlConnection.ClearAllPools();
        await using var conn = new NpgsqlConnection(Admin);
        await conn.OpenAsync();
        await using var cmd = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{_database}\" WITH (FORCE)", conn);
        await cmd.ExecuteNonQueryAsync();
    }
}
