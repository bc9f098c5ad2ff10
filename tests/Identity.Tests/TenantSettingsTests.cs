using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// Plug-in settings of the global organisation.
/// </summary>
public partial class IdentityServiceTests
{
    /// <summary>A global setting written twice is read back with its second value.</summary>
    [Fact]
    public async Task AGlobalSettingIsUpdatedAndReadBack()
    {
        var path = $"/api/v1/organizations/global/settings/{NewName("plugin")}/theme";
        await AdminAsync(HttpMethod.Put, path, new { setting = "dark" });
        await AdminAsync(HttpMethod.Put, path, new { setting = "light" });
        Assert.Equal("light", (string)(await AdminAsync(HttpMethod.Get, path))?["settingsText"]);
    }
}
