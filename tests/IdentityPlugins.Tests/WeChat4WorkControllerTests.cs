using System.Net;
using System.Text;
using CloudLoginApiStandIn;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace IdentityPlugins.Tests;

/// <summary>
/// The /wechat4work routes, hosted the way the identity service adds them (application part), with
/// the WeChat Work API on the loopback stand-in. The identity service's own
/// /account/externalusercredential answer is played by a small endpoint here.
/// </summary>
// The provider keeps its API address and token store in statics, so WeChat Work tests run one at a time.
[Collection("WeChat4Work")]
public sealed class WeChat4WorkControllerTests : IAsyncLifetime
{
    private readonly WeChat4WorkStandIn _api = new(StandInData.Directory());
    private WebApplication _app;
    private HttpClient _client;

    private sealed class LoadService(ITmpDataStore store, string apiBaseAddress) : IExternalLoginProviderLoadService
    {
        public IEnumerable<string> AvailableProviders => new[] { "WeChat4Work" };

        public Task LoadProvidersAsync(bool forceReload = false) => Task.CompletedTask;

        public Task<IExternalLoginProvider> GetProviderAsync(string providerName)
        {
            var factory = new WeChat4WorkProviderFactory();
            var settings = factory.SupportedSettings.ToList();
            void Set(string name, object value) => settings.First(s => s.Name == name).Value = value;
            Set("CorpId", "app-key");
            Set("Secret", "app-secret");
            Set("AgentId", "1001");
            Set("ApiBaseAddress", apiBaseAddress);
            return factory.CreateAsync(settings, NullLogger.Instance, store);
        }
    }

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Logging.ClearProviders();
        var store = new MemoryTmpDataStore();
        builder.Services.AddSingleton<ITmpDataStore>(store);
        builder.Services.AddSingleton<IExternalLoginProviderLoadService>(new LoadService(store, _api.BaseAddress));
        builder.Services.AddHttpClient();
        builder.Services.AddControllers().AddApplicationPart(typeof(WeChat4WorkAuthenticationController).Assembly);
        _app = builder.Build();
        _app.MapControllers();
        _app.MapPost("/account/externalusercredential", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            return Results.Json(new { success = true, code = $"{form["Provider"]}:{form["UserId"]}" });
        });
        await _app.StartAsync();
        var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(address) };
    }

    public async Task DisposeAsync()
    {
        _client.Dispose();
        await _app.DisposeAsync();
        _api.Dispose();
    }

    [Fact]
    public async Task SsoRedirectsToWeChat_ThenCallbackLogsUserInFromAuthCode()
    {
        var home = new Uri(_client.BaseAddress, "/home").ToString();

        var sso = await _client.GetAsync("/wechat4work/sso?redirectUri=" + Uri.EscapeDataString(home));

        Assert.Equal(HttpStatusCode.Redirect, sso.StatusCode);
        var authorize = QueryHelpers.ParseQuery(sso.Headers.Location.Query);
        Assert.Equal("app-key", authorize["appid"]);
        Assert.Equal("1001", authorize["agentid"]);

        var callback = await _client.GetAsync($"/wechat4work/sso-callback?code=code-of-alice&state={authorize["state"]}");

        Assert.Equal(HttpStatusCode.Redirect, callback.StatusCode);
        var login = QueryHelpers.ParseQuery(new Uri(_client.BaseAddress, callback.Headers.Location).Query);
        Assert.Equal("/account/externaluserssocallback", callback.Headers.Location.OriginalString.Split('?')[0]);
        Assert.Equal("alice", login["userId"]);
        Assert.Equal("WeChat4Work:alice", Encoding.UTF8.GetString(Convert.FromBase64String(login["code"])));
        Assert.Equal(home, login["redirectUri"]);

        var badCode = await _client.GetAsync($"/wechat4work/sso-callback?code=bad-code&state={authorize["state"]}");
        Assert.Equal(HttpStatusCode.InternalServerError, badCode.StatusCode);
    }

    [Fact]
    public async Task SsoRefusesRedirectToAnotherHost_AndQrCallbackRefusedWhileQrLoginIsOff()
    {
        var sso = await _client.GetAsync("/wechat4work/sso?redirectUri=" + Uri.EscapeDataString("http://elsewhere.test/home"));
        Assert.Equal(HttpStatusCode.BadRequest, sso.StatusCode);

        var state = await new WeChat4WorkStateManager(_app.Services.GetRequiredService<ITmpDataStore>()).NewStateAsync();
        var qr = await _client.GetAsync($"/wechat4work/qr-callback?code=code-of-alice&state={state}");
        Assert.Equal(HttpStatusCode.BadRequest, qr.StatusCode);
    }

    [Fact]
    public async Task ServesLogo()
    {
        var logo = await _client.GetAsync("/wechat4work/assets/logo");

        Assert.Equal("image/png", logo.Content.Headers.ContentType.MediaType);
        Assert.Equal(0x89, (await logo.Content.ReadAsByteArrayAsync())[0]);
    }
}
