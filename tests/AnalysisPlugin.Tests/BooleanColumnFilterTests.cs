using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>FILTER on a boolean column on a live and a cache-mode model, against SQL on the same table.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task FILTER_on_a_boolean_column_answers_what_SQL_answers_on_a_live_and_a_cache_mode_model()
        {
            await ExecuteAsync("create table bool_sale (sale_id int primary key, quantity int, promo boolean); insert into bool_sale values (1, 5, true), (2, 1, false), (3, 2, true), (4, 4, false)");
            var promo = await SqlTextRowsAsync("select sale_id, quantity, promo from bool_sale where promo");
            var other = await SqlTextRowsAsync("select sale_id, quantity, promo from bool_sale where not promo");
            foreach (var modelType in new[] { 0, 1 })
            {
                var (created, saved) = await _host.SaveModelAsync(modelType, "bool_sale");
                if (modelType == 1) await _host.LoadIntoClusterAsync(created, saved);
                var modelId = (string)saved.SelectToken("result.newDocumentId");
                Assert.Equal(promo, Rows(await _host.QueryAsync(modelId, "EVALUATE FILTER('bool_sale', [promo] = TRUE)")));
                Assert.Equal(promo, Rows(await _host.QueryAsync(modelId, "EVALUATE FILTER('bool_sale', [promo])")));
                Assert.Equal(other, Rows(await _host.QueryAsync(modelId, "EVALUATE FILTER('bool_sale', [promo] = FALSE)")));
                Assert.Equal(other, Rows(await _host.QueryAsync(modelId, "EVALUATE FILTER('bool_sale', NOT([promo]))")));
            }
        }
    }
}
