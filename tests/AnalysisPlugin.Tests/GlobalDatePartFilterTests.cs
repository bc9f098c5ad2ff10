using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A dashboard's global filters on the quarter and on the hour of a date, on a live and a cache-mode model.</summary>
    public partial class ServerModelTests
    {
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public async Task Global_filters_on_the_quarter_and_the_hour_give_the_sums_SQL_gives(int modelType)
        {
            var p = "gdp" + modelType;
            await ExecuteAsync($"create table {p}_sales (kind text, sale_date timestamp, revenue numeric(10,2)); insert into {p}_sales values ('a', '2024-01-05 01:10', 100), " +
                "('a', '2024-04-10 22:30', 40.5), ('b', '2024-05-11 01:00', 30), ('b', '2024-07-01 13:00', 120), ('a', '2025-06-30 22:00', 25.25), ('b', '2025-02-14 09:00', 12)");
            var (created, saved) = await _host.SaveModelAsync(modelType, $"{p}_sales");
            if (modelType == 1) await _host.LoadIntoClusterAsync(created, saved);
            var byKind = new[] { Dim(Col($"{p}_sales", "kind")) };
            foreach (var (part, values) in new[] { ("Quarter", new[] { 2 }), ("Hour", new[] { 1, 22 }) })
                Assert.Equal(await SqlRowsAsync($"select kind, sum(revenue) from {p}_sales where extract({part} from sale_date) in ({string.Join(", ", values)}) group by 1"),
                    await PivotRowsAsync((string)saved.SelectToken("result.newDocumentId"), 1, SumPivot(p, byKind),
                        Tree("and", Leaf(Col($"{p}_sales", "sale_date", part), 10, new { items = values.Select(v => new { value = v }) }))));
        }
    }
}
