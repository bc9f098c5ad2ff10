using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A pivot's own filter tree: and/or nested, "not in", starts with and ends with.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task A_pivot_filter_tree_of_not_in_starts_with_and_ends_with_gives_the_sums_SQL_gives()
        {
            var modelId = await StarModelAsync("ft");
            var filters = Tree("or",
                Tree("and", Leaf(Col("ft_product", "category"), 10, new { items = new[] { new { value = "Kitchen" } } }, exclude: true),
                    Leaf(Col("ft_product", "name"), 30, new { pattern = "s", caseSensitive = false })),
                Leaf(Col("ft_product", "name"), 31, new { pattern = "LE", caseSensitive = false }),
                Leaf(Col("ft_sales", "quantity"), 21, new { min = 3, minIncluded = true }));
            Assert.Equal(await SqlRowsAsync("select r.region_name, sum(s.revenue) from ft_sales s join ft_region r on r.id = s.region_id join ft_product p on p.id = s.product_id " +
                    "where (p.category is null or p.category not in ('Kitchen')) and upper(p.name) like 'S%' or upper(p.name) like '%LE' or s.quantity >= 3 group by 1"),
                await PivotRowsAsync(modelId, 1, SumPivot("ft", new[] { Dim(Col("ft_region", "region_name")) }, filters)));
        }
    }
}
