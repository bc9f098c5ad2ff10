using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A pivot's includeAllDimensions option and a dimension's manual order.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task IncludeAllDimensions_and_a_manual_order_give_the_rows_and_the_order_SQL_gives()
        {
            var modelId = await StarModelAsync("po");
            var byRegion = new[] { Dim(Col("po_region", "region_name")) };
            // Without the option (or with it false) only the members with values; with it every member.
            var withValues = await SqlRowsAsync("select r.region_name, sum(s.revenue) from po_sales s join po_region r on r.id = s.region_id group by 1");
            Assert.Equal(withValues, await PivotRowsAsync(modelId, 1, SumPivot("po", byRegion)));
            Assert.Equal(withValues, await PivotRowsAsync(modelId, 1, SumPivot("po", byRegion, options: new { includeAllDimensions = false })));
            Assert.Equal(await SqlRowsAsync("select r.region_name, sum(s.revenue) from po_region r left join po_sales s on r.id = s.region_id group by 1"),
                await PivotRowsAsync(modelId, 1, SumPivot("po", byRegion, options: new { includeAllDimensions = true })));

            // The regions ordered as the list names them.
            var manual = new[] { "Tuscany", "Bavaria", "Nordland", "Galicia" };
            var columns = await PivotAsync(modelId, SumPivot("po", new[] { Dim(Col("po_region", "region_name"), new { type = "manual", manual }) }));
            var ordered = columns[0].Zip(columns[1], (region, order) => ((string)region, (int)order)).OrderBy(r => r.Item2).Select(r => r.Item1);
            Assert.Equal(manual.Where(withValues.Select(r => r.Split('|')[0]).Contains), ordered);
        }
    }
}
