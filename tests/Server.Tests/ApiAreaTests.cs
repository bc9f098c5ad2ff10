using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Npgsql;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// The server's API areas, run against the started server (soft delete on) with the admin token
    /// from its own identity service. A second server on fresh databases takes the imports. The two
    /// documents come in through the chunked upload once, for all the tests.
    /// </summary>
    public sealed class ApiAreaFixture : IAsyncLifetime
    {
        public ServerProcess Server { get; private set; }
        public ServerProcess Fresh { get; private set; }
        public HttpClient Admin { get; private set; }
        public HttpClient FreshAdmin { get; private set; }
        public string AuditDatabase { get; } = "server_audit_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public string Session { get; private set; }
        public JsonElement Status { get; private set; }
        public JsonElement Commit { get; private set; }
        public string Red { get; private set; }
        public string Blue { get; private set; }

        public static byte[] Png(byte r, byte g, byte b)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                for (var y = 0; y < 2; y++)
                {
                    z.WriteByte(0);
                    z.Write(new[] { r, g, b, r, g, b });
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            void Chunk(string type, byte[] data)
            {
                var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                png.Write(BitConverter.GetBytes(data.Length).Reverse().ToArray());
                png.Write(body);
                png.Write(BitConverter.GetBytes(Crc32(body)).Reverse().ToArray());
            }
            Chunk("IHDR", new byte[] { 0, 0, 0, 2, 0, 0, 0, 2, 8, 2, 0, 0, 0 });
            Chunk("IDAT", raw.ToArray());
            Chunk("IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return ~crc;
        }

        public static async Task<JsonElement> JsonAsync(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {body}");
            return JsonDocument.Parse(body).RootElement.Clone();
        }

        public async Task InitializeAsync()
        {
            var started = await Task.WhenAll(
                ServerProcess.StartAsync(new Dictionary<string, string> { ["SoftDelete:EnableSoftDelete"] = "true" }),
                ServerProcess.StartAsync());
            (Server, Fresh) = (started[0], started[1]);
            Admin = await Server.AdminClientAsync();
            FreshAdmin = await Fresh.AdminClientAsync();

            // Chunked upload: a session, one file announced then sent, one sent as a stream, then commit.
            var red = Png(255, 0, 0);
            Session = (await JsonAsync(await Admin.PostAsync("/api/upload/new", null))).GetProperty("id").GetString();
            var file = await JsonAsync(await Admin.PostAsync($"/api/upload/{Session}/file", JsonContent(
                new { name = "red.png", contentType = "image/png", length = red.Length })));
            var fileId = file.GetProperty("id").GetString();
            await JsonAsync(await Admin.PostAsync($"/api/upload/{Session}/file/{fileId}", new ByteArrayContent(red)));
            await JsonAsync(await Admin.PostAsync($"/api/upload/{Session}/file/stream?filename=blue.png&contentType=image/png",
                new ByteArrayContent(Png(0, 0, 255))));
            Status = await JsonAsync(await Admin.GetAsync($"/api/upload/{Session}/Status"));
            Commit = await JsonAsync(await Admin.PostAsync($"/api/upload/{Session}/commit", null));
            foreach (var stored in Commit.GetProperty("files").EnumerateObject())
            {
                if (stored.Value.GetProperty("title").GetString() == "red") Red = stored.Name;
                if (stored.Value.GetProperty("title").GetString() == "blue") Blue = stored.Name;
            }
        }

        public static StringContent JsonContent(object value) =>
            new StringContent(JsonSerializer.Serialize(value), Encoding.UTF8, "application/json");

        public async Task DisposeAsync()
        {
            if (Server != null) await Server.DisposeAsync();
            if (Fresh != null) await Fresh.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            await using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{AuditDatabase}\" WITH (FORCE)", admin);
            await drop.ExecuteNonQueryAsync();
        }
    }

    public class ApiAreaTests : IClassFixture<ApiAreaFixture>
    {
        private readonly ApiAreaFixture _f;

        public ApiAreaTests(ApiAreaFixture fixture)
        {
            _f = fixture;
        }

        private static StringContent Json(object value) => ApiAreaFixture.JsonContent(value);

        private static Task<JsonElement> Ok(HttpResponseMessage response) => ApiAreaFixture.JsonAsync(response);

        private static async Task<JsonElement> GraphQl(HttpClient client, string query) =>
            await Ok(await client.PostAsync("/api/graphql", Json(new { query })));

        private static ByteArrayContent Zip(params (string name, string text)[] entries)
        {
            var buffer = new MemoryStream();
            using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
            {
                foreach (var (name, text) in entries)
                {
                    using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                    writer.Write(text);
                }
            }
            return new ByteArrayContent(buffer.ToArray());
        }

        [Fact]
        public async Task ChunkedUploadStoresBothFilesAndAnUnknownSessionIsNotFound()
        {
            var states = _f.Status.GetProperty("fileStatus").EnumerateArray().Select(s => s.GetProperty("status").GetString());
            Assert.Equal(new[] { "Resolved", "Resolved" }, states);
            Assert.Equal("Successful", _f.Commit.GetProperty("description").GetString());
            Assert.NotNull(_f.Red);
            Assert.NotNull(_f.Blue);
            // the streamed file keeps its name and content type apart
            Assert.Equal("image/png", _f.Commit.GetProperty("files").GetProperty(_f.Blue).GetProperty("contentType").GetString());

            // the committed session is gone
            var gone = await _f.Admin.PostAsync($"/api/upload/{_f.Session}/file", Json(new { name = "x.png", contentType = "image/png", length = 1 }));
            Assert.Equal(HttpStatusCode.NotFound, gone.StatusCode);
            Assert.Equal($"Session <{_f.Session}> doesn't exist.", await gone.Content.ReadAsStringAsync());
        }

        private Task<HttpResponseMessage> UploadForm(params (string Name, byte[] Content)[] files)
        {
            var form = new MultipartFormDataContent();
            foreach (var (name, content) in files) form.Add(new ByteArrayContent(content), "Files", name);
            return _f.Admin.PostAsync("/api/upload", form);
        }

        [Fact]
        public async Task AnUnsupportedFileIsAnsweredWithItsValidationError()
        {
            var errors = (await Ok(await UploadForm(("single.xyz", new byte[] { 1, 2, 3 })))).GetProperty("errors");
            Assert.Equal("uploadErr_10002", errors.GetProperty("single")[0].GetProperty("errorMessageKey").GetString());
        }

        [Fact]
        public async Task TwoUnsupportedFilesOfOneBaseNameAreAnsweredWithTheirErrors()
        {
            var errors = (await Ok(await UploadForm(("same.xyz", new byte[] { 1, 2, 3 }), ("same.abc", new byte[] { 1, 2, 3 })))).GetProperty("errors");
            Assert.Equal("uploadErr_10002", errors.GetProperty("same")[0].GetProperty("errorMessageKey").GetString());
        }

        [Fact]
        public async Task TwoCommittedFilesOfOneBaseNameAreAnsweredWithTheirTitleAndAnId()
        {
            var png = ApiAreaFixture.Png(7, 7, 7);
            var id = (await Ok(await UploadForm(("twin.png", png), ("twin.jpg", png)))).GetProperty("uploadResult").GetProperty("twin").GetProperty("id").GetString();
            Assert.Equal(png, await _f.Admin.GetByteArrayAsync($"/api/collections/documents/{id}"));
        }

        [Fact]
        public async Task DocumentsGiveContentThumbnailAndDescriptionAndAnUnknownCollectionIsRefused()
        {
            var red = ApiAreaFixture.Png(255, 0, 0);
            Assert.Equal(red, await _f.Admin.GetByteArrayAsync($"/api/Documents/{_f.Red}"));
            Assert.Equal(red, await _f.Admin.GetByteArrayAsync($"/internalApi/documents/{_f.Red}"));
            Assert.Equal(red, await _f.Admin.GetByteArrayAsync($"/api/collections/documents/{_f.Red}"));
            var description = await Ok(await _f.Admin.GetAsync($"/internalApi/documents/{_f.Red}/description"));
            Assert.Equal("red.png", description.GetProperty("fileName").GetString());

            var form = new MultipartFormDataContent { { new ByteArrayContent(ApiAreaFixture.Png(0, 255, 0)), "file", "green.png" } };
            var thumbnail = await Ok(await _f.Admin.PutAsync($"/api/Documents/thumbnail/upload/{_f.Blue}", form));
            var url = thumbnail.GetProperty("url").GetString();
            Assert.Equal(ApiAreaFixture.Png(0, 255, 0), await _f.Admin.GetByteArrayAsync("/" + url));
            Assert.True((await Ok(await _f.Admin.DeleteAsync($"/api/Documents/thumbnail/remove/{_f.Blue}"))).GetProperty("success").GetBoolean());

            var refused = await _f.Admin.GetAsync($"/api/collections/drafts/{_f.Red}");
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("Specified method is not supported.", await refused.Content.ReadAsStringAsync());
            Assert.DoesNotContain("CollectionsController", await refused.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task GraphQlQueriesAndMutationsWorkOnTheUploadedDocumentsAndADuplicateTagIsRefused()
        {
            var root = await GraphQl(_f.Admin, "{ me { name } plugins { key } documents(types:\"image/png\") { id } searchDocuments(name:\"BLU\") { id } "
                + $"document(id:\"{_f.Red}\") {{ title }} roles(all:true) {{ name }} resources {{ name }} languages {{ languageCode }} "
                + $"systemStatistics {{ documents {{ key count }} }} validatePermission(documentId:\"{_f.Red}\", role:\"Everyone\") {{ documentId }} }}");
            var data = root.GetProperty("data");
            Assert.Equal("admin", data.GetProperty("me").GetProperty("name").GetString());
            Assert.Contains(data.GetProperty("plugins").EnumerateArray(), p => p.GetProperty("key").GetString() == "sharedResources");
            Assert.Contains(data.GetProperty("documents").EnumerateArray(), d => d.GetProperty("id").GetString() == _f.Blue);
            Assert.Equal(_f.Blue, data.GetProperty("searchDocuments").EnumerateArray().Single().GetProperty("id").GetString());
            Assert.Equal("red", data.GetProperty("document").GetProperty("title").GetString());
            Assert.Contains(data.GetProperty("roles").EnumerateArray(), r => r.GetProperty("name").GetString() == "administrator");
            Assert.Contains(data.GetProperty("languages").EnumerateArray(), l => l.GetProperty("languageCode").GetString() == "en-US");
            Assert.True(data.GetProperty("systemStatistics").GetProperty("documents").EnumerateArray()
                .Single(s => s.GetProperty("key").GetString() == "image").GetProperty("count").GetInt32() >= 2);
            Assert.Empty(data.GetProperty("validatePermission").EnumerateArray());

            var tagName = "Colours" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var tag = (await GraphQl(_f.Admin, $"mutation {{ addTag(name:\"{tagName}\", urlName:\"{tagName}\", order:10) {{ id }} }}"))
                .GetProperty("data").GetProperty("addTag").GetProperty("id").GetString();
            await GraphQl(_f.Admin, $"mutation {{ tagDocument(tagId:\"{tag}\", documentId:\"{_f.Red}\") }}");
            var copy = (await GraphQl(_f.Admin, $"mutation {{ copyDocument(documentId:\"{_f.Blue}\", newDocName:\"navy\", currentTagId:\"{tag}\") {{ copied_id }} }}"))
                .GetProperty("data").GetProperty("copyDocument").GetProperty("copied_id").GetString();
            await GraphQl(_f.Admin, $"mutation {{ renameDocument(documentId:\"{copy}\", newName:\"azure\") {{ renamed_id }} "
                + $"updateDocumentMeta(documentId:\"{copy}\", meta:\"{{\\\"k\\\":1}}\") {{ updated_document_id }} "
                + $"updatePermissions(documentId:\"{copy}\", grant:[{{role:\"Everyone\", ops:[\"Read\"]}}]) }}");
            var copied = (await GraphQl(_f.Admin, $"{{ document(id:\"{copy}\") {{ title ... on Document {{ meta security {{ permissions {{ sub {{ name }} }} }} }} }} "
                + $"tags(name:\"{tagName}\") {{ id }} red: document(id:\"{_f.Red}\") {{ ... on Document {{ tags {{ name }} }} }} }}")).GetProperty("data");
            Assert.Equal("azure", copied.GetProperty("document").GetProperty("title").GetString());
            Assert.Equal("{\"k\":1}", copied.GetProperty("document").GetProperty("meta").GetString());
            Assert.Contains(copied.GetProperty("document").GetProperty("security").GetProperty("permissions").EnumerateArray(),
                p => p.GetProperty("sub").GetProperty("name").GetString() == "Everyone");
            Assert.Equal(tag, copied.GetProperty("tags").EnumerateArray().Single().GetProperty("id").GetString());
            Assert.Equal(tagName, copied.GetProperty("red").GetProperty("tags").EnumerateArray().Single().GetProperty("name").GetString());

            // soft delete, restore, then delete for good
            string Deleted(JsonElement r) => string.Join(",", r.GetProperty("data").GetProperty("documents").EnumerateArray().Select(d => d.GetProperty("id").GetString()));
            await GraphQl(_f.Admin, $"mutation {{ deleteDocument(documentId:\"{copy}\") {{ deleted_id }} }}");
            Assert.Contains(copy, Deleted(await GraphQl(_f.Admin, "{ documents(types:\"image/png\", deleted:true) { id } }")));
            await GraphQl(_f.Admin, $"mutation {{ restoreDocument(documentId:\"{copy}\") {{ restored_id }} }}");
            Assert.Contains(copy, Deleted(await GraphQl(_f.Admin, "{ documents(types:\"image/png\") { id } }")));
            await GraphQl(_f.Admin, $"mutation {{ a: deleteDocument(documentId:\"{copy}\") {{ deleted_id }} }}");
            await GraphQl(_f.Admin, $"mutation {{ b: deleteDocument(documentId:\"{copy}\", permanent:true) {{ deleted_id }} }}");
            Assert.DoesNotContain(copy, Deleted(await GraphQl(_f.Admin, "{ documents(types:\"image/png\", deleted:true) { id } }")));

            // publish, approve and reject name what they cannot find
            var publish = await GraphQl(_f.Admin, "mutation { publish(draftId:\"nope\") doReject(publishRequestId:\"nope\", commit:\"no\") }");
            Assert.Contains("The document draft 'nope' can not be found.", publish.GetRawText());
            Assert.Contains("The publish request 'nope' can not be found.", publish.GetRawText());

            var duplicate = await GraphQl(_f.Admin, $"mutation {{ addTag(name:\"{tagName}\", urlName:\"other\", order:11) {{ id }} }}");
            Assert.Contains("Tag with the name '{name}' already exists.", duplicate.GetRawText());
        }

        [Fact]
        public async Task SettingsAndContentExportImportIntoAFreshDatabaseAndABadFileNameIsRefused()
        {
            var portal = await Ok(await _f.Admin.GetAsync("/admin/api/settings/portal/portal"));
            var data = JsonSerializer.Deserialize<Dictionary<string, object>>(portal.GetProperty("data").GetRawText());
            data["title"] = "Api area portal";
            await Ok(await _f.Admin.PostAsync("/admin/api/settings/portal/portal", Json(new { useParentSettings = false, data })));
            Assert.Equal("Api area portal", (await Ok(await _f.Admin.GetAsync("/admin/api/settings/portal/portal"))).GetProperty("data").GetProperty("title").GetString());
            Assert.Equal(HttpStatusCode.NotFound, (await _f.Admin.PostAsync("/admin/api/settings/portal/nosuch", Json(new { data }))).StatusCode);

            var session = (await Ok(await _f.Admin.PostAsync("/admin/api/export", Json(new { include = new[] { new { type = "$$documents", items = new[] { _f.Red, _f.Blue } } } })))).GetString();
            var package = await _f.Admin.GetByteArrayAsync($"/admin/api/export/{session}");
            Assert.Equal(1, (await Ok(await _f.Admin.GetAsync($"/admin/api/export/status/{session}"))).GetProperty("statusCode").GetInt32());

            var upload = new ByteArrayContent(package);
            upload.Headers.Add("Upload-file-name", "export.zip");
            var parsed = await Ok(await _f.FreshAdmin.PostAsync("/admin/api/import", upload));
            Assert.Equal(2, parsed.GetProperty("documents").GetArrayLength());
            var importSession = parsed.GetProperty("sessionId").GetString();
            Assert.True((await Ok(await _f.FreshAdmin.GetAsync($"/admin/api/import/process/{importSession}"))).GetProperty("success").GetBoolean());
            JsonElement status = default;
            for (var i = 0; i < 50 && (i == 0 || status.GetProperty("code").GetInt32() == 0); i++)
            {
                await Task.Delay(200);
                status = await Ok(await _f.FreshAdmin.GetAsync($"/admin/api/import/status/{importSession}"));
            }
            var docs = status.GetProperty("docs").EnumerateObject().Select(d => d.Value).ToList();
            Assert.All(docs, d => Assert.True(d.GetProperty("success").GetBoolean()));
            Assert.All(docs, d => Assert.Equal("image/png", d.GetProperty("doc").GetProperty("contentType").GetString()));

            var system = await _f.Admin.PostAsync("/system/api/export", Json(new { items = new { documents = new[] { _f.Red } } }));
            var systemPackage = await system.Content.ReadAsByteArrayAsync();
            var imported = await Ok(await _f.FreshAdmin.PostAsync("/system/api/import?docSuffix=_sys", new ByteArrayContent(systemPackage)));
            Assert.EndsWith("_sys", imported.GetProperty("data")[0].GetProperty("doc").GetProperty("title").GetString());
            var fresh = await GraphQl(_f.FreshAdmin, "{ documents(types:\"image/png\") { id } }");
            Assert.Equal(3, fresh.GetProperty("data").GetProperty("documents").GetArrayLength());

            var wrongName = new ByteArrayContent(package);
            wrongName.Headers.Add("Upload-file-name", "export.txt");
            Assert.Equal("File type is invalid", (await Ok(await _f.FreshAdmin.PostAsync("/admin/api/import", wrongName)))
                .GetProperty("errors")[0].GetProperty("errorText").GetString());
        }

        [Fact]
        public async Task CustomThemeAndLanguagePackageGoInAndOutAndAnotherEditionIsRefused()
        {
            // the server's edition is "ZH", which takes "CN" theme packages
            var manifest = JsonSerializer.Serialize(new { Name = "api-theme", Version = "1.0.0", ThemeVariables = new { }, Edition = "CN" });
            var themeSession = (await Ok(await _f.Admin.PostAsync("/admin/api/CustomTheme/upload", Zip(("manifest.txt", manifest), ("portal.css", ".x{}")))))
                .GetProperty("sessionId").GetString();
            Assert.True((await Ok(await _f.Admin.GetAsync($"/admin/api/CustomTheme/submit/ApiTheme/{themeSession}"))).GetProperty("success").GetBoolean());
            var theme = (await Ok(await _f.Admin.GetAsync("/admin/api/CustomTheme"))).EnumerateArray().Single(t => t.GetProperty("displayName").GetString() == "ApiTheme");
            Assert.True((await Ok(await _f.Admin.DeleteAsync($"/admin/api/CustomTheme/{theme.GetProperty("id").GetString()}"))).GetProperty("success").GetBoolean());
            var en = manifest.Replace("\"CN\"", "\"EN\"");
            Assert.Equal(100012, (await Ok(await _f.Admin.PostAsync("/admin/api/CustomTheme/upload", Zip(("manifest.txt", en)))))
                .GetProperty("error").GetProperty("code").GetInt32());

            (string, string)[] Package(string edition) => new[]
            {
                ("manifest.txt", JsonSerializer.Serialize(new { Edition = edition, LanguageCode = "de-DE", ReferenceLanguage = "en", Name = "Api Lang", Version = "1.0.0.0" })),
                ("portal/language-resources.json", "{\"resources\":[{\"lng\":\"en\",\"files\":[{\"name\":\"./portal.json\",\"targetKeys\":\"portal\"}]}]}"),
                ("portal/portal.json", "{\"hello\":\"hallo\"}"),
            };
            var languageSession = (await Ok(await _f.Admin.PostAsync("/admin/api/CustomLanguagePackage/upload", Zip(Package("cn")))))
                .GetProperty("sessionId").GetString();
            var package = (await Ok(await _f.Admin.PostAsync($"/admin/api/CustomLanguagePackage/commit/Deutsch/{languageSession}", null))).GetProperty("id").GetString();
            Assert.Contains((await Ok(await _f.Admin.GetAsync("/admin/api/CustomLanguagePackage"))).EnumerateArray(), p => p.GetProperty("displayName").GetString() == "Deutsch");
            // the supported languages follow the packages at once, and the package's texts are served
            Assert.Contains("hallo", await _f.Admin.GetStringAsync("/language-resources/de-DE/portal"));
            Assert.True((await Ok(await _f.Admin.DeleteAsync($"/admin/api/CustomLanguagePackage/{package}"))).GetProperty("success").GetBoolean());
            Assert.Equal(HttpStatusCode.NotFound, (await _f.Admin.GetAsync("/language-resources/de-DE/portal")).StatusCode);
            Assert.Equal(100002, (await Ok(await _f.Admin.DeleteAsync($"/admin/api/CustomLanguagePackage/{package}"))).GetProperty("error").GetProperty("code").GetInt32());
            Assert.Equal(100208, (await Ok(await _f.Admin.PostAsync("/admin/api/CustomLanguagePackage/upload", Zip(Package("en")))))
                .GetProperty("error").GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task AdminUploadAuditLogAndScheduleMailTestWorkAndMistakesGetTheirOwnAnswers()
        {
            var form = new MultipartFormDataContent { { new StringContent("keepboth"), "overwritePolicy" }, { new ByteArrayContent(ApiAreaFixture.Png(9, 9, 9)), "file", "grey.png" } };
            var uploaded = await Ok(await _f.Admin.PostAsync("/admin/api/documents/upload", form));
            Assert.Equal("grey.png", uploaded.GetProperty("success")[0].GetProperty("name").GetString());
            var badPolicy = new MultipartFormDataContent { { new StringContent("sometimes"), "overwritePolicy" }, { new ByteArrayContent(ApiAreaFixture.Png(9, 9, 9)), "file", "grey.png" } };
            Assert.Equal("uploadErr_200_004", (await Ok(await _f.Admin.PostAsync("/admin/api/documents/upload", badPolicy))).GetProperty("error").GetProperty("errorCode").GetString());

            var audit = new { provider = "PostgresSQL", postgresHost = "127.0.0.1", postgresPort = "5432", postgresDatabaseName = _f.AuditDatabase, postgresUserName = "postgres", postgresPassword = "postgres" };
            Assert.Equal("databaseNoExsit", (await Ok(await _f.Admin.PostAsync("/admin/api/testconnection", Json(audit)))).GetProperty("message").GetString());
            Assert.True((await Ok(await _f.Admin.PostAsync("/admin/api/createdatabase", Json(audit)))).GetProperty("success").GetBoolean());
            Assert.Equal("existAllExpectTable", (await Ok(await _f.Admin.PostAsync("/admin/api/testconnection", Json(audit)))).GetProperty("message").GetString());
            Assert.Contains("already exists", (await Ok(await _f.Admin.PostAsync("/admin/api/createtable", Json(audit)))).GetProperty("message").GetString());
            await Ok(await _f.Admin.PostAsync("/admin/api/settings/portal/auditlog", Json(new
            {
                useParentSettings = false,
                data = new { turnOnAuditing = true, storeDays = 30, provider = "PostgresSQL", openAdvancedOption = true, connectionString = ServerProcess.Connection(_f.AuditDatabase) }
            })));
            await _f.Admin.GetByteArrayAsync($"/api/collections/documents/{_f.Red}");
            var range = $"utcTicksStart={new DateTime(2000, 1, 1).Ticks}&utcTicksEnd={DateTime.UtcNow.AddDays(1).Ticks}";
            JsonElement page = default;
            for (var i = 0; i < 50 && (i == 0 || page.GetProperty("totalCount").GetInt32() == 0); i++)
            {
                await Task.Delay(200);
                page = await Ok(await _f.Admin.GetAsync($"/admin/api/auditlogs/pagination?pageNumber=1&pageSize=5&{range}"));
            }
            Assert.Contains(page.GetProperty("items").EnumerateArray(), e => e.GetRawText().Contains("Download"));

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var mail = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                using var stream = client.GetStream();
                using var reader = new StreamReader(stream);
                using var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
                var text = new StringBuilder();
                var data = false;
                await writer.WriteLineAsync("220 test");
                for (var line = await reader.ReadLineAsync(); line != null; line = await reader.ReadLineAsync())
                {
                    text.AppendLine(line);
                    // the message ends at "."; the sender may keep its connection open afterwards
                    if (data) { if (line == ".") { await writer.WriteLineAsync("250 OK"); break; } }
                    else if (line == "DATA") { data = true; await writer.WriteLineAsync("354 go"); }
                    else await writer.WriteLineAsync("250 OK");
                }
                return text.ToString();
            });
            var sent = await Ok(await _f.Admin.PostAsync("/admin/api/schedule/testEmailSetting", Json(new
            {
                mailProtocol = "smtp", smtpServerAddress = "127.0.0.1", smtpServerPort = ((IPEndPoint)listener.LocalEndpoint).Port, enableSSL = false,
                senderName = "Api", senderEmail = "api@example.com", recipientEmail = "to@example.com", emailSubject = "api test mail", emailBody = "body"
            })));
            listener.Stop();
            Assert.True(sent.GetProperty("result").GetBoolean(), sent.GetRawText());
            Assert.Contains("Subject: api test mail", await mail);
            Assert.False((await Ok(await _f.Admin.PostAsync("/admin/api/schedule/testEmailSetting", Json(new { recipientEmail = "to@example.com" }))))
                .GetProperty("result").GetBoolean());
        }
    }
}
