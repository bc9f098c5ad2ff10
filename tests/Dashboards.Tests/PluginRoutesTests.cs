using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Belrovan.SharedResources.Plugin;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Server.Tests;
using Xunit;

namespace Dashboards.Tests
{
    /// <summary>
    /// The started server on a storage database of this fixture's own, which the tests also open
    /// with the server's storage registrations and the shared-resources plug-in's collections; and
    /// an analysis model saved over a sales table in a PostgreSQL database of the fixture's own.
    /// </summary>
    public sealed class StartedServerWithSales : StartedServer
    {
        private readonly string _prefix = "dashboards_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private ServiceProvider _storage;
        private Task<string> _model;

        public string Sales => ServerProcess.Connection(_prefix + "_sales");

        public IStorageSession OpenSession() => _storage.GetRequiredService<IStorageSessionFactory>().OpenSession(Users.LocalAdmin);

        protected override Task<ServerProcess> StartServerAsync(Dictionary<string, string> settings)
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Storage:StorageType"] = "Postgres",
                ["Storage:ConnectionString"] = settings["Storage:ConnectionString"] = ServerProcess.Connection(_prefix + "_storage"),
            }).Build();
            var services = new ServiceCollection().AddLogging().AddSingleton<IConfiguration>(configuration)
                .AddSingleton(new PluginRepository { new PluginInfo(new ServerAsPlugin()), new PluginInfo(new SharedResourcesPlugin()) });
            StorageServicesConfiguration.AddStorage(services, configuration);
            _storage = services.BuildServiceProvider();
            return base.StartServerAsync(settings);
        }

        /// <summary>
        /// The id of a direct-mode model over sales(sale_id, region, amount, sale_date), made and
        /// saved once through the analysis plug-in's routes.
        /// </summary>
        public Task<string> SalesModelAsync() => _model ??= CreateModelAsync();

        private async Task<string> CreateModelAsync()
        {
            await AdminCommandAsync($"create database {_prefix}_sales");
            await using (var connection = new NpgsqlConnection(Sales))
            {
                await connection.OpenAsync();
                await new NpgsqlCommand("create table sales (sale_id int primary key, region text, amount numeric(10,2), sale_date date);" +
                    "insert into sales values (1, 'North', 10, '2024-01-05'), (2, 'South', 30, '2024-02-10'), (3, 'East', 20, '2024-02-20'), (4, 'North', 5, '2024-03-01'), (5, 'West', 1, '2024-03-15')",
                    connection).ExecuteNonQueryAsync();
            }
            var created = await PostAsync("api/analysis/autocreate", new
            {
                DataSourceInfo = new { Id = "ds1", Type = 0, Provider = "Postgres", ConnectionString = Sales },
                Options = new { LimitedTableNames = new[] { new { Schema = "public", Table = "sales" } } },
                ModelType = 0,
            });
            var saved = await PostAsync("api/analysis/save", new
            {
                DataSourceInfos = new[] { created.SelectToken("result.dataSource") },
                Model = created.SelectToken("result.model"),
                DocumentTitle = "Sales",
                ModelType = 0,
            });
            return (string)saved.SelectToken("result.newDocumentId") ?? throw new InvalidOperationException(saved.ToString());
        }

        protected override async Task StopServerAsync()
        {
            await base.StopServerAsync();
            await _storage.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await AdminCommandAsync($"drop database if exists {_prefix}_sales with (force)");
            await AdminCommandAsync($"drop database if exists {_prefix}_storage with (force)");
        }
    }

    /// <summary>Routes of the dashboards (070 over 059), reporting (091) and shared-resources (097) plug-ins.</summary>
    public class PluginRoutesTests : IClassFixture<StartedServerWithSales>
    {
        private readonly StartedServerWithSales _host;

        public PluginRoutesTests(StartedServerWithSales host) => _host = host;

        /// <summary>The columns of one pivot or table of the dashboards' pivot route, each as text.</summary>
        private async Task<string[][]> PivotAsync(string kind, object query)
        {
            var model = await _host.SalesModelAsync();
            var response = await _host.Admin.PostAsync($"api/pivot?datasetId={model}", StartedServer.Json(JsonConvert.SerializeObject(new[] { query })));
            var body = JObject.Parse(await response.Content.ReadAsStringAsync());
            var result = body.Properties().Single(p => string.Equals(p.Name, kind, StringComparison.OrdinalIgnoreCase)).Value.Single().First();
            Assert.True(result is JArray, body.ToString());
            return result.Select(column => column.Select(v => Convert.ToString(((JValue)v).Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
        }

        private async Task<string[][]> SqlAsync(string sql)
        {
            await using var connection = new NpgsqlConnection(_host.Sales);
            await connection.OpenAsync();
            await using var reader = await new NpgsqlCommand(sql, connection).ExecuteReaderAsync();
            var rows = new List<string[]>();
            while (await reader.ReadAsync())
            {
                rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture)).ToArray());
            }
            return Enumerable.Range(0, rows.FirstOrDefault()?.Length ?? 0).Select(i => rows.Select(row => row[i]).ToArray()).ToArray();
        }

        /// <summary>The rows of the columns in the order of their first cell.</summary>
        private static string[][] ByRow(string[][] columns) =>
            Enumerable.Range(0, columns[0].Length).Select(i => columns.Select(column => column[i]).ToArray()).OrderBy(row => row[0], StringComparer.Ordinal).ToArray();

        private static object Column(string name, string subColumnType = "None") => new { tableName = "sales", columnId = name, subColumnType };

        private static object Sum => new { aggregationType = "sum", column = Column("amount") };

        [Fact]
        public async Task Pivot_dimensions_and_detail_tables_keep_a_descending_order()
        {
            var byValue = await PivotAsync("pivot", new
            {
                pivots = new[] { new { id = "p", dimensions = new[] { new { column = Column("region"), orderBy = new { type = "value", order = "descending", value = Sum } } }, values = new[] { Sum } } },
                tables = new object[0],
            });
            // Each dimension member comes with its place in the dimension's order.
            Assert.Equal(ByRow(await SqlAsync("select region, row_number() over (order by sum(amount) desc), sum(amount)::float8 from sales group by region")), ByRow(byValue));

            var detail = await PivotAsync("table", new
            {
                pivots = new object[0],
                tables = new[] { new { id = "t", dimensions = new[] { new { column = Column("sale_id"), orderBy = new { type = "auto", order = "descending" } } }, options = new { capacity = 3, index = 0 } } },
            });
            Assert.Equal(await SqlAsync("select sale_id from sales order by sale_id desc limit 3"), detail);
        }

        [Fact]
        public async Task A_date_part_is_a_pivot_dimension()
        {
            var byMonth = await PivotAsync("pivot", new
            {
                pivots = new[] { new { id = "p", dimensions = new[] { new { column = Column("sale_date", "Month"), orderBy = new { type = "auto", order = "ascending" } } }, values = new[] { Sum } } },
                tables = new object[0],
            });
            Assert.Equal(ByRow(await SqlAsync("select m, row_number() over (order by m), s from (select extract(month from sale_date)::int m, sum(amount)::float8 s from sales group by 1) g")), ByRow(byMonth));
        }

        [Fact]
        public async Task An_analysis_model_is_reported_to_dashboards_as_a_dataset()
        {
            var model = await _host.SalesModelAsync();
            var access = JArray.Parse(await (await _host.Admin.PostAsync("api/dashboardResources/EnsureDocumentAccess", StartedServer.Json(new[] { model }))).Content.ReadAsStringAsync());
            Assert.Equal(2, (int)Assert.Single(access)["type"]);
        }

        [Fact]
        public async Task Report_caching_settings_are_declared_and_bound_by_what_an_admin_sets()
        {
            var settings = JArray.Parse(await _host.Admin.GetStringAsync("admin/api/settings"));
            var reports = settings.Single(p => (string)p["key"] == "reports");
            Assert.Contains("cachingSettings", reports.SelectTokens("settings[?(@.key=='reporting')].properties[*].valuePath").Select(t => (string)t));
            var (id, _) = (await _host.UploadAsync(("cover.png", "image/png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1 })))["cover"];

            // Off until an admin turns it on: the report's settings can't be changed.
            var off = JObject.Parse(await _host.Admin.GetStringAsync($"api/reporting/caching/settings/{id}"));
            Assert.False((bool)off["cacheEnabled"]);
            Assert.Equal(HttpStatusCode.BadRequest, (await _host.Admin.PostAsync($"api/reporting/caching/settings/{id}", StartedServer.Json(new { ReportCacheEnabled = true }))).StatusCode);

            var system = new { Enabled = true, AllowUserToChangeExpiry = true, AllowUserToChangeType = false, Type = "Full", Interval = "Day", Value = 2 };
            var set = await _host.Admin.PostAsync("admin/api/settings/reports/reporting", StartedServer.Json(new { Data = new { cachingSettings = JsonConvert.SerializeObject(system) } }));
            Assert.True(set.IsSuccessStatusCode, await set.Content.ReadAsStringAsync());
            var on = JObject.Parse(await _host.Admin.GetStringAsync($"api/reporting/caching/settings/{id}"));
            Assert.Equal((true, false, 1, 2), ((bool)on["cacheEnabled"], (bool)on["reportCacheEnabled"], (int)on["interval"], (int)on["value"]));
        }

        [Fact]
        public async Task Fonts_and_images_are_stored_under_the_types_the_plugin_declares()
        {
            var font = await _host.PostAsync("api/resources/font", new { Title = "Body", Ext = "ttf", FontType = "local", LocalFontData = Convert.ToBase64String(new byte[] { 0, 1, 0, 0 }) });
            var document = await _host.GraphQlAsync($"{{ document(id: \"{(string)font["result"]}\") {{ type }} }}");
            Assert.Equal("font/ttf", (string)document.SelectToken("data.document.type"));

            var (image, stored) = (await _host.UploadAsync(("banner.png", "image/png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 2 })))["banner"];
            Assert.Equal("image/png", (string)stored["documentType"]);
            Assert.Equal("valid", await _host.Admin.GetStringAsync($"api/urlchecker?portal=resource-portal&path=/resource/documenttypes/image/documents/{image}"));
        }

        [Fact]
        public async Task A_custom_visual_is_served_unless_it_needs_a_licence()
        {
            string Store(bool authRequired)
            {
                using var session = _host.OpenSession();
                var attachment = session.UploadAttachment<Document>(new MemoryStream(Encoding.UTF8.GetBytes("{\"name\":\"bars\"}")));
                var id = session.Add(new Document { Title = "Bars " + authRequired, DocumentType = "visual", FileExt = "visual", IsResource = true }, attachment).Id;
                session.Add(new Visual { DocumentId = id, Name = "bars", DisplayName = "Bars", Configuration = "{}", VisualId = "bars", VisualVersion = "1.0", AuthRequired = authRequired });
                session.ApplyChanges();
                return id;
            }

            var served = JObject.Parse(await _host.Admin.GetStringAsync($"api/resources/visual/{Store(false)}"));
            Assert.Equal(("bars", 3), ((string)served.SelectToken("info.name"), (int)served["cvValidateStatus"]));
            // No licence can be had for a visual that needs one.
            var refused = await _host.Admin.GetAsync($"api/resources/visual/{Store(true)}");
            Assert.Equal((HttpStatusCode.InternalServerError, "Get custom visual license error."), (refused.StatusCode, await refused.Content.ReadAsStringAsync()));
        }
    }
}
