using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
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
    /// <summary>The running server (096), with the portal's address among its client's allowed ones.</summary>
    public sealed class RunningServer : IAsyncLifetime
    {
        public string PortalUrl { get; } = $"http://localhost:{ServerProcess.FreePort()}";
        public ServerProcess Server { get; private set; }

        public async Task InitializeAsync() =>
            Server = await ServerProcess.StartAsync(new Dictionary<string, string> { ["ClientSettings:0:AllowedUris:1"] = PortalUrl });

        public async Task DisposeAsync() => await Server.DisposeAsync();
    }

    /// <summary>
    /// The portal beside the running server. The portal is addressed as localhost and the server as
    /// 127.0.0.1, so their cookies stay apart as on two hosts.
    /// </summary>
    [Collection(PortalStatics.Name)]
    public class PortalOnServerTests : IClassFixture<RunningServer>
    {
        private readonly RunningServer _running;

        public PortalOnServerTests(RunningServer running)
        {
            _running = running;
        }

        private string[] Arguments(string portalUrl)
        {
            var server = new Uri(_running.Server.Url);
            return new[] { "--urls", portalUrl, "--Backend:Host", server.Host, "--Backend:Port", server.Port.ToString(),
                "--IdentityServer:Provider", "Server", "--IdentityServer:Url", _running.Server.Url };
        }

        /// <summary>
        /// Started as the README starts it: the server's endpoints reach the portal, and signing in
        /// goes to the server's identity service, which takes the portal's client and address and,
        /// with no licence registered, sends the user to register one.
        /// </summary>
        [Fact]
        public async Task StartedBesideTheServerSendsSignInToTheServersIdentity()
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = PortalStatics.Directory, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add("Belrovan.Portal.dll");
            foreach (var argument in Arguments(_running.PortalUrl))
            {
                start.ArgumentList.Add(argument);
            }
            using var portal = Process.Start(start);
            portal.OutputDataReceived += (_, _) => { };
            portal.ErrorDataReceived += (_, _) => { };
            portal.BeginOutputReadLine();
            portal.BeginErrorReadLine();
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(_running.PortalUrl) };
            try
            {
                string state = null;
                for (var i = 0; i < 300 && state == null && !portal.HasExited; i++)
                {
                    try { state = await client.GetStringAsync("/ServerState"); }
                    catch (HttpRequestException) { await Task.Delay(200); }
                }
                Assert.Equal("{\"success\":true}", state);

                var challenge = await client.GetAsync("/");
                var authorize = challenge.Headers.Location;
                Assert.StartsWith(_running.Server.Url + "/connect/authorize?client_id=http-portal", authorize.ToString());
                var login = (await client.GetAsync(authorize)).Headers.Location;
                Assert.StartsWith(_running.Server.Url + "/Account/Login?ReturnUrl=%2Fconnect%2Fauthorize%2Fcallback", login.ToString());
                var register = (await client.GetAsync(login)).Headers.Location;
                Assert.StartsWith("/LicenseRegister?ReturnUrl=/connect/authorize/callback", register.OriginalString);

                // The licence page opens. The key it posts is handed out as a request for the licensing
                // service, and the reply posted back is refused.
                Assert.Contains("api/v1/license/", await client.GetStringAsync(_running.Server.Url + register.OriginalString));
                async Task<string> Post(string action, string text) => await (await client.PostAsync($"{_running.Server.Url}/api/v1/license/{action}",
                    new StringContent(JsonSerializer.Serialize(text), System.Text.Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
                Assert.Contains("\"generatedInfo\":\"", await Post("active", "NEW-LICENCE-KEY"));
                Assert.Contains("The activation response cannot be verified.", await Post("offlineactive", "a reply"));
            }
            finally
            {
                portal.Kill();
                portal.WaitForExit();
            }
        }

        /// <summary>
        /// An administrator signed in as after the server's sign-in (the portal's cookie holding the
        /// access token the server issued) gets the admin console with the portal settings the server
        /// gives for that token.
        /// </summary>
        [Fact]
        public async Task AdminConsoleShowsTheServersPortalSettings()
        {
            var token = await _running.Server.RequestTokenAsync();
            var accessToken = JsonDocument.Parse(await token.Content.ReadAsStringAsync()).RootElement.GetProperty("access_token").GetString();
            using var host = Belrovan.Portal.Program.CreateWebHostBuilder(Arguments("http://127.0.0.1:0")).Build();
            await host.StartAsync();
            try
            {
                var url = host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
                var claims = new JwtSecurityTokenHandler().ReadJwtToken(accessToken).Claims;
                var properties = new AuthenticationProperties();
                properties.StoreTokens(new[] { new AuthenticationToken { Name = "access_token", Value = accessToken } });
                var ticket = new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity(claims, "OpenIdConnect", "name", "role")), properties, "Cookies");
                var options = host.Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>().Get("Cookies");
                using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { BaseAddress = new Uri(url) };
                client.DefaultRequestHeaders.Add("Cookie", $"{options.Cookie.Name}={options.TicketDataFormat.Protect(ticket)}");

                var response = await client.GetAsync("/Admin/settings");
                var page = await response.Content.ReadAsStringAsync();
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Contains("<title>Cyravex</title>", page);
            }
            finally
            {
                await host.StopAsync();
            }
        }
    }

    /// <summary>The portal's backend address and endpoint lists are process-wide.</summary>
    [CollectionDefinition(Name)]
    public class PortalStatics
    {
        public const string Name = "Portal statics";

        /// <summary>The portal's output folder, with its own settings file.</summary>
        public static string Directory { get; } = typeof(PortalStatics).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(a => a.Key == "PortalDirectory").Value;
    }
}
