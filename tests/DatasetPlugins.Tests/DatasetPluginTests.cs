using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DatasetPlugins.Tests
{
    public class DatasetPluginTests : IClassFixture<DatasetPluginHost>
    {
        private readonly DatasetPluginHost _host;

        public DatasetPluginTests(DatasetPluginHost host) => _host = host;

        [Fact]
        public async Task Plugin_loaded_by_the_server_creates_a_data_source_over_PostgreSQL()
        {
            Assert.Equal("data", _host.Plugin.Key);

            var body = new JObject
            {
                ["Name"] = "Sales db",
                ["Provider"] = "Postgres",
                ["ConnectionString"] = _host.ConnectionString,
            };
            var response = await _host.Client.PostAsync("/api/datasources", new StringContent(body.ToString(), Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, text);
            var id = (string)JObject.Parse(text)["data"]?["id"];
            Assert.False(string.IsNullOrEmpty(id), text);

            using var session = _host.Sessions.OpenSession(Users.LocalAdmin);
            var document = session.Query<Document>().Where(d => d.Id == id).ToList().Single();
            Assert.Equal("Sales db", document.Value.Title);
            Assert.Equal("dsc", document.Value.DocumentType);
        }
    }
}
