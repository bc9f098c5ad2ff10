using CloudLoginApiStandIn;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk;

namespace IdentityPlugins.Tests;

/// <summary>The DingTalk provider, made by its factory, against the loopback DingTalk stand-in.</summary>
public sealed class DingTalkProviderTests : IDisposable
{
    private readonly DingTalkStandIn _api = new(StandInData.Directory());

    public void Dispose() => _api.Dispose();

    private Task<IExternalLoginProvider> CreateAsync(bool enableSendingMessage = true)
    {
        var factory = new DingTalkProviderFactory();
        var settings = factory.SupportedSettings.ToList();
        void Set(string name, object value) => settings.First(s => s.Name == name).Value = value;
        Set("AppKey", "app-key");
        Set("AppSecret", "app-secret");
        Set("AgentId", "1001");
        Set("EnableSendingMessage", enableSendingMessage);
        Set("ApiBaseAddress", _api.BaseAddress);
        return factory.CreateAsync(settings, null, new MemoryTmpDataStore());
    }

    [Fact]
    public async Task ListsVisibleDepartmentsUsersAndRoles()
    {
        var provider = await CreateAsync();

        var depts = (await provider.GetAllOrganizationsAsync()).OrderBy(d => d.Id).ToList();
        Assert.Equal(new[] { "2", "4" }, depts.Select(d => d.Id));
        Assert.Equal("Sales East", depts[1].Name);
        Assert.Equal("2", depts[1].ParentId);
        Assert.Equal(new[] { "alice" }, depts[0].Managers);
        Assert.Equal(new[] { "bob" }, depts[1].Users);

        var users = await provider.GetAllUsersAsync();
        Assert.Equal(new[] { "alice", "bob", "carol" }, users.Select(u => u.ExternalUserId).OrderBy(u => u));
        Assert.Equal("carol@example.test", users.Single(u => u.ExternalUserId == "carol").ExternalUserEmail);

        // Role members outside the visible users (dave) are dropped.
        var roles = (await provider.GetAllRolesAsync()).OrderBy(r => r.Id).ToList();
        Assert.Equal(new[] { "[Job]Manager", "[Job]Clerk" }, roles.Select(r => r.Name));
        Assert.Equal(new[] { "alice" }, roles[0].Users);
        // Access tokens are cached: one for all these calls.
        Assert.Equal(1, _api.TokensIssued);
    }

    [Fact]
    public async Task GetAllRoles_AfterAFailedLoad_LoadsTheMembersAgain()
    {
        var provider = await CreateAsync();
        // The app sees erin before her profile can be read, so the first load fails.
        _api.Directory.VisibleUsers.Add("erin");
        await Assert.ThrowsAsync<HttpRequestException>(() => provider.GetAllRolesAsync());
        _api.Directory.Users.Add(new StandInUser { UserId = "erin", Name = "Erin" });

        var roles = (await provider.GetAllRolesAsync()).OrderBy(r => r.Id).ToList();

        Assert.Equal(new[] { "alice" }, roles[0].Users);
    }

    [Fact]
    public async Task LogsInUserFromAuthCode()
    {
        var provider = await CreateAsync();
        var accessToken = await DingTalkAccessTokenMgr.GetAccessTokenAsync(DingTalkHttpClients.DefaultHttpClient, "app-key", "app-secret");

        var userId = await DingTalkAuthenticationRequests.GetUserIdAsync(DingTalkHttpClients.DefaultHttpClient, accessToken, "code-of-alice");
        var user = await provider.GetUserAsync(userId, accessToken);

        Assert.Equal("alice", user.ExternalUserId);
        Assert.Equal("Alice", user.ExternalUserName);
        await Assert.ThrowsAsync<HttpRequestException>(() =>
            DingTalkAuthenticationRequests.GetUserIdAsync(DingTalkHttpClients.DefaultHttpClient, accessToken, "bad-code"));
    }

    [Fact]
    public async Task SendsMessage_ToUsers_OrToAllForTheRootDepartment_OrRefusesWhenDisabled()
    {
        var provider = await CreateAsync();

        var sent = await provider.SendMessageAsync(new ExternalMessage("Hi", "Report ready", new MessageRecipients(new[] { "alice", "bob", "alice" })));
        var toAll = await provider.SendMessageAsync(new ExternalMessage("Hi", "Read this", new MessageRecipients(new[] { "bob" }, new[] { "1" }), "http://127.0.0.1/report"));

        Assert.True(sent.Success);
        Assert.True(toAll.Success);
        var first = _api.Directory.Messages[0];
        Assert.Equal("alice,bob", (string)first["userid_list"]);
        Assert.False((bool)first["to_all_user"]);
        Assert.Equal("Report ready", (string)first["msg"]["text"]["content"]);
        var second = _api.Directory.Messages[1];
        Assert.True((bool)second["to_all_user"]);
        Assert.Null(second["userid_list"]);
        Assert.Equal("link", (string)second["msg"]["msgtype"]);

        var disabled = await CreateAsync(enableSendingMessage: false);
        var refused = await disabled.SendMessageAsync(new ExternalMessage("Hi", "x", new MessageRecipients(new[] { "alice" })));
        Assert.Equal(-2, refused.ErrCode);
        Assert.Equal(2, _api.Directory.Messages.Count);
    }
}
