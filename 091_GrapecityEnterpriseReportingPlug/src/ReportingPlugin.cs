using System;
using Grapecity.Enterprise.Reporting.Plugin.Services;
using Grapecity.Enterprise.Reporting.Plugin.Worker;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Reporting.Plugin
{
    /// <summary>
    /// Entry class of the reporting plug-in: report documents (rdl/rdlx, templates, master
    /// reports), its collections and services, export through the reporting worker (rpt$render,
    /// rpt$param) and the scheduler's "reporting" export tasks.
    /// </summary>
    public class ReportingPlugin : ServerPlugin
    {
        /// <summary>
        /// The licence key of the reports plug-in (the "pluginLicense" claim's PluginKey).
        /// </summary>
        public const string REPORTING_PLUGIN_KEY = "reports";

        internal const string ReportDocType = "rdl";
        internal const string TemplateDocType = "rdlx-template";
        internal const string MasterReportDocType = "rdlx-master";

        private const string TemplatesInitializedKey = "ExportSettingTemplatesInitialized";
        private const string TemplateRolesMigratedKey = "ExportSettingTemplateRolesMigrated";
        private const string UserFunctionsInitializedKey = "UserFunctionsInitialized";

        public ReportingPlugin() : base(REPORTING_PLUGIN_KEY, "Reporting Plugin")
        {
            Licenseable = true;
            DocumentTypes = new[]
            {
                new DocumentType(ReportDocType, "Report", "Report", string.Empty, new[] { "rdl", "rdlx" }, new[] { "application/xml" }),
                new DocumentType(TemplateDocType, "Report Template", "Report template", string.Empty, new[] { "rdlx-template" }, new[] { "application/xml" }),
                new DocumentType(MasterReportDocType, "Master Report", "Master report", string.Empty, new[] { "rdlx-master" }, new[] { "application/xml" }),
            };
            EndPoints = new[]
            {
                new EndPoint { Url = "/api/reporting", AuthorizationRequired = true },
                new EndPoint { Url = "/reports", AuthorizationRequired = true },
                new EndPoint { Url = "/templates", AuthorizationRequired = true },
            };
            StorageCollections = new[]
            {
                typeof(Collections.ExportSettingTemplateEntity),
                typeof(Collections.UserFunctionEntity),
            };
            // The keys the plug-in reads as "reports:reporting:<key>" (Utils, the export, report list and
            // designer); the caching settings are the SystemCachingSettings JSON, off until an admin sets them.
            Settings = new[]
            {
                new SettingsGroup
                {
                    Key = "reporting",
                    Name = "Reporting Settings",
                    Properties = new[]
                    {
                        new PropertyDescriptor("Caching Settings", "string", "cachingSettings") { DefaultValue = System.Text.Json.JsonSerializer.Serialize(new SystemCachingSettings()) },
                        new PropertyDescriptor("Hide Blank Page Report", "bool", "hideBlankPageReport") { DefaultValue = false },
                        new PropertyDescriptor("Hide Blank RDL Report", "bool", "hideBlankRDLReport") { DefaultValue = false },
                        new PropertyDescriptor("Enable Chart Wizard", "bool", "enableChartWizard") { DefaultValue = false },
                    }
                },
            };
        }

        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<IRenderSessionManager, RenderSessionManager>();
            services.AddSingleton<IExportSettingTemplateService, ExportSettingTemplateService>();
            services.AddSingleton<IUserFunctionService, UserFunctionService>();
            services.RegisterScheduleTaskProcessor(TaskProcessorRegistry.RegisterWorkerProcessor<ReportingExportWorkerProcessor>("reporting", RptExport.Instance));
        }

        /// <summary>
        /// One-time data steps, each remembered in the plug-in's meta so it runs once.
        /// </summary>
        public void Configure(IStorageSessionFactory sessionFactory, IPluginMeta<ReportingPlugin> pluginMeta,
            IExportSettingTemplateService templateService, IConfiguration configuration, ILogger<ReportingPlugin> logger)
        {
            var isEnEdition = !string.Equals(configuration["ProductEdition"], "ZH", StringComparison.OrdinalIgnoreCase);
            RunOnce(pluginMeta, TemplatesInitializedKey, logger, () => templateService.ApplyMigration(isEnEdition, MigrationType.Init));
            RunOnce(pluginMeta, TemplateRolesMigratedKey, logger, () => MigrateData.BuildInTemplateRoleMigration(sessionFactory));
            RunOnce(pluginMeta, UserFunctionsInitializedKey, logger, () => MigrateData.InitUserFunctionsMigration(sessionFactory));
        }

        private static void RunOnce(IPluginMeta<ReportingPlugin> pluginMeta, string key, ILogger logger, Action step)
        {
            if (pluginMeta.TryGet(key, out var done) && bool.TryParse(done, out var isDone) && isDone)
            {
                return;
            }
            step();
            pluginMeta.AddOrUpdate(key, "True");
            logger.LogInformation(key);
        }
    }
}
