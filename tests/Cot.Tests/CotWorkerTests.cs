using System.Collections.Concurrent;
using Akka.Actor;
using Belrovan.MonetDb.Cluster.Bootstrap.Host;
using Belrovan.MonetDb.Cluster.Server;
using GrapeCity.Enterprise.Data.Streaming.Host;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using Grapecity.Enterprise.Scheduler.Schedule;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;

namespace Cot.Tests;

/// <summary>Server side of the "cot" task, as the dataset plug-in registers it.</summary>
public sealed class CotTaskProcessor : IWorkerTaskProcessor
{
    /// <summary>Registries are kept process-wide by identity: one for every fixture of this run.</summary>
    public static readonly TaskProcessorRegistry Registry = TaskProcessorRegistry.RegisterWorkerProcessor<CotTaskProcessor>("cot", DatasetRefresh.Instance);

    public bool NeedValidation => false;

    public Task<IReadResultDirective> ReadResultFromStream(TaskResponseMessage result, Stream stream, CancellationToken token, Action<string> progress)
        => Task.FromResult<IReadResultDirective>(NullResultDirective.Instance);

    public void Dispose() { }
}

/// <summary>
/// The COT worker started through its own Main, with loopback stand-ins around it: the server's
/// api/workers and dataset data endpoint (rows of a table in a PostgreSQL database of its own), an
/// in-process schedule service, and the MonetDB cluster stand-in over the same database.
/// </summary>
public sealed class CotWorkerFixture : IAsyncLifetime
{
    private const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
    private static readonly int SeedPort = FreePort(), SchedulePort = FreePort();
    private static readonly string Seed = $"akka.tcp://MonetDbCluster@127.0.0.1:{SeedPort}";
    public const string DatasetId = "orders-dataset";
    public const string Token = "token-1";
    private readonly string _database = "cot_" + Guid.NewGuid().ToString("N").Substring(0, 12);
    private readonly CancellationTokenSource _stop = new();
    private readonly ConsoleInput _input = new();
    private WebApplication _server;
    private ServiceProvider _schedule;
    private ServiceProvider _monetServer;
    private ActorSystem _bootstrap;
    private ActorSystem _monet;
    private Task<int> _main;

    public string ConnectionString { get; private set; }
    public ConcurrentQueue<JObject> Registrations { get; } = new();
    public ConcurrentQueue<string> DataRequests { get; } = new();
    public IScheduleService Schedule { get; private set; }

    public async Task InitializeAsync()
    {
        await using (var admin = new NpgsqlConnection(Admin))
        {
            await admin.OpenAsync();
            await new NpgsqlCommand($"create database {_database}", admin).ExecuteNonQueryAsync();
        }
        ConnectionString = new NpgsqlConnectionStringBuilder(Admin) { Database = _database }.ConnectionString;
        await using (var db = new NpgsqlConnection(ConnectionString))
        {
            await db.OpenAsync();
            await new NpgsqlCommand("create table orders(region text, amount int, shipped timestamp); insert into orders values ('North', 20, '2024-01-02 10:00'), ('South', null, null)", db).ExecuteNonQueryAsync();
        }

        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0").ConfigureKestrel(o => o.AllowSynchronousIO = true); // as the server (096) sets it
        _server = builder.Build();
        // As the server's WorkersRegistrarController answers.
        _server.MapPost("/api/workers", async (HttpContext ctx) =>
        {
            var req = JObject.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
            if (string.IsNullOrWhiteSpace((string)req["Url"])) return Results.BadRequest("Remote port or URI is not specified");
            if (string.IsNullOrWhiteSpace((string)req["Specs"])) return Results.BadRequest("Worker specializations are not specified");
            Registrations.Enqueue(req);
            return Results.Ok();
        });
        _server.MapPost("/api/workers/leave", () => Results.Ok());
        // The dataset plug-in's data endpoint: the dataset's rows as a row stream.
        _server.MapPost("/api/dataset/data", async (HttpContext ctx) =>
        {
            var model = JObject.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
            DataRequests.Enqueue($"{model["DatasetId"]} {ctx.Request.Headers.Authorization}");
            if ((string)model["DatasetId"] != DatasetId)
            {
                // The server answers refusals with 201 and {errorCode, source, message}.
                ctx.Response.StatusCode = 201;
                await ctx.Response.WriteAsync(JsonConvert.SerializeObject(new { errorCode = 3502, source = (string)model["DatasetId"], message = "Dataset not found." }));
                return;
            }
            var conn = new NpgsqlConnection(ConnectionString);
            await conn.OpenAsync();
            var reader = await new NpgsqlCommand("select region, amount, shipped from orders order by region", conn).ExecuteReaderAsync();
            var columns = Enumerable.Range(0, reader.FieldCount).Select(i => (reader.GetName(i), reader.GetFieldType(i))).ToList();
            IEnumerable<IEnumerable<object>> Rows()
            {
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    yield return row;
                }
            }
            var result = new StreamDataResult(columns, Rows(), () => { reader.Dispose(); conn.Dispose(); });
            await result.ExecuteResultAsync(new ActionContext(ctx, ctx.GetRouteData(), new ActionDescriptor()));
        });
        await _server.StartAsync();
        var serverUrl = _server.Urls.First();

