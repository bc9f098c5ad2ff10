using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Server.Tests
{
    public class ServerProgramTests
    {
        [Fact]
        public async Task StartsOnFreshDatabasesAnswersHealthCheckAndIssuesAdminToken()
        {
            await using var server = await ServerProcess.StartAsync();

            var token = await server.RequestTokenAsync();
            var body = await token.Content.ReadAsStringAsync();
            Assert.True(token.StatusCode == HttpStatusCode.OK, body);
            Assert.False(string.IsNullOrEmpty(JsonDocument.Parse(body).RootElement.GetProperty("access_token").GetString()));

            // "q" on the console quits the program.
            await server.Process.StandardInput.WriteLineAsync("q");
            await server.Process.StandardInput.FlushAsync();
            Assert.True(server.Process.WaitForExit(30000), "server did not quit on 'q'");
            Assert.Equal(0, server.Process.ExitCode);
        }
    }
}
