using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A number compared with a derived date-part column, and SWITCH(TRUE, …), on a live model against SQL.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task A_number_compared_with_a_derived_MONTH_column_filters_as_SQL_does()
        {
            await ExecuteAsync("create table part_sale (sale_id int primary key, sale_date date); insert into part_sale values (1, '2024-01-31'), (2, '2024-03-15'), (3, '2023-01-02')");
            var (_, saved) = await _host.SaveModelAsync(0, "part_sale");
            Assert.Equal(await SqlTextRowsAsync("select sale_id, extract(month from sale_date)::int from part_sale where extract(month from sale_date) = 1"),
                Rows(await _host.QueryAsync((string)saved.SelectToken("result.newDocumentId"),
                    "EVALUATE FILTER(SELECTCOLUMNS('part_sale', \"id\", [sale_id], \"m\", MONTH([sale_date])), [m] = 1)")));
        }

        [Fact]
        public async Task SWITCH_TRUE_answers_what_SQL_CASE_answers()
        {
            await ExecuteAsync("create table switch_product (product_id int primary key, unit_price numeric(10,2)); insert into switch_product values (1, 12.5), (2, 80), (3, 95), (4, null)");
            var (_, saved) = await _host.SaveModelAsync(0, "switch_product");
            Assert.Equal(await SqlTextRowsAsync("select product_id, case when unit_price > 80 then 'high' when unit_price > 20 then 'mid' else 'low' end from switch_product"),
                Rows(await _host.QueryAsync((string)saved.SelectToken("result.newDocumentId"),
                    "EVALUATE SELECTCOLUMNS('switch_product', \"i\", [product_id], \"s\", SWITCH(TRUE, [unit_price] > 80, \"high\", [unit_price] > 20, \"mid\", \"low\"))")));
        }
    }
}
