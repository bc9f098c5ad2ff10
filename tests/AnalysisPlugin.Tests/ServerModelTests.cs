using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Server.Tests;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>
    /// The server (096) started from its output folder with the dataset plug-in (084) in
    /// Plugins/Dataset and the analysis plug-in (063) in Plugins/AnalysisModel, beside a local
    /// PostgreSQL database holding a sales table.
    /// </summary>
    public sealed class ServerWithSales : IAsyncLifetime
    {
        public string SalesDatabase { get; } = "analysis_sales_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public string SalesConnection => ServerProcess.Connection(SalesDatabase);
        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }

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
                await new NpgsqlCommand("create table sales (region text, amount numeric(10,2));" +
                    "insert into sales values ('North', 10.5), ('South', 7), ('North', 4.5), ('West', 1.25)", connection).ExecuteNonQueryAsync();
            }
            Server = await ServerProcess.StartAsync();
            Admin = await Server.AdminClientAsync();
        }

        public async Task<JObject> PostAsync(string url, object body)
        {
            var response = await Admin.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{url}: {(int)response.StatusCode} {text}\n{string.Join("\n", Server.Output.TakeLast(30))}");
            return JObject.Parse(text);
        }

        public async Task DisposeAsync()
        {
            Admin?.Dispose();
            if (Server != null) await Server.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {SalesDatabase} with (force)", admin).ExecuteNonQueryAsync();
        }
    }

    public class ServerModelTests : IClassFixture<ServerWithSales>
    {
        private readonly ServerWithSales _host;

        public ServerModelTests(ServerWithSales host) => _host = host;

        [Fact]
        public async Task A_model_made_over_a_PostgreSQL_table_answers_a_direct_mode_query_through_the_server()
        {
            // A data source document, through the dataset plug-in's route: the licence (the stand-in
            // licence server refuses) allows no data source documents.
            var dataSource = await _host.PostAsync("api/datasources", new { Name = "Sales db", Provider = "Postgres", ConnectionString = _host.SalesConnection });
            Assert.Equal(100011, (int)dataSource.SelectToken("errors[0].code"));

            // So the model holds its data source (the designer's database connection), auto-mapped
            // from the table and saved as the designer saves it.
            var created = await _host.PostAsync("api/analysis/autocreate", new
            {
                DataSourceInfo = new { Id = "ds1", Type = 0, Provider = "Postgres", ConnectionString = _host.SalesConnection },
                Options = new { LimitedTableNames = new[] { new { Schema = "public", Table = "sales" } } },
                ModelType = 0,
            });
            Assert.True((bool)created["succeeded"], created.ToString());
            var entity = (JObject)Assert.Single((JArray)created.SelectToken("result.model.entities"));
            var saved = await _host.PostAsync("api/analysis/save", new
            {
                DataSourceInfos = new[] { created.SelectToken("result.dataSource") },
                Model = created.SelectToken("result.model"),
                DocumentTitle = "Sales model",
                ModelType = 0,
            });
            Assert.True((bool)saved["succeeded"], saved.ToString());
            var modelId = (string)saved.SelectToken("result.newDocumentId");

            // A DAX query through the server's data-model query endpoint, answered by the model in
            // direct mode from the table.
            var entityName = (string)entity["name"];
            var attributes = entity["attributes"].Select(a => (string)a["name"]).ToArray();
            Assert.Equal(new[] { "amount", "region" }, attributes.OrderBy(a => a));
            var query = $"EVALUATE SUMMARIZECOLUMNS('{entityName}'[region], \"total\", SUM('{entityName}'[amount])) ORDER BY '{entityName}'[region]";
            var response = await _host.Admin.PostAsync($"api/v1/datamodel/{modelId}/query",
                new StringContent(JsonConvert.SerializeObject(new { query, queryType = "WAX", format = "Json" }), Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, text + string.Join("\n", _host.Server.Output.TakeLast(30)));
            var rows = JArray.Parse(text).Select(r => ((JObject)r).Properties().Select(p => p.Value).ToArray()).Select(v => ((string)v[0], (decimal)v[1]));
            Assert.Equal(new[] { ("North", 15m), ("South", 7m), ("West", 1.25m) }, rows);
        }
    }
}