        _bootstrap = BootstrapNode.Start(new ClusterBaseConfig { LogLevel = "WARNING", HostName = "127.0.0.1", Port = SeedPort, SeedNodes = new[] { Seed } }, NullLogger.Instance);
        var monetConfig = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["MonetDbCluster:Server:MonetDbServerConfig:LogLevel"] = "WARNING",
            ["MonetDbCluster:Server:MonetDbServerConfig:HostName"] = "127.0.0.1",
            ["MonetDbCluster:Server:MonetDbServerConfig:Port"] = FreePort().ToString(),
            ["MonetDbCluster:Server:MonetDbServerConfig:SeedNodes:0"] = Seed,
            ["MonetDbCluster:Server:MonetDbServerConfig:MonetDbConnectionString"] = ConnectionString,
        }).Build();
        _monetServer = new ServiceCollection().AddLogging().AddMonetDbClusterServer(monetConfig).BuildServiceProvider();
        _monet = MonetDbServerNode.Start(_monetServer, _monetServer.GetRequiredService<IOptions<MonetDbServerConfig>>().Value, NullLogger.Instance);

        var scheduleConfig = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ScheduleConfig:Mode"] = "InProcess",
            ["ScheduleConfig:HostName"] = "127.0.0.1",
            ["ScheduleConfig:Port"] = SchedulePort.ToString(),
            ["ScheduleConfig:LogLevel"] = "WARNING",
        }).Build();
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(scheduleConfig);
        services.AddLogging();
        services.AddScheduleService(scheduleConfig);
        services.RegisterScheduleTaskProcessor(CotTaskProcessor.Registry);
        _schedule = services.BuildServiceProvider();
        Schedule = _schedule.GetRequiredService<IScheduleService>();
        Schedule.RegisterStop(_stop.Token);
        Schedule.Start();

        Console.SetIn(_input);
        _main = Task.Run(() => Grapecity.Enterprise.CotWorker.Program.Main(new[]
        {
            "--urls=http://127.0.0.1:0",
            "--Backend:ServerUrl=" + serverUrl,
            "--TempDataFileDirectory=" + Path.Combine(Path.GetTempPath(), _database),
            "--WorkerConfig:LocalPort=" + FreePort(),
            "--WorkerConfig:Identities:0=cot",
            "--WorkerConfig:LocalHost=127.0.0.1",
            "--WorkerConfig:ServerHost=127.0.0.1",
            "--MonetDbCluster:Client:MonetDbClientConfig:HostName=127.0.0.1",
            "--WorkerConfig:ServerPort=" + SchedulePort,
            "--WorkerConfig:LogLevel=WARNING",
            "--MonetDbCluster:Client:MonetDbClientConfig:LogLevel=WARNING",
            "--MonetDbCluster:Client:MonetDbClientConfig:Port=" + FreePort(),
            "--MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0=" + Seed,
        }));
        for (var i = 0; i < 900 && (Registrations.IsEmpty || (await Schedule.QueryOneTypeWorker("cot"))?.Length is not > 0); i++) await Task.Delay(100);
    }

    private static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public async Task<TaskResult> RunCotTask(string datasetId, string cotKey)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        return await Schedule.Schedule(new ScheduleTask
        {
            Type = DatasetRefresh.Instance,
            DocumentId = datasetId,
            Token = Token,
            Payload = new Dictionary<string, object> { ["CotKey"] = cotKey, ["AppendData"] = false, ["AddSortColumns"] = false, ["RowCount"] = 0 }
        }, timeout.Token);
    }

    public async Task DisposeAsync()
    {
        _input.Send("q");
        await Task.WhenAny(_main, Task.Delay(30000));
        _stop.Cancel();
        await Task.WhenAll(_monet.Terminate(), _bootstrap.Terminate());
        await _monetServer.DisposeAsync();
        await _schedule.DisposeAsync();
        await _server.DisposeAsync();
        Directory.Delete(Path.Combine(Path.GetTempPath(), _database), true);
        NpgsqlConnection.ClearAllPools();
        await using var admin = new NpgsqlConnection(Admin);
        await admin.OpenAsync();
        await new NpgsqlCommand($"drop database if exists {_database} with (force)", admin).ExecuteNonQueryAsync();
    }

    /// <summary>Lines typed at the worker's console: Main reads "q" from it to stop.</summary>
    private sealed class ConsoleInput : TextReader
    {
        private readonly SemaphoreSlim _line = new(0);
        private volatile string _text;

        public void Send(string text)
        {
            _text = text;
            _line.Release();
        }

        public override string ReadLine()
        {
            _line.Wait();
            return _text;
        }
    }
}

