using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>TRUE() and FALSE() answer as the bare TRUE and FALSE do, on a live model against SQL.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task TRUE_and_FALSE_written_as_functions_answer_what_SQL_answers()
        {
            var modelId = await TableFormModelAsync("tt");
            Assert.Equal(await SqlTextRowsAsync("select sale_id, case when revenue > 8 then 'high' else 'low' end from tt_sale"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE SELECTCOLUMNS('tt_sale', \"i\", [sale_id], \"s\", SWITCH(TRUE(), [revenue] > 8, \"high\", \"low\"))")));
            Assert.Equal(await SqlTextRowsAsync("select sale_id, region_id, product_id, revenue::float8, quantity from tt_sale where (quantity > 1) = false"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE FILTER('tt_sale', ([quantity] > 1) = FALSE())")));
        }
    }
}
