using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>
    /// A local entity (a file's rows the designer uploads with the model) related to a table.
    /// </summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task A_local_entity_related_to_a_table_answers_a_DAX_query_and_a_pivot_with_the_files_rows()
        {
            await ExecuteAsync("create table regions (region_id int primary key, name text); insert into regions values (1, 'North'), (2, 'South'), (3, 'East')");
            var created = await _host.PostAsync("api/analysis/autocreate", new
            {
                DataSourceInfo = new { Id = "ds1", Type = 0, Provider = "Postgres", ConnectionString = _host.SalesConnection },
                Options = new { LimitedTableNames = new[] { new { Schema = "public", Table = "regions" } } },
                ModelType = 0,
            });
            var model = (JObject)created.SelectToken("result.model");
            var dataSource = created.SelectToken("result.dataSource");

            // The file's rows (region_id, quarter, target) as getfiledata gives them, validated as the designer validates a local entity.
            var rows = new[] { new[] { "1", "Q1", "500.5" }, new[] { "2", "Q1", "300" }, new[] { "2", "Q2", null }, new[] { "3", "Q1", "650.25" } };
            var packet = new { Id = "pk1", EntityId = "loc1", Data = rows };
            var validated = await _host.PostAsync("api/analysis/localentity/validate", new
            {
                Entity = new
                {
                    Id = "loc1", Name = "targets", Binding = "pk1", BindingType = 2, DataSourceId = "ds1",
                    Attributes = new[] { ("a1", "region_id", 0), ("a2", "quarter", 1), ("a3", "target", 0) }.Select(a => new { Id = a.Item1, Name = a.Item2, DataType = a.Item3 }),
                },
                DataPacket = packet,
                DataSourceInfo = dataSource,
            });
            Assert.True((bool)validated["succeeded"], validated.ToString());
            ((JArray)model["entities"]).Add(validated.SelectToken("result.entity"));
            var regionId = (string)model.SelectToken("entities[?(@.name == 'regions')].attributes[?(@.name == 'region_id')].id");
            model["relations"] = JArray.FromObject(new[] { new { Id = "r1", Name = "targets_regions", Type = 3, SourceAttributes = new[] { "a1" }, TargetAttributes = new[] { regionId } } });
            var saved = await _host.PostAsync("api/analysis/save", new { DataSourceInfos = new[] { dataSource }, Model = model, DataPackets = new[] { packet }, DocumentTitle = "targets", ModelType = 0 });
            Assert.True((bool)saved["succeeded"], saved.ToString());
            var modelId = (string)saved.SelectToken("result.newDocumentId");

            var answered = await _host.QueryAsync(modelId, "EVALUATE 'targets'");
            Assert.Equal(rows.Select(r => (int.Parse(r[0]), r[1], r[2] == null ? (decimal?)null : decimal.Parse(r[2]))).OrderBy(r => r),
                answered.Select(r => ((JObject)r).PropertyValues().ToArray()).Select(v => ((int)v[0], (string)v[1], (decimal?)v[2])).OrderBy(r => r));

            // A dashboard's pivot: the targets summed by the name of their region.
            var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { new { id = "p1",
                dimensions = new[] { new { column = new { tableName = "regions", columnId = "name" } } },
                values = new[] { new { aggregationType = "sum", column = new { tableName = "targets", columnId = "target" } } } } } } });
            var answer = await _host.PostAsync($"api/pivot?datasetId={modelId}", pivot);
            var columns = (answer.SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).ToArray();
            Assert.True(columns != null, answer.ToString());
            // Columns: the region's name, its order, the sum.
            Assert.Equal(new[] { ("East", 650.25m), ("North", 500.5m), ("South", 300m) }, columns[0].Select((name, i) => ((string)name, (decimal)columns[2][i])).OrderBy(r => r));
        }
    }
}
