/*
 * Builds the server's startup sequence for the ASP.NET Core host: the constructor fixes edition
 * settings and hands the environment and configuration to static helpers, ConfigureServices
 * registers the infrastructure and application services, and Configure assembles the request
 * pipeline and then runs one-time startup work. The runtime calls them in that order, so anything
 * the constructor initialises is already in place when services are registered. In Configure,
 * middleware runs per request in the order it is added. After the pipeline is built, Configure
 * restores plugin and theme state, migrates the audit log, eagerly creates some singletons and
 * starts the scheduler last.
 */
using CorrelationId;
using CorrelationId.DependencyInjection;
using Belrovan.Server.License;
using Grapecity.Enterprise.LongRunningTask;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Server.Controllers.GraphQl;
using Grapecity.Enterprise.Server.Helpers;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.DistributedCache;
using Grapecity.Enterprise.Server.Services.GoogleApis;
using Grapecity.Enterprise.Server.Services.ImportExportService;
using Grapecity.Enterprise.Server.Services.LanguagePackageService;
using Grapecity.Enterprise.Server.Services.Message;
using Grapecity.Enterprise.Server.Services.Messages;
using Grapecity.Enterprise.Server.Services.NotificationCenter;
using Grapecity.Enterprise.Server.Services.WorkerExecution;
using Grapecity.Enterprise.ViewDataUtils;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;

namespace Grapecity.Enterprise.Server
{
    // Many small methods, each of which configures infrastructure and application services

    public class Startup
    {
        #region Startup

        /// <summary>
        /// Process-wide flag that the constructor always resets to false on each startup.
        /// </summary>
        public static bool IsEnEdition;
        /// <summary>
        /// Reads version.txt from the process's current working directory on every access and trims
        /// surrounding whitespace, so a file containing "1.2\n" yields "1.2"; when the file is
        /// absent the value is an empty string.
        /// </summary>
        public static string CyravexVersion
        {
            get
            {
                if (File.Exists("version.txt"))
                {
                    return File.ReadAllText("version.txt").Trim();
                }
                return "";
            }
        }

        public Startup(IHostEnvironment env, IConfiguration configuration)
        {
            JwtSecurityTokenHandler.DefaultInboundClaimTypeMap.Clear();//Prevent changing the field name of ClaimTypes when reading the information of JWT
            Configuration = configuration;

            // The edition is fixed here rather than read from configuration: the static flag and
            // the "ProductEdition" key are overwritten on every start.
            IsEnEdition = false;
            Configuration["ProductEdition"] = "ZH";

            Log.Information("{@highlightened}", "Cyravex Enterprise is starting...");

            // These static initialisers receive the environment and configuration before
            // ConfigureServices and Configure run, so their extension methods can use them later.
            ServicesExtensions.Init(env, configuration);
            AppExtensions.Init(env, configuration);

            Belrovan.Server.Services.TokenExchangeService.Init(configuration);
        }

        private IConfiguration Configuration { get; }

        #endregion

        #region ConfigureServices

