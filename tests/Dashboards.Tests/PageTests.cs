using System.Linq;
using System.Threading.Tasks;
using Server.Tests;
using Xunit;

namespace Dashboards.Tests
{
    public class PageTests
    {
        [Fact]
        public async Task VisualSandboxAnswersWithItsSettingsAndTheDesignerAndViewerEndOnTheLicenceError()
        {
            await using var server = await ServerProcess.StartAsync();
            using var admin = await server.AdminClientAsync();

            await admin.AssertPageAsync("/dashboards/visualSandbox?baseUrl=/reports/", "data-path-base=\"reports\"", "\"IntegrationTokenName\":\"token\"");
            foreach (var url in new[] { "/dashboards/create", "/dashboards/edit/d1", "/dashboards/view/d1" })
            {
                var redirects = await admin.AssertPageAsync(url, ">err_invalid_license<");
                Assert.StartsWith("/error?errorId=err_invalid_license", redirects.Single());
            }
        }
    }
}
