using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using Akka.Actor;
using Belrovan.MonetDb.Cluster.Bootstrap.Host;
using Belrovan.MonetDb.Cluster.Server;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Proxy;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using Npgsql;
using Server.Tests;

namespace Cot.Tests;

/// <summary>
/// The COT worker program (068) started as its own process against the running server (096) with the
/// dataset plug-in (084) loaded, and the scheduler service (095), the server in proxy mode. The server
/// registers the "cot" task itself; a proxy node of this process schedules the task as the plug-in's
/// task manager does. A data source for a cached dataset is refused by the licence (a cache built
/// behind it: DatasetPlugins.Tests).
/// </summary>
public sealed class CotWorkerServerFixture : IAsyncLifetime
{
    private static readonly int SeedPort = ServerProcess.FreePort(), ServicePort = ServerProcess.FreePort();
    private static readonly string Seed = $"akka.tcp://MonetDbCluster@127.0.0.1:{SeedPort}";
    private readonly string _database = "cotserver_" + Guid.NewGuid().ToString("N").Substring(0, 12);
    private readonly CancellationTokenSource _stop = new();
    private readonly List<Process> _processes = new();
    private Process _memoryDb;
    private ServiceProvider _proxy;
    private ServiceProvider _monetServer;
    private ActorSystem _bootstrap;
    private ActorSystem _monet;

    public string ConnectionString { get; private set; }
    public ServerProcess Server { get; private set; }
    public HttpClient Admin { get; private set; }
    public IScheduleService Schedule { get; private set; }
    public ConcurrentQueue<string> Output { get; } = new();

    private static string Directory(string key) => typeof(CotWorkerServerFixture).Assembly
        .GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value;

    private Process Start(string directory, string dll, IEnumerable<string> args, IDictionary<string, string> environment = null)
    {
        var process = ServerProcess.StartProgram(directory, dll, args, Output, environment);
        _processes.Add(process);
        return process;
    }

    public async Task InitializeAsync()
    {
        await using (var admin = new NpgsqlConnection(ServerProcess.Admin))
        {
            await admin.OpenAsync();
            await new NpgsqlCommand($"create database {_database}", admin).ExecuteNonQueryAsync();
        }
        ConnectionString = ServerProcess.Connection(_database);

        _bootstrap = BootstrapNode.Start(new ClusterBaseConfig { LogLevel = "WARNING", HostName = "127.0.0.1", Port = SeedPort, SeedNodes = new[] { Seed } }, NullLogger.Instance);
        var monetConfig = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["MonetDbCluster:Server:MonetDbServerConfig:LogLevel"] = "WARNING",
            ["MonetDbCluster:Server:MonetDbServerConfig:HostName"] = "127.0.0.1",
            ["MonetDbCluster:Server:MonetDbServerConfig:Port"] = ServerProcess.FreePort().ToString(),
            ["MonetDbCluster:Server:MonetDbServerConfig:SeedNodes:0"] = Seed,
            ["MonetDbCluster:Server:MonetDbServerConfig:MonetDbConnectionString"] = ConnectionString,
        }).Build();
        _monetServer = new ServiceCollection().AddLogging().AddMonetDbClusterServer(monetConfig).BuildServiceProvider();
        _monet = MonetDbServerNode.Start(_monetServer, _monetServer.GetRequiredService<IOptions<MonetDbServerConfig>>().Value, NullLogger.Instance);

        Start(Directory("SchedulerServiceDirectory"), "Belrovan.Scheduler.Service.dll", Array.Empty<string>(), new Dictionary<string, string>
        {
            ["ScheduleConfig__Port"] = ServicePort.ToString(),
            ["ScheduleConfig__LogLevel"] = "WARNING",
            ["Urls"] = "http://127.0.0.1:" + ServerProcess.FreePort(),
        });
        var memoryDb = $"http://127.0.0.1:{ServerProcess.FreePort()}";
        _memoryDb = ServerProcess.StartProgram(Directory("MemoryDbDirectory"), "MemoryDBService.dll", new[] { "--Urls=" + memoryDb }, Output);
        var serverSettings = ProxySettings("ScheduleConfig:");
        serverSettings["MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0"] = Seed;
        serverSettings["MemoryDBService:Urls"] = memoryDb;
        Server = await ServerProcess.StartAsync(serverSettings);
        Admin = await Server.AdminClientAsync();

        // A proxy node that schedules the "cot" task; the server's dataset plug-in registers it.
        var proxyConfig = new ConfigurationBuilder().AddInMemoryCollection(ProxySettings("ScheduleConfig:")).Build();
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(proxyConfig);
        services.AddLogging();
        services.AddScheduleServiceProxy(proxyConfig);
        _proxy = services.BuildServiceProvider();
        Schedule = _proxy.GetRequiredService<IScheduleService>();
        Schedule.RegisterStop(_stop.Token);
        Schedule.Start();

        Start(Directory("CotWorkerDirectory"), "Belrovan.CotWorker.dll", new[]
        {
            "--urls=http://127.0.0.1:" + ServerProcess.FreePort(),
            "--Backend:ServerUrl=" + Server.Url,
            "--Server:DisplayName=cot-worker-" + _database,
            "--TempDataFileDirectory=" + Path.Combine(Path.GetTempPath(), _database),
            "--WorkerConfig:LocalHost=127.0.0.1",
            "--WorkerConfig:LocalPort=" + ServerProcess.FreePort(),
            "--WorkerConfig:ServerHost=127.0.0.1",
            "--WorkerConfig:ServerPort=" + ServicePort,
            "--WorkerConfig:LogLevel=WARNING",
            "--MonetDbCluster:Client:MonetDbClientConfig:HostName=127.0.0.1",
            "--MonetDbCluster:Client:MonetDbClientConfig:Port=" + ServerProcess.FreePort(),
            "--MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0=" + Seed,
            "--MonetDbCluster:Client:MonetDbClientConfig:LogLevel=WARNING",
            "--Serilog:MinimumLevel:Default=Warning",
        });
    }

    private static Dictionary<string, string> ProxySettings(string prefix) => new()
    {
        [prefix + "Mode"] = "Proxy",
        [prefix + "LocalHost"] = "127.0.0.1",
        [prefix + "LocalPort"] = ServerProcess.FreePort().ToString(),
        [prefix + "ServerHost"] = "127.0.0.1",
        [prefix + "ServerPort"] = ServicePort.ToString(),
        [prefix + "LogLevel"] = "WARNING",
    };

    public async Task DisposeAsync()
    {
        _stop.Cancel();
        foreach (var process in Enumerable.Reverse(_processes))
        {
            process.StandardInput.WriteLine("q");
            if (!process.WaitForExit(15000)) process.Kill(true);
        }
        if (Server != null) await Server.DisposeAsync();
        _memoryDb?.Kill(true);
        if (_proxy != null) await _proxy.DisposeAsync();
        await Task.WhenAll(_monet.Terminate(), _bootstrap.Terminate());
        await _monetServer.DisposeAsync();
        if (System.IO.Directory.Exists(Path.Combine(Path.GetTempPath(), _database))) System.IO.Directory.Delete(Path.Combine(Path.GetTempPath(), _database), true);
        NpgsqlConnection.ClearAllPools();
        await using var admin = new NpgsqlConnection(ServerProcess.Admin);
        await admin.OpenAsync();
        await new NpgsqlCommand($"drop database if exists {_database} with (force)", admin).ExecuteNonQueryAsync();
    }
}

