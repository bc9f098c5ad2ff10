using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using ClosedXML.Excel;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

/// <summary>
/// The identity admin API and its services.
/// </summary>
public partial class IdentityServiceTests
{
    /// <summary>Two rows with one user id, both with roles: the first is imported, the second noted, and the import answers.</summary>
    [Fact]
    public async Task AnImportWithOneUserIdTwiceTakesTheFirstRowAndNotesTheSecond()
    {
        var token = (await RequestPasswordTokenAsync("admin", "admin")).AccessToken;
        async Task<HttpResponseMessage> Send(HttpMethod method, string path, HttpContent content = null)
        {
            var request = new HttpRequestMessage(method, path) { Content = content };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return await _host.Client.SendAsync(request);
        }
        var (id, first, second) = (NewName("id"), NewName("first"), NewName("second"));
        using var template = new XLWorkbook(await (await Send(HttpMethod.Get, "/api/v1/users/template")).Content.ReadAsStreamAsync());
        foreach (var (row, name) in new[] { (2, first), (3, second) })
        {
            string[] cells = { id, name, "", "", "", name + "@example.com", "", "Good1234", "", "Everyone", "True" };
            for (var c = 0; c < cells.Length; c++) template.Worksheet(1).Cell(row, c + 1).Value = cells[c];
        }
        var file = new MemoryStream();
        template.SaveAs(file);
        var response = await Send(HttpMethod.Post, "/api/v1/users/import",
            new MultipartFormDataContent { { new ByteArrayContent(file.ToArray()), "file", "users.xlsx" } });
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, text);
        var result = JObject.Parse(text);
        Assert.Equal((1, 1), ((int)result["importedUserCount"], (int)result["notImportedUserCount"]));
    }

    /// <summary>The by-provider login log locks a user after the failure limit and unlocks them.</summary>
    [Fact]
    public async Task TheProviderLoginLogLocksAfterTheFailureLimitAndUnlocks()
    {
        var name = NewName("ldap");
        using var scope = _host.Services.CreateScope();
        var logs = scope.ServiceProvider.GetRequiredService<ILoginLogManagementService>();
        for (var i = 0; i < logs.ErrorCountLimit; i++)
        {
            await logs.LogFailAsync(name, "ldap");
        }
        Assert.True(await logs.IsAccountLockedAsync(name, "ldap"));
        await logs.UnlockUserAsync(name, "ldap");
        Assert.False(await logs.IsAccountLockedAsync(name, "ldap"));
    }
}
