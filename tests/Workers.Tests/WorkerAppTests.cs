using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Xunit;

namespace Workers.Tests
{
    /// <summary>
    /// A loopback stand-in for the server's api/workers and internalApi/documents endpoints,
    /// answering as the server's controllers do.
    /// </summary>
    public sealed class FakeServer : IAsyncDisposable
    {
        public class RegisterWorkerRequest
        {
            public string Url;
            public string DisplayName;
            public string Specs;
        }

        private readonly WebApplication _app;
        public readonly ConcurrentQueue<RegisterWorkerRequest> Registrations = new();
        public readonly ConcurrentQueue<string> Leaves = new();
        public readonly ConcurrentQueue<string> DocumentAuthHeaders = new();

        public FakeServer(byte[] document = null)
        {
            document ??= new byte[] { 1, 2, 3 };
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            _app = builder.Build();
            _app.MapPost("/api/workers", async (HttpContext ctx) =>
            {
                var req = JsonConvert.DeserializeObject<RegisterWorkerRequest>(await new System.IO.StreamReader(ctx.Request.Body).ReadToEndAsync());
                if (string.IsNullOrWhiteSpace(req?.Url)) return Results.BadRequest("Remote port or URI is not specified");
                if (string.IsNullOrWhiteSpace(req.Specs)) return Results.BadRequest("Worker specializations are not specified");
                Registrations.Enqueue(req);
                return Results.Ok();
            });
            _app.MapPost("/api/workers/leave", async (HttpContext ctx) =>
            {
                Leaves.Enqueue(JsonConvert.DeserializeObject<Uri>(await new System.IO.StreamReader(ctx.Request.Body).ReadToEndAsync()).ToString());
            });
            _app.MapGet("/internalApi/documents/{id}", (string id, HttpContext ctx) =>
            {
                DocumentAuthHeaders.Enqueue(ctx.Request.Headers["Authorization"]);
                return id == "doc1.2" || id == "doc1"
                    ? Results.File(document, "application/octet-stream", "Report 1")
                    : Results.NotFound(new { message = "Document with id <" + id + "> was not found!", code = 17001 });
            });
            _app.MapGet("/internalApi/documents/{id}/description", (string id) =>
                // The server writes its JSON camel-cased (Newtonsoft), references with relative urls.
                Results.Content("{\"id\":\"doc1\",\"type\":\"rdlx\",\"title\":\"Report 1\",\"fileName\":\"Report 1.rdlx\",\"documentRev\":2," +
                    "\"references\":[{\"documentId\":\"img1\",\"resourceName\":\"logo\",\"resourceDocType\":\"image\",\"documentRev\":1,\"contentUrl\":\"/internalApi/documents/img1.1\"}],\"meta\":null}",
                    "application/json"));
            // The identity endpoints the worker validates bearer tokens against.
            _app.MapGet("/.well-known/openid-configuration", () => Results.Json(new { issuer = Url.TrimEnd('/'), jwks_uri = Url.TrimEnd('/') + "/jwks" }));
            _app.MapGet("/jwks", () => Results.Json(new { keys = new[] { Microsoft.IdentityModel.Tokens.JsonWebKeyConverter.ConvertFromRSASecurityKey(SigningKey) } }));
            _app.StartAsync().GetAwaiter().GetResult();
            Url = _app.Urls.First();
        }

        public string Url { get; }

        public readonly Microsoft.IdentityModel.Tokens.RsaSecurityKey SigningKey = new(System.Security.Cryptography.RSA.Create(2048)) { KeyId = "test" };

        /// <summary>
        /// A bearer token as the identity service would issue it.
        /// </summary>
        public string IssueToken() => new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().WriteToken(
            new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(Url.TrimEnd('/'), "api", new[] { new System.Security.Claims.Claim("sub", "user1") },
                DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(10),
                new Microsoft.IdentityModel.Tokens.SigningCredentials(SigningKey, Microsoft.IdentityModel.Tokens.SecurityAlgorithms.RsaSha256)));

        public ValueTask DisposeAsync() => _app.DisposeAsync();
    }

    public class WorkerAppTests
    {
        private static IConfiguration Config(string serverUrl) => new ConfigurationBuilder()
            .AddInMemoryCollection(new[] { new System.Collections.Generic.KeyValuePair<string, string>("Backend:ServerUrl", serverUrl) }).Build();

        private static async Task Eventually(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(100);
            Assert.True(condition());
        }

