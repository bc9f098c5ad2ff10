using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DatasetPlugins.Tests
{
    public partial class ServerDatasetTests
    {
        [Fact]
        public async Task Clearing_a_push_dataset_by_a_text_value_deletes_only_the_matching_rows()
        {
            var created = await _host.PostAsync("api/pushdatasets", new
            {
                Name = "Pushed " + Guid.NewGuid().ToString("N").Substring(0, 8),
                Columns = new[] { new { Name = "region", DbColumnName = "c1", Type = "String" }, new { Name = "amount", DbColumnName = "c2", Type = "Number" } },
                PushDataToken = "push72",
            });
            var id = (string)created["newDatasetId"];
            var rows = new { Columns = new[] { "region", "amount" }, Rows = new object[][] { new object[] { "North", 40 }, new object[] { "South", 50.5 } } };
            Assert.True((bool)(await _host.PostAsync($"api/pushdatasets/{id}/data?pushDataToken=push72", rows))["success"]);

            using var clear = new HttpRequestMessage(HttpMethod.Delete, $"api/pushdatasets/{id}/data?pushDataToken=push72")
            {
                Content = new StringContent("{\"ColumnName\":\"region\",\"Value\":\"North\",\"Option\":\"=\"}", Encoding.UTF8, "application/json"),
            };
            var cleared = JObject.Parse(await (await _host.Server.Client.SendAsync(clear)).Content.ReadAsStringAsync());
            Assert.True((bool)cleared["success"], cleared.ToString());

            Assert.Equal(new (object, object)[] { ("South", 50.5d) }, _host.ReadDataset(id).Item3);
        }
    }
}
