using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>SUMMARIZE over a filtered table on a live model, against SQL on the same tables.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task SUMMARIZE_over_FILTER_or_CALCULATETABLE_sums_only_the_rows_that_pass_the_filter()
        {
            var modelId = await TableFormModelAsync("sf");
            var expected = await SqlTextRowsAsync("select p.category, sum(s.revenue)::float8 from sf_sale s join sf_product p using (product_id) where s.quantity >= 2 group by p.category");
            Assert.Equal(expected, Rows(await _host.QueryAsync(modelId, "EVALUATE SUMMARIZE(FILTER('sf_sale', [quantity] >= 2), 'sf_product'[category], \"rev\", SUM('sf_sale'[revenue]))")));
            Assert.Equal(expected, Rows(await _host.QueryAsync(modelId, "EVALUATE SUMMARIZE(CALCULATETABLE('sf_sale', 'sf_sale'[quantity] >= 2), 'sf_product'[category], \"rev\", SUM('sf_sale'[revenue]))")));
        }
    }
}
