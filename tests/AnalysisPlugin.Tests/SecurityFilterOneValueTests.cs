using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AnalysisPlugin.Tests
{
    public partial class FilterAndRebuildTests
    {
        [Fact]
        public async Task An_entity_preview_with_an_Equal_or_NotEqual_security_filter_on_one_value_gives_the_rows_SQL_gives()
        {
            var (created, saved) = await _host.SaveModelAsync(1, "sales");
            var entity = created.SelectToken("result.model.entities[0]");
            var attributes = entity["attributes"].Where(a => (string)a["name"] is "region" or "amount")
                .Select(a => new { Id = (string)a["id"], Name = (string)a["name"], Binding = (string)a["name"], DataType = (string)a["name"] == "region" ? 1 : 0 }).ToArray();
            // The designer's operators 0 (Equal) and 2 (NotEqual), as a user whose context gives the one region North.
            foreach (var (op, sql) in new[] { (0, "="), (2, "<>") })
            {
                var answer = await _host.PostAsync("api/analysis/entity/preview", new
                {
                    DocumentId = (string)saved.SelectToken("result.newDocumentId"),
                    DataSourceInfo = created.SelectToken("result.dataSource"),
                    PreviewEntity = new { EntityBinding = new { Id = (string)entity["id"], BindingType = 0, Binding = "public.sales" }, AttributeBindings = attributes },
                    Filters = new[] { new { ContextPropertyName = "regions", ContextType = 0, Operator = op, SourceAttribute = "region" } },
                    FilterValues = new object[] { new[] { "North" } },
                    RowLimit = 100,
                });
                Assert.True((bool)answer["succeeded"], answer.ToString());
                var columns = answer.SelectToken("result.columns").Select(c => (string)c).ToList();
                Assert.Equal(await SqlAsync($"select region, amount from sales where region {sql} 'North' order by 1, 2"), answer.SelectToken("result.rows")
                    .Select(r => ((string)r[columns.IndexOf("region")], (decimal)r[columns.IndexOf("amount")])).OrderBy(r => r));
            }
        }
    }
}
