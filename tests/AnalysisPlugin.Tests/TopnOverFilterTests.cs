using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>TOPN over a filtered table on a live model, against SQL on the same tables.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task TOPN_over_a_FILTER_answers_the_first_rows_of_the_filtered_table()
        {
            var modelId = await TableFormModelAsync("tf");
            Assert.Equal(await SqlTextRowsAsync("select sale_id, region_id, product_id, revenue::float8, quantity from tf_sale where quantity >= 4 order by revenue limit 1"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE TOPN(1, FILTER('tf_sale', [quantity] >= 4), 'tf_sale'[revenue], ASC)")));
        }
    }
}
