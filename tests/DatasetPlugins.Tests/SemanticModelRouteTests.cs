using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Streaming.Client;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace DatasetPlugins.Tests
{
    /// <summary>
    /// The semantic model editor's, cache-schedule and semantic query routes of the started
    /// server's dataset plug-in (084), on a star schema (region, product, sales_fact) of the
    /// test's own database, answers checked against SQL on it.
    /// </summary>
    public class SemanticModelRouteTests : IClassFixture<ServerWithSalesDb>
    {
        private readonly ServerWithSalesDb _host;

        public SemanticModelRouteTests(ServerWithSalesDb host) => _host = host;

        [Fact]
        public async Task The_scheduled_cache_refresh_of_a_document_passes_its_permission_check()
        {
            var (id, _) = await StarModelAsync();
            var answer = JObject.Parse((await SendAsync(HttpMethod.Post, $"api/datasetmanagement/refreshCotSchedule/{id}")).Item2);
            // The model is no dataset, so it has no cache to refresh.
            Assert.Equal(417003, (int?)answer["errorCode"]);
        }

        [Fact]
        public async Task An_entity_read_from_the_draft_is_written_back_unchanged()
        {
            var (id, entities) = await StarModelAsync();
            var fact = entities["Sales Fact"];
            var path = $"api/models/{id}/draft/entities/{fact["id"]}";
            var read = JObject.Parse((await SendAsync(HttpMethod.Get, path)).Item2);
            Assert.Equal(fact["defaultAggregateAttributes"].Select(a => (string)a["id"]), read["DefaultAggregateAttributes"].Select(a => (string)a));
            Assert.Equal(fact["identifyingAttributes"].Select(a => (string)a["id"]), read["IdentifyingAttributes"].Select(a => (string)a));

            Assert.Equal(HttpStatusCode.NoContent, (await SendAsync(HttpMethod.Put, path, read)).Item1);
            Assert.True(JToken.DeepEquals(read, JObject.Parse((await SendAsync(HttpMethod.Get, path)).Item2)));
        }

        [Fact]
        public async Task An_entity_source_schema_and_an_attributes_formats_are_labelled()
        {
            var (id, entities) = await StarModelAsync();
            var schema = JObject.Parse((await SendAsync(HttpMethod.Post, $"api/models/{id}/draft/entities/schema",
                new { Name = "Products", BindingType = "Table", Binding = "public_product" })).Item2);
            Assert.Equal(new[] { "Name", "Size", "Data Type", "Nullable" }, schema["HeadRow"]["HeadCells"].Select(c => (string)c));
            Assert.Equal(await QueryAsync("select column_name from information_schema.columns where table_name = 'product' order by ordinal_position"),
                schema["DataRows"].Select(r => (string)r["ValueCells"][0]));

            var fact = entities["Sales Fact"];
            var quantity = fact["attributes"].Single(a => (string)a["name"] == "Quantity");
            var formats = JObject.Parse((await SendAsync(HttpMethod.Get, $"api/models/{id}/draft/entities/{fact["id"]}/attributes/{quantity["id"]}/formats")).Item2);
            Assert.Equal(new[] { "g", "N", "'$'0.00", "0.00 '€'", "'£'0.00", "'¥'0.00", "P", "E" }, formats["AvailableFormats"].Select(f => (string)f["FormatString"]));
            Assert.Equal(new[] { "General", "Number" }, formats["AvailableFormats"].Take(2).Select(f => (string)f["DisplayString"]));
        }

        [Fact]
        public async Task Entities_are_deleted_with_or_after_their_relations()
        {
            var (id, entities) = await StarModelAsync();
            var product = entities["Product"];
            var entity = $"api/models/{id}/draft/entities/{product["id"]}";
            Assert.Equal(HttpStatusCode.NoContent, (await SendAsync(HttpMethod.Delete, $"{entity}/relations/{product["relations"][0]["id"]}")).Item1);
            Assert.Equal(HttpStatusCode.NoContent, (await SendAsync(HttpMethod.Delete, entity)).Item1);
            Assert.Equal(HttpStatusCode.NoContent, (await SendAsync(HttpMethod.Delete, $"api/models/{id}/draft/entities/{entities["Region"]["id"]}")).Item1);

            var draft = JObject.Parse(await _host.Admin.GetStringAsync($"api/semantic/{id}/draft"));
            Assert.Equal(new[] { "Sales Fact" }, draft["entities"].Select(e => (string)e["name"]));
        }

        [Fact]
        public async Task An_attribute_expression_preview_shows_its_values()
        {
            var (id, entities) = await StarModelAsync();
            var preview = JObject.Parse((await SendAsync(HttpMethod.Get,
                $"api/models/{id}/draft/entities/{entities["Sales Fact"]["id"]}/attributes/preview?expression=revenue/quantity")).Item2);
            Assert.Equal((await QueryAsync("select revenue / quantity from sales_fact")).Select(v => decimal.Parse(v, CultureInfo.InvariantCulture)).OrderBy(v => v),
                preview["DataRows"].Select(r => decimal.Parse((string)r["ValueCells"][0], CultureInfo.InvariantCulture)).OrderBy(v => v));
        }

        [Fact]
        public async Task A_count_attribute_is_streamed_with_its_counts_and_its_Count_aggregate()
        {
            var (id, _) = await StarModelAsync();
            using var connection = new SemanticDataConnection($"Host={_host.Server.Url};AccessToken={_host.Token};DataSourceId={id}");
            connection.Open();
            using var command = (SemanticDataCommand)connection.CreateCommand();
            command.CommandText = "select Category, [#product] from Product";
            Assert.Equal(AggregateFunction.Count, command.GetAggregateFunction("[#product]"));

            using var reader = command.ExecuteReader();
            var rows = new List<string>();
            while (reader.Read())
            {
                rows.Add(reader.GetString(0) + " " + Convert.ToString(reader.GetValue(1), CultureInfo.InvariantCulture));
            }
            Assert.Equal(await QueryAsync("select category || ' ' || count(*) from product group by category order by 1"), rows.OrderBy(r => r, StringComparer.Ordinal));
        }

        /// <summary>A semantic model over the star schema, with its entities by name.</summary>
        private async Task<(string, Dictionary<string, JToken>)> StarModelAsync()
        {
            await QueryAsync("create table if not exists region (region_id int primary key, name text);" +
                "create table if not exists product (product_id int primary key, category text, name text);" +
                "create table if not exists sales_fact (sale_id int primary key, region_id int references region, product_id int references product, quantity int, revenue numeric(10,2));" +
                "insert into region values (1, 'North'), (2, 'South') on conflict do nothing;" +
                "insert into product values (1, 'Toys', 'Ball'), (2, 'Toys', 'Kite'), (3, 'Food', 'Tea') on conflict do nothing;" +
                "insert into sales_fact values (1, 1, 1, 2, 10), (2, 2, 2, 4, 30), (3, 1, 3, 8, 12.5) on conflict do nothing");
            var model = await _host.PostAsync("api/semantic", new { Name = "Star " + Guid.NewGuid().ToString("N"), Provider = "Postgres", ConnectionString = _host.SalesConnection,
                Tables = new[] { "public.region", "public.product", "public.sales_fact" }, FindRelations = true });
            return ((string)model["id"], model["entities"].ToDictionary(e => (string)e["name"]));
        }

        /// <summary>The first column of the rows the SQL gives on the test's database, as text.</summary>
        private async Task<List<string>> QueryAsync(string sql)
        {
            await using var connection = new NpgsqlConnection(_host.SalesConnection);
            await connection.OpenAsync();
            await using var reader = await new NpgsqlCommand(sql, connection).ExecuteReaderAsync();
            var rows = new List<string>();
            while (await reader.ReadAsync())
            {
                rows.Add(Convert.ToString(reader.GetValue(0), CultureInfo.InvariantCulture));
            }
            return rows;
        }

        private async Task<(HttpStatusCode, string)> SendAsync(HttpMethod method, string path, object body = null)
        {
            using var request = new HttpRequestMessage(method, path);
            if (body != null) request.Content = new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json");
            using var response = await _host.Admin.SendAsync(request);
            return (response.StatusCode, await response.Content.ReadAsStringAsync());
        }
    }
}
