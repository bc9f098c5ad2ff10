using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    [Collection(nameof(ServerWithSales))]
    public partial class FilterAndRebuildTests : IClassFixture<ServerWithSales>
    {
        private readonly ServerWithSales _host;

        public FilterAndRebuildTests(ServerWithSales host) => _host = host;

        /// <summary>The rows a query on the sales table gives.</summary>
        private async Task<List<(string, decimal)>> SqlAsync(string sql)
        {
            var rows = new List<(string, decimal)>();
            await using var connection = new NpgsqlConnection(_host.SalesConnection);
            await connection.OpenAsync();
            await using var reader = await new NpgsqlCommand(sql, connection).ExecuteReaderAsync();
            while (await reader.ReadAsync()) rows.Add((reader.GetString(0), reader.GetDecimal(1)));
            return rows;
        }

        [Fact]
        public async Task An_entity_preview_with_a_security_filter_gives_the_filtered_rows_live_and_from_the_cache()
        {
            var (created, saved) = await _host.SaveModelAsync(1, "sales");
            await _host.LoadIntoClusterAsync(created, saved);
            var entity = created.SelectToken("result.model.entities[0]");
            var attributes = entity["attributes"].Where(a => (string)a["name"] is "region" or "amount")
                .Select(a => new { Id = (string)a["id"], Name = (string)a["name"], Binding = (string)a["name"], DataType = (string)a["name"] == "region" ? 1 : 0 }).ToArray();
            // The designer previews the entity as a user whose context gives the regions North and West.
            var preview = new
            {
                DocumentId = (string)saved.SelectToken("result.newDocumentId"),
                DataSourceInfo = created.SelectToken("result.dataSource"),
                PreviewEntity = new { EntityBinding = new { Id = (string)entity["id"], BindingType = 0, Binding = "public.sales" }, AttributeBindings = attributes },
                Filters = new[] { new { ContextPropertyName = "regions", ContextType = 0, Operator = 1, SourceAttribute = "region" } },
                FilterValues = new object[] { new[] { "North", "West" } },
                RowLimit = 100,
            };
            var expected = await SqlAsync("select region, amount from sales where region in ('North', 'West') order by 1, 2");
            foreach (var route in new[] { "api/analysis/entity/preview", "api/analysis/cachemode/entity/preview" })
            {
                var answer = await _host.PostAsync(route, preview);
                Assert.True((bool)answer["succeeded"], route + answer);
                var columns = answer.SelectToken("result.columns").Select(c => (string)c).ToList();
                Assert.Equal(expected, answer.SelectToken("result.rows")
                    .Select(r => ((string)r[columns.IndexOf("region")], (decimal)r[columns.IndexOf("amount")])).OrderBy(r => r));
            }
        }

        [Fact]
        public async Task Batch_rebuild_loads_a_cache_model_whose_schema_is_gone_from_the_node_and_DAX_answers_as_SQL_does()
        {
            var (created, saved) = await _host.SaveModelAsync(1, "sales");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            await _host.LoadIntoClusterAsync(created, saved);
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await new NpgsqlCommand($"drop schema \"N{modelId}\" cascade", connection).ExecuteNonQueryAsync();
            }
            // The cluster client keeps the schemas the node last reported; the node reports them again
            // when the client meets a schema on it that the report lacks, as another model's load does.
            var (other, otherSaved) = await _host.SaveModelAsync(1, "sales");
            await _host.LoadIntoClusterAsync(other, otherSaved);

            var rebuilt = await _host.PostAsync("api/analysis/cachemode/BatchRebuildModels", new { DocumentIds = new[] { modelId } });
            Assert.True((bool)rebuilt.SelectToken("result[0].succeeded"), rebuilt.ToString());

            var name = (string)created.SelectToken("result.model.entities[0].name");
            var rows = await _host.QueryAsync(modelId, $"EVALUATE SUMMARIZECOLUMNS('{name}'[region], \"total\", SUM('{name}'[amount])) ORDER BY '{name}'[region]");
            Assert.Equal(await SqlAsync("select region, sum(amount) from sales group by 1 order by 1"),
                rows.Select(r => ((JObject)r).PropertyValues().ToArray()).Select(v => ((string)v[0], (decimal)v[1])));
        }
    }
}
