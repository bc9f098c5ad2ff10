using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>DAX table forms on a live model of a small star schema, against SQL on the same tables.</summary>
    public partial class ServerModelTests
    {
        private async Task<string> TableFormModelAsync(string prefix)
        {
            await ExecuteAsync($"create table {prefix}_region (region_id int primary key, country text); insert into {prefix}_region values (1, 'Finland'), (2, 'Peru');" +
                $"create table {prefix}_product (product_id int primary key, category text); insert into {prefix}_product values (1, 'Tea'), (2, 'Cup'), (3, 'Pot');" +
                $"create table {prefix}_sale (sale_id int primary key, region_id int references {prefix}_region, product_id int references {prefix}_product, revenue numeric(10,2), quantity int);" +
                $"insert into {prefix}_sale values (1, 1, 1, 10, 5), (2, 2, 2, 20, 1), (3, 1, 3, 5, 2), (4, 2, 1, 7, 4), (5, 1, 1, 3, 1)");
            var (_, saved) = await _host.SaveModelAsync(0, $"{prefix}_region", $"{prefix}_product", $"{prefix}_sale");
            return (string)saved.SelectToken("result.newDocumentId");
        }

        [Fact]
        public async Task CALCULATETABLE_of_SUMMARIZE_lists_only_the_groups_with_rows_that_pass_its_filter()
        {
            var modelId = await TableFormModelAsync("ct");
            Assert.Equal(await SqlTextRowsAsync("select p.category, sum(s.revenue)::float8 from ct_sale s join ct_product p using (product_id) join ct_region r using (region_id) where r.country = 'Finland' group by p.category"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE CALCULATETABLE(SUMMARIZE('ct_sale', 'ct_product'[category], \"rev\", SUM('ct_sale'[revenue])), 'ct_region'[country] = \"Finland\")")));
        }

        [Fact]
        public async Task TOPN_over_a_whole_table_answers_its_first_rows_by_the_order()
        {
            var modelId = await TableFormModelAsync("tn");
            Assert.Equal(await SqlTextRowsAsync("select sale_id, region_id, product_id, revenue::float8, quantity from tn_sale order by revenue desc limit 2"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE TOPN(2, 'tn_sale', 'tn_sale'[revenue], DESC)")));
        }
    }
}
