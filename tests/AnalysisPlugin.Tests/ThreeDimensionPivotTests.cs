using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A pivot with three dimensions over two tables.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task A_pivot_by_year_month_and_a_category_of_another_table_gives_the_sums_SQL_gives()
        {
            var modelId = await StarModelAsync("td");
            var dimensions = new[] { Dim(Col("td_sales", "sale_date", "Year")), Dim(Col("td_sales", "sale_date", "Month")), Dim(Col("td_product", "category")) };
            Assert.Equal(await SqlRowsAsync("select extract(year from s.sale_date), extract(month from s.sale_date), p.category, sum(s.revenue) " +
                    "from td_sales s join td_product p on p.id = s.product_id group by 1, 2, 3"),
                await PivotRowsAsync(modelId, 3, SumPivot("td", dimensions)));
        }
    }
}
