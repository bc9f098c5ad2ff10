using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Grapecity.Enterprise.Reporting.Plugin;
using CachingInterval = Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingInterval;
using CachingType = Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingType;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Server.Tests;
using Xunit;

namespace Workers.Tests
{
    /// <summary>
    /// The scheduler service (095), the server (096) joined to it, with the reporting plug-in (091)
    /// in Plugins/Reporting, and the reporting worker (110), each started as its own process from
    /// its output folder as the README says; reports read a table in a PostgreSQL database of
    /// their own. The unlicensed server refuses to take a report, so reports are stored the way
    /// the upload does once its licence check has passed.
    /// </summary>
    public sealed class ServerWithReportingWorker : IAsyncLifetime
    {
        private readonly string _prefix = "rptsrv_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly List<Process> _processes = new List<Process>();
        private ServiceProvider _storage;

        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }
        public JsonElement Registered { get; private set; }
        public int SchedulerPort { get; } = ServerProcess.FreePort();
        public ConcurrentQueue<string> Output { get; } = new ConcurrentQueue<string>();
        private IConfiguration Settings { get; set; }

        private string Storage => ServerProcess.Connection(_prefix + "_storage");
        public string Data => ServerProcess.Connection(_prefix + "_data");

        public static string Rdl(string connectionString) => $@"<?xml version=""1.0"" encoding=""utf-8""?>
<Report xmlns=""http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition"">
  <DataSources><DataSource Name=""Sales""><ConnectionProperties><DataProvider>Npgsql</DataProvider><ConnectString>{connectionString}</ConnectString></ConnectionProperties></DataSource></DataSources>
  <DataSets><DataSet Name=""Orders""><Query><DataSourceName>Sales</DataSourceName>
    <CommandText>select region, amount from orders where region = any(@regions) order by amount</CommandText>
    <QueryParameters><QueryParameter Name=""regions""><Value>=Parameters!Region.Value</Value></QueryParameter></QueryParameters>
  </Query></DataSet></DataSets>
  <ReportParameters>
    <ReportParameter Name=""Region""><DataType>String</DataType><MultiValue>true</MultiValue>
      <DefaultValue><Values><Value>North</Value></Values></DefaultValue></ReportParameter>
    <ReportParameter Name=""City""><DataType>String</DataType>
      <DefaultValue><Values><Value>=Parameters!Region.Value</Value></Values></DefaultValue></ReportParameter>
  </ReportParameters>
  <CustomProperties><CustomProperty><Name>DisplayType</Name><Value>Page</Value></CustomProperty></CustomProperties>
</Report>";

        private static string Directory(string key) => typeof(ServerWithReportingWorker).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value;

        private Process Start(string directory, string dll, params string[] args)
        {
            var process = ServerProcess.StartProgram(directory, dll, args, Output);
            _processes.Add(process);
            return process;
        }

        /// <summary>The reporting worker started from its output folder, pointed at the server and the scheduler service.</summary>
        public Process StartWorker(string displayName) => Start(Directory("ReportingWorkerDirectory"), "ReportingWorker.dll",
            "--urls=http://127.0.0.1:0", "--Backend:ServerUrl=" + Server.Url, "--IdentityServer:Url=" + Server.Url,
            "--Server:DisplayName=" + displayName, "--WorkerConfig:LocalPort=" + ServerProcess.FreePort(), "--WorkerConfig:ServerPort=" + SchedulerPort);

