using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>FILTER over a SUMMARIZE of a filtered table on a live model, against SQL on the same tables.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task FILTER_over_a_SUMMARIZE_of_a_FILTER_keeps_the_groups_that_SQL_s_having_keeps()
        {
            var modelId = await TableFormModelAsync("fs");
            Assert.Equal(await SqlTextRowsAsync("select p.category, sum(s.revenue)::float8 from fs_sale s join fs_product p using (product_id) where s.quantity >= 2 group by p.category having sum(s.revenue) > 6"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE FILTER(SUMMARIZE(FILTER('fs_sale', [quantity] >= 2), 'fs_product'[category], \"rev\", SUM('fs_sale'[revenue])), [rev] > 6)")));
        }
    }
}
