using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MonetDbCluster.Tests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using PdfSharp.Pdf.IO;
using Server.Tests;
using Xunit;

namespace Dashboards.Tests
{
    /// <summary>
    /// The server (096) started from its output folder with the shared-resources plug-in (097)
    /// built in and the dashboards plug-in (070, with 069) in Plugins/Dashboard; its portal
    /// address points at a loopback dashboard viewer page.
    /// </summary>
    public class StartedServer : IAsyncLifetime
    {
        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }
        public LoopbackServer Viewer { get; private set; }
        public int SchedulerPort { get; } = ServerProcess.FreePort();
        private ClusterStandIns _cluster;
        private readonly string _clusterDatabase = "dashboards_cluster_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public async Task InitializeAsync()
        {
            Viewer = new LoopbackServer("#40a040");
            // The MonetDB cluster (a seed and one database node over a fresh PostgreSQL database of
            // this fixture's own) the dataset plug-in asks for its analysis database.
            await AdminCommandAsync($"create database {_clusterDatabase}");
            _cluster = new ClusterStandIns(ServerProcess.Connection(_clusterDatabase), ServerProcess.FreePort(), ServerProcess.FreePort());
            Server = await StartServerAsync(new Dictionary<string, string>
            {
                ["MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0"] = _cluster.Seed,
                ["portal:portal:portalUri"] = Viewer.Url,
                ["ScheduleConfig:Port"] = SchedulerPort.ToString(),
            });
            Admin = await Server.AdminClientAsync();
        }

        protected virtual Task<ServerProcess> StartServerAsync(Dictionary<string, string> settings) => ServerProcess.StartAsync(settings);

        protected virtual Task StopServerAsync() => Server.DisposeAsync().AsTask();

