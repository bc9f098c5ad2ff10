using System.Net;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Dataset.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DatasetPlugins.Tests
{
    public partial class BehindTheLicenceTests
    {
        [Fact]
        public async Task The_dataset_plugins_designer_and_preview_pages_answer_with_the_values_their_actions_set()
        {
            // A data source as added once the licence count allows it, a streaming dataset and a semantic model (neither licence-checked).
            var source = await AddSourceAsync("Page db");
            var dataset = (string)(await _host.PostAsync("api/streamingdatasets", new
            {
                Name = "Page stream",
                Columns = new[] { new { Name = "region", DbColumnName = "c1", Type = "Text" } },
                ResidenceTime = 3600000,
                PushDataToken = "page",
            }))["newDatasetId"];
            var model = (string)(await _host.PostAsync("api/semantic", new
            {
                Name = "Page model", Provider = "Postgres", ConnectionString = _host.SalesConnection, Tables = new[] { "public.sales" }, FindRelations = false,
            }))["id"];

            foreach (var (path, values) in new[]
            {
                ("datasources/create", new[] { "<div id=\"datasource-designer\" data-id=\"\">" }),
                ($"datasources/edit/{source}", new[] { $"data-id=\"{source}\"" }),
                ($"datasources/view/{source}", new[] { $"data-id=\"{source}\"", ">Page db<" }),
                ("datasets/create?type=pushDataset", new[] { "id=\"dataset-designer\"", "data-type=\"pushDataset\"" }),
                ($"datasets/edit/{dataset}", new[] { $"data-id=\"{dataset}\"", "data-type=\"streamingdataset\"" }),
                ($"datasets/view/{dataset}", new[] { $"data-id=\"{dataset}\"", ">Page stream<" }),
                ("api/semantic", new[] { "data-token-name=\"token\"" }),
                ("models/create", new[] { "<div id=\"semantic-designer\" data-id=\"\">" }),
                ($"models/edit/{model}", new[] { $"data-id=\"{model}\"" }),
            })
            {
                var response = await _host.Admin.GetAsync(path);
                var page = await response.Content.ReadAsStringAsync();
                Assert.True(response.StatusCode == HttpStatusCode.OK, $"{path}: {(int)response.StatusCode} {page}");
                Assert.StartsWith("<!DOCTYPE html>", page.TrimStart());
                Assert.All(values, value => Assert.Contains(value, page));
            }
        }
    }
}
