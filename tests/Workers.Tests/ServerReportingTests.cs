using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Server.Tests;
using Xunit;

namespace Workers.Tests
{
    /// <summary>
    /// The server (096) started from its output folder with the reporting plug-in (091) in
    /// Plugins/Reporting, and the reporting worker (110) started through its own Main, pointed at
    /// it; a report over a table in a PostgreSQL database of its own is offered to the unlicensed server.
    /// </summary>
    public sealed class ServerWithReportingWorker : IAsyncLifetime
    {
        private readonly string _prefix = "rptsrv_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly ReportingWorkerFixture.ConsoleInput _input = new ReportingWorkerFixture.ConsoleInput();
        private Task<int> _main;

        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }
        public JsonElement Registered { get; private set; }
        public int SchedulerPort { get; } = ServerProcess.FreePort();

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
  </ReportParameters>
</Report>";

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
            Server = await ServerProcess.StartAsync(new Dictionary<string, string>
            {
                ["Storage:ConnectionString"] = Storage,
                ["ScheduleConfig:Port"] = SchedulerPort.ToString(),
            });
            Admin = await Server.AdminClientAsync();

            // The report's data provider, as the worker's host would register it.
            DbProviderFactories.RegisterFactory("Npgsql", NpgsqlFactory.Instance);
            Console.SetIn(_input);
            _main = Task.Run(() => Grapecity.Enterprise.ReportingWorker.Program.Main(new[]
            {
                "--urls=http://127.0.0.1:0",
                "--Backend:ServerUrl=" + Server.Url,
                "--IdentityServer:Url=" + Server.Url,
                "--Server:DisplayName=reporting-worker",
                "--WorkerConfig:LocalHost=127.0.0.1",
                "--WorkerConfig:LocalPort=" + ServerProcess.FreePort(),
                "--WorkerConfig:ServerHost=127.0.0.1",
                "--WorkerConfig:ServerPort=" + SchedulerPort,
            }));
            for (var i = 0; i < 300 && !_main.IsCompleted; i++)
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

        public async Task DisposeAsync()
        {
            if (_main != null && !_main.IsCompleted)
            {
                _input.Send("q");
                await _main;
            }
            Admin?.Dispose();
            if (Server != null) await Server.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            foreach (var database in new[] { _prefix + "_data", _prefix + "_storage" })
            {
                await new NpgsqlCommand($"drop database if exists {database} with (force)", admin).ExecuteNonQueryAsync();
            }
        }
    }

    [Collection(ReportingWorkerCollection.Name)]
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
            var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../110_GrapecityEnterpriseReportingWork/bin", configuration, "net10.0")),
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var arg in new[] { "ReportingWorker.dll", "--urls=http://127.0.0.1:0", "--Backend:ServerUrl=" + _host.Server.Url,
                "--IdentityServer:Url=" + _host.Server.Url, "--Server:DisplayName=service-worker",
                "--WorkerConfig:LocalPort=" + ServerProcess.FreePort(), "--WorkerConfig:ServerPort=" + _host.SchedulerPort })
            {
                start.ArgumentList.Add(arg);
            }
            using var worker = Process.Start(start);
            var output = new StringBuilder();
            worker.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            worker.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            worker.BeginOutputReadLine();
            worker.BeginErrorReadLine();
            // A service has no console input.
            worker.StandardInput.Close();
            async Task<bool> Listed() => (await _host.Admin.GetStringAsync("api/workers/rpt$render")).Contains("service-worker");
            try
            {
                for (var i = 0; i < 300 && !worker.HasExited && !await Listed(); i++) await Task.Delay(100);
                Assert.True(await Listed(), output.ToString());

                using (var kill = Process.Start("kill", new[] { "-TERM", worker.Id.ToString() })) kill.WaitForExit();
                Assert.True(worker.WaitForExit(30000), output.ToString());
                Assert.False(await Listed());
            }
            finally
            {
                if (!worker.HasExited) worker.Kill(true);
            }
        }

        [Fact]
        public async Task A_report_over_postgres_is_refused_by_the_licence_before_it_can_be_stored_and_exported()
        {
            var status = await _host.UploadReport("Orders.rdlx", Encoding.UTF8.GetBytes(ServerWithReportingWorker.Rdl(_host.Data)));
            Assert.Contains("No plugins found to validate resource or Insufficient permissions to upload", status);
            Assert.DoesNotContain("Orders", await _host.Admin.GetStringAsync("/api/graphql?query=" + Uri.EscapeDataString("{documents{title}}")));
        }
    }

    /// <summary>
    /// The worker's Main reads the process-wide console, so the classes that start it run one
    /// after another.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ReportingWorkerCollection
    {
        public const string Name = "reporting worker";
    }
}
