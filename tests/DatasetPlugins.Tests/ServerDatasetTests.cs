using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Streaming.Client;
using MonetDbCluster.Tests;
using Newtonsoft.Json.Linq;
using Npgsql;
using Server.Tests;
using Xunit;

namespace DatasetPlugins.Tests
{
    /// <summary>
    /// The server (096) started from its output folder, the dataset plug-in (084) and the data
    /// monitoring plug-in (082) loaded from its Plugins folder, beside a local PostgreSQL database
    /// holding a sales table, the MemoryDB stand-in for streaming datasets and the MonetDB cluster
    /// stand-ins (a seed and one node over PostgreSQL) for push datasets. The server runs unlicensed
    /// (the licence stand-in refuses).
    /// </summary>
    public class ServerWithSalesDb : IAsyncLifetime
    {
        public string SalesDatabase { get; } = "dataset_sales_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public string SalesConnection => ServerProcess.Connection(SalesDatabase);
        /// <summary>A dataset cache table (COT) on the cluster node that no search entry reads, there before the server starts.</summary>
        public string AgedCotKey { get; } = Guid.NewGuid().ToString("n");
        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }
        public string Token { get; private set; }
        private Process _memoryDb;
        private ClusterStandIns _cluster;

        public async Task InitializeAsync()
        {
            await using (var admin = new NpgsqlConnection(ServerProcess.Admin))
            {
                await admin.OpenAsync();
                await new NpgsqlCommand($"create database {SalesDatabase}", admin).ExecuteNonQueryAsync();
            }
            await using (var connection = new NpgsqlConnection(SalesConnection))
            {
                await connection.OpenAsync();
                await new NpgsqlCommand("create table sales (id int primary key, region text, amount numeric(10,2));" +
                    "insert into sales values (1, 'North', 40), (2, 'South', 50), (3, 'North', 30);" +
                    $"create schema cyravex; create table cyravex.\"{AgedCotKey}\" (_id bigint)", connection).ExecuteNonQueryAsync();
            }
            // The MemoryDB stand-in, built beside this project, from its own folder on a free port.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var memoryDbUrl = $"http://127.0.0.1:{ServerProcess.FreePort()}";
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = Path.Combine(output.FullName, "../../../../../stubs/MemoryDBService/bin", output.Parent.Name, output.Name),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.ArgumentList.Add("MemoryDBService.dll");
            start.ArgumentList.Add($"--Urls={memoryDbUrl}");
            _memoryDb = Process.Start(start);
            _memoryDb.OutputDataReceived += (_, _) => { };
            _memoryDb.ErrorDataReceived += (_, _) => { };
            _memoryDb.BeginOutputReadLine();
            _memoryDb.BeginErrorReadLine();
            _cluster = new ClusterStandIns(SalesConnection, ServerProcess.FreePort(), ServerProcess.FreePort());
            Server = await StartServerAsync(new Dictionary<string, string>
            {
                ["MemoryDBService:Urls"] = memoryDbUrl,
                ["MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0"] = _cluster.Seed,
            });
            Admin = await Server.AdminClientAsync();
            Token = Admin.DefaultRequestHeaders.Authorization.Parameter;
        }

        protected virtual Task<ServerProcess> StartServerAsync(Dictionary<string, string> settings) => ServerProcess.StartAsync(settings);

        protected virtual Task StopServerAsync() => Server.DisposeAsync().AsTask();

        public async Task<JToken> PostAsync(string path, object body)
        {
            var response = await Admin.PostAsync(path, new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, text);
            return JToken.Parse(text);
        }

        /// <summary>
        /// A dataset's rows as the reporting worker's dataset client (081) reads the server's row
        /// stream, with the second column's name and type.
        /// </summary>
        public (string, Type, List<(object, object)>) ReadDataset(string id)
        {
            using var connection = new DatasetConnection($"Host={Server.Url};AccessToken={Token}");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = $"DatasetId={id}";
            using var reader = command.ExecuteReader();
            var read = new List<(object, object)>();
            while (reader.Read())
            {
                read.Add((reader.GetValue(0), reader.GetValue(1)));
            }
            return (reader.GetName(1), reader.GetFieldType(1), read.OrderBy(r => (string)r.Item1).ToList());
        }

