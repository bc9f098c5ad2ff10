using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>Rank filters divided by the category (a partition, a group) on category × region, live and cache-mode, against SQL's rank.</summary>
    public partial class ServerModelTests
    {
        private static object[] PartitionFilterTop1(string divideBy) => new[] { new { type = "rank", value = Revenue, divideBy = new { type = divideBy, columns = new[] { Category } },
            filterBy = new { type = 20, range = new { min = 1, max = 1, minIncluded = true, maxIncluded = true } }, options = new { order = "descending", treatDuplicateAs = "Competition" } } };

        [Fact]
        public async Task A_rank_filter_partitioned_by_category_keeps_each_categorys_top_region_as_SQL_does()
        {
            await AssertCalcPivotAsync(new[] { Category, Region }, new object[0],
                ByRegion + "select category, name, s from (select *, rank() over (partition by category order by s desc) k from m) x where k = 1", calcFilters: PartitionFilterTop1("partition"));
        }

        [Fact]
        public async Task A_rank_filter_grouped_by_category_keeps_the_top_categorys_regions_as_SQL_does()
        {
            await AssertCalcPivotAsync(new[] { Category, Region }, new object[0],
                ByRegion + "select category, name, s from m where category in (select category from (select category, rank() over (order by sum(s) desc) k from m group by 1) c where k = 1)", calcFilters: PartitionFilterTop1("group"));
        }
    }
}
