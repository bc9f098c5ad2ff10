using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A dashboard pivot's previous-year value (a date offset), live and cache-mode, against SQL's lag.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task Date_offset_value_gives_the_previous_years_sum_as_lag_does_in_SQL()
        {
            await AssertCalcPivotAsync(new[] { Year }, new[] { "value", "difference", "ratio", "percentDifference" }
                .Select(method => Calc("dateTimeOffset", "partition", new object[0], new { offset = -1, subdate = Year, method })).ToArray(),
                "with m as (select extract(year from sale_date)::int y, sum(revenue) s from cv_sales group by 1)" +
                " select y, s, coalesce(p, 0), coalesce(s - p, 0), coalesce(s / p, 0), coalesce((s - p) / p, 0) from (select *, lag(s) over (order by y) p from m) l");
        }
    }
}
