using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>Percentages and a moving window: calculated values whose window reads the pivot's sums, against SQL's window functions.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task Percentages_of_the_total_a_partition_and_a_parent_give_what_SQL_windows_give()
        {
            await AssertCalcPivotAsync(new[] { Year, Month }, new[] {
                Calc("percentage", "group", new object[0], new { }), Calc("percentage", "partition", new[] { Year }, new { }) },
                ByMonth + "select y, mo, s, s / sum(s) over (), s / sum(s) over (partition by y) from m");
            await AssertCalcPivotAsync(new[] { Region, Category }, new[] { Calc("percentage", "partition", new[] { Region }, new { }) },
                ByRegion + "select name, category, s, s / sum(s) over (partition by name) from m");
        }

        [Fact]
        public async Task Moving_windows_with_and_without_the_current_month_give_what_SQL_rows_frames_give()
        {
            await AssertCalcPivotAsync(new[] { Year, Month }, new[] {
                Calc("accumulation", "partition", new object[0], new { accumulationType = "sum", previous = 1, next = 0, include = true }),
                Calc("accumulation", "partition", new object[0], new { accumulationType = "sum", previous = 1, next = 1, include = false }) },
                ByMonth + "select y, mo, s, coalesce(case count(*) over w when 2 then sum(s) over w end, 0), coalesce(case count(*) over v when 3 then sum(s) over v - s end, 0) from m" +
                " window w as (order by y, mo rows between 1 preceding and current row), v as (order by y, mo rows between 1 preceding and 1 following)");
        }

        [Fact]
        public async Task The_running_average_of_averages_gives_the_average_of_the_sales_so_far_as_SQL_does()
        {
            var average = new { type = "accumulation", value = new { aggregationType = "avg", column = new { tableName = "cv_sales", columnId = "revenue" } },
                divideBy = new { type = "partition", columns = new object[0] }, options = new { accumulationType = "AVGION_AVG" } };
            await AssertCalcPivotAsync(new[] { Year, Month }, new object[] { average },
                "with m as (select extract(year from sale_date)::int y, extract(month from sale_date)::int mo, sum(revenue) s, count(revenue) c from cv_sales group by 1, 2) " +
                "select y, mo, s, sum(s) over r / sum(c) over r from m window r as (order by y, mo)");
        }
    }
}