        [Fact]
        public async Task Worker_registers_runs_a_job_with_the_callers_token_and_leaves()
        {
            await using var server = new FakeServer();
            var host = WebHost.CreateDefaultBuilder()
                .UseUrls("http://127.0.0.1:0")
                .UseSetting("Backend:ServerUrl", server.Url)
                .UseSetting("Server:DisplayName", "test-worker")
                .ConfigureServices(s => s.AddWorkerAppServices())
                .Configure(app =>
                {
                    app.UseWorkerTokenCache();
                    // The job the server hands over: read a document from the server as the caller.
                    app.Run(async ctx =>
                    {
                        var backend = ctx.RequestServices.GetRequiredService<IBackendServer>();
                        using var doc = await backend.ReadDocument(new StorageDocumentId("doc1", 2));
                        await ctx.Response.Body.WriteAsync(await doc.Content.ReadAsByteArrayAsync());
                    });
                })
                .Build();
            using var cts = new CancellationTokenSource();
            var run = host.RunWorker(new[] { "rpt$render", "rpt$param" }, cts.Token);

            await Eventually(() => !server.Registrations.IsEmpty);
            Assert.True(server.Registrations.TryPeek(out var reg));
            Assert.Equal("rpt$render;rpt$param", reg.Specs);
            Assert.Equal("test-worker", reg.DisplayName);

            using var client = new HttpClient();
            var job = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(reg.Url), "api/export/doc1.2/pdf"));
            job.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "user-token");
            using var result = await client.SendAsync(job);
            Assert.Equal(new byte[] { 1, 2, 3 }, await result.Content.ReadAsByteArrayAsync());
            Assert.Equal("Bearer user-token", Assert.Single(server.DocumentAuthHeaders));

            cts.Cancel();
            await run;
            Assert.Equal(reg.Url, Assert.Single(server.Leaves));
        }

        [Fact]
        public async Task Backend_reads_descriptions_and_turns_refusals_into_InternalDocumentApiException()
        {
            await using var server = new FakeServer();
            var services = new ServiceCollection().AddSingleton(Config(server.Url)).AddWorkerServices().BuildServiceProvider();
            using var scope = services.CreateScope();
            var backend = scope.ServiceProvider.GetRequiredService<IBackendServer>();

            var description = await backend.GetDocumentDescription("doc1.2");
            Assert.Equal(("doc1", 2, "Report 1.rdlx"), (description.Id, description.DocumentRev, description.FileName));
            var reference = Assert.Single(description.References);
            Assert.Equal("/internalApi/documents/img1.1", reference.ContentUrl.ToString());

            var ex = await Assert.ThrowsAsync<InternalDocumentApiException>(() => backend.ReadDocument("missing"));
            Assert.Equal("Document with id <missing> was not found!", ex.ErrorMessage);
        }

        [Fact]
        public async Task Worker_keeps_retrying_while_the_server_is_unreachable()
        {
            int port;
            using (var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0)) { l.Start(); port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; }
            var host = WebHost.CreateDefaultBuilder()
                .UseUrls("http://127.0.0.1:0")
                .UseSetting("Backend:ServerUrl", $"http://127.0.0.1:{port}")
                .ConfigureServices(s => s.AddWorkerAppServices())
                .Configure(app => { })
                .Build();
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            // No exception escapes: the worker keeps trying until it is told to stop.
            await host.RunWorker(new[] { "rpt$render" }, cts.Token);
        }

        [Fact]
        public void Ids_and_settings_parse_by_their_rules()
        {
            Assert.True(StorageDocumentId.TryParse("3f2a.12", out var id));
            Assert.Equal(("3f2a", (int?)12, "3f2a.12"), (id.DocId, id.Revision, (string)id));
            Assert.True(StorageDocumentId.TryParse("3f2a", out id));
            Assert.Null(id.Revision);
            Assert.False(StorageDocumentId.TryParse("3f2a.x", out _));
            Assert.False(StorageDocumentId.TryParse("", out _));

            Assert.True(Utils.TryParseTemporaryId("temp-abc", out var temp));
            Assert.Equal("abc", temp);
            Assert.False(Utils.TryParseTemporaryId("abc.1", out _));

            var settings = new NameValueCollection { ["Pagination"] = "True", ["DpiX"] = "96", ["Angle"] = "12.5", ["Kind"] = "friday", ["Bad"] = "x" };
            Assert.True(Utils.TryGetValue<bool>(settings, "Pagination", out var pagination) && pagination);
            Assert.True(Utils.TryGetValue<short>(settings, "DpiX", out var dpi) && dpi == 96);
            Assert.True(Utils.TryGetValue<float>(settings, "Angle", out var angle) && angle == 12.5f);
            Assert.True(Utils.TryGetValue<DayOfWeek>(settings, "Kind", out var day) && day == DayOfWeek.Friday);
            Assert.False(Utils.TryGetValue<int>(settings, "Bad", out _));
            Assert.False(Utils.TryGetValue<int>(settings, "Missing", out _));
        }
    }
}
