using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using CorrelationId;
using CorrelationId.DependencyInjection;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Npgsql;
using Xunit;

namespace DatasetPlugins.Tests
{
    /// <summary>
    /// Signs every request in as a user who may create data sources.
    /// </summary>
    public class DataUserHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public DataUserHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var identity = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.Name, "analyst"),
                new Claim(ClaimTypes.Role, "create-data-source"),
            }, "Test");
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), "Test")));
        }
    }

    /// <summary>The server's event hub and per-plug-in values, kept in memory as the single-server host keeps them.</summary>
    public class DatasetHostServices : INotifyCenter
    {
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, (string Event, Action<object> Action)> _subscriptions = new();

        public string Subscribe(string eventName, Action<object> action)
        {
            var id = Guid.NewGuid().ToString();
            _subscriptions[id] = (eventName, action);
            return id;
        }

        public void Unsubscribe(string subscriptionId) => _subscriptions.TryRemove(subscriptionId, out _);

        public void Trigger(string eventName, object arg)
        {
            foreach (var subscription in _subscriptions.Values.Where(s => s.Event == eventName))
            {
                subscription.Action(arg);
            }
        }
    }

    public class InMemoryPluginMeta<TPlugin> : IPluginMeta<TPlugin>
    {
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> _values = new();

        public string AddOrUpdate(string key, string value) => _values[key] = value;

        public bool TryGet(string key, out string value) => _values.TryGetValue(key, out value);
    }

    /// <summary>
    /// The dataset plug-in as the server loads it (PluginsImpl.LoadPlugins from its assembly) and joins
    /// it to a web host (PluginRepository's ConfigureServices and Configure, its assembly as an MVC
    /// part, its storage collections in a storage database of its own in the local PostgreSQL).
    /// </summary>
    public sealed class DatasetPluginHost : IAsyncLifetime
    {
        private const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
        private readonly string _database = "datasetplugin_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private WebApplication _app;

        public IServerPlugin Plugin { get; private set; }
        public HttpClient Client { get; private set; }
        public IStorageSessionFactory Sessions { get; private set; }
        public string ConnectionString { get; private set; }

        public async Task InitializeAsync()
        {
            await using (var admin = new NpgsqlConnection(Admin))
            {
                await admin.OpenAsync();
                await new NpgsqlCommand($"create database {_database}", admin).ExecuteNonQueryAsync();
            }
            ConnectionString = new NpgsqlConnectionStringBuilder(Admin) { Database = _database }.ConnectionString;

            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseTestServer();
            builder.Logging.ClearProviders();
            builder.Configuration.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Plugins:Paths:0"] = typeof(Grapecity.Enterprise.Server.Dataset.DatasetPlugin).Assembly.Location,
                ["ProductEdition"] = "en",
                ["DataExtraction:StorageType"] = "Postgres",
                ["DataExtraction:ConnectionString"] = ConnectionString,
                ["MonetDbCluster:Client:MonetDbClientConfig:HostName"] = "127.0.0.1",
                ["MonetDbCluster:Client:MonetDbClientConfig:Port"] = FreePort().ToString(),
                ["MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0"] = $"akka.tcp://MonetDbCluster@127.0.0.1:{FreePort()}",
                ["MonetDbCluster:Client:MonetDbClientConfig:LogLevel"] = "WARNING",
            });
            var plugin = Assert.Single(PluginsImpl.LoadPlugins(builder.Configuration));
            Plugin = plugin.Module;
            var repository = new PluginRepository { plugin };
            builder.Services.AddStorageServices(
                dataStore: (_, c) => c.UseDataStore(StorageEngineDatabaseType.Postgres, ConnectionString),
                dataPlugin: (_, c) =>
                {
                    c.AddPlugin(new StorageDataPluginConfigItem { PluginName = "server", Version = 1, DataModels = new[] { typeof(Document), typeof(DocumentReference), typeof(Tag), typeof(DocumentTag) } });
                    c.AddPlugin(new StorageDataPluginConfigItem { PluginName = Plugin.Key, Version = 1, DataModels = Plugin.StorageCollections.ToArray() });
                },
                userProvider: (_, c) => c.SetUserProvider(_ => Users.LocalAdmin),
                executeSession: (_, c) => c.UseAlternativeReadPermission(Operations.Execute));
            var host = new HostServices();
            builder.Services.AddSingleton<ILicenseService>(host).AddSingleton<IHttpLoopback2>(host).AddSingleton<IAuditLogService>(host);
            builder.Services.AddSingleton<INotifyCenter, DatasetHostServices>().AddSingleton(typeof(IPluginMeta<>), typeof(InMemoryPluginMeta<>));
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddDefaultCorrelationId();
            builder.Services.AddAuthentication("Test").AddScheme<AuthenticationSchemeOptions, DataUserHandler>("Test", null);
            builder.Services.AddAuthorization();
            builder.Services.AddControllers().AddNewtonsoftJson()
                .ConfigureApplicationPartManager(apm => apm.ApplicationParts.Add(new AssemblyPart(Plugin.GetType().Assembly)));
            repository.ConfigureServices(builder.Services, builder.Configuration);
            _app = builder.Build();
            _app.Use((context, next) =>
            {
                context.Connection.LocalIpAddress = System.Net.IPAddress.Loopback;
                context.Connection.RemoteIpAddress = System.Net.IPAddress.Loopback;
                return next();
            });
            _app.UseCorrelationId();
            _app.UseAuthentication();
            _app.UseAuthorization();
            _app.MapControllers();
            repository.Configure(_app);
            await _app.StartAsync();
            Client = _app.GetTestClient();
            Sessions = _app.Services.GetRequiredService<IStorageSessionFactory>();
        }

        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public async Task DisposeAsync()
        {
            if (_app != null)
            {
                await _app.StopAsync();
                await _app.DisposeAsync();
            }
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {_database} with (force)", admin).ExecuteNonQueryAsync();
        }
    }
}
