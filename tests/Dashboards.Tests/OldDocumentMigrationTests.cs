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
    /// Old dashboard documents the migrators bring to the current format.
    /// </summary>
    public class OldDocumentMigrationTests
    {
        private static Dashboard Migrate(JObject doc)
        {
            var services = new ServiceCollection().AddLogging().AddScoped<IExecuteSession>(_ => null);
            new DashboardPlugin().ConfigureServices(services, new ConfigurationBuilder().Build());
            var manager = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<IDocumentMigrationManager<Dashboard>>();
            var dashboard = manager.Migrate(doc.ToString(), DashboardController.CurrentVersion, out var migrated);
            Assert.True(migrated);
            return dashboard;
        }

        private static JObject Doc(string version, params object[] scenarios) => new JObject
        {
            ["version"] = version,
            ["scenarios"] = JArray.FromObject(scenarios),
            ["pages"] = new JArray(JObject.FromObject(new { id = "p1", content = new { }, options = new { mobileAutoLayout = false } })),
            ["content"] = new JObject(),
            ["options"] = new JObject(),
            ["datasetProfiles"] = new JObject(),
            ["parameters"] = new JArray()
        };

        [Fact]
        public void A_5_0_parameter_default_without_logic_values_gets_static_ones()
        {
            var doc = Doc("5.0");
            doc["parameters"] = new JArray(JObject.FromObject(new { name = "region", defaultValue = new { values = new[] { "north", "south" } } }));

            var parameter = Assert.Single(Migrate(doc).Parameters);

            Assert.Equal(new[] { "north", "south" }, parameter.DefaultValue.LogicValues.Select(v => v.Value));
            Assert.All(parameter.DefaultValue.LogicValues, v => Assert.Equal("staticValue", v.ValueType));
        }

        [Fact]
        public void A_1_2_pivot_chart_keeps_the_conditional_formats_of_every_column()
        {
            var column = new System.Func<string, object>(name => new { name, conditionFormatSettings = new[] { new { conditionId = "rule-" + name, condition = new { @operator = "between", value1 = 1, value2 = 2 } } } });
            var content = JObject.FromObject(new { scenarioType = "pivotChart", chartType = "pivotTable", layout = new { left = 0, top = 0, width = 10, height = 10 }, mobileLayout = new { left = 0, top = 0, width = 10, height = 10 }, pivotSetting = new { values = new[] { column("sales"), column("profit") } } });
            var doc = new JObject
            {
                ["version"] = "1.2",
                ["scenarios"] = new JArray(JObject.FromObject(new { id = "chart", pageId = "p1", name = "Chart", content = content.ToString(), options = "{\"properties\":{}}" })),
                ["pages"] = new JArray(JObject.FromObject(new { id = "p1", content = "{}", options = "{}" })),
                ["content"] = "{}",
                ["options"] = "{}",
                ["datasetProfiles"] = "{}"
            };

            var chart = Assert.Single(Migrate(doc).Scenarios);

            var rules = ((JObject)chart.Options).SelectToken("properties.conditionalFormat");
            Assert.Equal(new[] { "rule-sales", "rule-profit" }, rules.Select(r => (string)r["id"]));
        }

        [Fact]
        public void A_1_6_CN_kpi_matrix_and_map_without_pivot_groups_are_migrated()
        {
            var binding = new { dataBinding = new { pivotSetting = new { collection = new { options = new { } }, location = new { options = new { } } } } };
            var doc = Doc("1.6-CN",
                new { id = "kpi", pageId = "p1", name = "Kpi", content = new { scenarioType = "pivotChart", chartType = "kpiMatrix", binding.dataBinding }, options = new { properties = new { } } },
                new { id = "map", pageId = "p1", name = "Map", content = new { scenarioType = "pivotChart", chartType = "map", binding.dataBinding }, options = new { properties = new { } } });

            Assert.Equal(new[] { "kpi", "map" }, Migrate(doc).Scenarios.Select(s => s.Id));
        }

        [Fact]
        public void A_1_6_date_range_slicer_without_a_stored_range_is_migrated()
        {
            var doc = Doc("1.6", new { id = "dates", pageId = "p1", name = "Dates", content = new { scenarioType = "dateRangeSlicer", dataBinding = new { datasetId = "ds1", columnNames = new[] { "day" } } }, options = new { properties = new { } } });

            var slicer = Assert.Single(Migrate(doc).Scenarios);

            Assert.Equal("dates", slicer.Id);
        }

        [Fact]
        public void A_1_5_CN_scenario_in_a_container_on_a_fixed_mobile_page_is_scaled_by_the_container_mobile_layout()
        {
            // The container is 200 x 300 on mobile from top 100 (1000 x 1000 on the desktop); the
            // scenario fills its top 100 x 100 on mobile. The default margin is 6.
            var doc = Doc("1.5-CN",
                new { id = "box", pageId = "p1", name = "Box", content = new { scenarioType = "container", layout = new { left = 0, top = 0, width = 1000, height = 1000 }, mobileLayout = new { left = 0, top = 100, width = 200, height = 300 } }, options = new { properties = new { } } },
                new { id = "pic", pageId = "p1", name = "Logo", content = new { scenarioType = "picture", containerId = "box", layout = new { left = 0, top = 0, width = 100, height = 100 }, mobileLayout = new { left = 0, top = 100, width = 100, height = 100 } }, options = new { properties = new { } } });

            var picture = Migrate(doc).Scenarios.Single(s => s.Id == "pic");

            // 100 * (300 - 6) / 300 high, 100 * (200 - 6) / 200 wide.
            var mobileLayout = ((JObject)picture.Content)["mobileLayout"];
            Assert.Equal(98m, (decimal)mobileLayout["height"]);
            Assert.Equal(97m, (decimal)mobileLayout["width"]);
        }
    }
}

namespace Dashboards.Tests
{
    public class WorkerStartFailureTests
    {
        [Fact]
        public void The_worker_ends_with_code_1_when_its_host_cannot_start()
        {
            // The port the worker is told to listen on is already taken.
            var taken = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            taken.Start();
            try
            {
                var configuration = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(System.AppContext.BaseDirectory.TrimEnd('/')));
                var start = new System.Diagnostics.ProcessStartInfo("dotnet")
                {
                    WorkingDirectory = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.AppContext.BaseDirectory, "../../../../../071_Belrovan/bin", configuration, "net10.0")),
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                foreach (var arg in new[] { "Belrovan.Dashboards.Worker.dll", "--urls=http://127.0.0.1:" + ((System.Net.IPEndPoint)taken.LocalEndpoint).Port, "--Backend:ServerUrl=http://127.0.0.1:1/",
                    "--WorkerConfig:LocalPort=" + Server.Tests.ServerProcess.FreePort(), "--WorkerConfig:ServerPort=" + Server.Tests.ServerProcess.FreePort() })
                {
                    start.ArgumentList.Add(arg);
                }
                using var worker = System.Diagnostics.Process.Start(start);
                var output = worker.StandardOutput.ReadToEndAsync();
                var errors = worker.StandardError.ReadToEndAsync();
                try
                {
                    Assert.True(worker.WaitForExit(60000), "still running");
                    Assert.True(worker.ExitCode == 1, worker.ExitCode + output.Result + errors.Result);
                }
                finally
                {
                    if (!worker.HasExited) worker.Kill(true);
                }
            }
            finally
            {
                taken.Stop();
            }
        }
    }
}
