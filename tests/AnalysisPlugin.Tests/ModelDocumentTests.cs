using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>
    /// What the designer sends with a model (its data sources with their ids, its calculated
    /// expressions) kept by the model it validates and saves, and the columns it reads from a table,
    /// on tables of each test's own.
    /// </summary>
    public partial class ServerModelTests
    {
        private async Task ExecuteAsync(string sql)
        {
            await using var connection = new NpgsqlConnection(_host.SalesConnection);
            await connection.OpenAsync();
            await new NpgsqlCommand(sql, connection).ExecuteNonQueryAsync();
        }

        [Fact]
        public async Task A_column_dropped_at_the_source_is_named_by_validate_on_the_database_and_by_datasources_validate()
        {
            await ExecuteAsync("create table stock (item text, qty int, gone text); insert into stock values ('tea', 3, 'x')");
            var (created, saved) = await _host.SaveModelAsync(0, "stock");
            var validate = new
            {
                DataSourceInfos = new[] { created.SelectToken("result.dataSource") },
                Model = created.SelectToken("result.model"),
                ModelType = 0,
                ValidateOnDatabase = true,
            };
            var valid = await _host.PostAsync("api/analysis/validate", validate);
            Assert.True((bool)valid["succeeded"], valid.ToString());

            await ExecuteAsync("alter table stock drop column gone");
            var invalid = await _host.PostAsync("api/analysis/validate", validate);
            Assert.True((int?)invalid["errorCode"] == 98006, invalid.ToString());
            var gone = created.SelectToken("result.model.entities[0].attributes").Single(a => (string)a["name"] == "gone");
            Assert.Equal((string)gone["id"], (string)Assert.Single((JArray)invalid.SelectToken("result.idOfWrongAttributes")));

            var listed = await _host.PostAsync("api/analysis/datasources/validate", new { DocumentId = (string)saved.SelectToken("result.newDocumentId") });
            Assert.True((bool?)listed["succeeded"] == true, listed.ToString());
            var lost = Assert.Single((JArray)listed.SelectToken("result.invalids"));
            Assert.Equal(("stock", "gone"), ((string)lost["entityName"], (string)lost["attributeName"]));
        }

        [Fact]
        public async Task A_measure_saved_with_the_model_is_listed_by_the_dashboards_description_of_the_model()
        {
            var (created, saved) = await _host.SaveModelAsync(0, "sales");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            var entity = created.SelectToken("result.model.entities[0]");
            var updated = await _host.PostAsync("api/analysis/update", new
            {
                DocumentId = modelId,
                DataSourceInfos = new[] { created.SelectToken("result.dataSource") },
                Model = created.SelectToken("result.model"),
                ModelType = 0,
                // A measure (type 0) of numeric values (data type 2).
                CalculatedExpressions = new[] { new { EntityId = (string)entity["id"], Name = "Total", DataType = 2, Expression = $"SUM('{entity["name"]}'[amount])", Type = 0 } },
            });
            Assert.True((bool)updated["succeeded"], updated.ToString());

            var schema = (await _host.PostAsync("api/pivot/datasets/schema", new { Ids = new[] { modelId } }))[modelId];
            Assert.True(schema["sets"] != null, schema.ToString());
            var measure = Assert.Single((JArray)schema["sets"]);
            Assert.Equal(("Total", "measure", "Number"), ((string)measure["name"], (string)measure["kind"], (string)measure["type"]));
        }

        [Fact]
        public async Task The_columns_of_a_table_and_their_nullability_are_those_information_schema_gives()
        {
            await ExecuteAsync("create table labels (id int not null, label text, note varchar(10) not null)");
            var expected = new List<(string, bool)>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await using var reader = await new NpgsqlCommand("select column_name, is_nullable = 'YES' from information_schema.columns where table_name = 'labels' order by ordinal_position", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add((reader.GetString(0), reader.GetBoolean(1)));
            }
            var dataSource = new { Id = "ds1", Type = 0, Provider = "Postgres", ConnectionString = _host.SalesConnection };
            var binding = new { BindingType = 0, Binding = "\"public\".\"labels\"" };

            var columns = await _host.PostAsync("api/analysis/columns", new { DataSourceInfo = dataSource, EntityBinding = binding });
            Assert.True((bool)columns["succeeded"], columns.ToString());
            Assert.Equal(expected.Select(c => c.Item1), columns.SelectToken("result.columns").Select(c => (string)c["column"]));
            // The designer reads each column's nullability from the entity's validation.
            var validated = await _host.PostAsync("api/analysis/entity/validate", new { DataSourceInfo = dataSource, EntityBinding = binding, ModelType = 0 });
            Assert.True((bool)validated["succeeded"], validated.ToString());
            Assert.Equal(expected, validated["result"].Select(c => ((string)c["name"], (bool)c["isNullable"])));
        }
    }
}
