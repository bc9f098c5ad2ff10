using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Portal.Tests
{
    /// <summary>
    /// A loopback stand-in of the server endpoints the portal calls; it records what it was sent.
    /// </summary>
    public sealed class FakeServer : System.IAsyncDisposable
    {
        private readonly WebApplication _app;

        public ConcurrentQueue<string> Calls { get; } = new ConcurrentQueue<string>();

        public string Url { get; }

        private FakeServer(WebApplication app, string url)
        {
            _app = app;
            Url = url;
        }

        public static async Task<FakeServer> StartAsync()
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            var app = builder.Build();
            FakeServer server = null;
            app.Use(async (context, next) =>
            {
                server.Calls.Enqueue($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} {context.Request.Headers.Authorization}");
                await next();
            });
            app.MapGet("/api/config/endpoints", () => Results.Text("[{\"Url\":\"/api\",\"AuthorizationRequired\":true},{\"Url\":\"~/PluginAssets\"}]", "application/json"));
            app.MapGet("/api/pluginassets", () => Results.Text(
                "[{\"PluginKey\":\"dashboard\",\"Licenseable\":true,\"Name\":\"dashboard.js\",\"ContentType\":\"text/javascript\",\"Url\":\"/PluginAssets/dashboard-1.2.3/dashboard.js\"}," +
                "{\"PluginKey\":\"portal\",\"Name\":\"portal.css\",\"ContentType\":\"text/css\",\"IsThemeCss\":true,\"Url\":\"/PluginAssets/portal-2.0.0/portal.css\"}]", "application/json"));
            app.MapGet("/api/config/status", () => Results.Text("{\"ServerInitializing\":false}", "application/json"));
            app.MapGet("/api/config/customThemes", () => Results.Text("[]", "application/json"));
            app.MapGet("/api/portalinitdata", () => Results.Text(
                "{\"PortalSettings\":{\"Title\":\"Fake Portal\",\"Language\":\"en\",\"Theme\":\"blue\",\"Favicon\":\"data:image/x-icon;base64,AAABAA==\"},\"CustomThemeSettings\":[]}", "application/json"));
            app.MapGet("/api/urlchecker", () => "valid");
            app.MapPost("/account/logout", () => Results.Ok());
            app.MapGet("/PluginAssets/{**rest}", (string rest) => Results.Text("/* " + rest + " */", "text/javascript"));
            await app.StartAsync();
            var url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            server = new FakeServer(app, url);
            return server;
        }

        public ValueTask DisposeAsync() => _app.DisposeAsync();
    }
}
