using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Server.Tests;
using Xunit;

namespace Portal.Tests
{
    /// <summary>
    /// The portal program (Program.CreateWebHostBuilder with its Startup) on loopback, beside the
    /// running server (096), with a user of the server's identity service who is no administrator.
    /// </summary>
    public sealed class PortalFixture : IAsyncLifetime
    {
        public ServerProcess Server { get; private set; }
        public IHost Host { get; private set; }
        public string Url { get; private set; }

        public async Task InitializeAsync()
        {
            Server = await ServerProcess.StartAsync(new Dictionary<string, string> { ["portal:portal:favicon"] = "data:image/x-icon;base64,AAABAA==" });
            using var admin = await Server.AdminClientAsync();
            var added = await admin.PostAsync("/api/v1/users", new StringContent("{\"Username\":\"viewer\",\"Email\":\"viewer@example.test\",\"Password\":\"viewer123\"}", Encoding.UTF8, "application/json"));
            Assert.True(added.IsSuccessStatusCode, await added.Content.ReadAsStringAsync());
            var server = new Uri(Server.Url);
            Host = Belrovan.Portal.Program.CreateWebHostBuilder(new[]
            {
                "--contentRoot", PortalStatics.Directory, "--urls", "http://127.0.0.1:0",
                "--Backend:Host", server.Host, "--Backend:Port", server.Port.ToString(),
                "--IdentityServer:Provider", "Server", "--IdentityServer:Url", Server.Url,
            }).Build();
            await Host.StartAsync();
            Url = Host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        /// <summary>
        /// A client signed in as after the identity server's sign-in: the portal's own cookie
        /// ticket, issued through the OpenIdConnect scheme, with the claims and access token the
        /// server gave the user. The unlicensed server gives no licence claims.
        /// </summary>
        public async Task<HttpClient> SignedIn(string username, string password)
        {
            var token = JsonDocument.Parse(await (await Server.RequestTokenAsync(username, password)).Content.ReadAsStringAsync()).RootElement.GetProperty("access_token").GetString();
            var properties = new AuthenticationProperties();
            properties.Items[".AuthScheme"] = "OpenIdConnect";
            properties.StoreTokens(new[] { new AuthenticationToken { Name = "access_token", Value = token } });
            var claims = new JwtSecurityTokenHandler().ReadJwtToken(token).Claims;
            var ticket = new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity(claims, "OpenIdConnect", "name", "role")), properties, "Cookies");
            var options = Host.Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>().Get("Cookies");
            var client = Anonymous();
            client.DefaultRequestHeaders.Add("Cookie", $"{options.Cookie.Name}={options.TicketDataFormat.Protect(ticket)}");
            return client;
        }

        public HttpClient Anonymous() =>
            new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { BaseAddress = new Uri(Url) };

