using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Streaming.Client;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace DatasetPlugins.Tests
{
    /// <summary>
    /// Data sources of the file and ODBC providers and semantic models, through the started server's
    /// dataset plug-in (084).
    /// </summary>
    public class ServerSemanticModelTests : IClassFixture<ServerWithSalesDb>
    {
        private readonly ServerWithSalesDb _host;

        public ServerSemanticModelTests(ServerWithSalesDb host) => _host = host;

        /// <summary>Needs unixODBC with the SQLite3 driver registered (.ci/odbc).</summary>
        [Fact]
        public async Task SQLite_and_ODBC_sources_pass_the_connection_test_and_list_their_tables()
        {
            var file = Path.Combine(Path.GetTempPath(), "dataset_" + Guid.NewGuid().ToString("N") + ".db");
            using (var connection = new SqliteConnection($"Data Source={file};Pooling=False"))
            {
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = "create table items (id integer primary key, name varchar(20))";
                command.ExecuteNonQuery();
            }
            try
            {
                // The SQLite3 ODBC driver names no current catalog, which the connection test answers as such.
                foreach (var (provider, connectionString, answer) in new[] { ("SQLite", $"Data Source={file}", @"^\d+\.\d+"), ("ODBC", $"Driver=SQLite3;Database={file}", "^NoConfigedDatabase$") })
                {
                    var tested = await _host.PostAsync("api/datasources/test-connection", new { Provider = provider, ConnectionString = connectionString });
                    Assert.Matches(answer, (string)tested["data"]);
                    var schema = await _host.PostAsync("api/datasource/schemadefinition", new { Provider = provider, ConnectionString = connectionString });
                    var names = ((JArray)schema["columnNames"]).Select(n => (string)n).ToList();
                    Assert.Equal(new[] { "id", "name" }, schema["rows"].Where(r => (string)r[names.IndexOf("TableName")] == "items")
                        .Select(r => (string)r[names.IndexOf("ColumnName")]));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task A_semantic_model_of_two_related_tables_holds_both_opens_again_and_answers_a_query_on_each()
        {
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await new NpgsqlCommand("create table customers (id int primary key, name text);" +
                    "create table orders (id int primary key, customer_id int references customers, ordered date, amount numeric(10,2));" +
                    "insert into customers values (1, 'Ann'), (2, 'Bob');" +
                    "insert into orders values (1, 1, '2024-03-01', 10), (2, 2, '2024-03-02', 20)", connection).ExecuteNonQueryAsync();
            }
            var request = new { Name = "Shop", Provider = "Postgres", ConnectionString = _host.SalesConnection, Tables = new[] { "public.customers", "public.orders" }, FindRelations = true };
            var created = await _host.PostAsync("api/semantic", request);
            var id = (string)created["id"];
            var opened = await _host.Admin.GetStringAsync($"api/semantic/{id}/info");
            Assert.Equal(new[] { "Customer", "Order" }, JObject.Parse(opened)["entities"].Select(e => (string)e["name"]));

            using (var connection = new SemanticDataConnection($"Host={_host.Server.Url};AccessToken={_host.Token};DataSourceId={id}"))
            {
                connection.Open();
                foreach (var (query, expected) in new[] { ("select Name from Customer", "Ann, Bob"), ("select Ordered, Amount from Order", "2024-03-01 10.00, 2024-03-02 20.00") })
                {
                    using var command = connection.CreateCommand();
                    command.CommandText = query;
                    using var reader = command.ExecuteReader();
                    var rows = new List<string>();
                    while (reader.Read())
                    {
                        rows.Add(string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i =>
                            reader.GetValue(i) is DateTime d ? d.ToString("yyyy-MM-dd") : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture))));
                    }
                    Assert.Equal(expected, string.Join(", ", rows.OrderBy(r => r)));
                }
            }

            var wrongPassword = new NpgsqlConnectionStringBuilder(_host.SalesConnection) { Password = "wrong" }.ConnectionString;
            var refused = await _host.PostAsync("api/semantic", request with { ConnectionString = wrongPassword });
            Assert.Equal("Unable to generate data source view.", (string)refused["errorMessage"]);
        }
    }
}
