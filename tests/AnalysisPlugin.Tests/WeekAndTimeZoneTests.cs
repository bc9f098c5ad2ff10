using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>Dashboard pivots by the week (Monday and Sunday weeks) and by a date part shifted by a time-zone offset, on a live and a cache-mode model.</summary>
    public partial class ServerModelTests
    {
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public async Task A_dashboard_pivot_by_week_and_by_a_time_zone_shifted_day_gives_the_sums_SQL_gives(int modelType)
        {
            var table = "week_visits_" + modelType;
            await ExecuteAsync($"create table {table} (visited timestamp, amount numeric(10,2)); insert into {table} values " +
                "('2024-01-01 00:30', 1), ('2024-01-06 23:00', 2), ('2024-01-07 01:00', 4), ('2024-02-29 22:30', 8), " +
                "('2024-03-03 12:00', 16), ('2024-06-15 23:30', 32), ('2024-06-16 02:00', 64), ('2025-01-05 21:30', 128)");
            var (created, saved) = await _host.SaveModelAsync(modelType, table);
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            if (modelType == 1) await _host.LoadIntoClusterAsync(created, saved);

            async Task<List<(int, decimal)>> Sql(string part)
            {
                var rows = new List<(int, decimal)>();
                await using var connection = new NpgsqlConnection(_host.SalesConnection);
                await connection.OpenAsync();
                await using var reader = await new NpgsqlCommand($"select {part}, sum(amount) from {table} group by 1 order by 1, 2", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) rows.Add((reader.GetInt32(0), reader.GetDecimal(1)));
                return rows;
            }
            async Task<List<(int, decimal)>> Pivot(string subColumnType, int timezoneOffset, string language)
            {
                var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { new { id = "p1",
                    dimensions = new[] { new { column = new { tableName = table, columnId = "visited", subColumnType, timezoneOffset } } },
                    values = new[] { new { aggregationType = "sum", column = new { tableName = table, columnId = "amount", subColumnType = "None", timezoneOffset = 0 } } } } } } });
                var request = new HttpRequestMessage(HttpMethod.Post, $"api/pivot?datasetId={modelId}") { Content = new StringContent(JsonConvert.SerializeObject(pivot), Encoding.UTF8, "application/json") };
                if (language != null) request.Headers.Add("Accept-Language", language);
                var text = await (await _host.Admin.SendAsync(request)).Content.ReadAsStringAsync();
                var columns = (JObject.Parse(text).SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).ToArray();
                Assert.True(columns != null, text + string.Join("\n", _host.Server.Output.TakeLast(30)));
                return columns[0].Select((part, i) => ((int)part, (decimal)columns[2][i])).OrderBy(r => r).ToList();
            }

            // Monday weeks by default, Sunday weeks (week 1 holds 1 January) for en-US.
            Assert.Equal(await Sql("extract(week from visited)::int"), await Pivot("Week", 0, null));
            Assert.Equal(await Sql("(extract(doy from visited)::int - 1 + extract(dow from date_trunc('year', visited))::int) / 7 + 1"), await Pivot("Week", 0, "en-US"));
            // A time-zone offset of -3 hours: the day of visited + 3 hours.
            Assert.Equal(await Sql("extract(day from visited + interval '3 hours')::int"), await Pivot("Day", -3, null));
        }
    }
}
