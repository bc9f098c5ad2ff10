using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A dashboard pivot by a date part on a cache-mode model, answered from the MonetDB cluster.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task A_dashboard_pivot_by_year_on_a_cache_mode_model_gives_the_sums_SQL_gives()
        {
            await ExecuteAsync("create table datepart_visits (visited timestamp, amount numeric(10,2)); insert into datepart_visits values " +
                "('2023-03-04 10:00', 2), ('2023-11-30 23:59', 3.5), ('2024-01-01 00:00', 1.25), ('2025-07-15 12:30', 4)");
            var (created, saved) = await _host.SaveModelAsync(1, "datepart_visits");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            await _host.LoadIntoClusterAsync(created, saved);
            var expected = new List<(int, decimal)>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await using var reader = await new NpgsqlCommand("select extract(year from visited)::int, sum(amount) from datepart_visits group by 1 order by 1", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add((reader.GetInt32(0), reader.GetDecimal(1)));
            }

            // Rows: the year of visited; value: the sum of amount. Columns: the year, its order, the sum.
            var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { new { id = "p1",
                dimensions = new[] { new { column = new { tableName = "datepart_visits", columnId = "visited", subColumnType = "Year" } } },
                values = new[] { new { aggregationType = "sum", column = new { tableName = "datepart_visits", columnId = "amount" } } } } } } });
            var answer = await _host.PostAsync($"api/pivot?datasetId={modelId}", pivot);
            var columns = (answer.SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).ToArray();
            Assert.True(columns != null, answer + string.Join("\n", _host.Server.Output.TakeLast(30)));
            Assert.Equal(expected, columns[0].Select((year, i) => ((int)year, (decimal)columns[2][i])).OrderBy(r => r));
        }
    }
}
