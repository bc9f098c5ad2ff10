using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Services;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Npgsql;
using Server.Tests;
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

    public partial class BehindTheLicenceTests
    {
        [Fact]
        public async Task A_push_dataset_query_that_fails_gives_its_connection_back()
        {
            var created = await _host.PostAsync("api/pushdatasets", new
            {
                Name = "Pushed " + Guid.NewGuid().ToString("N").Substring(0, 8),
                Columns = new[] { new { Name = "region", DbColumnName = "c1", Type = "String" } },
                PushDataToken = "push69",
            });
            var id = (string)created["newDatasetId"];
            var adapter = _host.InProcess.Services.GetRequiredService<IPushDatasetDatabaseAdapter>();

            // Each open MonetDB connection holds a session, with its own PostgreSQL connection, on the cluster node.
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            var sessions = new NpgsqlCommand($"select count(*) from pg_stat_activity where datname = '{_host.SalesDatabase}'", admin);
            var before = (long)await sessions.ExecuteScalarAsync();
            for (var i = 0; i < 6; i++)
            {
                await Assert.ThrowsAnyAsync<Exception>(() => adapter.ExecuteQuerySqlAsync(id, $"select c9 from cyravex_push_dataset.\"table_{id}\"", new (string, object, bool)[0]));
            }
            Assert.InRange((long)await sessions.ExecuteScalarAsync(), 0, before + 2);
        }
    }
}