        public async Task InitializeAsync()
        {
            await using (var admin = new NpgsqlConnection(ServerProcess.Admin))
            {
                await admin.OpenAsync();
                await new NpgsqlCommand($"create database {_prefix}_data", admin).ExecuteNonQueryAsync();
            }
            await using (var db = new NpgsqlConnection(Data))
            {
                await db.OpenAsync();
                await new NpgsqlCommand("create table orders(region text, amount int); insert into orders values ('North', 20), ('South', 5), ('North', 10)", db).ExecuteNonQueryAsync();
            }
            Start(Directory("SchedulerServiceDirectory"), "Belrovan.Scheduler.Service.dll",
                "--ScheduleConfig:Port=" + SchedulerPort, "--Urls=http://127.0.0.1:" + ServerProcess.FreePort());
            Server = await ServerProcess.StartAsync(new Dictionary<string, string>
            {
                ["Storage:ConnectionString"] = Storage,
                ["ScheduleConfig:Mode"] = "Proxy",
                ["ScheduleConfig:LocalHost"] = "127.0.0.1",
                ["ScheduleConfig:LocalPort"] = ServerProcess.FreePort().ToString(),
                ["ScheduleConfig:ServerHost"] = "127.0.0.1",
                ["ScheduleConfig:ServerPort"] = SchedulerPort.ToString(),
                // Users may change a report's cache expiry, not its type.
                ["reports:reporting:cachingSettings"] = "{\"Enabled\":true,\"AllowUserToChangeExpiry\":true,\"AllowUserToChangeType\":false,\"Type\":\"Full\",\"Interval\":\"Week\",\"Value\":1}",
            });
            Admin = await Server.AdminClientAsync();

            // The server's storage as the server registers it, with its built-in plug-in and the reporting plug-in.
            Settings = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Storage:StorageType"] = "Postgres",
                ["Storage:ConnectionString"] = Storage,
            }).Build();
            var services = new ServiceCollection().AddLogging().AddSingleton(Settings)
                .AddSingleton(new PluginRepository { new PluginInfo(new ServerAsPlugin()), new PluginInfo(new ReportingPlugin()) });
            StorageServicesConfiguration.AddStorage(services, Settings);
            _storage = services.BuildServiceProvider();

            var worker = StartWorker("reporting-worker");
            for (var i = 0; i < 300 && !worker.HasExited; i++)
            {
                var listed = await Admin.GetAsync("api/workers/rpt$render;rpt$param");
                if (listed.IsSuccessStatusCode)
                {
                    Registered = JsonDocument.Parse(await listed.Content.ReadAsStringAsync()).RootElement.Clone();
                    break;
                }
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// The report as a user uploads it: a chunked upload session, the file streamed in, the
        /// session's status. An unlicensed server takes no report (the reports plug-in is licensed).
        /// </summary>
        public async Task<string> UploadReport(string fileName, byte[] content)
        {
            var session = JsonDocument.Parse(await (await Admin.PostAsync("/api/upload/new", null)).Content.ReadAsStringAsync()).RootElement.GetProperty("id").GetString();
            await Admin.PostAsync($"/api/upload/{session}/file/stream?filename={fileName}&contentType=application/xml", new ByteArrayContent(content));
            return await (await Admin.GetAsync($"/api/upload/{session}/Status")).Content.ReadAsStringAsync();
        }

        /// <summary>
        /// A report stored as the upload stores it once the licence check has passed: the reporting
        /// plug-in validates the file (UploadSession), then the document is added and its content
        /// attached (UploadController), in the server's storage.
        /// </summary>
        public async Task<string> StoreReport(string fileName, byte[] content)
        {
            var plugin = new ReportingPlugin();
            var validated = Assert.IsType<ValidationResult.ValidatedFile>(await plugin.ValidateDocumentAsync(Settings,
                new ValidationContext("application/xml", Path.GetExtension(fileName)), new MemoryStream(content)));
            using var session = _storage.GetRequiredService<IStorageSessionFactory>().OpenSession(Users.LocalAdmin);
            var ext = Path.GetExtension(fileName).ToLower().TrimEnd('.');
            var document = session.Add(new Document { Title = Path.GetFileNameWithoutExtension(fileName), FileExt = ext, DocumentType = validated.DocumentType, ContentType = validated.ContentType });
            using (var stream = plugin.UpdateFileContent(session, new MemoryStream(content), ext))
            {
                session.Update(document, session.UploadAttachment<Document>(stream), null, false);
            }
            session.ApplyChanges();
            return document.Id;
        }

        /// <summary>An export through the server's reporting API, read from the worker's result.</summary>
        public async Task<HttpResponseMessage> Export(string reportId, string format, string region)
        {
            var started = await Admin.PostAsync($"api/reporting/export/{reportId}/{format}",
                new StringContent($"{{\"Parameters\":{{\"Region\":[\"{region}\"]}}}}", Encoding.UTF8, "application/json"));
            if (!started.IsSuccessStatusCode) return started;
            var result = JsonDocument.Parse(await started.Content.ReadAsStringAsync()).RootElement.EnumerateObject()
                .Single(p => string.Equals(p.Name, "resultUrl", StringComparison.OrdinalIgnoreCase)).Value.GetString();
            return await Admin.GetAsync(result);
        }

        public async Task DisposeAsync()
        {
            foreach (var process in _processes.Where(p => !p.HasExited)) process.Kill(true);
            Admin?.Dispose();
            if (Server != null) await Server.DisposeAsync();
            if (_storage != null) await _storage.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            foreach (var database in new[] { _prefix + "_data", _prefix + "_storage" })
            {
                await new NpgsqlCommand($"drop database if exists {database} with (force)", admin).ExecuteNonQueryAsync();
            }
        }
    }

    public class ServerReportingTests : IClassFixture<ServerWithReportingWorker>
    {
        private readonly ServerWithReportingWorker _host;

        public ServerReportingTests(ServerWithReportingWorker host)
        {
            _host = host;
        }

        private static StringContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");

        [Fact]
        public async Task Worker_registers_with_the_server()
        {
            var worker = Assert.Single(_host.Registered.EnumerateArray());
            Assert.Equal("reporting-worker", worker.GetProperty("displayName").GetString());
        }

        [Fact]
        public async Task User_functions_are_built_on_the_worker_with_the_compilers_errors()
        {
            // The plug-in seeds one user-function document per language.
            var seeded = JsonDocument.Parse(await _host.Admin.GetStringAsync("api/reporting/userfunctions")).RootElement;
            Assert.Equal(new[] { "CSharp", "VisualBasic" }, seeded.EnumerateArray().Select(f => f.GetProperty("language").GetString()).OrderBy(l => l));
            var built = await _host.Admin.PostAsync("api/reporting/userfunctions/build", Json("{\"CSharp\":\"public int Twice(int x) { return 2 * x; }\"}"));
            var body = await built.Content.ReadAsStringAsync();
            Assert.True(built.IsSuccessStatusCode, body);
            Assert.True(JsonDocument.Parse(body).RootElement.GetProperty("succeeded").GetBoolean());

            var failed = JsonDocument.Parse(await (await _host.Admin.PostAsync("api/reporting/userfunctions/build",
                Json("{\"VisualBasic\":\"Public Function Half(x As Integer) As Integer\\n Return x / \\nEnd Function\"}"))).Content.ReadAsStringAsync()).RootElement;
            Assert.False(failed.GetProperty("succeeded").GetBoolean());
            var error = failed.GetProperty("compilationInfos")[0];
            Assert.Equal("Error", error.GetProperty("severity").GetString());
        }

        [Fact]
        public async Task Worker_process_started_from_its_folder_leaves_the_server_on_a_service_stop()
        {
            var worker = _host.StartWorker("service-worker");
            // A service has no console input.
            worker.StandardInput.Close();
            async Task<bool> Listed() => (await _host.Admin.GetStringAsync("api/workers/rpt$render")).Contains("service-worker");
            for (var i = 0; i < 300 && !worker.HasExited && !await Listed(); i++) await Task.Delay(100);
            Assert.True(await Listed(), string.Join("\n", _host.Output));

            using (var kill = Process.Start("kill", new[] { "-TERM", worker.Id.ToString() })) kill.WaitForExit();
            Assert.True(worker.WaitForExit(30000), string.Join("\n", _host.Output));
            Assert.False(await Listed());
        }

        [Fact]
        public async Task A_report_over_postgres_is_refused_by_the_licence_before_it_can_be_stored_and_exported()
        {
            var status = await _host.UploadReport("Orders.rdlx", Encoding.UTF8.GetBytes(ServerWithReportingWorker.Rdl(_host.Data)));
            Assert.Contains("No plugins found to validate resource or Insufficient permissions to upload", status);
            Assert.DoesNotContain("Orders", await _host.Admin.GetStringAsync("/api/graphql?query=" + Uri.EscapeDataString("{documents{title}}")));
        }

        [Fact]
        public async Task A_report_stored_behind_the_licence_check_is_a_server_document_the_worker_exports()
        {
            var id = await _host.StoreReport("Stored sales.rdlx", Encoding.UTF8.GetBytes(ServerWithReportingWorker.Rdl(_host.Data)));

            var resolved = JsonDocument.Parse(await _host.Admin.GetStringAsync("api/reporting/resolve/" + Uri.EscapeDataString("Stored sales.rdlx"))).RootElement;
            Assert.Equal(id, resolved.GetProperty("id").GetString());
            Assert.Equal("rdl", resolved.GetProperty("documentType").GetString());
            Assert.Equal(HttpStatusCode.NotFound, (await _host.Admin.GetAsync("api/reporting/resolve/nothing")).StatusCode);
            var exported = await _host.Export(id, "csv", "North");
            Assert.Equal("region,amount\r\nNorth,10\r\nNorth,20\r\n", await exported.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Worker_process_exports_a_postgres_report_by_its_parameter_and_a_missing_report_is_refused()
        {
            var id = await _host.StoreReport("Sales by region.rdlx", Encoding.UTF8.GetBytes(ServerWithReportingWorker.Rdl(_host.Data)));

            var south = await _host.Export(id, "csv", "South");
            Assert.Equal("region,amount\r\nSouth,5\r\n", await south.Content.ReadAsStringAsync());
            var north = JsonDocument.Parse(await (await _host.Export(id, "json", "North")).Content.ReadAsStringAsync()).RootElement;
            Assert.Equal(new[] { 10, 20 }, north.GetProperty("Orders").EnumerateArray().Select(r => r.GetProperty("amount").GetInt32()));
            Assert.Equal(HttpStatusCode.BadRequest, (await _host.Export(Guid.NewGuid().ToString("N"), "csv", "North")).StatusCode);
            // The worker's refusal of a format it does not know comes back as the export's error.
            var unknown = await _host.Export(id, "xyz", "North");
            Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
            Assert.Contains("xyz", await unknown.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Report_info_is_read_by_the_worker_with_its_parameters_and_their_dependencies()
        {
            var id = await _host.StoreReport("Sales info.rdlx", Encoding.UTF8.GetBytes(ServerWithReportingWorker.Rdl(_host.Data)));

            var response = await _host.Admin.GetAsync($"api/reporting/reports/{id}/info");
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, body);
            var info = JsonDocument.Parse(body).RootElement;
            Assert.Equal("Page", info.GetProperty("displayType").GetString());
            var parameters = info.GetProperty("parameters").EnumerateArray().ToArray();
            Assert.Equal(new[] { "Region", "City" }, parameters.Select(p => p.GetProperty("name").GetString()));
            Assert.True(parameters[0].GetProperty("multiValue").GetBoolean());
            // City's default refers to Region, so it is listed as depending on it.
            Assert.Equal("Region", parameters[1].GetProperty("dependsOn")[0].GetString());
            Assert.Equal(HttpStatusCode.NotFound, (await _host.Admin.GetAsync("api/reporting/reports/nothing/info")).StatusCode);
        }

        [Fact]
        public async Task Caching_settings_are_saved_within_what_the_system_allows()
        {
            var id = await _host.StoreReport("Cached.rdlx", Encoding.UTF8.GetBytes(ServerWithReportingWorker.Rdl(_host.Data)));

            var defaults = JsonDocument.Parse(await _host.Admin.GetStringAsync($"api/reporting/caching/settings/{id}")).RootElement;
            Assert.False(defaults.GetProperty("reportCacheEnabled").GetBoolean());
            Assert.Equal((int)CachingInterval.Week, defaults.GetProperty("interval").GetInt32());

            var saved = await _host.Admin.PostAsync($"api/reporting/caching/settings/{id}", Json("{\"ReportCacheEnabled\":true,\"Value\":3,\"Interval\":\"Day\",\"Type\":\"All\"}"));
            Assert.True(saved.IsSuccessStatusCode, await saved.Content.ReadAsStringAsync());
            var read = JsonDocument.Parse(await _host.Admin.GetStringAsync($"api/reporting/caching/settings/{id}")).RootElement;
            Assert.Equal((true, 3, CachingInterval.Day, CachingType.Full), (read.GetProperty("reportCacheEnabled").GetBoolean(), read.GetProperty("value").GetInt32(),
                (CachingInterval)read.GetProperty("interval").GetInt32(), (CachingType)read.GetProperty("type").GetInt32()));
        }
    }
}
