using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;
using static Server.Tests.ApiAreaFixture;

namespace Server.Tests
{
    /// <summary>The server started as the CN edition, with the admin token.</summary>
    public sealed class CnEditionServerFixture : IAsyncLifetime
    {
        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }

        public async Task InitializeAsync()
        {
            Server = await ServerProcess.StartAsync(new Dictionary<string, string> { ["ProductEdition"] = "CN" });
            Admin = await Server.AdminClientAsync();
        }

        public async Task<JsonElement> GraphQl(string query) =>
            await JsonAsync(await Admin.PostAsync("/api/graphql", JsonContent(new { query })));

        public async Task DisposeAsync()
        {
            if (Server != null) await Server.DisposeAsync();
        }
    }

    public class IntegrationAndTagTests : IClassFixture<CnEditionServerFixture>
    {
        private readonly CnEditionServerFixture _fixture;

        public IntegrationAndTagTests(CnEditionServerFixture fixture) => _fixture = fixture;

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

        [Fact]
        public async Task ATagCannotBeMadeItsOwnParentOrMovedUnderItsChild()
        {
            var parent = (await _fixture.GraphQl("mutation { addTag(name:\"parent\", urlName:\"parent\", order:100) { id } }"))
                .GetProperty("data").GetProperty("addTag").GetProperty("id").GetString();
            var child = (await _fixture.GraphQl($"mutation {{ addTag(name:\"child\", urlName:\"child\", order:1, parentId:\"{parent}\") {{ id }} }}"))
                .GetProperty("data").GetProperty("addTag").GetProperty("id").GetString();

            Assert.True((await _fixture.GraphQl($"mutation {{ updateTag(id:\"{parent}\", parentId:\"{parent}\") {{ id }} }}")).TryGetProperty("errors", out _));
            Assert.True((await _fixture.GraphQl($"mutation {{ moveTag(fromTagId:\"{parent}\", toTagId:\"{child}\", updateParent:true) {{ __typename }} }}")).TryGetProperty("errors", out _));
            var stored = (await _fixture.GraphQl($"{{ tags(tagId:\"{parent}\") {{ parentId }} }}")).GetProperty("data").GetProperty("tags").EnumerateArray().Single();
            Assert.Equal(JsonValueKind.Null, stored.GetProperty("parentId").ValueKind);
        }
    }
}