public class CotWorkerServerTests : IClassFixture<CotWorkerServerFixture>
{
    private readonly CotWorkerServerFixture _fixture;

    public CotWorkerServerTests(CotWorkerServerFixture fixture)
    {
        _fixture = fixture;
    }

    private string Log() => string.Join("\n", _fixture.Output.TakeLast(30).Concat(_fixture.Server.Output.Where(l => l.Contains("ERR") || l.Contains("WRN")).TakeLast(15)));

    [Fact]
    public async Task Worker_registers_with_the_server_and_its_schedule_service_and_runs_a_cot_task()
    {
        // The server's registry (api/workers) and its schedule service (api/queuestats) both list it.
        JArray registered = null, stats = null;
        for (var i = 0; i < 300; i++)
        {
            var byRegistry = await _fixture.Admin.GetAsync("/api/workers/cot");
            registered = byRegistry.IsSuccessStatusCode ? JArray.Parse(await byRegistry.Content.ReadAsStringAsync()) : null;
            stats = (JArray)JObject.Parse(await _fixture.Admin.GetStringAsync("/api/queuestats"))["workers"];
            if (registered != null && stats.Any(w => (string)w["id"] != "" && w["specializations"].Any(s => (string)s == "cot")))
                break;
            await Task.Delay(200);
        }
        Assert.True(registered != null, Log());
        Assert.StartsWith("cot-worker-", (string)Assert.Single(registered)["displayName"]);
        Assert.True(stats.Any(w => (string)w["id"] != "" && w["specializations"].Any(s => (string)s == "cot")), stats.ToString() + "\n" + Log());

        // The dataset plug-in's own way to a cached dataset starts with a data source, which the
        // licence refuses.
        var body = new JObject { ["Name"] = "salesdb", ["Provider"] = "Postgres", ["ConnectionString"] = _fixture.ConnectionString };
        var refused = JObject.Parse(await (await _fixture.Admin.PostAsync("/api/datasources", new StringContent(body.ToString(), System.Text.Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());
        Assert.Equal(100011, (int)refused["errors"][0]["code"]);

        // A dataset the server does not hold fails the task with the server's message.
        var unknown = await RunCotTask("no-such-dataset", Guid.NewGuid().ToString());
        Assert.False(unknown.Succeeded);
        Assert.Contains("not found", unknown.Errors.Single().Message, StringComparison.OrdinalIgnoreCase);
    }

    private async Task<TaskResult> RunCotTask(string datasetId, string cotKey)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        return await _fixture.Schedule.Schedule(new ScheduleTask
        {
            Type = DatasetRefresh.Instance,
            DocumentId = datasetId,
            Token = _fixture.Admin.DefaultRequestHeaders.Authorization.Parameter,
            Payload = new Dictionary<string, object> { ["CotKey"] = cotKey, ["AppendData"] = false, ["AddSortColumns"] = false, ["RowCount"] = 0 }
        }, timeout.Token);
    }
}
