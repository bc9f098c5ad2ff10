using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace DatasetPlugins.Tests
{
    public partial class ServerDatasetTests
    {
        [Fact]
        public async Task A_dashboard_pivot_by_Sunday_weeks_on_a_streaming_dataset_gives_the_sums_SQL_gives()
        {
            var created = await _host.PostAsync("api/streamingdatasets", new
            {
                Name = "Visits",
                Columns = new[] { new { Name = "visited", DbColumnName = "c1", Type = "DateTime" }, new { Name = "amount", DbColumnName = "c2", Type = "Number" } },
                ResidenceTime = 3600000,
                PushDataToken = "week123",
            });
            var id = (string)created["newDatasetId"];
            var rows = new[] { ("2024-01-01 00:30", 1), ("2024-01-06 23:00", 2), ("2024-01-07 01:00", 4), ("2024-02-29 22:30", 8),
                ("2024-03-03 12:00", 16), ("2024-06-15 23:30", 32), ("2024-06-16 02:00", 64), ("2025-01-05 21:30", 128) };
            var pushed = await _host.PostAsync($"api/streamingdatasets/{id}/data?pushDataToken=week123",
                new { Columns = new[] { "visited", "amount" }, Rows = rows.Select(r => new object[] { r.Item1, r.Item2 }) });
            Assert.True((bool)pushed["success"], pushed.ToString());

            // Sunday weeks, week 1 holding 1 January, by SQL on the same rows.
            var expected = new System.Collections.Generic.List<(int, decimal)>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                var values = string.Join(", ", rows.Select(r => $"(timestamp '{r.Item1}', {r.Item2})"));
                await using var reader = await new NpgsqlCommand("select (extract(doy from v)::int - 1 + extract(dow from date_trunc('year', v))::int) / 7 + 1, sum(a) " +
                    $"from (values {values}) t(v, a) group by 1 order by 1", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add((reader.GetInt32(0), reader.GetDecimal(1)));
            }

            var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { new { id = "p1",
                dimensions = new[] { new { column = new { tableName = "Visits", columnId = "visited", subColumnType = "Week" } } },
                values = new[] { new { aggregationType = "sum", column = new { tableName = "Visits", columnId = "amount" } } } } } } });
            var request = new HttpRequestMessage(HttpMethod.Post, $"api/pivot?datasetId={id}") { Content = new StringContent(JsonConvert.SerializeObject(pivot), Encoding.UTF8, "application/json") };
            request.Headers.Add("Accept-Language", "en-US");
            var text = await (await _host.Admin.SendAsync(request)).Content.ReadAsStringAsync();
            var columns = (JObject.Parse(text).SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).ToArray();
            Assert.True(columns != null, text + string.Join("\n", _host.Server.Output.TakeLast(30)));
            Assert.Equal(expected, columns[0].Select((week, i) => ((int)week, (decimal)columns[2][i])).OrderBy(r => r));
        }
    }
}
