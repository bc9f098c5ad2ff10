using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Dashboards.Tests
{
    public class SharedResourcesPageTests(StartedServer host) : IClassFixture<StartedServer>
    {
        [Fact]
        public async Task The_shared_resources_pages_answer_with_the_values_their_actions_set()
        {
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 7, 7 };
            var (image, _) = (await host.UploadAsync(("page.png", "image/png", png)))["page"];
            var theme = (string)(await host.PostAsync("api/resources/theme", new { Title = "Page theme", Info = new { MajorFontFamily = "Arial", MinorFontFamily = "Arial" } }))["id"];
            var (language, _) = (await host.UploadAsync(("Page.csv", "text/csv", Encoding.UTF8.GetBytes("key,en-US\nfile,File\n"))))["Page"];
            var webPage = (string)(await host.GraphQlAsync("mutation { addWebPage(name: \"Page site\", url: \"https://example.org/page\", comments: \"new\") }")).SelectToken("data.addWebPage");

            foreach (var (path, values) in new[]
            {
                ("floorPlans/create", new[] { "<div id=\"floor-plan\" data-id=\"\">" }),
                ($"floorPlans/edit/{image}", new[] { $"data-id=\"{image}\"" }),
                ($"floorPlans/view/{image}", new[] { $"data-id=\"{image}\"" }),
                ($"languageResources/edit/{language}", new[] { "id=\"language-resource-designer\"", $"data-id=\"{language}\"" }),
                ($"languageResources/view/{language}", new[] { "id=\"language-resource-viewer\"", $"data-id=\"{language}\"" }),
                ($"images/view/{image}", new[] { $"data-id=\"{image}\"", $"src=\"/api/documents/{image}" }),
                ($"theme/view/{theme}", new[] { $"data-id=\"{theme}\"", ">Page theme<" }),
                ("webPages/create", new[] { "<div id=\"web-page-designer\" data-id=\"\">" }),
                ($"webPages/edit/{webPage}", new[] { $"data-id=\"{webPage}\"" }),
                ($"webPages/view/{webPage}", new[] { "src=\"https://example.org/page\"" }),
            })
            {
                var response = await host.Admin.GetAsync(path);
                var page = await response.Content.ReadAsStringAsync();
                Assert.True(response.StatusCode == HttpStatusCode.OK, $"{path}: {(int)response.StatusCode} {page}");
                Assert.StartsWith("<!DOCTYPE html>", page.TrimStart());
                Assert.All(values, value => Assert.Contains(value, page));
            }
        }
    }
}
