using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>
    /// The model designer's validations (063) on plain input: a model whose data-source document is
    /// gone, the data sources of a model that does not exist, and a column checked against a data type.
    /// </summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task A_model_whose_data_source_document_is_gone_is_not_reported_valid()
        {
            var (created, _) = await _host.SaveModelAsync(0, "sales");
            var gone = new { Id = (string)created.SelectToken("result.dataSource.id"), Type = 1, DocumentId = "gone-" + Guid.NewGuid().ToString("N"), DocumentVersion = 1 };
            var validated = await _host.PostAsync("api/analysis/validate", new
            {
                DataSourceInfos = new[] { gone },
                Model = created.SelectToken("result.model"),
                ModelType = 0,
                ValidateOnDatabase = false,
            });
            Assert.True((bool?)validated["succeeded"] == false, validated.ToString());
        }

        [Fact]
        public async Task Validating_the_data_sources_of_a_model_that_does_not_exist_gives_the_failure_answer()
        {
            var answer = await _host.PostAsync("api/analysis/datasources/validate", new { DocumentId = "gone-" + Guid.NewGuid().ToString("N") });
            Assert.True((bool?)answer["succeeded"] == false && (int?)answer["errorCode"] == 98036, answer.ToString());
        }

        [Fact]
        public async Task A_text_column_is_valid_as_a_number_only_when_its_values_are_numbers()
        {
            await ExecuteAsync("create table mend_codes (code text, name text); insert into mend_codes values ('12', 'tea'), ('7', 'cake')");
            var dataSource = new { Id = "ds1", Type = 0, Provider = "Postgres", ConnectionString = _host.SalesConnection };
            var binding = new { BindingType = 0, Binding = "\"public\".\"mend_codes\"" };
            foreach (var (column, valid) in new[] { ("code", true), ("name", false) })
            {
                var answer = await _host.PostAsync("api/analysis/attribute/validate", new
                {
                    DataSourceInfo = dataSource,
                    EntityBinding = binding,
                    // A column (binding type 0) checked as a number (data type 0).
                    AttributeBinding = new { BindingType = 0, Binding = $"\"{column}\"", DataType = 0 },
                });
                Assert.True((bool?)answer["succeeded"] == valid, column + ": " + answer);
            }
        }

        [Fact]
        public async Task The_cached_entities_of_a_model_are_listed_with_their_binding_type()
        {
            var (created, saved) = await _host.SaveModelAsync(1, "sales");
            await _host.LoadIntoClusterAsync(created, saved);
            var infos = JObject.Parse(await _host.Admin.GetStringAsync($"api/analysis/cachemode/{saved.SelectToken("result.newDocumentId")}/entities"));
            var info = Assert.Single((JArray)infos.SelectToken("result.infos") ?? new JArray());
            // autocreate binds the entity to the table (DatabaseTable, 0).
            Assert.True((string)info["bindingType"] == "0", info.ToString());
        }
    }
}
