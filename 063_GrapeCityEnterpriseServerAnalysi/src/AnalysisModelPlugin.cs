/*
 * Plugs the analysis-model feature into the server host. The constructor declares the plugin's
 * authorized endpoints and the embedded client scripts and themed stylesheets it adds to designer
 * and viewer pages. ConfigureServices registers the plugin's services and picks a Redis-backed or
 * in-memory store for cache-mode reload tasks from configuration. Configure tells the storage
 * session how to read data source and model attachments, and which cache-mode model documents
 * always keep their versions.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using GrapeCity.Enterprise.Analysis.Modeling.Servicing;
using GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX;
using GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Extensions;
using GrapeCity.Enterprise.Server.AnalysisModel.Helper;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;
using GrapeCity.Enterprise.Server.AnalysisModel.Query;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Server.Plugins;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using CacheModeReload = GrapeCity.Enterprise.Server.AnalysisModel.Models.CacheModeReload;
using CacheModeTask = GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode.ReloadCacheProcessor;
using ConfigKey = GrapeCity.Enterprise.Server.AnalysisModel.Extensions.ConfigurationKeys;
using DataAnalysisModelSerializer = GrapeCity.Enterprise.Analysis.Modeling.Serialization.DataAnalysisModelSerializer;
using DataAnalysisModelDocument = GrapeCity.Enterprise.Server.AnalysisModel.AnalysisDataModelDocument;
using DistributedCacheMode = GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode.RedisCacheModeTaskStore;
using Document = Grapecity.Enterprise.Server.Storage.Document;
using LocalCacheMode = GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode.MemoryCacheModeTaskStore;
using System;
using System.Net.Http;
using System.Threading;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public class AnalysisModelPlugin : ServerPlugin
    {
        public AnalysisModelPlugin() : base("analysis", "Analysis Model Plugin")
        {
            Description = "Analysis Model Plugin";
            IconCssClass = "mdi mdi-shape-plus";
            Licenseable = false;
            // Every endpoint here requires authorization, including the create and edit pages.
            EndPoints = new EndPoint[]
            {
                new EndPoint { Url = "/api/analysis", AuthorizationRequired = true },
                new EndPoint { Url = "/analytics/create", AuthorizationRequired = true },
                new EndPoint { Url = "/analytics/edit", AuthorizationRequired = true }
            };
            // Each client bundle is registered as a script plus a theme stylesheet whose resource
            // name keeps the {theme} placeholder. The sidebar-tab and context-reload bundles go to
            // both the report viewer and the report designer. The cache data management bundle
            // goes to both the data source designer and the data source viewer.
            Assets = new[]
            {
                Asset.JsFile(AssetTarget.DataAnalyts, "analysis-designer-app.js", Embedded("ClientApp.dist.analysis-designer-app.js")),
                Asset.ThemeFile(AssetTarget.DataAnalyts, "analysis-designer-app.css", EmbeddedTheme("ClientApp.dist.analysis-designer-app.{theme}.css")),
                Asset.JsFile(AssetTarget.ReportView, "analysis-sidebar-tab.js", Embedded("ClientApp.dist.analysis-sidebar-tab.js")),
                Asset.ThemeFile(AssetTarget.ReportView, "analysis-sidebar-tab.css", EmbeddedTheme("ClientApp.dist.analysis-sidebar-tab.{theme}.css")),
                Asset.JsFile(AssetTarget.ReportDesigner, "analysis-sidebar-tab.js", Embedded("ClientApp.dist.analysis-sidebar-tab.js")),
                Asset.ThemeFile(AssetTarget.ReportDesigner, "analysis-sidebar-tab.css", EmbeddedTheme("ClientApp.dist.analysis-sidebar-tab.{theme}.css")),
                Asset.JsFile(AssetTarget.ReportView, "analysis-context-reload.js", Embedded("ClientApp.dist.analysis-context-reload.js")),
                Asset.ThemeFile(AssetTarget.ReportView, "analysis-context-reload.css", EmbeddedTheme("ClientApp.dist.analysis-context-reload.{theme}.css")),
                Asset.JsFile(AssetTarget.ReportDesigner, "analysis-context-reload.js", Embedded("ClientApp.dist.analysis-context-reload.js")),
                Asset.ThemeFile(AssetTarget.ReportDesigner, "analysis-context-reload.css", EmbeddedTheme("ClientApp.dist.analysis-context-reload.{theme}.css")),
                Asset.JsFile(AssetTarget.DataSourceDesigner, "analysis-cache-data-management.js", Embedded("ClientApp.dist.analysis-cache-data-management.js")),
                Asset.ThemeFile(AssetTarget.DataSourceDesigner, "analysis-cache-data-management.css", EmbeddedTheme("ClientApp.dist.analysis-cache-data-management.{theme}.css")),
                Asset.JsFile(AssetTarget.DataSourceView, "analysis-cache-data-management.js", Embedded("ClientApp.dist.analysis-cache-data-management.js")),
                Asset.ThemeFile(AssetTarget.DataSourceView, "analysis-cache-data-management.css", EmbeddedTheme("ClientApp.dist.analysis-cache-data-management.{theme}.css")),
            };
        }

        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            // The factory is shared for the whole application, while each scope gets its own
            // IContextValueProvider.
            services.AddSingleton<ContextValueProviderFactory>()
                .AddScoped<IContextValueProvider, ContextValueProvider>();

            services.AddScoped<InternalServices.IBindingValidatorFactory, BindingValidatorFactory>();
            services.AddScoped<IGeneratePreviewSQLService, GeneratePreviewSQLServiceImpl>();

            // The compressor is registered as a single shared instance, so any state it holds is
            // shared across requests.
            services.AddSingleton<ILocalEntityCompressor, 
                Server.AnalysisModel.ExposedService.LocalEntityCompressorImpl>();

            services.AddAnalyticModelService();
            // This named client has no client-side timeout, so a call waits until the remote side
            // responds or the request is cancelled. Redirects are not followed, so a 3xx response
            // reaches the caller unchanged.
            services.AddHttpClient("for-security-filter", (client) =>
            {
                client.Timeout = Timeout.InfiniteTimeSpan;
            }).ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler()
                {
                    AllowAutoRedirect = false
                };
            });
            // Lock services are scoped, but they share one singleton ILockStore, so locks taken in
            // different scopes see the same store.
            services.AddScoped<ILockService, LockService>();
            services.AddSingleton<ILockStore, LockStore>();
            services.AddSingleton<CacheModeManager>();
            // Registers ReloadCacheProcessor as a local processor under the task name
            // "reload-data-model-cache", passing a new CacheModeReload instance.
            services.RegisterScheduleTaskProcessor(
                TaskProcessorRegistry.RegisterLocalProcessor<CacheModeTask>("reload-data-model-cache",
                    new CacheModeReload()));

            // Only a value that bool.TryParse accepts as true turns this on. Parsing ignores case,
            // so "True" and "true" both work. A missing value or text such as "yes" or "1" leaves
            // the flag false.
            var enableMultipleServers = bool.TryParse(configuration[ConfigKey.EnableMultipleServers], out var bEnableMultipleServers) && bEnableMultipleServers;
            if (enableMultipleServers)
            {
                var config = configuration[ConfigKey.DistributedMemoryCache_ConfigString];
                // Startup stops here rather than registering a distributed store with no
                // connection string. An empty value fails the same way as a missing one.
                if (string.IsNullOrEmpty(config))
                {
                    throw new Exception("Invalid redis config string configuration.");
                }
                
                // The factory runs only when the store is first resolved. It receives the captured
                // config string and a logger built from the container's ILoggerFactory.
                services.AddSingleton<ICacheModeTaskStore>(provider =>
                    new DistributedCacheMode(
                        config,
                        provider.GetRequiredService<ILoggerFactory>().CreateLogger<ICacheModeTaskStore>()));
            }
            else
            {
                // With a single server, cache-mode tasks are kept in process memory, so they are
                // not seen by other instances.
                services.AddSingleton<ICacheModeTaskStore, LocalCacheMode>();
            }

            services.AddAnalysisResultCacheProvider();
            services.AddModelCAnalysisResultCache();
            services.AddModelXAnalysisResultCache();
            services.AddModelXAnalyzerFactory();
            services.AddModelXAnalyzer();
            services.AddDataModelQuery().AddQueryEndpointCache();
        }

        public const int LocalEntityRowCount = 2000;
        public const int LocalEntityColumnCount = 14;

        public void Configure(IStorageSessionFactory sessionFactory)
        {
            // Only reading is supported for these attachments: the serialize delegate always
            // throws NotSupportedException, so writing them through the session fails.
            sessionFactory.RegisterAttachmentSerializer<DataSourceDocument>(datasourceInfo =>
                throw new NotSupportedException("This method shouldn't be invoked"),
                stream => stream.Deserialize<DataSourceDocument>());

            sessionFactory.RegisterAttachmentSerializer<DataAnalysisModelDocument>(datasourceInfo =>
                throw new NotSupportedException("This method shouldn't be invoked"),
                stream => stream.Deserialize<DataAnalysisModelDocument>());

            // An IDataAnalysisModel attachment is read as the document wrapper first. Its
            // DataAnalysisModel payload is then converted with FromJObject, passing false as the
            // second argument.
            sessionFactory.RegisterAttachmentSerializer<IDataAnalysisModel>(datasourceInfo =>
                throw new NotSupportedException("This method shouldn't be invoked"),
                stream =>
                {
                    var document = stream.Deserialize<DataAnalysisModelDocument>();
                    return DataAnalysisModelSerializer.FromJObject(document.DataAnalysisModel, false);
                });
            // Documents that match all three conditions always keep their versions: type "smdsc",
            // extension "modelx" and meta ANALYSIS_MODEL_TYPE equal to "CacheMode". Leading dots
            // are trimmed before the extension is compared, so both ".modelx" and "modelx" match.
            // The extension and meta comparisons are case-sensitive.
            sessionFactory.VersionUpdateConfig()
                    .Config<Document>(env => env.Value.DocumentType == Constants.SEMANTIC_DATA_SOURCE_DOC_TYPE
                    && env.Value.FileExt.TrimStart('.') == Constants.ANALYSIS_DATA_MODEL_DOC_EXT
                    && Utils.GetMetaValue(env.Value.Meta, "ANALYSIS_MODEL_TYPE") == "CacheMode",
                      VersionUpdateOptions.AlwaysKeepVersion);
        }
    }
}
