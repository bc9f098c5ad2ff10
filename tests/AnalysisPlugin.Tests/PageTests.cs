using System.Threading.Tasks;
using Server.Tests;
using Xunit;

namespace AnalysisPlugin.Tests
{
    public class PageTests
    {
        [Fact]
        public async Task DesignerPagesAnswerWithTheModelIdAndTheDesignerSettings()
        {
            await using var server = await ServerProcess.StartAsync();
            using var admin = await server.AdminClientAsync();

            await admin.AssertPageAsync("/analytics/create", "data-id=\"\"", "\"IntegrationTokenName\":\"token\"");
            await admin.AssertPageAsync("/analytics/edit/m42", "data-id=\"m42\"", "\"Id\":\"m42\"", "\"Edition\":\"zh\"");
        }
    }
}
