using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Server.Tests
{
    public class PageTests
    {
        [Fact]
        public async Task PortalPagesOfTheUnlicensedServerAnswerWithTheValuesTheirActionsSet()
        {
            await using var server = await ServerProcess.StartAsync();
            using var admin = await server.AdminClientAsync();

            // The document portal of the unlicensed server sends the administrator to the licence error.
            var redirects = await admin.AssertPageAsync("/", ">err_invalid_license<");
            Assert.Equal("/error?errorid=err_invalid_license&showAdminButton=true", redirects.Single());

            // The pages behind no licence check; the embedded portal links the unlicensed plug-ins' assets.
            await admin.AssertPageAsync("/no-connection", "<title>No Connection</title>", "data-text=\"headerServerUnavailable\"");
            await admin.AssertPageAsync("/Initializing", "<title>Server Initializing</title>", "data-text=\"headerServerInitializing\"");
            await admin.AssertPageAsync("/ConcurrenceCountInsufficient", ">ConcurrenceCountInsufficient<", "/Logout");
            await admin.AssertPageAsync("/ServerDisconnected", ">ServerDisconnected<");
            await admin.AssertPageAsync("/Home/BrowserNotSupported", "This browser is not supported.");
            await admin.AssertPageAsync("/Integration", "\"IsIntegration\":true", "<script src=\"/api/PluginAssets/");
        }
    }
}
