/*
 * Registers the dataset plugin's services in the dependency injection container and runs one
 * storage cleanup step. ConfigureServices wires the database cluster client, model drafts, data
 * provider management with optional proxy credentials, COT and push dataset managers with on-disk
 * temp folders, scheduled task processors, an in-memory database operation service, and the
 * analyzers and result caches. Most registrations use factories, so configuration is read and
 * folders are created when a service is first resolved, not when this method runs.
 * RemovePluginTagsMigration deletes the tags with three reserved names in one storage session.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.CotManager;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Grapecity.Enterprise.Server.Dataset.Analyzer.COT;
using Grapecity.Enterprise.Server.Dataset.Analyzer.PushDataset;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;
using Grapecity.Enterprise.Server.Dataset.Analyzer.StreamDataset;
using Grapecity.Enterprise.Server.Dataset.COT;
using Grapecity.Enterprise.Server.Dataset.GlobalLockService;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.DependencyInjection;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Server.Dataset.Services.Interactions;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Server.Semantic;
using Grapecity.Enterprise.Server.Dataset;


namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetPlugin : ServerPlugin
    {
        /// <summary>
        /// The outer configuration is used directly only by the extension methods that accept it
        /// and by DataSourceFileHelper; the factory lambdas below resolve IConfiguration from the
        /// container again at resolve time.
        /// </summary>
        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddMonetDbClusterClient(configuration);
            // add monetdb cluster functionalities services. 
            services.AddMonetDbClusterFunctionalities();

            // The model editor's user comes from the current HTTP context, so it is null when the
            // editor is resolved outside a request.
            services.AddModelDraftStorage(3, ModelEditorHashClearInterval)
                    .AddModelDraftApi()
                    .AddModelEditor(svcProvider => svcProvider.GetService<IHttpContextAccessor>()?.HttpContext?.User);

            // As a singleton, the "DataExtraction" section is bound once on first resolve; later
            // configuration changes are not seen by this instance.
            services.AddSingleton<DataExtractionConfig>(svcProvider =>
            {
                IConfiguration configuration = svcProvider.GetRequiredService<IConfiguration>();
                var dataExtractionConfig = new DataExtractionConfig();
                configuration.Bind("DataExtraction", dataExtractionConfig);
                return dataExtractionConfig;
            });

            // Proxy address and Basic credentials are attached only when present; the credential
            // header is set only if both user name and password are non-empty, so a user name
            // alone sends no header.
            services.AddSingleton<IProviderManagerFactory>(svc =>
            {
                var loggerFactory = svc.GetService<ILoggerFactory>();
                var configuration = svc.GetService<IConfiguration>();
                var providersConfig = new ProvidersConfig();
                configuration.Bind("DataProviders", providersConfig);
                var proxyProvider = new ProxyProvider();
                var customConfiguration = svc.GetRequiredService<IConfiguration>();
                var proxyUri = customConfiguration["DataSourceProxy:URI"];
                if (!string.IsNullOrEmpty(proxyUri))
                {
                    proxyProvider.ProxyUri = proxyUri;
                }
                var userName = customConfiguration["DataSourceProxy:Auth:UserName"];
                if (!string.IsNullOrEmpty(userName))
                {
                    var password = customConfiguration["DataSourceProxy:Auth:Password"];
                    if (!string.IsNullOrEmpty(password))
                    {
                        // Basic credentials are "user:password" in UTF-8, then Base64; for example
                        // user "u" and password "p" give "u:p", encoded as "dTpw".
                        var authBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
                        proxyProvider.AuthenticationHeaderValue = new AuthenticationHeaderValue("Basic", authBase64);
                    }
                }
                return new DataProviderManagerFactory(providersConfig, proxyProvider, loggerFactory);
            });

            // Scoped, so each request scope gets its own provider manager bound to that request's
            // user; outside a request the user passed to UserContextProvider is null.
            services
                .AddScoped<IProviderManager, DataProviderManager>(svcProvider =>
                {
                    var factory = svcProvider.GetService<IProviderManagerFactory>();
                    var config = svcProvider.GetRequiredService<DataExtractionConfig>();
                    var user = svcProvider.GetService<IHttpContextAccessor>()?.HttpContext?.User;
                    var contextProvider = new UserContextProvider(user);
                    return new DataProviderManager(factory, config, contextProvider);
                })
                .AddScoped<IDatasetManager, DatasetManager>();

            // Several of these extension methods read the outer configuration immediately while
            // services are being registered.
            services
                .AddSingleton<ITenantService, TenantService>()
                .AddDatasetTaskManagerService(configuration)
                .AddDatasetModelValidator()
                .AddDatasetService()
                .AddDataSourceService()
                .AddGlobalLockService(configuration);

            services.AddIncrementalUpdateContextProviderBuilder();

            services.AddSingleton<ICotStateManager, CotStateManager>();

            // The first factory gives the temp folder under the code base directory and creates it
            // if it is absent. The third argument is passed as null. The last factory builds a CUD
            // SQL redirector over the cluster client, so IMonetDbClusterClient must be registered,
            // as it is at the top.
            services.AddCotManager(_ =>
            {
                var codeDirectory = CodeBaseDirectoryHelper.GetCodeBaseDirectory();
                var tempFilePath = Path.Combine(codeDirectory, "CotTempFiles");
                if (!Directory.Exists(tempFilePath))
                {
                    Directory.CreateDirectory(tempFilePath);
                }
                return tempFilePath;
            },
                    _ => 10,
                    null,
                    svc =>
                        new DefaultCUDSqlRedirector(
                            svc.GetService<ILoggerFactory>(),
                            svc.GetRequiredService<IMonetDbClusterClient>())
                    );
            // The bridge factory is shared by the whole app, while each scope gets its own bridge.
            services.AddSingleton<IDataSourceBridgeFactory, DataProviderServiceFactory>()
                    .AddScoped<IDataSourceBridge, DataProviderService>();
            services.AddScoped<ISchemaDefinitionService, SchemaDefinitionService>();

            services.AddScoped<IDataSourceAPIService, DataSourceAPIService>();

            // The keys "cot", "data-source" and "cot-cleanup" bind each processor to its task
            // type; "cot" is registered as a worker processor, and the other two are registered as
            // local processors.
            services.RegisterScheduleTaskProcessor(
                TaskProcessorRegistry.RegisterWorkerProcessor<CotWorkerProcessor>("cot", DatasetRefresh.Instance));
            services.RegisterScheduleTaskProcessor(TaskProcessorRegistry.RegisterLocalProcessor<DataSourceExtractProcessor>("data-source", DataSourceExtract.Instance));
            services.RegisterScheduleTaskProcessor(TaskProcessorRegistry.RegisterLocalProcessor<DatasetCleanupProcessor>("cot-cleanup", DatasetCleanup.Instance));
            // The cleanup processor is also registered directly as a singleton, so it can be
            // resolved by its concrete type.
            services.AddSingleton<DatasetCleanupProcessor>();

            // In-memory database operations: the service URL and optional Basic credentials come
            // from the "MemoryDBService" section, using the same rules as the data source proxy
            // above.
            services.AddSingleton<IStreamingDatasetService, StreamingDatasetService>();

            //Memory Db operation provider service
            services.AddSingleton<IDatabaseOperationService>(svc =>
            {
                var configuration = svc.GetRequiredService<IConfiguration>();
                var notifyCenter = svc.GetRequiredService<INotifyCenter>();
                var loggerFactory = svc.GetService<ILoggerFactory>();
                var memoryDbProvider = new DuckDbOperationProviderService.MemoryDbProvider();
                var url = configuration["MemoryDBService:Urls"]?.TrimEnd('/');
                if (!string.IsNullOrEmpty(url))
                {
                    memoryDbProvider.MemoryDbProxyUri = url;
                }
                var userName = configuration["MemoryDBService:Auth:UserName"];
                if (!string.IsNullOrEmpty(userName))
                {
                    var password = configuration["MemoryDBService:Auth:Password"];
                    if (!string.IsNullOrEmpty(password))
                    {
                        var authBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
                        memoryDbProvider.AuthenticationHeaderValue = new AuthenticationHeaderValue("Basic",
                            authBase64);
                    }
                }

                return new DuckDbOperationProviderService(
                    notifyCenter,
                    memoryDbProvider,
                    loggerFactory);
            });

            // Push datasets get their own temp folder under the code base directory, also created
            // on first resolve. The second argument is passed as null.
            services.AddPushDatasetService(svc =>
            {
                var codeDirectory = CodeBaseDirectoryHelper.GetCodeBaseDirectory();
                var tempFilePath = Path.Combine(codeDirectory, "PushDatasetTempFiles");
                if (!Directory.Exists(tempFilePath))
                {
                    Directory.CreateDirectory(tempFilePath);
                }
                return tempFilePath;
            },
                null);
            services.AddSingleton<ICachedModelTaskManager, CachedModelTaskManager>();
            // Unlike the factories, this runs right away during registration, using the
            // configuration passed to this method.
            DataSourceFileHelper.InitFileContentDict(configuration);

            // The COT, stream and push dataset kinds each get an analyzer factory, an analyzer and
            // a result cache on top of the shared cache provider.
            services.AddAnalysisResultCacheProvider()
                    .AddSingleton<ICotUseRecordService, CotUseRecordService>()
                    .AddCOTAnalyzerFactory()
                    .AddCOTAnalyzer()
                    .AddCOTAnalysisResultCache()
                    .AddStreamDatasetAnalyzerFactory()
                    .AddStreamDatasetAnalyzer()
                    .AddStreamDatasetAnalysisResultCache()
                    .AddPushDatasetAnalyzerFactory()
                    .AddPushDatasetAnalyzer()
                    .AddPushDatasetAnalysisResultCache();

            // The analysis service the dashboards' worker export asks for, on the cluster's first node.
            services.AddAnalysisCache()
                    .AddAnalysisDbInfoProvider(svc => svc.GetRequiredService<Belrovan.CotManager.Facade.IMonetDbClusterAdapter>().GetAll().GetAwaiter().GetResult().First())
                    .AddScoped<GrapeCity.Enterprise.AnalysisService.Facade.IAnalysisService, AnalysisService>();

            // Registers the query endpoint together with accessors for the MVC action context and
            // a Redis client factory.
            services.AddQueryEndpoint();
			services.AddSingleton<IActionContextAccessor, ActionContextAccessor>();
            services.AddSingleton<IFullRedisClientFactory, FullRedisClientFactory>();
        }

        /// <summary>
        /// Removes the three reserved plugin tags from storage. The session is opened as the local
        /// admin, so the query and deletes are not limited by a user's permissions.
        /// </summary>
        private void RemovePluginTagsMigration(IStorageSessionFactory engine)
        {
            using (var session = engine.OpenSession(Users.LocalAdmin))
            {
                // ToList collects the matching ids before any delete runs, so the query is
                // finished before the session changes. When no tag matches, nothing is deleted.
                session.Query<Tag>()
                    .Where(t => t.Value.Name == "$$Dataset" ||
                                t.Value.Name == "$$DataSource" ||
                                t.Value.Name == "$$SemanticModel").Select(t => t.Id)
                    .ToList().ForEach(id => session.Delete<Tag>(id));
                // Deletes are queued in the session and written only by ApplyChanges. If an
                // exception occurs before this line, none of the deletes are written.
                session.ApplyChanges();
            }
        }
    }
}
