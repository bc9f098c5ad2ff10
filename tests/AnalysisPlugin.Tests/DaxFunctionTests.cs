using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>DAX functions on a live model of a small star schema, each against SQL on the same tables.</summary>
    public partial class ServerModelTests
    {
        /// <summary>Each row a query gives, its values as text in column order.</summary>
        private async Task<List<string>> SqlTextRowsAsync(string sql)
        {
            var rows = new List<string>();
            await using var connection = new NpgsqlConnection(_host.SalesConnection);
            await connection.OpenAsync();
            await using var reader = await new NpgsqlCommand(sql, connection).ExecuteReaderAsync();
            while (await reader.ReadAsync()) rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Text(reader.GetValue(i)))));
            return rows.OrderBy(r => r).ToList();
        }

        private static string Text(object value) => value is System.DateTime date ? date.ToString("yyyy-MM-dd") : value is System.DBNull ? "" : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        private static List<string> Rows(JArray rows) =>
            rows.Select(r => string.Join("|", ((JObject)r).PropertyValues().Select(v => Text(((JValue)v).Value ?? System.DBNull.Value)))).OrderBy(r => r).ToList();

        [Fact]
        public async Task IF_DATEDIFF_DATEADD_and_UNION_on_a_live_model_answer_what_SQL_answers()
        {
            await ExecuteAsync("create table dax_region (region_id int primary key, country text); insert into dax_region values (1, 'France'), (2, 'Peru');" +
                "create table dax_product (product_id int primary key, category text, unit_price numeric(10,2)); insert into dax_product values (1, 'Tea', 12.5), (2, 'Kettle', 80), (3, 'Cup', null);" +
                "create table dax_sale (sale_id int primary key, product_id int references dax_product, sale_date date, ship_date date);" +
                "insert into dax_sale values (1, 1, '2024-01-31', '2024-02-02'), (2, 2, '2024-03-15', '2024-04-20'), (3, 3, '2023-12-30', '2024-01-01')");
            var (_, saved) = await _host.SaveModelAsync(0, "dax_region", "dax_product", "dax_sale");
            var modelId = (string)saved.SelectToken("result.newDocumentId");

            Assert.Equal(await SqlTextRowsAsync("select product_id, case when unit_price > 50 then 'dear' else 'cheap' end from dax_product"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE SELECTCOLUMNS('dax_product', \"i\", [product_id], \"p\", IF([unit_price] > 50, \"dear\", \"cheap\"))")));
            Assert.Equal(await SqlTextRowsAsync("select sale_id, date '2024-03-15' - sale_date, ship_date - sale_date, (sale_date + interval '1 month')::date from dax_sale"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE SELECTCOLUMNS('dax_sale', \"i\", [sale_id], \"a\", DATEDIFF([sale_date], DATE(2024,3,15), DAY), " +
                    "\"b\", DATEDIFF([sale_date], [ship_date], \"day\"), \"c\", DATEADD([sale_date], 1, MONTH))")));
            Assert.Equal(await SqlTextRowsAsync("select country from dax_region union all select category from dax_product"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE UNION(SELECTCOLUMNS('dax_region', \"c\", [country]), SELECTCOLUMNS('dax_product', \"c\", [category]))")));
        }

        [Fact]
        public async Task A_whole_table_answers_its_attributes_by_name_on_a_live_and_a_cache_mode_model()
        {
            await ExecuteAsync("create table whole_product (product_id int primary key, name text, unit_price numeric(10,2)); insert into whole_product values (1, 'Tea', 12.5), (2, 'Kettle', 80)");
            var expected = (await SqlTextRowsAsync("select product_id, name, unit_price::float8 from whole_product where unit_price > 50")).Select(r => "product_id|title|unit_price=" + r).ToList();
            foreach (var modelType in new[] { 0, 1 })
            {
                var created = await _host.PostAsync("api/analysis/autocreate", new
                {
                    DataSourceInfo = new { Id = "ds1", Type = 0, Provider = "Postgres", ConnectionString = _host.SalesConnection },
                    Options = new { LimitedTableNames = new[] { new { Schema = "public", Table = "whole_product" } } },
                    ModelType = modelType,
                });
                // The designer renames the attribute name to title.
                created.SelectToken("result.model.entities[0].attributes[?(@.name == 'name')]")["name"] = "title";
                var saved = await _host.PostAsync("api/analysis/save", new { DataSourceInfos = new[] { created.SelectToken("result.dataSource") }, Model = created.SelectToken("result.model"), DocumentTitle = "whole " + modelType, ModelType = modelType });
                if (modelType == 1) await _host.LoadIntoClusterAsync(created, saved);
                var rows = await _host.QueryAsync((string)saved.SelectToken("result.newDocumentId"), "EVALUATE FILTER('whole_product', [unit_price] > 50)");
                Assert.Equal(expected, rows.Select(r => string.Join("|", ((JObject)r).Properties().Select(p => p.Name)) + "=" + string.Join("|", ((JObject)r).PropertyValues().Select(v => Text(((JValue)v).Value)))).ToList());
            }
        }
    }
}
