using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>Group windows inside an expression (a sum over a count, a rank over a count) beside a second dimension, against SQL.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task The_average_of_averages_and_the_percentage_rank_over_the_year_group_give_what_SQL_gives_on_each_month()
        {
            var average = new { type = "aggregation", value = new { aggregationType = "avg", column = new { tableName = "cv_sales", columnId = "revenue" } },
                divideBy = new { type = "group", columns = new[] { Year } }, options = new { aggregationType = "avg" } };
            await AssertCalcPivotAsync(new[] { Year, Month }, new[] { average,
                Calc("rank", "group", new[] { Year }, new { order = "descending", treatDuplicateAs = "Competition", usePercentage = true }) },
                ByMonth + ", g as (select y, percent_rank() over (order by sum(s) desc) k from m group by y) select y, mo, s, (select avg(revenue) from cv_sales), k from m join g using (y)");
        }
    }
}
