using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Npgsql;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// The server with a Slack token, its Slack Web API calls going to a loopback listener that
    /// keeps each posted message.
    /// </summary>
    public sealed class ServerWithSlackListener : IAsyncLifetime
    {
        private WebApplication _slack;
        public string Storage { get; } = ServerProcess.Connection("server_docs_" + Guid.NewGuid().ToString("N").Substring(0, 12));
        public BlockingCollection<(string Channel, string Text)> Posted { get; } = new();
        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }

        public async Task InitializeAsync()
        {
            var slackUrl = $"http://127.0.0.1:{ServerProcess.FreePort()}";
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(slackUrl);
            _slack = builder.Build();
            _slack.MapPost("/chat.postMessage", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                Posted.Add((form["channel"], form["text"]));
                return Results.Json(new { ok = true });
            });
            await _slack.StartAsync();
            Server = await ServerProcess.StartAsync(new Dictionary<string, string>
            {
                ["Storage:ConnectionString"] = Storage,
                ["server:channel$Slack:Slack_UserOAuthToken"] = "xoxp-test",
            }, new Dictionary<string, string> { ["SLACK_API_BASE_URL"] = slackUrl });
            Admin = await Server.AdminClientAsync();
        }

        public async Task DisposeAsync()
        {
            Admin?.Dispose();
            if (Server != null) await Server.DisposeAsync();
            await _slack.DisposeAsync();
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{new NpgsqlConnectionStringBuilder(Storage).Database}\" WITH (FORCE)", admin).ExecuteNonQueryAsync();
        }
    }

    public class DocumentAndSlackTests : IClassFixture<ServerWithSlackListener>
    {
        private readonly ServerWithSlackListener _f;

        public DocumentAndSlackTests(ServerWithSlackListener fixture) => _f = fixture;

        private async Task<JsonElement> Ok(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {body}");
            return JsonDocument.Parse(body).RootElement;
        }

        private async Task<string> Upload(string name, byte[] content)
        {
            var form = new MultipartFormDataContent();
            var file = new ByteArrayContent(content);
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/png");
            form.Add(file, "Files", name + ".png");
            return (await Ok(await _f.Admin.PostAsync("api/upload", form))).GetProperty("uploadResult").GetProperty(name).GetProperty("id").GetString();
        }

        [Fact]
        public async Task An_untagged_document_is_counted_and_listed_under_untagged_and_an_older_revision_is_served_by_the_collections_route()
        {
            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            var first = png.Concat(new byte[] { 1 }).ToArray();
            var id = await Upload("plain", first);
            Assert.Equal(id, await Upload("plain", png));

            var query = "{tags{name documentCount documents{title}}}";
            var tags = (await Ok(await _f.Admin.PostAsync("api/graphql", new StringContent(JsonSerializer.Serialize(new { query }), Encoding.UTF8, "application/json"))))
                .GetProperty("data").GetProperty("tags");
            var untagged = tags.EnumerateArray().Single(t => t.GetProperty("name").GetString() == "$untagged");
            await using var db = new NpgsqlConnection(_f.Storage);
            await db.OpenAsync();
            var count = (long)await new NpgsqlCommand("select count(*) from \"server_Document\" d where d.\"IsSoftDeleted\" is not true and not exists (select 1 from \"server_DocumentTag\" t where t.\"DocumentId\" = d.\"Id\")", db).ExecuteScalarAsync();
            Assert.Equal(count, untagged.GetProperty("documentCount").GetInt32());
            Assert.Equal(new[] { "plain" }, untagged.GetProperty("documents").EnumerateArray().Select(d => d.GetProperty("title").GetString()));

            Assert.Equal(first, await (await _f.Admin.GetAsync($"api/collections/documents/{id}/1")).Content.ReadAsByteArrayAsync());
            Assert.Equal(png, await (await _f.Admin.GetAsync($"api/collections/documents/{id}/2")).Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public async Task A_slack_message_with_a_link_reaches_slack_with_the_link_as_its_url()
        {
            var sent = await Ok(await _f.Admin.PostAsync("api/notification/send", new StringContent(JsonSerializer.Serialize(new[]
            {
                new { Subject = "Report ready", Channel = "Slack", Content = "See <a href=\"http://portal.example.test/r/1\">http://portal.example.test/r/1</a> now.",
                      Contacts = new[] { new { Address = "C123", AddressType = "Organization", DisplayName = "sales" } } },
            }), Encoding.UTF8, "application/json")));
            Assert.True(sent.GetProperty("success").GetBoolean(), sent.ToString());
            Assert.True(_f.Posted.TryTake(out var posted, TimeSpan.FromSeconds(10)));
            Assert.Equal(("C123", "*Report ready*\nSee http://portal.example.test/r/1 now.\n"), posted);
        }
    }
}
