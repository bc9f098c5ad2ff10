using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>Calculated values divided by a group: each computed over the pivot's sums grouped by the year, against SQL.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task Aggregations_and_a_rank_over_the_year_group_read_one_row_per_year_as_SQL_does()
        {
            // The window reads the table grouped by the year (one row each, its total); each month takes its year's row.
            await AssertCalcPivotAsync(new[] { Year, Month }, new[] {
                Calc("aggregation", "group", new[] { Year }, new { aggregationType = "sum" }),
                Calc("aggregation", "group", new[] { Year }, new { aggregationType = "avg" }),
                Calc("rank", "group", new[] { Year }, new { order = "descending", treatDuplicateAs = "Competition" }) },
                ByMonth + ", g as (select y, sum(s) t, rank() over (order by sum(s) desc) k from m group by y) select y, mo, s, (select sum(t) from g), (select avg(t) from g), k from m join g using (y)");
        }
    }
}
