using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Dashboards.Plugin.GraphQL;
using GrapeCity.Enterprise.Dashboards.Plugin.Migration;
using GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators;
using GrapeCity.Enterprise.Dashboards.Plugin.Models;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Grapecity.Enterprise.Server.Plugins;
using GrapeCity.Enterprise.Storage.Facade;
using GraphQL.Types;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ServerDocumentType = Grapecity.Enterprise.Server.Plugins.DocumentType;

namespace GrapeCity.Enterprise.Dashboards.Plugin
{
    /// <summary>
    /// Entry class of the dashboards plug-in: dashboard documents (dbd) with their format
    /// migrators, the viewer/designer pages, pivot queries, dashboard resources and the PDF
    /// export through the dashboard worker (dbd$export).
    /// </summary>
    public class DashboardPlugin : ServerPlugin
    {
        /// <summary>
        /// The plug-in, licence and settings key ("dashboards:…" settings, HasLicense("dashboards")).
        /// </summary>
        public const string DASHBOARDS_PLUGIN_KEY = "dashboards";

        internal const string DashboardDocType = "dbd";

        public DashboardPlugin() : base(DASHBOARDS_PLUGIN_KEY, "Dashboards Plugin")
        {
            Description = "Dashboards module";
            Licenseable = true;
            DocumentTypes = new[]
            {
                new ServerDocumentType(DashboardDocType, "Dashboard", "Dashboard", string.Empty, new[] { "dbd" }, new[] { "application/json" }),
            };
            EndPoints = new[]
            {
                new EndPoint { Url = "/dashboards", AuthorizationRequired = true },
                new EndPoint { Url = "/api/dashboards", AuthorizationRequired = true },
                new EndPoint { Url = "/api/pivot", AuthorizationRequired = true },
                new EndPoint { Url = "/api/dashboardResources", AuthorizationRequired = true },
            };
            // The groups and keys that Utils.ConfigurationUtils.V5_1_To_V6_0 splits the settings into.
            Settings = new[]
            {
                new SettingsGroup
                {
                    Key = "dashboardsConfiguration",
                    Name = "Dashboards Settings",
                    Properties = new[]
                    {
                        new PropertyDescriptor("Max Aggregated Data Points", "int", "maxAggregatedDataPoints") { DefaultValue = 20000 },
                        new PropertyDescriptor("Enable Developer Mode", "bool", "enableDeveloperMode") { DefaultValue = false },
                        new PropertyDescriptor("Not In Iframe By Default For Certified Visuals", "bool", "notInIframeByDefaultForCertifiedVisuals") { DefaultValue = false },
                    }
                },
                new SettingsGroup
                {
                    Key = "dashboardsViewerConfiguration",
                    Name = "Dashboards Viewer Settings",
                    Properties = new[]
                    {
                        new PropertyDescriptor("Default Viewer", "string", "defaultViewer") { DefaultValue = "full" },
                        new PropertyDescriptor("Enable PDF Export", "bool", "enablePdfExport") { DefaultValue = true },
                        new PropertyDescriptor("Click Action", "string", "clickAction") { DefaultValue = "" },
                        new PropertyDescriptor("Context Menu Actions", "string", "contextMenuActions") { DefaultValue = "" },
                        new PropertyDescriptor("Container Filter Scope", "string", "containerFilterScope") { DefaultValue = "" },
                    }
                },
                new SettingsGroup
                {
                    Key = "dashboardsDesignerConfiguration",
                    Name = "Dashboards Designer Settings",
                    Properties = new[]
                    {
                        new PropertyDescriptor("Show Wizard", "bool", "showWizard") { DefaultValue = true },
                    }
                },
            };
        }

        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddScoped<PermissionHelper>();
            services.AddScoped<IMigreateExecuteSession, MigreateExecuteSession>();
            services.AddScoped<IDocumentMigrator, V0_To_V1_2>();
            services.AddScoped<IDocumentMigrator, V1_2_To_V1_5>();
            services.AddScoped<IDocumentMigrator, V1_5_To_V1_5_CN>();
            services.AddScoped<IDocumentMigrator, V1_5_CN_To_V1_6>();
            services.AddScoped<IDocumentMigrator, V1_6_To_V1_6_CN>();
            services.AddScoped<IDocumentMigrator, V1_6_CN_To_V4_0>();
            services.AddScoped<IDocumentMigrator, V4_0_To_V4_1>();
            services.AddScoped<IDocumentMigrator, V4_1_To_V5_0>();
            services.AddScoped<IDocumentMigrator, V5_0_To_V5_1>();
            services.AddScoped<IDocumentMigrator, V5_1_To_V6_0>();
            services.AddScoped<IDocumentMigrator>(sp => new V6_0_To_V6_0_1(sp.GetService<IModelXAnalyzer>(), sp.GetService<ILogger<V6_0_To_V6_0_1>>()));
            services.AddScoped<IDocumentMigrator>(sp => new V6_0_1_To_V6_0_2(sp.GetService<IMigreateExecuteSession>()));
            services.AddScoped<IDocumentMigrator, V6_0_2_To_V6_0_3>();
            services.AddScoped<IDocumentMigrationManager<Dashboard>>(sp => new DocumentMigrationManager<Dashboard>(
                sp.GetServices<IDocumentMigrator>(), sp.GetService<ILogger<DocumentMigrationManager<Dashboard>>>()));
        }

        /// <summary>
        /// Splits settings saved before 6.0 into the viewer and designer groups.
        /// </summary>
        public void Configure(IStorageSessionFactory sessionFactory)
        {
            ConfigurationHelper.tryUpdateSetting(sessionFactory);
        }

        public override IReadOnlyList<IGraphType> GetGraphQlDocumentExtensions(IComplexGraphType documentType)
        {
            return new IGraphType[]
            {
                new ReferencedDataDocumentType(),
                new CalculatedExpressionType(),
                new DashboardDatasetProfileType(),
                new DashboardParameterDescriptionType(),
            };
        }
    }
}
