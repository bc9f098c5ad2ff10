using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Portal;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Server.Tests
{
    public class PluginApiTests
    {
        [Fact]
        public async Task SsoPluginOfTheStartedServerGetsAPasswordTokenAndRedirectsWithIt()
        {
            await using var server = await ServerProcess.StartAsync();
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(server.Url) };

            var response = await client.PostAsync("/api/integration/sso?type=dashboards&docid=d1",
                new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "admin", ["password"] = "admin" }));

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            var location = new Uri(client.BaseAddress, response.Headers.Location);
            Assert.Equal("/dashboards/view/d1", location.AbsolutePath);
            var token = QueryHelpers.ParseQuery(location.Query)["token"].ToString();
            // The token is the identity service's own: it opens the admin's API.
            using var admin = new HttpClient { BaseAddress = new Uri(server.Url) };
            admin.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync("/api/v1/users")).StatusCode);
        }

        [Fact]
        public async Task SsoPluginSignsInARequestWithoutUsernameAsGuest()
        {
            await using var server = await ServerProcess.StartAsync();
            using var admin = await server.AdminClientAsync();
            (await admin.PostAsync("/api/v1/users", ApiAreaFixture.JsonContent(new { username = "guest", email = "guest@example.com", password = "guest123" }))).EnsureSuccessStatusCode();
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(server.Url) };

            var response = await client.PostAsync("/api/integration/sso?type=dashboards&docid=d1",
                new FormUrlEncodedContent(new Dictionary<string, string> { ["password"] = "guest123" }));

            // The request signs in as guest and goes to the document, not to the error page.
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/dashboards/view/d1", new Uri(client.BaseAddress, response.Headers.Location).AbsolutePath);
        }

        [Fact]
        public async Task SsoPluginTakesTheServersSecretAsThePasswordOfTheGuestOnly()
        {
            await using var server = await ServerProcess.StartAsync();
            using var admin = await server.AdminClientAsync();
            // The secret in sso.config is guest's password, and bob happens to have the same one.
            foreach (var name in new[] { "guest", "bob" })
                (await admin.PostAsync("/api/v1/users", ApiAreaFixture.JsonContent(new { username = name, email = name + "@example.com", password = "secret123" }))).EnsureSuccessStatusCode();
            var config = System.IO.Path.Combine(server.Process.StartInfo.WorkingDirectory, @"..\sso.config");
            System.IO.File.WriteAllText(config, "SecretKey=secret123\n");
            try
            {
                using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(server.Url) };
                string TokenOf(HttpResponseMessage response) => response.StatusCode == HttpStatusCode.Redirect
                    && QueryHelpers.ParseQuery(new Uri(client.BaseAddress, response.Headers.Location).Query).TryGetValue("token", out var token) ? token.ToString() : "";

                // A request that names no user signs in as guest with the secret.
                Assert.NotEmpty(TokenOf(await client.PostAsync("/api/integration/sso?type=dashboards&docid=d1", new FormUrlEncodedContent(new Dictionary<string, string>()))));
                // A request that names bob without his password gets no token.
                Assert.Empty(TokenOf(await client.PostAsync("/api/integration/sso?type=dashboards&docid=d1",
                    new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "bob" }))));
            }
            finally
            {
                System.IO.File.Delete(config);
            }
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
