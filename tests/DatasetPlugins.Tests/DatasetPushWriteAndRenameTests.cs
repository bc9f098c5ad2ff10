using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DatasetPlugins.Tests
{
    public partial class ServerDatasetTests
    {
        [Fact]
        public async Task Rows_pushed_with_a_column_the_streaming_dataset_does_not_define_get_a_clean_error_reply()
        {
            var created = await _host.PostAsync("api/streamingdatasets", new
            {
                Name = "Live " + Guid.NewGuid().ToString("N").Substring(0, 8),
                Columns = new[] { new { Name = "region", DbColumnName = "c1", Type = "Text" } },
                ResidenceTime = 3600000,
                PushDataToken = "tok084",
            });
            var id = (string)created["newDatasetId"];

            var rows = new { Columns = new[] { "region", "price" }, Rows = new object[][] { new object[] { "North", 40 } } };
            var pushed = await _host.Server.Client.PostAsync($"api/streamingdatasets/{id}/data?pushDataToken=tok084",
                new StringContent(JToken.FromObject(rows).ToString(), Encoding.UTF8, "application/json"));
            var text = await pushed.Content.ReadAsStringAsync();
            Assert.True(pushed.IsSuccessStatusCode, text);
            Assert.True(JToken.Parse(text).Type == JTokenType.String, text);
            Assert.Equal("invalid request model", (string)JToken.Parse(text));
        }
    }

    public class RowWriterTests
    {
        [Fact]
        public async Task The_row_writer_writes_in_the_encoding_it_is_given()
        {
            using var stream = new MemoryStream();
            using (var writer = new DataRowWriter(stream, new UnicodeEncoding(false, false)))
            {
                await writer.WriteAsync(new() { ("region", typeof(string)) }, new[] { new object[] { "N\u00f6rth" } });
            }
            Assert.Equal("text\r\nregion\r\nN\u00f6rth\r\n", new UnicodeEncoding(false, false).GetString(stream.ToArray()));
        }
    }

    public partial class BehindTheLicenceTests
    {
        [Fact]
        public async Task A_dataset_cannot_be_renamed_to_the_name_of_another_dataset()
        {
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            var source = await AddSourceAsync("Clash db " + suffix);
            object Dataset(string name)
            {
                var table = $"[public].[sales]({source})";
                return new
                {
                    Name = name,
                    Indexed = false,
                    Query = new
                    {
                        CommandType = "Model",
                        DataSources = new[] { new { Id = source, Name = "Clash db " + suffix } },
                        CommandModel = new
                        {
                            FirstTable = new { Id = "0", TableType = "NativeTable", TableName = table, DataSourceId = source, Filters = new object[0], SQlExpressions = new object[0], Tables = new object[0] },
                            JoinRelations = new object[0],
                        },
                    },
                    Fields = new[] { "id", "region", "amount" }.Select(c => new { Table = table, Column = c, FieldType = "Normal" }),
                    FilterConditions = new { ConditionType = "AndGroup" },
                };
            }
            var first = await _host.PostAsync("api/datasetmanagement/addDataset", Dataset("Clash first " + suffix));
            Assert.NotNull((string)first["id"]);
            var second = await _host.PostAsync("api/datasetmanagement/addDataset", Dataset("Clash second " + suffix));
            var secondId = (string)second["id"];
            Assert.NotNull(secondId);

            var renamed = await _host.Admin.PutAsync($"api/datasetmanagement/updateDataset/{secondId}",
                new StringContent(JToken.FromObject(Dataset("Clash first " + suffix)).ToString(), Encoding.UTF8, "application/json"));
            var answer = JToken.Parse(await renamed.Content.ReadAsStringAsync());
            Assert.Equal(100004, (int?)answer["code"]);
        }
    }
}
