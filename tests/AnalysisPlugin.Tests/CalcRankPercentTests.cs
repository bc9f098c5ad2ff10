using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A rank as a percentage, (rank - 1) / (rows - 1) over the pivot's rows, as a value and as a top 50 % filter, against SQL's percent_rank.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task Rank_as_a_percentage_and_its_top_half_filter_give_what_SQL_percent_rank_gives()
        {
            await AssertCalcPivotAsync(new[] { Region, Category }, new[] {
                Calc("rank", "partition", new object[0], new { order = "descending", treatDuplicateAs = "Competition", usePercentage = true }) },
                ByRegion + "select name, category, s, percent_rank() over (order by s desc) from m");
            await AssertCalcPivotAsync(new[] { Region, Category }, new object[0], ByRegion + "select name, category, s from (select *, percent_rank() over (order by s desc) k from m) x where k <= 0.5",
                calcFilters: new[] { new { type = "rank", value = Revenue, divideBy = new { type = "partition", columns = new object[0] },
                    filterBy = new { type = 20, range = new { min = 0, max = 50, minIncluded = true, maxIncluded = true } }, options = new { order = "descending", treatDuplicateAs = "Competition", usePercentage = true } } });
        }
    }
}
