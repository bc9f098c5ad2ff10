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
    /// PostgreSQL database holding a sales table and a star schema (orders over stores and products).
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
                    "insert into sales values ('North', 10.5), ('South', 7), ('North', 4.5), ('West', 1.25);" +
                    "create table stores (id int primary key, region text); create table products (id int primary key, category text);" +
                    "create table orders (store_id int references stores, product_id int references products, amount numeric(10,2));" +
                    "insert into stores values (1, 'North'), (2, 'South'), (3, 'North'); insert into products values (1, 'Tea'), (2, 'Cake');" +
                    "insert into orders values (1, 1, 3), (1, 2, 4.5), (2, 1, 2.25), (3, 1, 1), (3, 2, 10), (2, 2, 0.5), (1, 1, 6)", connection).ExecuteNonQueryAsync();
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

        /// <summary>A model auto-mapped from the tables and saved as the designer saves it; the created model and its document id.</summary>
        public async Task<(JObject Created, string Id)> SaveModelAsync(params string[] tables)
        {
            var created = await PostAsync("api/analysis/autocreate", new
            {
                DataSourceInfo = new { Id = "ds1", Type = 0, Provider = "Postgres", ConnectionString = SalesConnection },
                Options = new { LimitedTableNames = tables.Select(table => new { Schema = "public", Table = table }), ConvertForeignKeysToRelations = true },
                ModelType = 0,
            });
            Assert.True((bool)created["succeeded"], created.ToString());
            var saved = await PostAsync("api/analysis/save", new
            {
                DataSourceInfos = new[] { created.SelectToken("result.dataSource") },
                Model = created.SelectToken("result.model"),
                DocumentTitle = string.Join(" ", tables),
                ModelType = 0,
            });
            Assert.True((bool)saved["succeeded"], saved.ToString());
            return (created, (string)saved.SelectToken("result.newDocumentId"));
        }

        /// <summary>The rows a DAX query answers through the server's data-model query endpoint.</summary>
        public async Task<JArray> QueryAsync(string modelId, string query)
        {
            var response = await Admin.PostAsync($"api/v1/datamodel/{modelId}/query",
                new StringContent(JsonConvert.SerializeObject(new { query, queryType = "WAX", format = "Json" }), Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, text + string.Join("\n", Server.Output.TakeLast(30)));
            return JArray.Parse(text);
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
            var (created, modelId) = await _host.SaveModelAsync("sales");
            var entity = (JObject)Assert.Single((JArray)created.SelectToken("result.model.entities"));

            // A DAX query through the server's data-model query endpoint, answered by the model in
            // direct mode from the table.
            var entityName = (string)entity["name"];
            var attributes = entity["attributes"].Select(a => (string)a["name"]).ToArray();
            Assert.Equal(new[] { "amount", "region" }, attributes.OrderBy(a => a));
            var query = $"EVALUATE SUMMARIZECOLUMNS('{entityName}'[region], \"total\", SUM('{entityName}'[amount])) ORDER BY '{entityName}'[region]";
            var rows = (await _host.QueryAsync(modelId, query)).Select(r => ((JObject)r).Properties().Select(p => p.Value).ToArray()).Select(v => ((string)v[0], (decimal)v[1]));
            Assert.Equal(new[] { ("North", 15m), ("South", 7m), ("West", 1.25m) }, rows);
        }

        [Fact]
        public async Task A_dashboard_pivot_and_a_DAX_measure_over_a_star_schema_give_the_sums_SQL_gives()
        {
            var (_, modelId) = await _host.SaveModelAsync("orders", "stores", "products");
            var expected = new List<(string, string, decimal)>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await using var reader = await new NpgsqlCommand("select s.region, p.category, sum(o.amount) from orders o join stores s on s.id = o.store_id " +
                    "join products p on p.id = o.product_id group by 1, 2 order by 1, 2", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add((reader.GetString(0), reader.GetString(1), reader.GetDecimal(2)));
            }

            // A dashboard's pivot (rows: region, columns: category, value: the sum of amount), through
            // the dashboards' route into the model; 061 writes it as SELECTCOLUMNS over SUMMARIZE with CALCULATE.
            var column = (string table, string id) => new { column = new { tableName = table, columnId = id } };
            var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { new { id = "p1",
                dimensions = new[] { column("stores", "region"), column("products", "category") },
                values = new[] { new { aggregationType = "sum", column = column("orders", "amount").column } } } } } });
            var answer = await _host.PostAsync($"api/pivot?datasetId={modelId}", pivot);
            var columns = (answer.SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).ToArray();
            Assert.True(columns != null, answer.ToString());
            // Columns: region, its order, category, its order, the sum.
            Assert.Equal(expected, columns[0].Select((region, i) => ((string)region, (string)columns[2][i], (decimal)columns[4][i])).OrderBy(r => r));

            var dax = await _host.QueryAsync(modelId, "EVALUATE SELECTCOLUMNS(SUMMARIZE('orders', 'stores'[region], 'products'[category], " +
                "\"sum\", CALCULATE(SUM('orders'[amount]))), \"region\", [region], \"category\", [category], \"sum\", [sum])");
            Assert.Equal(expected, dax.Select(r => ((string)r["region"], (string)r["category"], (decimal)r["sum"])).OrderBy(r => r));
        }
    }
}
