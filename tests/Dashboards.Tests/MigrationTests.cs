using System.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin;
using GrapeCity.Enterprise.Dashboards.Plugin.Controllers;
using GrapeCity.Enterprise.Dashboards.Plugin.Migration;
using GrapeCity.Enterprise.Dashboards.Plugin.Models;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dashboards.Tests
{
    /// <summary>
    /// Dashboard documents brought to the current format by the migrators the plug-in registers.
    /// </summary>
    public class MigrationTests
    {
        private static IDocumentMigrationManager<Dashboard> Manager()
        {
            // No storage here: the session migrators look other documents up in finds none.
            var services = new ServiceCollection().AddLogging().AddScoped<IExecuteSession>(_ => null);
            new DashboardPlugin().ConfigureServices(services, new ConfigurationBuilder().Build());
            return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<IDocumentMigrationManager<Dashboard>>();
        }

        private static JObject Scenario(string id, object content, object options) =>
            JObject.FromObject(new { id, pageId = "p1", name = id, content, options });

        [Fact]
        public void A_5_0_dashboard_is_migrated_step_by_step_to_the_current_format()
        {
            var doc = new JObject
            {
                ["version"] = "5.0",
                ["scenarios"] = new JArray(
                    Scenario("report", new { scenarioType = "embeddedReport" }, new { properties = new { contentSetting = new { showToolbar = true } } }),
                    Scenario("chart", new { scenarioType = "pivotChart", chartType = "bar", dataBinding = new { datasetId = "ds1" } }, new { properties = new { } }),
                    Scenario("picture", new { scenarioType = "picture" }, new { properties = new { } })),
                ["pages"] = new JArray(JObject.FromObject(new { id = "p1", content = new { }, options = new { } })),
                ["content"] = new JObject(),
                ["options"] = new JObject(),
                ["datasetProfiles"] = JObject.FromObject(new { ds1 = new { datasetType = "dataset" } }),
                ["parameters"] = new JArray()
            };

            var dashboard = Manager().Migrate(doc.ToString(), DashboardController.CurrentVersion, out var migrated);

            Assert.True(migrated);
            Assert.Equal("6.0.3", dashboard.Version);
            var scenarios = dashboard.Scenarios.ToDictionary(s => s.Id);
            // 5.1: the embedded report's toolbar flag becomes "show"/"hide".
            Assert.Equal("show", (string)((JObject)scenarios["report"].Options).SelectToken("properties.contentSetting.showToolbar"));
            // 6.0: a pivot chart over a plain dataset aggregates over all dimensions.
            Assert.True((bool)((JObject)scenarios["chart"].Content).SelectToken("dataBinding.aggregationOptions.includeAllDimensions"));
            // 6.0.1: every dataset profile carries a customAttributes list.
            Assert.NotNull(((JObject)dashboard.DatasetProfiles).SelectToken("ds1.customAttributes"));
        }

        [Fact]
        public void A_dashboard_of_the_first_format_goes_through_the_whole_chain()
        {
            // The first format: no version, Pascal-case names, content and options as JSON text.
            var doc = new JObject
            {
                ["Scenarios"] = new JArray(JObject.FromObject(new
                {
                    Id = "pic",
                    PageId = "p1",
                    Name = "Logo",
                    Content = "{\"scenarioType\":\"picture\",\"layout\":{\"left\":1,\"top\":2,\"width\":3,\"height\":4},\"mobileLayout\":{\"left\":0,\"top\":0,\"width\":1,\"height\":1}}",
                    Options = "{\"opacity\":0.5}"
                })),
                ["Pages"] = new JArray(JObject.FromObject(new { Id = "p1", Content = "{}", Options = "{}" })),
                ["Content"] = "{}",
                ["Options"] = "{}",
                ["DatasetProfiles"] = "{}"
            };

            var dashboard = Manager().Migrate(doc.ToString(), DashboardController.CurrentVersion, out var migrated);

            Assert.True(migrated);
            Assert.Equal("6.0.3", dashboard.Version);
            var picture = Assert.Single(dashboard.Scenarios);
            Assert.Equal("p1", picture.PageId);
            Assert.Equal("picture", (string)((JObject)picture.Content)["scenarioType"]);
            Assert.Equal(0.5, (double)((JObject)picture.Options)["opacity"]);
            // 1.5-CN: the layout grid is 20 times finer.
            Assert.Equal(new[] { 20, 40, 60, 80 }, new[] { "left", "top", "width", "height" }.Select(k => (int)((JObject)picture.Content).SelectToken("layout." + k)));
        }

        [Fact]
        public void Path_search_takes_every_step_and_leaves_documents_it_cannot_reach_alone()
        {
            var manager = Manager();
            var path = manager.GetMigrationPath("4.0", "6.0.3").Select(m => m.Version);
            Assert.Equal(new[] { "4.1", "5.0", "5.1", "6.0", "6.0.1", "6.0.2", "6.0.3" }, path);
            // A document without a version starts at the first migrator.
            Assert.Equal("1.2", manager.GetMigrationPath(string.Empty, "6.0.3").First().Version);

            // No migrator leads from an unknown version: the document comes back as it was.
            var json = new JObject { ["version"] = "9.9", ["scenarios"] = new JArray(), ["pages"] = new JArray() }.ToString();
            var dashboard = manager.Migrate(json, "6.0.3", out var migrated);
            Assert.False(migrated);
            Assert.Equal("9.9", dashboard.Version);
        }
    }
}
