using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A contains filter and DAX's date, math and week functions on a cache-mode model, answered by the MonetDB cluster.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task A_dashboard_pivot_with_a_contains_filter_on_a_cache_mode_model_gives_the_sums_SQL_gives()
        {
            var (created, saved) = await _host.SaveModelAsync(1, "sales");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            await _host.LoadIntoClusterAsync(created, saved);
            var expected = new List<(string, decimal)>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await using var reader = await new NpgsqlCommand("select region, sum(amount) from sales where upper(region) like '%OR%' group by 1 order by 1", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add((reader.GetString(0), reader.GetDecimal(1)));
            }

            var region = new { tableName = "sales", columnId = "region" };
            var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { new { id = "p1",
                dimensions = new[] { new { column = region } },
                values = new[] { new { aggregationType = "sum", column = new { tableName = "sales", columnId = "amount" } } },
                filters = new { type = "and", items = new[] { new { columns = new[] { region }, filterBy = new { type = 32, range = new { pattern = "or", caseSensitive = false } } } } } } } } });
            var answer = await _host.PostAsync($"api/pivot?datasetId={modelId}", pivot);
            var columns = (answer.SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).ToArray();
            Assert.True(columns != null, answer + string.Join("\n", _host.Server.Output.TakeLast(30)));
            Assert.Equal(expected, columns[0].Select((r, i) => ((string)r, (decimal)columns[2][i])).OrderBy(r => r));
        }

        [Fact]
        public async Task DAX_date_math_and_week_functions_on_a_cache_mode_model_give_what_SQL_gives()
        {
            await ExecuteAsync("create table fn_items (sold date, quantity int, price numeric(10,3)); insert into fn_items values " +
                "('2024-03-01', 3, 2.345), ('2024-02-11', 7, 10.951), ('2023-12-25', 10, -3.456)");
            var (created, saved) = await _host.SaveModelAsync(1, "fn_items");
            await _host.LoadIntoClusterAsync(created, saved);
            var expected = new List<string>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await using var reader = await new NpgsqlCommand("select concat_ws(' ', quantity, date '2024-03-15', round(price, 1)::float8, trunc(price, 1)::float8, quantity % 4, " +
                    "date '2024-03-15' - sold, extract(week from sold), (extract(doy from sold)::int - 1 + extract(dow from date_trunc('year', sold))::int) / 7 + 1, " +
                    "current_date, current_date) from fn_items order by quantity", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add(reader.GetString(0));
            }

            var rows = await _host.QueryAsync((string)saved.SelectToken("result.newDocumentId"), "EVALUATE SELECTCOLUMNS('fn_items', \"q\", [quantity], " +
                "\"date\", DATE(2024, 3, 15), \"round\", ROUND([price], 1), \"trunc\", TRUNC([price], 1), \"mod\", MOD([quantity], 4), " +
                "\"diff\", DATEDIFF([sold], DATE(2024, 3, 15), \"day\"), \"monday\", WEEKNUM([sold], 1), \"sunday\", WEEKNUM([sold], 0), \"today\", TODAY(), \"now\", NOW())");
            var day = (JToken d) => ((DateTime)d).ToString("yyyy-MM-dd");
            Assert.Equal(expected, rows.Select(r => string.Join(" ", (int)r["q"], day(r["date"]), (decimal)r["round"], (decimal)r["trunc"], (int)r["mod"],
                (int)r["diff"], (int)r["monday"], (int)r["sunday"], day(r["today"]), day(r["now"]))).OrderBy(r => int.Parse(r.Split(' ')[0])));
        }
    }
}
