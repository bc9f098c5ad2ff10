using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>The JSON-to-DAX engine (061): calculated filters by exact values and by one bound, and a pivot of only a calculated value.</summary>
    public partial class ServerModelTests
    {
        private const string ByRegionName = "with m as (select r.name, sum(revenue) s from cv_sales f join cv_region r on r.id = f.region_id group by 1) ";

        [Fact]
        public async Task A_calculated_filter_on_exact_rank_values_keeps_the_regions_SQL_keeps()
        {
            await AssertCalcPivotAsync(new[] { Region }, new object[0], ByRegionName + "select name, s from (select *, rank() over (order by s desc) k from m) x where k in (1, 3)",
                calcFilters: new[] { new { type = "rank", value = Revenue, divideBy = new { type = "partition", columns = new object[0] },
                    filterBy = new { type = 10, range = new { items = new[] { new { value = 1 }, new { value = 3 } } } }, options = new { order = "descending", treatDuplicateAs = "Competition" } } });
        }

        [Fact]
        public async Task A_calculated_range_filter_with_only_an_upper_or_only_a_lower_bound_keeps_the_regions_SQL_keeps()
        {
            object Filter(object range) => new { type = "identity", value = Revenue, divideBy = new { type = "partition", columns = new object[0] }, filterBy = new { type = 20, range } };
            await AssertCalcPivotAsync(new[] { Region }, new object[0], ByRegionName + "select name, s from m where s <= 75",
                calcFilters: new[] { Filter(new { max = 75, maxIncluded = true }) });
            await AssertCalcPivotAsync(new[] { Region }, new object[0], ByRegionName + "select name, s from m where s >= 60",
                calcFilters: new[] { Filter(new { min = 60, minIncluded = true }) });
        }

        [Fact]
        public async Task A_pivot_of_only_a_calculated_value_leaves_out_the_rows_where_it_is_blank()
        {
            var offset = Calc("dateTimeOffset", "partition", new object[0], new { offset = -1, subdate = Year, method = "value" });
            foreach (var modelId in new[] { await CalcModelAsync(0), await CalcModelAsync(1) })
            {
                var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { new { id = "p1",
                    dimensions = new[] { new { column = Year } }, values = new object[0], calcValues = new[] { offset } } } } });
                var answer = await _host.PostAsync($"api/pivot?datasetId={modelId}", pivot);
                // Columns: the year, its order, the previous year's sum; 2023 has no previous year.
                var columns = (answer.SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).ToArray();
                Assert.True(columns != null, answer.ToString());
                Assert.Equal(new[] { (2024m, (decimal?)42.5m) }, columns[0].Select((year, i) => ((decimal)year, (decimal?)columns[2][i])));
            }
        }
    }
}
