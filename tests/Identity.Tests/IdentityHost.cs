using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Npgsql;

/// <summary>
/// The identity service hosted the way the server hosts it (AddIdentityService,
/// ConfigureIdentityService with a seeded database, UseIdentityService), on a fresh PostgreSQL
/// database that is dropped afterwards. Requests come from loopback.
/// </summary>
public class IdentityHost : IAsyncLifetime
{
    private const string Server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
    protected readonly string _database = "identity_test_" + Guid.NewGuid().ToString("N");
    private IHost _host;

    protected virtual string StorageType => "Postgres";

    protected virtual IdentityRegion Region => IdentityRegion.US;

    protected virtual string ConnectionString => $"{Server};Database={_database}";

    protected virtual Task CreateDatabaseAsync() => Task.CompletedTask;

    protected virtual async Task DropDatabaseAsync()
    {
        NpgsqlConnection.ClearAllPools();
        await using var connection = new NpgsqlConnection($"{Server};Database=postgres");
        await connection.OpenAsync();
        await using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS {_database} WITH (FORCE)", connection);
        await drop.ExecuteNonQueryAsync();
    }

    public string ContentRoot { get; } = Directory.CreateTempSubdirectory("identity-test").FullName;

    public HttpClient Client { get; private set; }

    public IServiceProvider Services => _host.Services;

    public IPAddress RemoteAddress { get; set; } = IPAddress.Loopback;

    public async Task InitializeAsync()
    {
        await CreateDatabaseAsync();
        // Security and external login provider plug-ins built beside the tests go where the service looks for them.
        foreach (var folder in new[] { "SecurityProviders", "ExternalLoginProviders" })
        {
            var plugins = Path.Combine(AppContext.BaseDirectory, folder);
            if (Directory.Exists(plugins))
            {
                foreach (var file in Directory.GetFiles(plugins, "*", SearchOption.AllDirectories))
                {
                    var target = Path.Combine(ContentRoot, folder, Path.GetRelativePath(plugins, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            }
        }

        var builder = new HostBuilder()
            .UseEnvironment("Production")
            .UseContentRoot(ContentRoot)
            .ConfigureAppConfiguration(c => c.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["IdentityServer:StorageType"] = StorageType,
                ["IdentityServer:ConnectionString"] = ConnectionString,
                ["IdentityServer:Url"] = "http://localhost",
                ["Portal:Portal:PortalUri"] = "http://localhost",
                ["ClientSettings:0:ClientId"] = "http-portal",
                ["ClientSettings:0:AllowedUris:0"] = "http://localhost",
            }))
            .ConfigureWebHost(web => web
                .UseTestServer()
                .ConfigureServices((context, services) =>
                {
                    services.AddIdentityService(context.HostingEnvironment, context.Configuration, Region);
                    // A web SDK host finds the service's controllers from its references; this test host names them.
                    // The server reads and writes JSON with Newtonsoft.
                    services.AddMvcCore().AddApplicationPart(typeof(IdentityServiceExtensions).Assembly).AddNewtonsoftJson();
                    // The bearer scheme reads the token server's keys through the in-memory server.
                    services.Configure<JwtBearerOptions>("Bearer", o => o.BackchannelHttpHandler = new InMemoryHandler(() => _host.GetTestServer()));
                    // The background services wait out their interval before they stop; the test does not.
                    services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(1));
                    // The server hands in its custom language packs; this host has none.
                    services.AddSingleton<GrapeCity.Enterprise.Identity.Services.IIdentityCustomLanguageService, NoCustomLanguages>();
                    // The login page gets the user's tokens from the service's own token endpoint.
                    services.AddHttpClient("identity-service").ConfigurePrimaryHttpMessageHandler(() => new InMemoryHandler(() => _host.GetTestServer()));
                })
                .Configure((context, app) =>
                {
                    app.Use(async (http, next) =>
                    {
                        http.Connection.RemoteIpAddress = RemoteAddress;
                        http.Connection.LocalIpAddress = IPAddress.Loopback;
                        await next();
                    });
                    app.UseRouting();
                    app.UseIdentityService(context.HostingEnvironment, context.Configuration);
                    app.UseAuthorization();
                    app.UseEndpoints(endpoints => endpoints.MapDefaultControllerRoute());
                }));
        _host = builder.Build();
        var hostContext = new HostBuilderContext(new Dictionary<object, object>())
        {
            HostingEnvironment = _host.Services.GetRequiredService<IHostEnvironment>(),
            Configuration = _host.Services.GetRequiredService<IConfiguration>()
        };
        _host.ConfigureIdentityService(hostContext, initDb: true);
        await _host.StartAsync();
        Client = _host.GetTestClient();
    }

    public async Task DisposeAsync()
    {
        Client?.Dispose();
        if (_host != null)
        {
            await _host.StopAsync();
            _host.Dispose();
        }

        await DropDatabaseAsync();
        Directory.Delete(ContentRoot, true);
    }
}

/// <summary>
/// Sends requests to the test server, which exists only once the host is built.
/// </summary>
internal sealed class InMemoryHandler : DelegatingHandler
{
    private readonly Func<TestServer> _server;

    public InMemoryHandler(Func<TestServer> server)
    {
        _server = server;
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
    {
        InnerHandler ??= _server().CreateHandler();
        return base.SendAsync(request, cancellationToken);
    }
}

internal sealed class NoCustomLanguages : GrapeCity.Enterprise.Identity.Services.IIdentityCustomLanguageService
{
    public List<GrapeCity.Enterprise.Identity.Services.CustomLanguage> GetSupportedLanguages() => new();

    public Task<List<string>> GetLanguageResourcesAsync(string languageCode, string nameSpace) => Task.FromResult(new List<string>());
}