        public async Task DisposeAsync()
        {
            await Host.StopAsync();
            Host.Dispose();
            await Server.DisposeAsync();
        }
    }

    [Collection(PortalStatics.Name)]
    public class PortalTests : IClassFixture<PortalFixture>
    {
        private readonly PortalFixture _portal;

        public PortalTests(PortalFixture portal)
        {
            _portal = portal;
        }

        [Fact]
        public async Task HomePageIsRefusedWithoutALicenceAndTheIntegrationPageShowsTheServersSettings()
        {
            var state = await _portal.Anonymous().GetStringAsync("/ServerState");
            Assert.Contains("true", state);

            var home = await (await _portal.SignedIn("admin", "admin")).GetAsync("/");
            Assert.StartsWith("/error?errorid=err_invalid_license", home.Headers.Location.ToString());

            var integration = await (await _portal.SignedIn("admin", "admin")).GetStringAsync("/Integration");
            Assert.Contains("<title>Cyravex</title>", integration);
        }

        [Fact]
        public async Task AdminPageAndApiListAreRefusedToNonAdministrators()
        {
            var viewer = await _portal.SignedIn("viewer", "viewer123");
            var refused = await viewer.GetAsync("/Admin/settings");
            Assert.Equal(HttpStatusCode.Redirect, refused.StatusCode);
            Assert.Contains("AccessDenied", refused.Headers.Location.ToString());

            // The Swagger document at swagger/portal lists the API to administrators only.
            Assert.DoesNotContain("certificate/upload", await viewer.GetStringAsync("/swagger/portal/pv1/swagger.json"));
            Assert.Contains("/admin/api/portal/certificate/upload", await (await _portal.SignedIn("admin", "admin")).GetStringAsync("/swagger/portal/pv1/swagger.json"));
        }

        [Fact]
        public async Task LogoutSignsOutLocally()
        {
            var client = await _portal.SignedIn("admin", "admin");
            // With the caller's bearer token the portal also signs out at the identity server, whose answer it does not check.
            using (var admin = await _portal.Server.AdminClientAsync()) client.DefaultRequestHeaders.Authorization = admin.DefaultRequestHeaders.Authorization;
            var response = await client.GetAsync("/Logout");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/", response.Headers.Location.ToString());
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".AspNetCore.Cookies=;"));
        }

        [Fact]
        public async Task ResourcesComeFromTheServer()
        {
            // The portal hands the server's endpoints on as the server answers them.
            Assert.Equal(await _portal.Server.Client.GetStringAsync("/api/pluginassets"), await _portal.Anonymous().GetStringAsync("/api/pluginassets"));

            Assert.Equal(new byte[] { 0, 0, 1, 0 }, await _portal.Anonymous().GetByteArrayAsync("/favicon"));
        }
    }

    /// <summary>
    /// The portal program started as its own process, the way the README starts it.
    /// </summary>
    public class PortalProgramTests
    {
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static async Task RunPortal(string arguments, Func<HttpClient, string, Task> check)
        {
            var port = FreePort();
            var portalDll = Path.Combine(PortalStatics.Directory, "Belrovan.Portal.dll");
            var start = new ProcessStartInfo("dotnet", $"\"{portalDll}\" --urls http://127.0.0.1:{port} {arguments.Replace("{port}", port.ToString())}")
            {
                WorkingDirectory = PortalStatics.Directory,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using var process = Process.Start(start);
            process.OutputDataReceived += (_, _) => { };
            process.ErrorDataReceived += (_, _) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            try
            {
                using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri($"http://127.0.0.1:{port}") };
                string state = null;
                for (var i = 0; i < 300 && state == null && !process.HasExited; i++)
                {
                    try { state = await client.GetStringAsync("/ServerState"); }
                    catch (HttpRequestException) { await Task.Delay(200); }
                }
                await check(client, state);
            }
            finally
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        [Fact]
        public async Task StartedWithServerUnreachableShowsNoConnection()
        {
            var deadPort = FreePort();
            await RunPortal($"--Backend:Port {deadPort} --IdentityServer:Url http://127.0.0.1:{deadPort}", async (client, state) =>
            {
                Assert.Equal("{\"success\":false}", state);
                var page = await client.GetAsync("/no-connection");
                Assert.Equal(HttpStatusCode.OK, page.StatusCode);
                Assert.Contains("headerServerUnavailable", await page.Content.ReadAsStringAsync());
            });
        }

        [Fact]
        public async Task HostsIdentityServiceWhenProviderIsPortal()
        {
            var database = "portal_is_" + Guid.NewGuid().ToString("N");
            var connection = $"Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database={database}";
            try
            {
                await RunPortal($"--Backend:Port {FreePort()} --IdentityServer:Provider Portal --IdentityServer:Url http://127.0.0.1:{{port}} " +
                    $"--IdentityServer:StorageType postgres \"--IdentityServer:ConnectionString={connection}\"", async (client, state) =>
                {
                    Assert.NotNull(state);
                    var discovery = await client.GetStringAsync("/.well-known/openid-configuration");
                    Assert.Contains("/connect/authorize", discovery);
                    var home = await client.GetAsync("/");
                    Assert.Equal(HttpStatusCode.Redirect, home.StatusCode);
                    Assert.StartsWith(client.BaseAddress + "connect/authorize?client_id=http-portal", home.Headers.Location.ToString());
                    // The hosted login page answers; with no licence it sends the user to the licence page.
                    var login = await client.GetAsync("/Account/Login?ReturnUrl=%2F");
                    Assert.StartsWith("/LicenseRegister?ReturnUrl=/", login.Headers.Location?.OriginalString);
                    // The licence page (103's own document) comes alone, not inside the portal's layout.
                    var licence = await client.GetStringAsync(login.Headers.Location);
                    Assert.Contains("Licence key", licence);
                    Assert.Single(licence.Split("<!DOCTYPE html>")[1..]);
                    Assert.Contains("<title>Licence registration</title>", licence);
                });
            }
            finally
            {
                await using var admin = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres");
                await admin.OpenAsync();
                await using var drop = new Npgsql.NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", admin);
                await drop.ExecuteNonQueryAsync();
            }
        }
    }
}