public class CotWorkerTests : IClassFixture<CotWorkerFixture>
{
    private readonly CotWorkerFixture _fixture;

    public CotWorkerTests(CotWorkerFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task Worker_registers_as_cot_worker_and_runs_a_cot_task_on_the_datasets_rows()
    {
        var registration = Assert.Single(_fixture.Registrations.Take(1));
        Assert.Equal("cot", (string)registration["Specs"]);

        await _fixture.RunCotTask(CotWorkerFixture.DatasetId, Guid.NewGuid().ToString());

        // The scheduler handed the task to the worker, which read the rows with the task's token
        // and went on to create the COT schema on the node the cluster picked.
        Assert.Contains($"{CotWorkerFixture.DatasetId} Bearer {CotWorkerFixture.Token}", _fixture.DataRequests);
        await using var db = new NpgsqlConnection(_fixture.ConnectionString);
        await db.OpenAsync();
        Assert.Equal(1L, await new NpgsqlCommand("select count(*) from information_schema.schemata where schema_name = 'cyravex'", db).ExecuteScalarAsync());
    }

    [Fact]
    public async Task Cot_task_copies_the_converted_rows_into_the_cot_table()
    {
        var cotKey = Guid.NewGuid().ToString();
        var result = await _fixture.RunCotTask(CotWorkerFixture.DatasetId, cotKey);

        Assert.True(result.Succeeded, string.Join("; ", result.Errors?.Select(e => e.Exception) ?? []));
        Assert.Equal(2L, Convert.ToInt64(result.Result["InsertedRows"]));
        await using var db = new NpgsqlConnection(_fixture.ConnectionString);
        await db.OpenAsync();
        await using var reader = await new NpgsqlCommand($"select region, amount from cyravex.\"{cotKey}\" order by _id", db).ExecuteReaderAsync();
        Assert.True(await reader.ReadAsync());
        Assert.Equal(("North", 20.0), (reader.GetString(0), reader.GetDouble(1)));
    }

    [Fact]
    public async Task Task_for_an_unknown_dataset_fails_with_the_servers_message()
    {
        var result = await _fixture.RunCotTask("no-such-dataset", Guid.NewGuid().ToString());

        Assert.False(result.Succeeded);
        Assert.Equal("Dataset not found.", result.Errors.Single().Message);
    }
}
