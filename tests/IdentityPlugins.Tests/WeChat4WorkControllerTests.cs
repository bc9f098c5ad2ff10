using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using CloudLoginApiStandIn;
using Microsoft.AspNetCore.WebUtilities;
using Server.Tests;

namespace IdentityPlugins.Tests;

/// <summary>
/// The started server with the WeChat Work provider it loads from ExternalLoginProviders/, set up and
/// synced through the admin API against the loopback WeChat Work API stand-in.
/// </summary>
public sealed class WeChat4WorkServer : IAsyncLifetime
{
    public WeChat4WorkStandIn Api { get; } = new(StandInData.Directory());
    public ServerProcess Server { get; private set; }

    public async Task InitializeAsync()
    {
        Server = await ServerProcess.StartAsync();
        using var admin = await Server.AdminClientAsync();
        var provider = JsonNode.Parse(await admin.GetStringAsync("/api/v1/externalloginproviders")).AsArray()
            .Single(p => (string)p["providerName"] == "WeChat4Work");
        var values = new Dictionary<string, string> { ["CorpId"] = "app-key", ["Secret"] = "app-secret", ["AgentId"] = "1001", ["ApiBaseAddress"] = Api.BaseAddress };
        foreach (var setting in provider["settings"].AsArray().Where(s => values.ContainsKey((string)s["name"])))
        {
            setting["value"] = values[(string)setting["name"]];
        }
        (await admin.PutAsJsonAsync("/api/v1/externalloginproviders/WeChat4Work", provider)).EnsureSuccessStatusCode();
        // The identity service signs in only the users it has synced.
        (await admin.PostAsync("/api/v1/externalloginproviders/WeChat4Work/sync", null)).EnsureSuccessStatusCode();
    }

    public async Task DisposeAsync()
    {
        await Server.DisposeAsync();
        Api.Dispose();
    }
}

/// <summary>The /wechat4work routes of the started server, handing on to its own /account endpoints.</summary>
public sealed class WeChat4WorkControllerTests(WeChat4WorkServer fixture) : IClassFixture<WeChat4WorkServer>
{
    private readonly HttpClient _client = new(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(fixture.Server.Url) };

    private async Task<string> NewStateAsync(string redirectUri)
    {
        var sso = await _client.GetAsync("/wechat4work/sso?redirectUri=" + Uri.EscapeDataString(redirectUri));
        Assert.Equal(HttpStatusCode.Redirect, sso.StatusCode);
        var authorize = QueryHelpers.ParseQuery(sso.Headers.Location.Query);
        Assert.Equal("app-key", authorize["appid"]);
        Assert.Equal("1001", authorize["agentid"]);
        return authorize["state"];
    }

    [Fact]
    public async Task SsoRedirectsToWeChat_ThenCallbackSignsTheUserInThroughTheIdentityService()
    {
        var home = fixture.Server.Url + "/home";
        var state = await NewStateAsync(home);

        var callback = await _client.GetAsync($"/wechat4work/sso-callback?code=code-of-alice&state={state}");

        Assert.Equal(HttpStatusCode.Redirect, callback.StatusCode);
        Assert.StartsWith("/account/externaluserssocallback?", callback.Headers.Location.OriginalString);
        var signIn = await _client.GetAsync(callback.Headers.Location);
        // The synced user belongs to the directory's organizations: the identity service asks which one.
        var page = await signIn.Content.ReadAsStringAsync();
        Assert.Contains("value=\"WeChat4Work:2\" /> Sales", page);
        var form = Regex.Matches(page, "name=\"(SCode|ReturnUrl|RememberLogin|__RequestVerificationToken)\" (?:type=\"hidden\" )?value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        form["TenantId"] = "WeChat4Work:2";
        var chosen = await _client.PostAsync("/Account/LoginToTenant", new FormUrlEncodedContent(form));
        Assert.Equal(HttpStatusCode.Redirect, chosen.StatusCode);
        Assert.Equal(home, chosen.Headers.Location.ToString());
        // Signed in: a second sign-in goes straight back to the page.
        var again = await _client.GetAsync("/wechat4work/sso?redirectUri=" + Uri.EscapeDataString(home));
        Assert.Equal(home, again.Headers.Location.ToString());

        var badCode = await _client.GetAsync($"/wechat4work/sso-callback?code=bad-code&state={state}");
        Assert.Equal(HttpStatusCode.InternalServerError, badCode.StatusCode);
    }

    [Fact]
    public async Task SsoRefusesRedirectToAnotherHost_AndQrCallbackRefusedWhileQrLoginIsOff()
    {
        var sso = await _client.GetAsync("/wechat4work/sso?redirectUri=" + Uri.EscapeDataString("http://elsewhere.test/home"));
        Assert.Equal(HttpStatusCode.BadRequest, sso.StatusCode);

        var qr = await _client.GetAsync($"/wechat4work/qr-callback?code=code-of-alice&state={await NewStateAsync(fixture.Server.Url + "/home")}");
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
