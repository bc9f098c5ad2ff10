using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A global filter on a date part, a pivot filter tree and a manual order on a cache-mode model.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task Filters_and_a_manual_order_on_a_cache_mode_model_give_what_SQL_gives()
        {
            await ExecuteAsync("create table cm_sales (kind text, sale_date timestamp, quantity int, revenue numeric(10,2)); insert into cm_sales values " +
                "('apple', '2024-01-05', 2, 100), ('pear', '2024-02-10', 1, 40.5), ('plum', '2024-03-11', 3, 30), ('apple', '2025-02-01', 1, 120), ('pear', '2025-06-30', 4, 25.25)");
            var (created, saved) = await _host.SaveModelAsync(1, "cm_sales");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            await _host.LoadIntoClusterAsync(created, saved);
            var byKind = new[] { Dim(Col("cm_sales", "kind")) };

            Assert.Equal(await SqlRowsAsync("select kind, sum(revenue) from cm_sales where extract(month from sale_date) in (1, 2) group by 1"),
                await PivotRowsAsync(modelId, 1, SumPivot("cm", byKind), Tree("and", Leaf(Col("cm_sales", "sale_date", "Month"), 10, new { items = new[] { new { value = 1 }, new { value = 2 } } }))));
            var filters = Tree("or", Tree("and", Leaf(Col("cm_sales", "kind"), 10, new { items = new[] { new { value = "pear" } } }, exclude: true),
                Leaf(Col("cm_sales", "kind"), 30, new { pattern = "P", caseSensitive = false })), Leaf(Col("cm_sales", "quantity"), 21, new { min = 4, minIncluded = true }));
            Assert.Equal(await SqlRowsAsync("select kind, sum(revenue) from cm_sales where (kind is null or kind <> 'pear') and upper(kind) like 'P%' or quantity >= 4 group by 1"),
                await PivotRowsAsync(modelId, 1, SumPivot("cm", byKind, filters)));
            var columns = await PivotAsync(modelId, SumPivot("cm", new[] { Dim(Col("cm_sales", "kind"), new { type = "manual", manual = new[] { "pear", "plum", "apple" } }) }));
            Assert.Equal(new[] { "pear|1", "plum|2", "apple|3" }, columns[0].Zip(columns[1], (k, o) => $"{k}|{o}").OrderBy(r => r.Split('|')[1]));
        }
    }
}
