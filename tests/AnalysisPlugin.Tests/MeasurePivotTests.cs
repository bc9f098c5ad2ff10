using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A measure saved with a model, used by a dashboard's pivot as its value.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task A_measure_saved_with_the_model_gives_as_a_dashboard_pivot_value_the_sums_SQL_gives()
        {
            var (created, saved) = await _host.SaveModelAsync(0, "orders", "stores", "products");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            var orders = created.SelectToken("result.model.entities").Single(e => (string)e["name"] == "orders");
            var updated = await _host.PostAsync("api/analysis/update", new
            {
                DocumentId = modelId,
                DataSourceInfos = new[] { created.SelectToken("result.dataSource") },
                Model = created.SelectToken("result.model"),
                ModelType = 0,
                CalculatedExpressions = new[] { new { EntityId = (string)orders["id"], Name = "Total", DataType = 2, Expression = "SUM('orders'[amount])", Type = 0 } },
            });
            Assert.True((bool)updated["succeeded"], updated.ToString());
            var expected = new List<(string, decimal)>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await using var reader = await new NpgsqlCommand("select s.region, sum(o.amount) from orders o join stores s on s.id = o.store_id group by 1 order by 1", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add((reader.GetString(0), reader.GetDecimal(1)));
            }

            // The dashboards client names the measure as a custom attribute of its entity, with its definition.
            var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0],
                pivots = new[] { new { id = "pm", dimensions = new[] { new { column = new { tableName = "stores", columnId = "region" } } },
                    values = new[] { new { aggregationType = "sum", column = new { tableName = "orders", columnId = "Total", isCustomAttribute = true } } } } },
                customAttributes = new[] { new { type = "measure", tableName = "orders", columnId = "Total", definition = "SUM('orders'[amount])" } } } });
            var answer = await _host.PostAsync($"api/pivot?datasetId={modelId}", pivot);
            var columns = (answer.SelectToken("pivot.pm") as JArray)?.Select(c => c.ToArray()).ToArray();
            Assert.True(columns != null, answer.ToString());
            // Columns: region, its order, the measure.
            Assert.Equal(expected, columns[0].Select((region, i) => ((string)region, (decimal)columns[2][i])).OrderBy(r => r));
        }
    }
}