        /// <summary>
        /// The dashboard worker (071) started from its output folder against this server, once the
        /// server lists it for dashboard exports (or it has exited).
        /// </summary>
        public async Task<Process> StartWorkerAsync(StringBuilder output)
        {
            var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../071_Belrovan/bin", configuration, "net10.0")),
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var arg in new[] { "Belrovan.Dashboards.Worker.dll", "--urls=http://127.0.0.1:0", "--Backend:ServerUrl=" + Server.Url + "/",
                "--IdentityServer:Url=" + Server.Url, "--WorkerConfig:LocalPort=" + ServerProcess.FreePort(), "--WorkerConfig:ServerPort=" + SchedulerPort })
            {
                start.ArgumentList.Add(arg);
            }
            var worker = Process.Start(start);
            worker.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            worker.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            worker.BeginOutputReadLine();
            worker.BeginErrorReadLine();
            for (var i = 0; i < 300 && !worker.HasExited && !(await Admin.GetAsync("api/workers/dbd$export")).IsSuccessStatusCode; i++)
            {
                await Task.Delay(100);
            }
            return worker;
        }

        /// <summary>
        /// The dashboards plug-in's export of a dashboard. The export asks the dataset plug-in's
        /// analysis service for its datasets' data dates; until the cluster's database node has
        /// reported its meta the service has no database to name.
        /// </summary>
        public async Task<HttpResponseMessage> ExportAsync(string dashboardId)
        {
            HttpResponseMessage response = null;
            for (var i = 0; i < 100 && (response == null || response.StatusCode == HttpStatusCode.InternalServerError); i++)
            {
                if (response != null) await Task.Delay(200);
                response = await Admin.PostAsync($"api/dashboards/worker/export/{dashboardId}", Json(new { Token = "tk1" }));
            }
            return response;
        }

        public static StringContent Json(object value) =>
            new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");

        public async Task<JObject> PostAsync(string url, object body)
        {
            var response = await Admin.PostAsync(url, Json(body));
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        public Task<JObject> GraphQlAsync(string query) => PostAsync("api/graphql", new { query });

        /// <summary>
        /// Uploads files the way the portal streams them (one upload session, committed at once)
        /// and returns the stored documents by title.
        /// </summary>
        public async Task<IDictionary<string, (string Id, JObject Document)>> UploadAsync(params (string Name, string ContentType, byte[] Content)[] files)
        {
            var session = (string)(await PostAsync("api/upload/new", new { }))["id"];
            foreach (var (name, contentType, content) in files)
            {
                var body = new ByteArrayContent(content);
                body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
                var sent = await Admin.PostAsync($"api/upload/{session}/file/stream?filename={name}&contentType={contentType}", body);
                Assert.True(sent.IsSuccessStatusCode, await sent.Content.ReadAsStringAsync());
            }
            var commit = await PostAsync($"api/upload/{session}/commit", new { });
            Assert.Equal("Successful", (string)commit["description"]);
            return ((JObject)commit["files"]).Properties()
                .ToDictionary(p => (string)p.Value["title"], p => (p.Name, (JObject)p.Value));
        }

        public async Task DisposeAsync()
        {
            Admin?.Dispose();
            if (Server != null) await StopServerAsync();
            if (Viewer != null) await Viewer.DisposeAsync();
            await _cluster.DisposeAsync();
            await AdminCommandAsync($"drop database if exists {_clusterDatabase} with (force)");
        }

        protected static async Task AdminCommandAsync(string sql)
        {
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand(sql, admin).ExecuteNonQueryAsync();
        }
    }

    public class ServerTests : IClassFixture<StartedServer>
    {
        private readonly StartedServer _host;

        public ServerTests(StartedServer host)
        {
            _host = host;
        }

        private HttpClient Admin => _host.Admin;

        [Fact]
        public async Task Uploaded_images_are_shared_resources_listed_and_served_to_dashboards()
        {
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 7, 7 };
            var (id, document) = (await _host.UploadAsync(("logo.png", "image/png", png)))["logo"];

            Assert.Equal("image/png", (string)document["documentType"]);
            Assert.Equal("image/png", (string)document["contentType"]);
            Assert.True((bool)document["isResource"]);

            var listed = await _host.GraphQlAsync("{ documents(types: \"image/png\") { id } resources { name documents(filterbytype: \"image/png\") { id } } }");
            Assert.Contains(id, listed.SelectTokens("data.documents[*].id").Select(t => (string)t));
            var resources = Assert.Single((JArray)listed.SelectToken("data.resources"));
            Assert.Equal("sharedResources", (string)resources["name"]);
            Assert.Contains(id, resources.SelectTokens("documents[*].id").Select(t => (string)t));

            // The dashboards plug-in serves the shared image with its type.
            var image = await Admin.GetAsync($"api/dashboardResources/image/{id}");
            Assert.Equal("image/png", image.Content.Headers.ContentType.MediaType);
            Assert.Equal(png, await image.Content.ReadAsByteArrayAsync());
            // Asked again with the date it was last sent, it is not sent again; a missing one is reported.
            var again = new HttpRequestMessage(HttpMethod.Get, $"api/dashboardResources/image/{id}");
            again.Headers.IfModifiedSince = image.Content.Headers.LastModified;
            Assert.Equal(HttpStatusCode.NotModified, (await Admin.SendAsync(again)).StatusCode);
            var missing = await Admin.GetAsync("api/dashboardResources/image/nothing");
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            Assert.Equal("nothing", (string)JObject.Parse(await missing.Content.ReadAsStringAsync()).SelectToken("context.DocumentId"));
        }

        [Fact]
        public async Task A_theme_is_created_previewed_and_its_title_taken_once()
        {
            var created = await _host.PostAsync("api/resources/theme", new
            {
                Title = "Sea",
                Info = new { Accent1 = "#106080", Dark1 = "#000000", MajorFontFamily = "Arial", MinorFontFamily = "'Tahoma'" }
            });
            var id = (string)created["id"];

            var preview = JObject.Parse(await Admin.GetStringAsync($"api/resources/theme/preview/{id}"));
            Assert.Equal("#106080", (string)preview["accent1"]);
            Assert.Equal("Tahoma", (string)preview["minorFontFamily"]);

            var theme = await _host.GraphQlAsync($"{{ document(id: \"{id}\") {{ ... on Theme {{ info {{ dark1 }} isDefault }} }} }}");
            Assert.Equal("#000000", (string)theme.SelectToken("data.document.info.dark1"));
            Assert.False((bool)theme.SelectToken("data.document.isDefault"));

            // Theme titles are unique regardless of case.
            var again = await _host.PostAsync("api/resources/theme", new { Title = "SEA", Info = new { MajorFontFamily = "Arial", MinorFontFamily = "Arial" } });
            Assert.Equal(300001, (int)again["errorCode"]);
        }

        [Fact]
        public async Task Language_resources_are_imported_from_csv_and_exported_as_csv()
        {
            var csv = "key,en-US,zh-CN\nfile,File,文件\nedit,\"Edit, more\",编辑\n";
            var (imported, document) = (await _host.UploadAsync(("Menu.csv", "text/csv", Encoding.UTF8.GetBytes(csv))))["Menu"];
            Assert.Equal("lr", (string)document["documentType"]);

            var chinese = JObject.Parse(await Admin.GetStringAsync($"languageResources/{imported}?lng=zh-CN"));
            var language = Assert.Single((JArray)chinese.SelectToken("data.languages"));
            Assert.Equal("编辑", (string)language.SelectToken("values[?(@.key=='edit')].value"));
            var edit = JObject.Parse(await Admin.GetStringAsync($"languageResources/{imported}?resourceKeys=edit"));
            Assert.Equal(new[] { "Edit, more", "编辑" }, edit.SelectTokens("data.languages[*].values[*].value").Select(t => (string)t));

            // Edited in the portal, the resource is stored and downloaded as CSV.
            var created = await _host.PostAsync("languageResources", new
            {
                Title = "Toolbar",
                Languages = new[] { "en-US", "zh-CN" },
                Data = new[] { new[] { "save", "Save \"all\"", "保存" } }
            });
            var exported = await Admin.GetStringAsync($"api/documents/{(string)created["id"]}.1");
            Assert.Equal("key,en-US,zh-CN\r\nsave,\"Save \"\"all\"\"\",保存", exported.Trim());

            var unsupported = await _host.PostAsync("languageResources", new { Title = "Odd", Languages = new[] { "xx-XX" }, Data = new[] { new[] { "a", "b" } } });
            Assert.Equal(300015, (int)unsupported["errorCode"]);
        }

        [Fact]
        public async Task Hierarchies_refer_to_uploaded_map_data_and_reject_unknown_regions()
        {
            var geoJson = "{\"type\":\"FeatureCollection\",\"features\":[]}";
            var (region, _) = (await _host.UploadAsync(("region.geojson", "application/json", Encoding.UTF8.GetBytes(geoJson))))["region"];
            // The map data is served to dashboards with its projection.
            var map = JObject.Parse(await Admin.GetStringAsync($"api/dashboardResources/geoJson/{region}"));
            Assert.Equal("Mercator", (string)map["projection"]);
            Assert.Equal("FeatureCollection", (string)map.SelectToken("geoJson.type"));

            var id = (string)(await _host.PostAsync("api/hierarchy", new { Title = "World", Content = new { NodeId = "w", GeoJsonId = region } }))["id"];
            var put = await Admin.PutAsync($"api/hierarchy/{id}", StartedServer.Json(new
            {
                Id = id,
                Title = "World",
                Content = new { NodeId = "w", GeoJsonId = region, Children = new[] { new { NodeId = "a", GeoJsonId = region } } }
            }));
            Assert.True(put.IsSuccessStatusCode, await put.Content.ReadAsStringAsync());
            var stored = JObject.Parse(await Admin.GetStringAsync($"api/hierarchy/{id}"));
            Assert.Equal("Hierarchy", (string)stored["type"]);
            Assert.Equal("a", (string)stored.SelectToken("content.children[0].nodeId"));

            var unknown = await Admin.PostAsync("api/hierarchy", StartedServer.Json(new { Title = "Lost", Content = new { GeoJsonId = "nothing" } }));
            Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
            Assert.Equal("nothing", (string)JObject.Parse(await unknown.Content.ReadAsStringAsync()).SelectToken("context.DocId"));

            Assert.True((await Admin.DeleteAsync($"api/hierarchy/{id}")).IsSuccessStatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await Admin.GetAsync($"api/hierarchy/{id}")).StatusCode);
        }

        [Fact]
        public async Task Web_pages_keep_their_address_and_refuse_relative_ones()
        {
            var added = await _host.GraphQlAsync("mutation { addWebPage(name: \"Docs\", url: \"https://example.org/docs\", comments: \"new\") }");
            var id = (string)added.SelectToken("data.addWebPage");
            await _host.GraphQlAsync($"mutation {{ updateWebPage(id: \"{id}\", url: \"https://example.org/v2\", comments: \"moved\") }}");
            var page = await _host.GraphQlAsync($"{{ document(id: \"{id}\") {{ type ... on WebPage {{ url }} }} }}");
            Assert.Equal("wbp", (string)page.SelectToken("data.document.type"));
            Assert.Equal("https://example.org/v2", (string)page.SelectToken("data.document.url"));

            var relative = await _host.GraphQlAsync("mutation { addWebPage(name: \"Local\", url: \"/local/page\", comments: \"new\") }");
            Assert.Equal(300010, (int)relative.SelectToken("errors[0].code"));
        }

        [Fact]
        public async Task Worker_registers_with_the_server_and_exports_a_dashboard_to_pdf_through_it()
        {
            var output = new StringBuilder();
            using var worker = await _host.StartWorkerAsync(output);
            try
            {
                var listed = await Admin.GetAsync("api/workers/dbd$export");
                Assert.True(listed.IsSuccessStatusCode, output.ToString());
                var registered = Assert.Single(JArray.Parse(await listed.Content.ReadAsStringAsync()));
                Assert.Equal("dashboard-worker", (string)registered["displayName"]);
                // The worker's own export API asks for a signed-in user.
                using (var anonymous = new HttpClient())
                {
                    Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.PostAsync(new Uri(new Uri((string)registered["url"]), "api/export/dbd1"), StartedServer.Json(new { }))).StatusCode);
                }

                // The export job the dashboards plug-in hands to its worker, run through the server's
                // worker jobs with the signed-in user's token.
                var payload = JsonConvert.SerializeObject(new { DocumentName = "Sales", PortalUrl = _host.Viewer.Url, Token = "tk1", Settings = new Dictionary<string, string>() });
                var exported = await Admin.PostAsync("api/workerJob", StartedServer.Json(new
                {
                    DocumentId = "dbd1",
                    DocumentName = "Sales",
                    DocumentType = "dbd",
                    ContentType = "application/json",
                    WorkerRequirements = "dbd$export",
                    Uri = "api/export/dbd1",
                    Payload = payload
                }));
                Assert.Equal("application/pdf", exported.Content.Headers.ContentType?.MediaType);
                using (var pdf = PdfReader.Open(new MemoryStream(await exported.Content.ReadAsByteArrayAsync()), PdfDocumentOpenMode.Import))
                {
                    Assert.Equal(1, pdf.PageCount);
                }
                Assert.Equal("dbd1?token=tk1&lite=true&static=true token=", Assert.Single(_host.Viewer.ViewRequests));

                await worker.StandardInput.WriteLineAsync("q");
                await worker.StandardInput.FlushAsync();
                Assert.True(worker.WaitForExit(30000), output.ToString());
                // Gone from the server's registry once it has left.
                Assert.Equal(HttpStatusCode.BadRequest, (await Admin.GetAsync("api/workers/dbd$export")).StatusCode);
            }
            finally
            {
                if (!worker.HasExited) worker.Kill(true);
            }
        }

        [Fact]
        public async Task Worker_export_of_an_unknown_dashboard_answers_not_found()
        {
            var response = await _host.ExportAsync("nothing");
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.StatusCode == HttpStatusCode.NotFound, response.StatusCode + body);
            Assert.Equal(200002, (int)JObject.Parse(body)["errorCode"]);
            Assert.Equal("nothing", (string)JObject.Parse(body).SelectToken("context.DocumentId"));
        }

        [Fact]
        public async Task A_saved_analysis_model_is_offered_to_dashboards_with_its_schema()
        {
            var database = "dashboards_sales_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            await using (var admin = new NpgsqlConnection(ServerProcess.Admin))
            {
                await admin.OpenAsync();
                await new NpgsqlCommand($"create database {database}", admin).ExecuteNonQueryAsync();
            }
            try
            {
                await using (var connection = new NpgsqlConnection(ServerProcess.Connection(database)))
                {
                    await connection.OpenAsync();
                    await new NpgsqlCommand("create table sales (region text, amount numeric(10,2))", connection).ExecuteNonQueryAsync();
                }
                // A direct-mode model over the table, made and saved through the analysis plug-in's routes.
                var created = await _host.PostAsync("api/analysis/autocreate", new
                {
                    DataSourceInfo = new { Id = "ds1", Type = 0, Provider = "Postgres", ConnectionString = ServerProcess.Connection(database) },
                    Options = new { LimitedTableNames = new[] { new { Schema = "public", Table = "sales" } } },
                    ModelType = 0,
                });
                var saved = await _host.PostAsync("api/analysis/save", new
                {
                    DataSourceInfos = new[] { created.SelectToken("result.dataSource") },
                    Model = created.SelectToken("result.model"),
                    DocumentTitle = "Sales model",
                    ModelType = 0,
                });
                var modelId = (string)saved.SelectToken("result.newDocumentId");
                Assert.False(string.IsNullOrEmpty(modelId), saved.ToString());

                var datasets = JArray.Parse(await Admin.GetStringAsync("api/pivot/datasets"));
                var listed = Assert.Single(datasets, d => (string)d["id"] == modelId);
                Assert.Equal("smdsc", (string)listed["type"]);
                Assert.Equal("Sales model", (string)listed["name"]);

                var schema = (JObject)(await _host.PostAsync("api/pivot/datasets/schema", new { Ids = new[] { modelId } }))[modelId];
                Assert.Equal("smdsc", (string)schema["type"]);
                var entity = Assert.Single((JArray)schema["semanticModel"]);
                var fields = entity["fields"].ToDictionary(f => (string)f["name"], f => (string)f["type"]);
                Assert.Equal("Number", fields["amount"]);
                Assert.Equal($"{entity["name"]}\u001damount", (string)entity["fields"].Single(f => (string)f["name"] == "amount")["id"]);
                Assert.NotEqual("Number", fields["region"]);
            }
            finally
            {
                NpgsqlConnection.ClearAllPools();
                await using var admin = new NpgsqlConnection(ServerProcess.Admin);
                await admin.OpenAsync();
                await new NpgsqlCommand($"drop database if exists {database} with (force)", admin).ExecuteNonQueryAsync();
            }
        }
    }
}
