using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A dashboard's global filters on another entity than the pivot's dimension, and on a date part.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task Global_filters_on_another_entity_and_on_a_date_part_give_the_sums_SQL_gives()
        {
            var modelId = await StarModelAsync("gf");
            var byRegion = new[] { Dim(Col("gf_region", "region_name")) };
            const string fromStar = "from gf_sales s join gf_region r on r.id = s.region_id join gf_product p on p.id = s.product_id";

            // The region of the dimension, filtered on sales and on products.
            Assert.Equal(await SqlRowsAsync($"select r.region_name, sum(s.revenue) {fromStar} where s.quantity = 2 group by 1"),
                await PivotRowsAsync(modelId, 1, SumPivot("gf", byRegion), Tree("and", Leaf(Col("gf_sales", "quantity"), 10, new { items = new[] { new { value = 2 } } }))));
            Assert.Equal(await SqlRowsAsync($"select r.region_name, sum(s.revenue) {fromStar} where p.category = 'Living' group by 1"),
                await PivotRowsAsync(modelId, 1, SumPivot("gf", byRegion), Tree("and", Leaf(Col("gf_product", "category"), 10, new { items = new[] { new { value = "Living" } } }))));

            // A date part, with the dimension on sales.
            var byQuantity = new[] { Dim(Col("gf_sales", "quantity")) };
            Assert.Equal(await SqlRowsAsync($"select s.quantity, sum(s.revenue) {fromStar} where extract(month from s.sale_date) in (1, 2) group by 1"),
                await PivotRowsAsync(modelId, 1, SumPivot("gf", byQuantity), Tree("and", Leaf(Col("gf_sales", "sale_date", "Month"), 10, new { items = new[] { new { value = 1 }, new { value = 2 } } }))));
        }
    }
}
