using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Npgsql;

/// <summary>
/// The user import on a file the admin filled in from the downloaded template.
/// </summary>
public partial class IdentityServiceTests
{
    /// <summary>The good row is imported; the bad row's unknown role and bad Enabled value are each noted on their own cell, in words.</summary>
    [Fact]
    public async Task AnImportTakesTheGoodRowAndNotesEachMistakeOfABadRowOnItsCell()
    {
        var token = (await RequestPasswordTokenAsync("admin", "admin")).AccessToken;
        async Task<HttpResponseMessage> Send(HttpMethod method, string path, HttpContent content = null)
        {
            var request = new HttpRequestMessage(method, path) { Content = content };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return await _host.Client.SendAsync(request);
        }
        var (good, bad) = (NewName("good"), NewName("bad"));
        using var template = new XLWorkbook(await (await Send(HttpMethod.Get, "/api/v1/users/template")).Content.ReadAsStreamAsync());
        string[][] rows =
        {
            new[] { "", good, "", "", "", good + "@example.com", "", "Good1234", "", "", "True" },
            new[] { "", bad, "", "", "", bad + "@example.com", "", "Good1234", "", "NoSuchRole", "maybe" },
        };
        for (var r = 0; r < rows.Length; r++)
            for (var c = 0; c < rows[r].Length; c++) template.Worksheet(1).Cell(r + 2, c + 1).Value = rows[r][c];
        var file = new MemoryStream();
        template.SaveAs(file);
        var form = new MultipartFormDataContent { { new ByteArrayContent(file.ToArray()), "file", "users.xlsx" } };
        var response = await Send(HttpMethod.Post, "/api/v1/users/import", form);
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, text);
        var result = JObject.Parse(text);
        Assert.Equal((1, 1), ((int)result["importedUserCount"], (int)result["notImportedUserCount"]));

        await using (var db = new NpgsqlConnection(_host.Services.GetRequiredService<IConfiguration>()["IdentityServer:ConnectionString"]))
        {
            await db.OpenAsync();
            var command = new NpgsqlCommand("select username from users where username = any(@names)", db);
            command.Parameters.AddWithValue("names", new[] { good, bad });
            await using var reader = await command.ExecuteReaderAsync();
            Assert.True(await reader.ReadAsync());
            Assert.Equal(good, reader.GetString(0));
            Assert.False(await reader.ReadAsync());
        }

        using var detail = new XLWorkbook(await (await Send(HttpMethod.Get, $"/api/v1/users/template/{result["detailKey"]}")).Content.ReadAsStreamAsync());
        var row = detail.Worksheet(1).Row(2);
        Assert.Equal(bad, row.Cell(2).GetString());
        Assert.Equal("The role 'NoSuchRole' does not exist.", row.Cell(10).GetComment().Text);
        Assert.Equal("Enabled must be True or False.", row.Cell(11).GetComment().Text);

        // the same role on a new user is refused in the same words
        var refused = JObject.Parse(await (await Send(HttpMethod.Post, "/api/v1/users", System.Net.Http.Json.JsonContent.Create(new
        {
            username = NewName("r"), email = NewName("r") + "@example.com", password = "Good1234", roles = new[] { "NoSuchRole" }
        }))).Content.ReadAsStringAsync());
        Assert.Equal(("1007", "The role 'NoSuchRole' does not exist."), ((string)refused["errors"][0]["code"], (string)refused["errors"][0]["message"]));
    }
}
