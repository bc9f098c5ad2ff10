using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MonetDbCluster.Tests;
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
    /// PostgreSQL database holding a sales table and a star schema (orders over stores and products),
    /// and the MonetDB cluster stand-ins (a seed and one node over that database) for cache-mode models.
    /// </summary>
    public sealed class ServerWithSales : IAsyncLifetime
    {
        public string SalesDatabase { get; } = "analysis_sales_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public string SalesConnection => ServerProcess.Connection(SalesDatabase);
        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }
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
                await new NpgsqlCommand("create table sales (region text, amount numeric(10,2), in_stock boolean);" +
                    "insert into sales values ('North', 10.5, true), ('South', 7, false), ('North', 4.5, null), ('West', 1.25, true);" +
                    "create table stores (id int primary key, region text); create table products (id int primary key, category text);" +
                    "create table orders (store_id int references stores, product_id int references products, amount numeric(10,2));" +
                    "insert into stores values (1, 'North'), (2, 'South'), (3, 'North'); insert into products values (1, 'Tea'), (2, 'Cake');" +
                    "insert into orders values (1, 1, 3), (1, 2, 4.5), (2, 1, 2.25), (3, 1, 1), (3, 2, 10), (2, 2, 0.5), (1, 1, 6)", connection).ExecuteNonQueryAsync();
            }
            _cluster = new ClusterStandIns(SalesConnection, ServerProcess.FreePort(), ServerProcess.FreePort());
            Server = await ServerProcess.StartAsync(new Dictionary<string, string> { ["MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0"] = _cluster.Seed });
            Admin = await Server.AdminClientAsync();
        }

        public async Task<JObject> PostAsync(string url, object body)
        {
            var response = await Admin.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{url}: {(int)response.StatusCode} {text}\n{string.Join("\n", Server.Output.TakeLast(30))}");
            return JObject.Parse(text);
        }

        /// <summary>A model auto-mapped from the tables and saved as the designer saves it, with the save's answer.</summary>
        public async Task<(JObject Created, JObject Saved)> SaveModelAsync(int modelType, params string[] tables)
        {
            var created = await PostAsync("api/analysis/autocreate", new
            {
                DataSourceInfo = new { Id = "ds1", Type = 0, Provider = "Postgres", ConnectionString = SalesConnection },
                Options = new { LimitedTableNames = tables.Select(table => new { Schema = "public", Table = table }), ConvertForeignKeysToRelations = true },
                ModelType = modelType,
            });
            Assert.True((bool)created["succeeded"], created.ToString());
            var saved = await PostAsync("api/analysis/save", new
            {
                DataSourceInfos = new[] { created.SelectToken("result.dataSource") },
                Model = created.SelectToken("result.model"),
                DocumentTitle = string.Join(" ", tables) + " " + modelType,
                ModelType = modelType,
            });
            Assert.True((bool)saved["succeeded"], saved.ToString());
            return (created, saved);
        }

        /// <summary>A cache-mode model's entities loaded into the cluster as the designer loads them after the save.</summary>
        public async Task LoadIntoClusterAsync(JObject created, JObject saved)
        {
            // The designer loads the entities' rows into the cluster under the lock the save took.
            var load = await PostAsync("api/analysis/cachemode/getdata", new
            {
                DocumentId = (string)saved.SelectToken("result.newDocumentId"),
                LockNo = (string)saved.SelectToken("result.lockNo"),
                DataSourceInfo = created.SelectToken("result.dataSource"),
                Entities = created.SelectToken("result.model.entities"),
            });
            Assert.True((bool)load["succeeded"], load.ToString());
            var state = await PollCompletedAsync($"api/analysis/cachemode/getdata/query/{load.SelectToken("result.queryId")}");
            var loaded = Assert.Single((JArray)state.SelectToken("result.entityProcesses"));
            Assert.True((bool)loaded["succeeded"], state + string.Join("\n", Server.Output.TakeLast(30)));
        }

        /// <summary>A cache-mode load's or reload's state, polled as the designer does until the answer says it is completed.</summary>
        public async Task<JObject> PollCompletedAsync(string url)
        {
            JObject state = null;
            for (var i = 0; i < 300 && (bool?)state?.SelectToken("result.completed") != true && (bool?)state?["succeeded"] != false; i++)
            {
                await Task.Delay(200);
                state = JObject.Parse(await Admin.GetStringAsync(url));
            }
            Assert.True((bool?)state.SelectToken("result.completed"), state + string.Join("\n", Server.Output.TakeLast(30)));
            return state;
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
            if (_cluster != null) await _cluster.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {SalesDatabase} with (force)", admin).ExecuteNonQueryAsync();
        }
    }

    // The classes over this fixture run one after another: each server's cluster client clears the
    // data files of the machine's temp folder when it starts loading, those of a load running beside it too.
    [Collection(nameof(ServerWithSales))]
    public partial class ServerModelTests : IClassFixture<ServerWithSales>
    {
        private readonly ServerWithSales _host;

        public ServerModelTests(ServerWithSales host) => _host = host;

        /// <summary>
        /// Total amount by region, by a DAX query through the server's data-model query endpoint.
        /// </summary>
        private async Task<(string, decimal)[]> QueryTotalsAsync(string modelId, JObject entity)
        {
            var entityName = (string)entity["name"];
            var query = $"EVALUATE SUMMARIZECOLUMNS('{entityName}'[region], \"total\", SUM('{entityName}'[amount])) ORDER BY '{entityName}'[region]";
            return (await _host.QueryAsync(modelId, query)).Select(r => ((JObject)r).Properties().Select(p => p.Value).ToArray()).Select(v => ((string)v[0], (decimal)v[1])).ToArray();
        }

        [Fact]
        public async Task A_model_made_over_a_PostgreSQL_table_answers_a_direct_mode_query_through_the_server()
        {
            // A data source document, through the dataset plug-in's route: the licence (the stand-in
            // licence server refuses) allows no data source documents.
            var dataSource = await _host.PostAsync("api/datasources", new { Name = "Sales db", Provider = "Postgres", ConnectionString = _host.SalesConnection });
            Assert.Equal(100011, (int)dataSource.SelectToken("errors[0].code"));

            // So the model holds its data source (the designer's database connection).
            var (created, saved) = await _host.SaveModelAsync(0, "sales");
            var entity = (JObject)Assert.Single((JArray)created.SelectToken("result.model.entities"));
            Assert.Equal(new[] { "amount", "in_stock", "region" }, entity["attributes"].Select(a => (string)a["name"]).OrderBy(a => a));

            // Answered by the model in direct mode from the table.
            var rows = await QueryTotalsAsync((string)saved.SelectToken("result.newDocumentId"), entity);
            Assert.Equal(new[] { ("North", 15m), ("South", 7m), ("West", 1.25m) }, rows);
        }

        [Fact]
        public async Task A_dashboard_pivot_and_a_DAX_measure_over_a_star_schema_give_the_sums_SQL_gives()
        {
            var (_, saved) = await _host.SaveModelAsync(0, "orders", "stores", "products");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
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

        [Fact]
        public async Task A_model_saved_in_cache_mode_loads_its_table_into_the_MonetDB_cluster_and_answers_a_query_from_there()
        {
            var (created, saved) = await _host.SaveModelAsync(1, "sales");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            var entity = (JObject)Assert.Single((JArray)created.SelectToken("result.model.entities"));

            await _host.LoadIntoClusterAsync(created, saved);

            // The designer reloads the model's entities under the same lock and polls the reload until it is completed.
            var reload = await _host.PostAsync("api/analysis/cachemode/reload", new
            {
                DocumentId = modelId,
                LockNo = (string)saved.SelectToken("result.lockNo"),
                DataSourceInfos = new[] { created.SelectToken("result.dataSource") },
                // autocreate's entities as they are: each names its data source.
                Entities = created.SelectToken("result.model.entities"),
            });
            Assert.True((bool)reload["succeeded"], reload.ToString());
            var reloaded = await _host.PollCompletedAsync($"api/analysis/cachemode/reload/query/{reload.SelectToken("result.queryId")}");
            Assert.True((bool)Assert.Single((JArray)reloaded.SelectToken("result.entityProcesses"))["succeeded"], reloaded.ToString());

            // The model queried in cache mode gives the totals SQL gives on the source table.
            var expected = new List<(string, decimal)>();
            long count;
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                count = (long)await new NpgsqlCommand("select count(*) from sales", connection).ExecuteScalarAsync();
                await using var reader = await new NpgsqlCommand("select region, sum(amount) from sales group by region order by region", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add((reader.GetString(0), reader.GetDecimal(1)));
            }
            Assert.Equal(expected, await QueryTotalsAsync(modelId, entity));

            // The designer's list of the cached entities: the loaded entity with the source table's row count.
            var infos = JObject.Parse(await _host.Admin.GetStringAsync($"api/analysis/cachemode/{modelId}/entities"));
            var info = Assert.Single((JArray)infos.SelectToken("result.infos") ?? new JArray(), i => (string)i["entityId"] == (string)entity["id"]);
            Assert.Equal(((string)entity["name"], count, true), ((string)info["entityName"], (long)info["rowCount"], (DateTime?)info["lastUpdate"] != null));
            var used = JObject.Parse(await _host.Admin.GetStringAsync($"api/analysis/cachemode/getUsedEntities/{modelId}"));
            Assert.Equal((string)entity["id"], (string)used.SelectToken("result.usedEntities[0].id"));

            // By the boolean column too, its nil read as null.
            var byStock = await _host.QueryAsync(modelId, "EVALUATE SUMMARIZECOLUMNS('sales'[in_stock], \"total\", SUM('sales'[amount]))");
            Assert.Equal(new (bool?, decimal)[] { (null, 4.5m), (false, 7m), (true, 11.75m) }, byStock.Select(r => ((JObject)r).PropertyValues().ToArray()).Select(v => ((bool?)v[0], (decimal)v[1])).OrderBy(r => r));
        }

        /// <summary>The cached tables and columns of a model's schema on the cluster node.</summary>
        private async Task<List<string>> CachedColumnsAsync(string modelId)
        {
            await using var connection = new NpgsqlConnection(_host.SalesConnection);
            await connection.OpenAsync();
            var command = new NpgsqlCommand("select table_name || '.' || column_name from information_schema.columns where table_schema = @schema order by 1", connection);
            command.Parameters.AddWithValue("schema", "N" + modelId);
            var columns = new List<string>();
            await using var reader = await command.ExecuteReaderAsync();
            while (await reader.ReadAsync()) columns.Add(reader.GetString(0));
            return columns;
        }

        [Fact]
        public async Task Closing_a_cache_mode_model_drops_the_cached_tables_and_columns_its_model_no_longer_has_and_keeps_the_rest()
        {
            var (created, saved) = await _host.SaveModelAsync(1, "sales");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            await _host.LoadIntoClusterAsync(created, saved);
            var cached = await CachedColumnsAsync(modelId);
            var entityId = (string)created.SelectToken("result.model.entities[0].id");
            Assert.Contains($"{entityId}.{created.SelectToken("result.model.entities[0].attributes[0].id")}", cached);

            // An entity and an attribute of the model's earlier design, still in its cache.
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await new NpgsqlCommand($"create table \"N{modelId}\".dropped_entity (a int); alter table \"N{modelId}\".\"{entityId}\" add column dropped_attribute int", connection).ExecuteNonQueryAsync();
            }

            // The designer closes the model: its lock is released and the cache compared with the saved model.
            var closed = await _host.PostAsync("api/analysis/cachemode/close", new { ModelDocId = modelId, LockNo = (string)saved.SelectToken("result.lockNo") });
            Assert.True((bool)closed.SelectToken("result.releaseLock"), closed.ToString());
            var left = await CachedColumnsAsync(modelId);
            for (var i = 0; i < 100 && !left.SequenceEqual(cached); i++)
            {
                await Task.Delay(200);
                left = await CachedColumnsAsync(modelId);
            }
            Assert.Equal(cached, left);
        }
    }
}
