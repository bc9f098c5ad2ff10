using CloudLoginApiStandIn;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work;

namespace IdentityPlugins.Tests;

/// <summary>The WeChat Work provider, made by its factory, against the loopback WeChat Work stand-in.</summary>
// The provider keeps its API address and token store in statics, so WeChat Work tests run one at a time.
[Collection("WeChat4Work")]
public sealed class WeChat4WorkProviderTests : IDisposable
{
    private readonly WeChat4WorkStandIn _api = new(StandInData.Directory());

    public void Dispose() => _api.Dispose();

    private Task<IExternalLoginProvider> CreateAsync()
    {
        var factory = new WeChat4WorkProviderFactory();
        var settings = factory.SupportedSettings.ToList();
        void Set(string name, object value) => settings.First(s => s.Name == name).Value = value;
        Set("CorpId", "app-key");
        Set("Secret", "app-secret");
        Set("AgentId", "1001");
        Set("EnableSendingMessage", true);
        Set("ApiBaseAddress", _api.BaseAddress);
        return factory.CreateAsync(settings, null, new MemoryTmpDataStore());
    }

    [Fact]
    public async Task ListsAuthorizedDepartmentsTagsAndUsers()
    {
        var provider = await CreateAsync();

        var depts = (await provider.GetAllOrganizationsAsync()).OrderBy(d => d.Id).ToList();
        Assert.Equal(new[] { "2", "4" }, depts.Select(d => d.Id));
        Assert.Equal(new[] { "alice" }, depts[0].Managers);
        Assert.Equal(new[] { "bob" }, depts[1].Users);

        var roles = (await provider.GetAllRolesAsync()).ToList();
        Assert.Equal("Manager", Assert.Single(roles).Name);

        // Users come from the authorized users, departments and tags, so dave joins through the tag.
        var users = await provider.GetAllUsersAsync();
        Assert.Equal(new[] { "alice", "bob", "carol", "dave" }, users.Select(u => u.ExternalUserId).OrderBy(u => u));
        Assert.Equal(1, _api.TokensIssued);
    }

    [Fact]
    public async Task LogsInUserFromAuthCode()
    {
        var provider = await CreateAsync();
        var client = WeChat4WorkHttpClients.DefaultHttpClient;
        var accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(client, "app-key", "app-secret");

        var userId = await WeChat4WorkAuthenticationRequests.GetUserIdFromCodeAsync(client, accessToken, "code-of-alice");
        var user = await provider.GetUserAsync(userId, accessToken);

        Assert.Equal("alice", user.ExternalUserId);
        Assert.Equal("alice@example.test", user.ExternalUserEmail);
        await Assert.ThrowsAsync<HttpRequestException>(() => WeChat4WorkAuthenticationRequests.GetUserIdFromCodeAsync(client, accessToken, "bad-code"));
    }

    [Fact]
    public async Task SendsMessageToUsersDepartmentsAndTags()
    {
        var provider = await CreateAsync();

        var response = await provider.SendMessageAsync(new ExternalMessage("Hi", "Report ready",
            new MessageRecipients(new[] { "alice", "bob" }, new[] { "2" }, new[] { "100" }), "http://127.0.0.1/report"));

        Assert.True(response.Success);
        var body = Assert.Single(_api.Directory.Messages);
        Assert.Equal("alice|bob", (string)body["touser"]);
        Assert.Equal("2", (string)body["toparty"]);
        Assert.Equal("100", (string)body["totag"]);
        Assert.Equal("textcard", (string)body["msgtype"]);
    }
}
