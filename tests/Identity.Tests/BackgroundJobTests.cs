using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CloudLoginApiStandIn;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;

/// <summary>
/// External login provider sync (003 / 115 against their cloud API stand-ins), token cleanup and
/// rp (111), on the same host as the other identity tests.
/// </summary>
public partial class IdentityServiceTests
{
    private async Task<JToken> SendAsAdminAsync(HttpMethod method, string path, object body = null)
    {
        var admin = (await RequestPasswordTokenAsync("admin", "admin")).AccessToken;
        var request = new HttpRequestMessage(method, path);
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", admin);
        if (body != null)
        {
            request.Content = new StringContent(body.ToString(), System.Text.Encoding.UTF8, "application/json");
        }

        var response = await _host.Client.SendAsync(request);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    /// <summary>A department (Sales) with two members, one leading it, and one role; names start with the prefix.</summary>
    private static StandInDirectory CloudDirectory(string prefix) => new()
    {
        // Both plug-ins cache access tokens in the service's one store, keyed by key and secret.
        Key = prefix + "-key",
        Secret = prefix + "-secret",
        AgentId = 1001,
        Departments =
        {
            new StandInDepartment { Id = 1, Name = "Company", Order = 1 },
            new StandInDepartment { Id = 2, Name = prefix + " Sales", ParentId = 1, Order = 2 },
        },
        Users =
        {
            new StandInUser { UserId = prefix + "-sam", Name = prefix + " Sam", Email = "sam@example.test", Departments = { 2 }, Leads = { 2 } },
            new StandInUser { UserId = prefix + "-tia", Name = prefix + " Tia", Email = "tia@example.test", Departments = { 2 } },
        },
        Roles = { new StandInRole { GroupId = 10, GroupName = "Job", Id = 100, Name = "Manager", Users = { prefix + "-sam" } } },
        VisibleDepartments = { 2 },
        VisibleRoles = { 100 },
    };

    /// <summary>Stores the provider's settings through the admin API (the list the service made from the plug-in).</summary>
    private async Task ConfigureProviderAsync(string name, string apiBaseAddress, params (string Name, object Value)[] values)
    {
        var providers = (JArray)await SendAsAdminAsync(HttpMethod.Get, "/api/v1/externalloginproviders");
        var provider = (JObject)providers.Single(p => (string)p["providerName"] == name);
        var settings = (JArray)provider["settings"];
        foreach (var (setting, value) in values.Append(("ApiBaseAddress", apiBaseAddress)).Append(("AgentId", "1001")))
        {
            settings.Single(s => (string)s["name"] == setting)["value"] = JToken.FromObject(value);
        }

        await SendAsAdminAsync(HttpMethod.Put, "/api/v1/externalloginproviders/" + name, provider);
    }

    private async Task<string[]> SyncedUsersAsync(string name) =>
        ((JArray)await SendAsAdminAsync(HttpMethod.Get, $"/api/v1/externalloginproviders/{name}/users")).Select(u => (string)u["name"]).OrderBy(n => n).ToArray();

    [Fact]
    public async Task DingTalkPlugInSyncsItsDirectoryThroughTheAdminApi()
    {
        using var api = new DingTalkStandIn(CloudDirectory("dt"));
        await ConfigureProviderAsync("DingTalk", api.BaseAddress, ("AppKey", "dt-key"), ("AppSecret", "dt-secret"));

        var synced = await SendAsAdminAsync(HttpMethod.Post, "/api/v1/externalloginproviders/DingTalk/sync");
        Assert.True((bool?)synced["success"] == true, synced.ToString());

        Assert.Equal(new[] { "dt Sam", "dt Tia" }, await SyncedUsersAsync("DingTalk"));
        var orgs = (JArray)await SendAsAdminAsync(HttpMethod.Get, "/api/v1/externalloginproviders/DingTalk/organizations");
        Assert.Equal("dt Sales", (string)Assert.Single(orgs)["name"]);
        Assert.Single((JArray)await SendAsAdminAsync(HttpMethod.Get, "/api/v1/externalloginproviders/DingTalk/roles"));
    }

    [Fact]
    public async Task BackgroundSyncPullsTheWeChatWorkDirectoryWhenAutoSyncIsOn()
    {
        using var api = new WeChat4WorkStandIn(CloudDirectory("wx"));
        await ConfigureProviderAsync("WeChat4Work", api.BaseAddress, ("CorpId", "wx-key"), ("Secret", "wx-secret"), ("EnableAutomaticSynchronization", true));

        // The service as the host runs it; its first pass syncs a provider never synced before.
        var service = ActivatorUtilities.CreateInstance<ExternalLoginProviderDataSyncingService>(_host.Services);
        await service.StartAsync(CancellationToken.None);
        try
        {
            var users = Array.Empty<string>();
            for (var i = 0; i < 100 && users.Length == 0; i++)
            {
                await Task.Delay(100);
                users = await SyncedUsersAsync("WeChat4Work");
            }

            Assert.Equal(new[] { "wx Sam", "wx Tia" }, users);
            // The plug-in's own controller is routed in the service too.
            Assert.Equal(HttpStatusCode.OK, (await _host.Client.GetAsync("/wechat4work/assets/logo")).StatusCode);
        }
        finally
        {
            await service.StopAsync(new CancellationToken(true));
        }
    }

    [Fact]
    public async Task TokenCleanupRemovesExpiredGrantsOnly()
    {
        var expired = "expired-" + Guid.NewGuid().ToString("N");
        var live = "live-" + Guid.NewGuid().ToString("N");
        using (var scope = _host.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<ISDbContext>();
            db.Grants.Add(new GrantModel { Key = expired, Type = "reference_token", ClientId = "c", CreationTime = DateTime.UtcNow.AddHours(-2), Expiration = DateTime.UtcNow.AddHours(-1) });
            db.Grants.Add(new GrantModel { Key = live, Type = "reference_token", ClientId = "c", CreationTime = DateTime.UtcNow, Expiration = DateTime.UtcNow.AddHours(1) });
            await db.SaveChangesAsync();
        }

        bool Exists(string key)
        {
            using var scope = _host.Services.CreateScope();
            return scope.ServiceProvider.GetRequiredService<ISDbContext>().Grants.Any(g => g.Key == key);
        }

        // The service as the host runs it; its first pass runs at start.
        var service = ActivatorUtilities.CreateInstance<TokenCleanupService>(_host.Services);
        await service.StartAsync(CancellationToken.None);
        try
        {
            for (var i = 0; i < 100 && Exists(expired); i++)
            {
                await Task.Delay(100);
            }

            Assert.False(Exists(expired));
            Assert.True(Exists(live));
        }
        finally
        {
            await service.StopAsync(new CancellationToken(true));
        }
    }

    [Fact]
    public async Task RpResetsTheAdminPasswordOverLoopback()
    {
        var securityToken = File.ReadAllText(Path.Combine(_host.ContentRoot, "security-token"));
        await Post(new { Token = securityToken, Password = "Bef0re-Rp" });

        using var relay = new LoopbackRelay(_host.Client);
        var refused = RunRp(relay.Url, "not-the-token");
        Assert.Equal(1, refused.Exit);
        Assert.Contains("Sorry, reset admin password failed.", refused.Output);
        Assert.True((await RequestPasswordTokenAsync("admin", "admin")).IsError);

        var reset = RunRp(relay.Url, securityToken);
        Assert.True(reset.Exit == 0, reset.Output);
        Assert.Contains("Reset admin password success.", reset.Output);
        Assert.False((await RequestPasswordTokenAsync("admin", "admin")).IsError);
    }

    /// <summary>Runs `dotnet rp.dll url token` as an administrator would.</summary>
    private static (int Exit, string Output) RunRp(string url, string token)
    {
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "rp-tool", "rp.dll"));
        start.ArgumentList.Add(url);
        start.ArgumentList.Add(token);
        using var process = Process.Start(start);
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }

    /// <summary>
    /// The test host's address on a free loopback port: hands each request to the in-memory host
    /// and its answer back.
    /// </summary>
    private sealed class LoopbackRelay : IDisposable
    {
        private readonly HttpListener _listener = new();
        private readonly HttpClient _host;

        public LoopbackRelay(HttpClient host)
        {
            _host = host;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _ = Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url.PathAndQuery)
                    {
                        Content = new StreamContent(context.Request.InputStream)
                    };
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", context.Request.ContentType);
                    var response = await _host.SendAsync(request);
                    context.Response.StatusCode = (int)response.StatusCode;
                    context.Response.ContentType = response.Content.Headers.ContentType?.ToString();
                    await response.Content.CopyToAsync(context.Response.OutputStream);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public void Dispose() => _listener.Close();
    }
}
