using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A dashboard pivot's previous-year values, ranks as fractions and moving windows without the current row, against SQL.</summary>
    public partial class ServerModelTests
    {
        private const string ByYear = "with m as (select extract(year from sale_date)::int y, sum(revenue) s from cv_sales group by 1) ";

        [Fact]
        public async Task Date_offset_value_gives_the_previous_years_sum_as_lag_does_in_SQL()
        {
            await AssertCalcPivotAsync(new[] { Year }, new[] { "value" }
                .Select(method => Calc("dateTimeOffset", "partition", new object[0], new { offset = -1, subdate = Year, method })).ToArray(),
                ByYear + "select y, s, coalesce(lag(s) over (order by y), 0) from m");
        }
    }
}
