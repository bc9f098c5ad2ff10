using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A pivot filter "not in", which 061 writes with an "or column = blank" branch (a BLANK literal).</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task A_pivot_filter_not_in_gives_the_sums_SQL_gives()
        {
            var (_, saved) = await _host.SaveModelAsync(0, "orders", "stores", "products");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            var expected = new List<(string, decimal)>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await using var reader = await new NpgsqlCommand("select s.region, sum(o.amount) from orders o join stores s on s.id = o.store_id " +
                    "join products p on p.id = o.product_id where p.category is null or p.category not in ('Tea') group by 1 order by 1", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add((reader.GetString(0), reader.GetDecimal(1)));
            }

            var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { new { id = "p1",
                dimensions = new[] { new { column = new { tableName = "stores", columnId = "region" } } },
                values = new[] { new { aggregationType = "sum", column = new { tableName = "orders", columnId = "amount" } } },
                filters = new { type = "and", items = new[] { new { columns = new[] { new { tableName = "products", columnId = "category" } },
                    filterBy = new { type = 10, exclude = true, range = new { items = new[] { new { value = "Tea" } } } } } } } } } } });
            var answer = await _host.PostAsync($"api/pivot?datasetId={modelId}", pivot);
            var columns = (answer.SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).ToArray();
            Assert.True(columns != null, answer.ToString());
            Assert.Equal(expected, columns[0].Select((region, i) => ((string)region, (decimal)columns[2][i])).OrderBy(r => r));
        }
    }
}
