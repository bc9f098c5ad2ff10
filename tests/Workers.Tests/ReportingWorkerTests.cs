using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using Server.Tests;
using Xunit;

namespace Workers.Tests
{
    /// <summary>
    /// The reporting worker (110) started through its own Main against a loopback stand-in of the
    /// server, with a report over a table in a PostgreSQL database of its own.
    /// </summary>
    public sealed class ReportingWorkerFixture : IAsyncLifetime
    {
        private const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
        private readonly string _database = "workers_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly ConsoleInput _input = new ConsoleInput();
        private Task<int> _main;

        public FakeServer Server { get; private set; }
        public FakeServer.RegisterWorkerRequest Registration { get; private set; }
        public Task<int> Main => _main;
        public ConsoleInput Input => _input;

        private string Rdl(string connectionString) => $@"<?xml version=""1.0"" encoding=""utf-8""?>
<Report xmlns=""http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition"">
  <DataSources><DataSource Name=""Sales""><ConnectionProperties><DataProvider>Npgsql</DataProvider><ConnectString>{connectionString}</ConnectString></ConnectionProperties></DataSource></DataSources>
  <DataSets><DataSet Name=""Orders""><Query><DataSourceName>Sales</DataSourceName>
    <CommandText>select region, amount from orders where region = any(@regions) order by amount</CommandText>
    <QueryParameters><QueryParameter Name=""regions""><Value>=Parameters!Region.Value</Value></QueryParameter></QueryParameters>
  </Query></DataSet></DataSets>
  <ReportParameters>
    <ReportParameter Name=""Region"">
      <DataType>String</DataType>
      <MultiValue>true</MultiValue>
      <DefaultValue><Values><Value>North</Value></Values></DefaultValue>
      <ValidValues><ParameterValues>
        <ParameterValue><Value>North</Value></ParameterValue>
        <ParameterValue><Value>South</Value></ParameterValue>
      </ParameterValues></ValidValues>
    </ReportParameter>
    <ReportParameter Name=""City"">
      <DataType>String</DataType>
      <DefaultValue><Values><Value>=Parameters!Region.Value</Value></Values></DefaultValue>
    </ReportParameter>
  </ReportParameters>
  <CustomProperties><CustomProperty><Name>DisplayType</Name><Value>Page</Value></CustomProperty></CustomProperties>
</Report>";

        public async Task InitializeAsync()
        {
            await using (var admin = new NpgsqlConnection(Admin))
            {
                await admin.OpenAsync();
                await new NpgsqlCommand($"create database {_database}", admin).ExecuteNonQueryAsync();
            }
            var connectionString = new NpgsqlConnectionStringBuilder(Admin) { Database = _database }.ConnectionString;
            await using (var db = new NpgsqlConnection(connectionString))
            {
                await db.OpenAsync();
                await new NpgsqlCommand("create table orders(region text, amount int); insert into orders values ('North', 20), ('South', 5), ('North', 10)", db).ExecuteNonQueryAsync();
            }
            Server = new FakeServer(Encoding.UTF8.GetBytes(Rdl(connectionString)));
            Console.SetIn(_input);
            _main = Task.Run(() => Grapecity.Enterprise.ReportingWorker.Program.Main(new[]
            {
                "--urls=http://127.0.0.1:0",
                "--Backend:ServerUrl=" + Server.Url,
                "--IdentityServer:Url=" + Server.Url,
                "--WorkerConfig:LocalHost=127.0.0.1",
                "--WorkerConfig:LocalPort=" + ServerProcess.FreePort(),
                "--WorkerConfig:ServerHost=127.0.0.1",
                "--WorkerConfig:ServerPort=" + ServerProcess.FreePort(),
            }));
            for (var i = 0; i < 200 && Server.Registrations.IsEmpty; i++) await Task.Delay(100);
            Registration = Server.Registrations.FirstOrDefault();
        }

        public async Task DisposeAsync()
        {
            if (!_main.IsCompleted)
            {
                _input.Send("q");
                await _main;
            }
            await Server.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {_database} with (force)", admin).ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Lines typed at the worker's console: Main reads "q" from it to stop.
        /// </summary>
        public sealed class ConsoleInput : TextReader
        {
            private readonly SemaphoreSlim _line = new SemaphoreSlim(0);
            private volatile string _text;

            public void Send(string text)
            {
                _text = text;
                _line.Release();
            }

            public override string ReadLine()
            {
                _line.Wait();
                return _text;
            }
        }
    }

    [Collection(ReportingWorkerCollection.Name)]
    public class ReportingWorkerTests : IClassFixture<ReportingWorkerFixture>
    {
        private readonly ReportingWorkerFixture _worker;

        public ReportingWorkerTests(ReportingWorkerFixture worker)
        {
            _worker = worker;
        }

        [Fact]
        public async Task Worker_registers_for_render_and_param_and_serves_report_info()
        {
            Assert.NotNull(_worker.Registration);
            Assert.Equal("rpt$render;rpt$param", _worker.Registration.Specs);

            using var client = new HttpClient { BaseAddress = new Uri(_worker.Registration.Url) };
            using var response = await client.PostAsync("api/Reports/doc1/info", new StringContent("{}", Encoding.UTF8, "application/json"));
            var info = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
            Assert.True(response.IsSuccessStatusCode, info.ToString());
            Assert.Equal("Page", info.GetProperty("displayType").GetString());
            var parameters = info.GetProperty("parameters").EnumerateArray().ToArray();
            Assert.Equal(new[] { "Region", "City" }, parameters.Select(p => p.GetProperty("name").GetString()));
            Assert.True(parameters[0].GetProperty("multiValue").GetBoolean());
            // City's default refers to Region, so it is listed as depending on it.
            Assert.Equal("Region", parameters[1].GetProperty("dependsOn")[0].GetString());
        }
    }
}
