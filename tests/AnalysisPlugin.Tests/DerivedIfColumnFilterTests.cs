using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>FILTER on a derived IF or SWITCH column, on a live model against SQL.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task FILTER_on_a_derived_IF_or_SWITCH_column_keeps_the_rows_SQL_keeps()
        {
            var modelId = await TableFormModelAsync("ifc");
            Assert.Equal(await SqlTextRowsAsync("select sale_id, 'big' from ifc_sale where quantity > 2"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE FILTER(SELECTCOLUMNS('ifc_sale', \"i\", [sale_id], \"band\", IF([quantity] > 2, \"big\", \"small\")), [band] = \"big\")")));
            Assert.Equal(await SqlTextRowsAsync("select sale_id, 'mid' from ifc_sale where quantity between 2 and 4"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE FILTER(SELECTCOLUMNS('ifc_sale', \"i\", [sale_id], \"band\", SWITCH(TRUE, [quantity] > 4, \"high\", [quantity] > 1, \"mid\", \"low\")), [band] = \"mid\")")));
            Assert.Equal(await SqlTextRowsAsync("select sale_id, 'one' from ifc_sale where quantity = 1"),
                Rows(await _host.QueryAsync(modelId, "EVALUATE FILTER(SELECTCOLUMNS('ifc_sale', \"i\", [sale_id], \"q\", SWITCH([quantity], 1, \"one\", 2, \"two\", \"more\")), [q] = \"one\")")));
        }
    }
}
