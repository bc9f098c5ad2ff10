using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Portal;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Server.Tests
{
    public class PluginApiTests
    {
        [Fact]
        public async Task SsoPluginLoadedFromFolderGetsPasswordTokenAndRedirects()
        {
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Plugins:Directories:0"] = Path.Combine(AppContext.BaseDirectory, "plugins")
            }).Build();
            var plugin = Assert.Single(PluginsImpl.LoadPlugins(config));
            Assert.Equal("sso-integration", plugin.Module.Name);
            Assert.Equal("/api/integration/sso", Assert.Single(plugin.Module.EndPoints).Url);

            int port;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var identity = new HttpListener();
            identity.Prefixes.Add($"http://127.0.0.1:{port}/");
            identity.Start();
            var tokenRequest = Task.Run(async () =>
            {
                var ctx = await identity.GetContextAsync();
                var body = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
                var answer = Encoding.UTF8.GetBytes("{\"access_token\":\"tok123\",\"token_type\":\"Bearer\",\"expires_in\":3600}");
                ctx.Response.ContentType = "application/json";
                await ctx.Response.OutputStream.WriteAsync(answer);
                ctx.Response.Close();
                return (ctx.Request.Url.AbsolutePath, body);
            });

            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseTestServer();
            builder.Configuration.AddInMemoryCollection(new Dictionary<string, string> { ["IdentityServer:Url"] = $"http://127.0.0.1:{port}" });
            builder.Services.AddControllers()
                .ConfigureApplicationPartManager(apm => apm.ApplicationParts.Add(new AssemblyPart(plugin.Assembly)));
            await using var app = builder.Build();
            app.MapControllers();
            await app.StartAsync();

            var response = await app.GetTestClient().PostAsync("/api/integration/sso?type=dashboards&docid=d1",
                new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "alice", ["password"] = "secret" }));

            var (path, body) = await tokenRequest;
            Assert.Equal("/connect/token", path);
            Assert.Contains("grant_type=password", body);
            Assert.Contains("username=alice", body);
            Assert.Contains("password=secret", body);
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            var location = response.Headers.Location.ToString();
            Assert.StartsWith($"http://127.0.0.1:{port}/dashboards/view/d1?", location);
            Assert.Contains("token=tok123", location);
        }

        [Fact]
        public void PortalDefaultsFillOnlyMissingSettingsAndConfigureGetsItsServices()
        {
            var repository = new PluginRepository { new PluginInfo(new PortalPlugin("EN")) };
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["portal:portal:title"] = "Mine"
            }).Build();

            repository.FillDefaultPluginsSettings(config);

            Assert.Equal("Mine", config["portal:portal:title"]);
            Assert.Equal("9", config["portal:portal:theme"]);
            Assert.Equal("30", config["portal:auditlog:storeDays"]);
            Assert.Equal("false", config["portal:auditlog:turnOnAuditing"]);
            Assert.Null(config["portal:auditlog:connectionString"]);

            var services = new ServiceCollection().AddSingleton<IConfiguration>(config).AddLogging().BuildServiceProvider();
            repository.Configure(new ApplicationBuilder(services));
            Assert.Same(repository.Modules.Single(), repository.GetModule("PORTAL"));
        }

        [Fact]
        public void ExistenceCheckDecidesUploadActionsAndImportOperation()
        {
            var reserved = new ExistenceValidationResult(ExistenceValidationType.ExistingFile, true, "d1");
            Assert.Equal(DocumentAction.Replace, reserved.UploadAvailableDocumentActions);
            Assert.Equal(DocumentOperation.Update, reserved.ImportDocumentOperation);

            var plain = new ExistenceValidationResult(ExistenceValidationType.ExistingFile, null, "d1");
            Assert.True(plain.UploadAvailableDocumentActions.Value.HasFlag(DocumentAction.Replace | DocumentAction.UpdateMetaData));

            var old = new ExistenceValidationResult(ExistenceValidationType.OldVersionFile, null, "d1");
            Assert.False(old.IsValid);
            Assert.Equal(DocumentOperation.Ignore, old.ImportDocumentOperation);

            var fresh = new ExistenceValidationResult(ExistenceValidationType.NotExist, null, null);
            Assert.True(fresh.IsValid);
            Assert.Null(fresh.UploadAvailableDocumentActions);
            Assert.Equal(DocumentOperation.Add, fresh.ImportDocumentOperation);
        }

        [Fact]
        public void IdentityLicenceStatusesKeepTheirMeaning()
        {
            // The identity service issues "pluginLicense" with its own numbers: 1 Expired, 4 Licensed.
            var issued = JsonSerializer.Deserialize<List<PluginLicenseInfo>>(
                "[{\"PluginKey\":\"reports\",\"LicenseStatus\":1},{\"PluginKey\":\"dashboards\",\"LicenseStatus\":4}]");
            Assert.NotEqual(PureLicenseStatus.Expire, issued[0].LicenseStatus);
            Assert.NotEqual(PureLicenseStatus.Normal, issued[0].LicenseStatus);
            Assert.Equal(PureLicenseStatus.Normal, issued[1].LicenseStatus);
        }
    }
}