        public async Task DisposeAsync()
        {
            Admin?.Dispose();
            if (Server != null) await StopServerAsync();
            if (_memoryDb != null)
            {
                _memoryDb.Kill(true);
                _memoryDb.WaitForExit();
            }
            if (_cluster != null) await _cluster.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {SalesDatabase} with (force)", admin).ExecuteNonQueryAsync();
        }
    }

    public partial class ServerDatasetTests : IClassFixture<ServerWithSalesDb>
    {
        private readonly ServerWithSalesDb _host;

        public ServerDatasetTests(ServerWithSalesDb host) => _host = host;

        [Fact]
        public async Task A_PostgreSQL_data_source_is_tested_and_its_tables_listed_but_the_licence_refuses_to_store_it()
        {
            var tested = await _host.PostAsync("api/datasources/test-connection", new { Provider = "Postgres", ConnectionString = _host.SalesConnection });
            Assert.Matches(@"^\d+\.\d+", (string)tested["data"]);
            var wrongPassword = new NpgsqlConnectionStringBuilder(_host.SalesConnection) { Password = "wrong" }.ConnectionString;
            var refused = await _host.PostAsync("api/datasources/test-connection", new { Provider = "Postgres", ConnectionString = wrongPassword });
            Assert.StartsWith("28P01", (string)refused["data"]);

            var schema = await _host.PostAsync("api/datasource/schemadefinition", new { Provider = "Postgres", ConnectionString = _host.SalesConnection });
            var names = ((JArray)schema["columnNames"]).Select(n => (string)n).ToList();
            var sales = ((JArray)schema["rows"]).Where(r => (string)r[names.IndexOf("TableSchema")] == "public" && (string)r[names.IndexOf("TableName")] == "sales");
            Assert.Equal(new[] { ("id", "System.Int32"), ("region", "System.String"), ("amount", "System.Decimal") },
                sales.Select(r => ((string)r[names.IndexOf("ColumnName")], (string)r[names.IndexOf("DataType")])));

            var created = await _host.PostAsync("api/datasources", new { Name = "Sales db", Provider = "Postgres", ConnectionString = _host.SalesConnection });
            Assert.Equal(100011, (int)created.SelectToken("errors[0].code"));
        }

        [Fact]
        public void A_streamed_parameterised_query_for_a_data_source_the_server_does_not_hold_is_answered_with_its_error()
        {
            // The reporting worker's client (081) asks the dataset plug-in's stream route; with no data
            // source stored (the licence allows none) the server answers the error the client raises.
            using var connection = new DataSourceConnection($"Host={_host.Server.Url};AccessToken={_host.Token};DataSourceId=no-such-source");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "select region, amount from sales where amount > @min";
            var min = command.CreateParameter();
            min.ParameterName = "@min";
            min.Value = 35;
            command.Parameters.Add(min);
            var error = Assert.Throws<StreamDataClientRemoteException>(() => command.ExecuteReader());
            Assert.Equal(2204, error.ErrorCode);
        }

        [Fact]
        public async Task A_streaming_dataset_takes_pushed_rows_and_streams_them_to_the_client()
        {
            // Streaming datasets keep their rows in the MemoryDB service; creating one is not licence-checked.
            var created = await _host.PostAsync("api/streamingdatasets", new
            {
                Name = "Live sales",
                Columns = new[] { new { Name = "region", DbColumnName = "c1", Type = "Text" }, new { Name = "amount", DbColumnName = "c2", Type = "Number" } },
                ResidenceTime = 3600000,
                PushDataToken = "abc123",
            });
            Assert.True((bool)created["success"], created.ToString());
            var id = (string)created["newDatasetId"];

            var rows = new { Columns = new[] { "region", "amount" }, Rows = new object[][] { new object[] { "North", 40 }, new object[] { "South", 50.5 } } };
            var wrongToken = await _host.Server.Client.PostAsync($"api/streamingdatasets/{id}/data?pushDataToken=nope",
                new StringContent(JToken.FromObject(rows).ToString(), Encoding.UTF8, "application/json"));
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, wrongToken.StatusCode);
            var pushed = await _host.PostAsync($"api/streamingdatasets/{id}/data?pushDataToken=abc123", rows);
            Assert.True((bool)pushed["success"], pushed.ToString());

            // The reporting worker's dataset client (081) reads the server's row stream (014 over 080).
            var (name, type, read) = _host.ReadDataset(id);
            Assert.Equal(("amount", typeof(double)), (name, type));
            Assert.Equal(new (object, object)[] { ("North", 40d), ("South", 50.5d) }, read);
        }

        [Fact]
        public async Task A_push_dataset_takes_pushed_rows_into_the_MonetDB_cluster_and_reads_them_back()
        {
            var created = await _host.PostAsync("api/pushdatasets", new
            {
                Name = "Pushed sales",
                Columns = new[] { new { Name = "region", DbColumnName = "c1", Type = "String" }, new { Name = "amount", DbColumnName = "c2", Type = "Number" } },
                PushDataToken = "push123",
            });
            Assert.True((bool)created["success"], created.ToString());
            var id = (string)created["newDatasetId"];

            var rows = new { Columns = new[] { "region", "amount" }, Rows = new object[][] { new object[] { "North", 40 }, new object[] { "South", 50.5 } } };
            var pushed = await _host.PostAsync($"api/pushdatasets/{id}/data?pushDataToken=push123", rows);
            Assert.True((bool)pushed["success"], pushed.ToString());

            // Read back through the server's row stream, which queries the cluster node over MonetDB's protocol.
            var (name, type, read) = _host.ReadDataset(id);
            Assert.Equal(("amount", typeof(double)), (name, type));
            Assert.Equal(new (object, object)[] { ("North", 40d), ("South", 50.5d) }, read);
        }

        [Fact]
        public async Task An_aged_dataset_cache_table_is_dropped_from_the_cluster_by_the_COT_cleanup_the_server_starts()
        {
            await using var connection = new NpgsqlConnection(_host.SalesConnection);
            await connection.OpenAsync();
            var exists = new NpgsqlCommand("select count(*) from information_schema.tables where table_schema = 'cyravex' and table_name = @key", connection);
            exists.Parameters.AddWithValue("key", _host.AgedCotKey);
            for (var i = 0; i < 150 && (long)await exists.ExecuteScalarAsync() > 0; i++)
            {
                await Task.Delay(200);
            }
            Assert.Equal(0L, (long)await exists.ExecuteScalarAsync());
        }

        [Fact]
        public async Task A_data_monitoring_rule_is_refused_by_the_licence_and_none_is_listed()
        {
            var added = await _host.PostAsync("api/data/monitorings", new
            {
                Name = "Big sales",
                DashboardId = "no-board",
                Query = new { DocumentId = "no-dataset", AggregateModels = "[{}]", Field = "amount" },
                Condition = new { Operator = ">", Threshold = "100" },
                Notifications = new[] { new { Channel = "Email", Content = "{field} is {value}", Contacts = new[] { new { Address = "boss@example.com" } } } },
                NotificationStrategy = new { Type = "Notification_On_Every_Trigger" },
                ExecutionPlan = new { Pattern = "0 0 3 * * ?", TimezoneId = "UTC" },
            });
            Assert.False((bool)added["success"]);
            Assert.Equal(540005, (int)added["errorCode"]);

            var listed = JObject.Parse(await _host.Admin.GetStringAsync("api/data/monitorings?orderby=name&limit=-1&offset=-1"));
            Assert.True((bool)listed["success"]);
            Assert.Empty((JArray)listed["result"]);
        }
    }
}
