using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;
using static Server.Tests.ApiAreaFixture;

namespace Server.Tests
{
    /// <summary>
    /// Admin and portal routes on good input, against the started server with the admin
    /// token: two copies of an uploaded image, and audit databases of their own.
    /// </summary>
    public sealed class AdminRouteFixture : IAsyncLifetime
    {
        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }
        public string[] AuditDatabases { get; } = Enumerable.Range(0, 2)
            .Select(_ => "server_audit_" + Guid.NewGuid().ToString("N").Substring(0, 12)).ToArray();
        public string[] Documents { get; private set; }

        public async Task InitializeAsync()
        {
            Server = await ServerProcess.StartAsync();
            Admin = await Server.AdminClientAsync();
            // an uploaded image is a resource; its copies are documents of the portal
            var session = (await JsonAsync(await Admin.PostAsync("/api/upload/new", null))).GetProperty("id").GetString();
            await JsonAsync(await Admin.PostAsync($"/api/upload/{session}/file/stream?filename=grey.png&contentType=image/png",
                new ByteArrayContent(Png(7, 7, 7))));
            var image = (await JsonAsync(await Admin.PostAsync($"/api/upload/{session}/commit", null))).GetProperty("files").EnumerateObject().Single().Name;
            var copies = await GraphQl($"mutation {{ a: copyDocument(documentId:\"{image}\", newDocName:\"one\", currentTagId:\"\") {{ copied_id }} "
                + $"b: copyDocument(documentId:\"{image}\", newDocName:\"two\", currentTagId:\"\") {{ copied_id }} }}");
            Documents = copies.GetProperty("data").EnumerateObject().Select(c => c.Value.GetProperty("copied_id").GetString()).ToArray();
        }

        public async Task<JsonElement> GraphQl(string query) =>
            await JsonAsync(await Admin.PostAsync("/api/graphql", JsonContent(new { query })));

        public async Task DisposeAsync()
        {
            if (Server != null) await Server.DisposeAsync();
            // the audit databases are dropped as the server's own are
            await new ServerProcess(null, "http://127.0.0.1", AuditDatabases).DisposeAsync();
        }
    }

    public class AdminRouteTests : IClassFixture<AdminRouteFixture>
    {
        private readonly AdminRouteFixture _f;

        public AdminRouteTests(AdminRouteFixture fixture)
        {
            _f = fixture;
        }

        [Fact]
        public async Task EnablingTheAuditLogSavesItsSettings()
        {
            var connection = ServerProcess.Connection(_f.AuditDatabases[0]);
            var enabled = await JsonAsync(await _f.Admin.PostAsync("/admin/api/auditlog/enable", JsonContent(new { dbType = "PostgresSQL", dbConnectionString = connection, dataRetentionPeriod = 45 })));
            Assert.True(enabled.GetProperty("success").GetBoolean());
            var settings = (await JsonAsync(await _f.Admin.GetAsync("/admin/api/settings/portal/auditlog"))).GetProperty("data");
            Assert.True(settings.GetProperty("turnOnAuditing").GetBoolean());
            Assert.Equal(45, settings.GetProperty("storeDays").GetInt32());
            Assert.Equal("PostgresSQL", settings.GetProperty("provider").GetString());
            Assert.Equal(connection, settings.GetProperty("connectionString").GetString());
        }

        [Fact]
        public async Task TheDocumentTypeChartGroupsByDay()
        {
            var audit = new { provider = "PostgresSQL", postgresHost = "127.0.0.1", postgresPort = "5432", postgresDatabaseName = _f.AuditDatabases[1], postgresUserName = "postgres", postgresPassword = "postgres" };
            Assert.True((await JsonAsync(await _f.Admin.PostAsync("/admin/api/createdatabase", JsonContent(audit)))).GetProperty("success").GetBoolean());
            await JsonAsync(await _f.Admin.PostAsync("/admin/api/settings/portal/auditlog", JsonContent(new
            {
                useParentSettings = false,
                data = new { turnOnAuditing = true, storeDays = 30, provider = "PostgresSQL", openAdvancedOption = true, connectionString = ServerProcess.Connection(_f.AuditDatabases[1]) }
            })));
            await _f.Admin.GetByteArrayAsync($"/api/collections/documents/{_f.Documents[0]}");
            // a range of six days groups by day
            var now = DateTime.UtcNow;
            var range = $"utcTicksStart={now.AddDays(-5).Ticks}&utcTicksEnd={now.AddDays(1).Ticks}";
            JsonElement chart = default;
            for (var i = 0; i < 50 && (i == 0 || chart.ValueKind != JsonValueKind.Array || chart.GetArrayLength() == 0); i++)
            {
                await Task.Delay(200);
                chart = await JsonAsync(await _f.Admin.GetAsync($"/admin/api/auditlogs/pivot?chartTemplate=template7&{range}"));
            }
            Assert.True(chart.ValueKind == JsonValueKind.Array, chart.GetRawText());
            Assert.Contains(chart.EnumerateArray(), c => c.GetProperty("UTCTime").GetString() == $"{now.Year}-{now.Month}-{now.Day}"
                && c.GetProperty("Value").GetInt32() >= 1);
        }

        [Fact]
        public async Task AUsersLanguageComesBackOnMe()
        {
            await _f.GraphQl("mutation { updatePreference(userLanguage:\"en-GB\") }");
            var me = await _f.GraphQl("{ me { language } }");
            Assert.Equal("en-GB", me.GetProperty("data").GetProperty("me").GetProperty("language").GetString());
        }

        [Fact]
        public async Task DocumentsAreHiddenInTheDocumentPortalOneByOneAndInABatch()
        {
            var (one, two) = (_f.Documents[0], _f.Documents[1]);
            var hidden = await _f.GraphQl($"mutation {{ updateHideInDocumentPortal(documentId:\"{one}\", hideInDocumentPortal:true) {{ updated_document_id }} "
                + $"batchUpdateHideInDocumentPortal(documentIds:[\"{two}\"], hideInDocumentPortal:true) {{ updated_document_ids }} }}");
            Assert.False(hidden.TryGetProperty("errors", out _), hidden.GetRawText());
            var read = (await _f.GraphQl($"{{ a: document(id:\"{one}\") {{ ... on Document {{ hideInDocumentPortal }} }} "
                + $"b: document(id:\"{two}\") {{ ... on Document {{ hideInDocumentPortal }} }} }}")).GetProperty("data");
            Assert.True(read.GetProperty("a").GetProperty("hideInDocumentPortal").GetBoolean());
            Assert.True(read.GetProperty("b").GetProperty("hideInDocumentPortal").GetBoolean());
        }

        [Fact]
        public async Task AnAuthTokenLinkWithTheTokenFirstRedirectsToTheRestOfItsQuery()
        {
            var key = (await JsonAsync(await _f.Admin.PostAsync("/api/authtoken", null))).GetProperty("authToken").GetString();
            using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(_f.Server.Url) };
            var response = await browser.GetAsync($"/api/portalinitdata?authToken={key}&isAdminPortal=true");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/api/portalinitdata?isAdminPortal=true", response.Headers.Location.OriginalString);
        }
    }
}