        // This method gets called by the runtime. Use this method to add services to the container.
        // For more information on how to configure your application, visit https://go.microsoft.com/fwlink/?LinkID=398940
        public void ConfigureServices(IServiceCollection services)
        {
            services.ConfigureCookie();

            // Compression over HTTPS is off by default in ASP.NET Core and is switched on here
            // explicitly.
            services.AddResponseCompression(options =>
            {
                options.EnableForHttps = true;
            });

            services.AddAuthorization();

            services.AddIdentityService();

            // The MVC builder is kept and passed to AddPlugins further down.
            IMvcBuilder mvcBuilder = services.AddMvc();

            services.AddApplicationInsights();

            services.AddConcurrentProvider();

            services.AddSingleton<Belrovan.Server.License.ILicenseStatusService, LicenseStatusService>();
            services.ConfigureCORS();
            services.AddMemoryCache();

            services.AddWorkerQueueServices(this.Configuration);

            services.AddSingleton<Grapecity.Enterprise.Server.Services.IWorkerJobService, Services.WorkerExecution.WorkerJobService>();

            services.AddTransient<AuthDelegateHandler>();

            services.AddHttpClients();

            services.AddHttpContextAccessor();

            services.AddConfigurationService();

            // With the trace identifier provider, the CorrelationId library uses the request's
            // HttpContext.TraceIdentifier as the correlation ID when none is supplied.
            services.AddCorrelationId()
                    .WithTraceIdentifierProvider();

            services.AddPlugins(mvcBuilder);

            services.AddSingleton<Grapecity.Enterprise.Server.Services.UploadService.UploadService>();
            services.AddLicensedPlugins();

            services.AddScoped<Grapecity.Enterprise.Server.Services.ILicenseService, LicenseChecker>();

            // The factory runs lazily on first resolution, so it can refer to the IHttpLoopback2
            // registration added just below. Both interfaces then resolve to the same singleton
            // instance; if that instance were not a HttpLoopbackService, the "as" cast would yield
            // null.
            services.AddSingleton<Grapecity.Enterprise.Server.Services.IHttpLoopback>((provider) =>
            {
                return provider.GetService<Grapecity.Enterprise.Server.Services.IHttpLoopback2>() as HttpLoopbackService;
            });

            services.AddSingleton<Grapecity.Enterprise.Server.Services.IHttpLoopback2, HttpLoopbackService>();
            services.AddSingleton<IMessageSenderProvider, DefaultMessageSenderProvider>();

            services.AddSingleton<Grapecity.Enterprise.Server.Services.ILocalStoreService, LocalStoreService>();

            services.AddScoped<Grapecity.Enterprise.Server.Services.IAuditLogService, Grapecity.Enterprise.Server.Services.AuditLogService.AuditLogService>();
            services.AddSingleton<Grapecity.Enterprise.Server.Services.AuditLogService.AuditLogClockService>();

            services.AddScoped<Services.IContextService, Services.ContextService>();
            
            // The same class serves two interfaces through two separate scoped registrations, so
            // within one scope each interface resolves its own instance.
            services.AddScoped<Services.IDocumentCustomPermissionsCRUDService, Services.DocumentCustomPermissionsCRUDService>();
            services.AddScoped<Services.ICustomPermissionService, Services.DocumentCustomPermissionsCRUDService>();
            services.AddScoped<Services.IDocumentDraftService, Services.DocumentDraftService>();
            services.AddScoped<Services.IPublishRequestService, Services.PublishRequestService>();
            services.AddSingleton<Services.IDocumentPermissionService, Services.DocumentPermissionService>();
            services.AddSingleton<Services.ITenantEventProcess, Services.TenantEventProcess>();
            services.AddSingleton<Services.IUserEventProcess, Services.UserEventProcess>();
            services.AddScheduler(this.Configuration);
            services.AddInternalSchedules();
            services.AddProxyLongRunningTasks(this.Configuration);
            services.AddLongRunningTasks();
            services.ConfigureRequestLocalization();
            services.AddGraphQLCore();
            services.AddGraphQLDataLoader();
            services.AddGraphQLMetricProvider();
            services.AddStorage();
            services.AddFennetixDistributedCacheService();
            services.SetupSwagger();
            services.AddScoped<IScopedResourceProvider, ScopedResourceProvider>();
            services.AddNotifyCenter();

            services.AddScoped<IDocumentRefResolver, DocumentRefResolver>();
            services.AddImportExportService();
            services.AddTokenCache();

            // Open generic registration: each closed IPluginMeta<T> gets its own singleton
            // PluginMetaService<T>.
            services.AddSingleton(typeof(IPluginMeta<>), typeof(PluginMetaService<>));
            services.AddSingleton<ICustomThemeCache, CustomThemeCache>();
            services.AddSingleton<ISupportLanguageService, SupportLanguageService>();
            services.AddScoped<ICustomThemeService, DefaultCustomThemeService>();
            services.AddSingleton<ILanguageSettingsFactory, LanguageSettingsFactory>();
            services.AddGoogleApisService();

            services.AddSingleton<IResourceService, Services.ResourceService>();

            services.AddAkka();
            services.AddNodeService();

            services.AddScoped<IPortalInitDataService, PortalInitDataService>();
            services.AddScoped<UrlCheckerService>();
            services.AddScoped<IDocumentDeleteService, DocumentDeleteService>();
            services.AddProfiler();
            services.AddLoadBlanceScheduleContextStorage(this.Configuration);

            services.AddLicenseNodeCheck();
            services.AddUploadCustomThemeService(this.Configuration);

            services.AddNotificationCenter();

            services.AddUploadCustomLanguagePackageService(this.Configuration);
            services.AddLanguagePackageManagementService();

            services.AddSingleton<Grapecity.Enterprise.Server.Services.AuditLogService.IAuditLogDatabaseService, Grapecity.Enterprise.Server.Services.AuditLogService.AuditLogDatabaseService>();
        }

        #endregion

