using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CloudLoginApiStandIn;
using Newtonsoft.Json.Linq;

/// <summary>
/// Links between external accounts and local users.
/// </summary>
public partial class IdentityServiceTests
{
    /// <summary>A synced DingTalk account is listed, linked by hand to a local user, and listed with it.</summary>
    [Fact]
    public async Task ASyncedAccountIsListedAndLinkedByHand()
    {
        using var api = new DingTalkStandIn(CloudDirectory("dm"));
        await ConfigureProviderAsync("DingTalk", api.BaseAddress, ("AppKey", "dm-key"), ("AppSecret", "dm-secret"));
        var user = NewName("dm");
        await AdminAsync(HttpMethod.Post, "/api/v1/users", new { username = user, email = user + "@example.com", password = "dm123456" });

        var sam = (string)((JArray)await SendAsAdminAsync(HttpMethod.Get, "/api/v1/externalusers/DingTalk/mappings")).Single(m => (string)m["externalUserName"] == "dm Sam")["id"];
        var mapped = (JArray)await SendAsAdminAsync(HttpMethod.Post, "/api/v1/externalusers/DingTalk/mappings", JObject.FromObject(new
        {
            providerName = "DingTalk",
            mappingMode = 0,
            userMappings = new[] { new { externalUserId = sam, innerUserName = user } }
        }));
        Assert.Equal(user, (string)mapped.Single(m => (string)m["id"] == sam)["innerUserName"]);
    }
}
