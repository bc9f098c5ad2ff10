using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Server.Tests
{
    /// <summary>The server of issue 72's mends, started as the CN edition, with the admin token.</summary>
    public sealed class Mends72ServerFixture : IAsyncLifetime
    {
        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }

        public async Task InitializeAsync()
        {
            Server = await ServerProcess.StartAsync(new Dictionary<string, string> { ["ProductEdition"] = "CN" });
            Admin = await Server.AdminClientAsync();
        }

        public async Task DisposeAsync()
        {
            if (Server != null) await Server.DisposeAsync();
        }
    }

    public class Mends72ServerTests : IClassFixture<Mends72ServerFixture>
    {
        private readonly Mends72ServerFixture _fixture;

        public Mends72ServerTests(Mends72ServerFixture fixture) => _fixture = fixture;

        [Fact]
        public async Task IntegrationPageLooksUpACategoryNamedHome()
        {
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = _fixture.Admin.BaseAddress };
            client.DefaultRequestHeaders.Authorization = _fixture.Admin.DefaultRequestHeaders.Authorization;
            // only paths that start with /create, /home or /upload pass without a look-up
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Integration/home")).StatusCode);
            var response = await client.GetAsync("/Integration/categories/home/documents");
            Assert.Equal("/error?errorid=common_10003", response.Headers.Location?.OriginalString);
        }
    }
}