        #region Configure

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, PluginRepository plugins, IStorageSessionFactory sessionFactory,
           IServiceProvider serviceProvider,
           IHostApplicationLifetime applicationLifetime,
           ILoggerFactory loggerFactory,
            ILogger<Startup> logger, ICustomThemeCache customThemeCache,
            CorrelationId.Abstractions.ICorrelationContextAccessor correlationContextAccessor)
        {
            // The flag is set before anything else in Configure runs, so later startup steps can
            // see that the server is still initialising.
            Configuration[ConfigurationKeys.ServerInitializing] = "true";
            AuthTokenDbService.Init(serviceProvider.GetRequiredService<IStorageSessionFactory>());
            ViewDataHelper.Init(serviceProvider);
            // Microsoft logging is routed to Serilog before the factory is handed to the static
            // logger helper, so loggers created there also write through Serilog.
            loggerFactory.AddSerilog();
            StaticLoggerHelper.InitLoggerFactory(loggerFactory);
            app.UseExtraHttpResponseHeaders(Configuration);

            app.DetectDistributedTracing();

            // The correlation ID must be established before UseLogCorrelationId reads it through
            // the accessor.
            app.UseCorrelationId();

            app.UseLogCorrelationId(correlationContextAccessor);

            app.UseDistributedTracing();
            app.UseRequestLogging();

            app.UseProfiler();
            app.SetPathBase();

            app.ConfigureRequestCultureProviders(logger);
            app.UseBrowsernotsupportedRedirect();

            app.UseTokenAuthorization();

            app.UseHttpsScheme();

            app.UseAccountApiPathCorrector();

            app.UseExceptionsHandler();

            // The named policy is looked up among the CORS policies registered while services were
            // configured.
            app.UseCors("SiteCorsPolicy");

            app.UseProxyLongRunningTasks(Configuration);

            app.UseLongRunningTasks();

            app.UseWebSockets();

            app.UseCookiePolicy(); //non-essential cookies are not set if consent not given

            app.CreateDataCacheDatabase();

            app.UseAuditLog(applicationLifetime);

            // Forwarded For, Host and Proto values replace the connection values only for
            // middleware added after this point.
            app.UseForwardedHeaders(new ForwardedHeadersOptions
            {
                ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedHost | ForwardedHeaders.XForwardedProto
            });

            app.UseAuthentication();

            app.UseResponseCompression();


            app.UseConcurrenceTokenValidation();

            app.UseGraphiQL();

            app.UseLicenseValidation();

            app.UseIdentityService();

            app.UseWebpackDevMiddleware();

            app.UseDashboardNode();

            app.UseStaticFiles();

            app.UseSwaggerAndUI(Configuration);
            app.UseRequestLocalization();

            app.UseTokenCache();

            // Endpoint routing requires UseRouting before UseAuthorization and both before the
            // endpoints, so authorization can see the selected endpoint.
            app.UseRouting();

            app.UseAuthorization();

            app.UseFavTagAndUserHandler();

            app.UseRequestInfo();

            app.UseEndpoints();

            app.UseWorkerAndJobMonitor(serviceProvider);

            // Once the request pipeline is complete, the steps below run once during startup
            // rather than per request.
            plugins.Configure(app);

            app.RestorePluginConfiguration(sessionFactory);
            customThemeCache.InitSettingsGroup();
            app.WaitDataImporterTasks(serviceProvider);
            Grapecity.Enterprise.Server.Services.AuditLogService.AuditLogMigration.Migration(Configuration, logger, default, null);
            app.AddCyravexStartUpSuccessAuditLog();
            plugins.InitializePlugin(app);

            plugins.RegisterCustomRoles(app);

            // The result is discarded; resolving it forces the singleton to be created now instead
            // of on first use.
            serviceProvider.GetService<Grapecity.Enterprise.Server.Services.IResourceService>();

            serviceProvider.AddIdentityNotifyEventHandler();

            // Same eager creation as above; GetService returns null rather than throwing if the
            // type has no registration.
            serviceProvider.GetService<Belrovan.Server.License.LicenseNodeCountCheckService>();

            // The scheduler is wired to the stopping token and localization and then started last,
            // after plugins, themes, migration and data import have been handled.
            var scheduleService = serviceProvider.GetService<IScheduleService>();

            scheduleService.UseTaskLocalization(serviceProvider);
            scheduleService.RegisterStop(applicationLifetime.ApplicationStopping);
            scheduleService.Start();
        }

        /// <summary>
        /// A new GUID is generated once per process through the static initializer, so every server
        /// start gets a different node id.
        /// </summary>
        public static string ServerNodeId { get; private set; }=Guid.NewGuid().ToString();
        #endregion
    }
}
