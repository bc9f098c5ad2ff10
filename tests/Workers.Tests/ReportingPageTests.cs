using System;
using System.Net;
using System.Threading.Tasks;
using Server.Tests;
using Xunit;

namespace Workers.Tests
{
    /// <summary>The server started from its output folder, with the reporting plug-in (091) in Plugins/Reporting.</summary>
    public class ReportingPageTests
    {
        [Fact]
        public async Task The_report_designer_and_viewer_pages_answer_with_the_values_their_actions_set()
        {
            await using var server = await ServerProcess.StartAsync();
            using var admin = await server.AdminClientAsync();
            var id = Guid.NewGuid().ToString();

            foreach (var (path, values) in new[]
            {
                ($"reports/edit/{id}", new[] { $"data-document-id=\"{id}\"", "href=\"/api/themefiles/designer-app?", "href=\"/api/themefiles/viewer-app?" }),
                ($"templates/edit/{id}", new[] { $"data-document-id=\"{id}\"", "href=\"/api/themefiles/designer-app?" }),
                ($"reports/view/{id}", new[] { $"data-document-id=\"{id}\"", "data-template=\"False\"", "href=\"/api/themefiles/viewer-app?" }),
                ($"templates/view/{id}", new[] { $"data-document-id=\"{id}\"", "data-template=\"True\"" }),
            })
            {
                var response = await admin.GetAsync(path);
                var page = await response.Content.ReadAsStringAsync();
                Assert.True(response.StatusCode == HttpStatusCode.OK, $"{path}: {(int)response.StatusCode} {page}");
                Assert.All(values, value => Assert.Contains(value, page));
            }
        }
    }
}
