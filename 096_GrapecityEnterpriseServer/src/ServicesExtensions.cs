/*
 * Registers the server's services and options in the dependency-injection container, all driven by
 * configuration. Init must run first, because it stores the host environment and configuration in
 * static properties that most of the extension methods then read. The methods cover cookie policy,
 * cookie authentication events, MVC filters, CORS, named HTTP clients, plugin discovery with their
 * controllers, views and GraphQL schema extensions, GraphQL execution, localization and
 * scheduling. Several registrations depend on the "EnableMultipleServers" or "PodIP" settings.
 * AddIdentityNotifyEventHandler differs from the rest: it runs on the built service provider
 * rather than the service collection.
 */
using Belrovan.Server.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using GraphQL;
using GraphQL.Caching;
using GraphQL.DataLoader;
using GraphQL.Instrumentation;
using GraphQL.SystemTextJson;
using GraphQL.Types;
using GraphQL.Validation;
using GraphQL.Validation.Complexity;
using GraphQL.Execution;
using GraphQL.DI;
using Grapecity.Enterprise.Server.Controllers.GraphQl;
using Belrovan.Server.InternalSchedule;
using Belrovan.Server.License;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Scheduler;
using Grapecity.Enterprise.Server.Portal;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using GrapeCity.Enterprise.Identity;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Services;
using IdentityModel.Client;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.CookiePolicy;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ModelBinding.Binders;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.RuntimeCompilation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Serilog;
using StackExchange.Profiling;
using StackExchange.Profiling.SqlFormatters;
using Grapecity.Enterprise.WorkerApp;
using Serilog.AspNetCore;

namespace Grapecity.Enterprise.Server
{
  public static class ServicesExtensions
  {
    /// <summary>
    /// One shared document type instance that every plugin module receives when it contributes
    /// GraphQL document extensions to the schema.
    /// </summary>
    private static readonly Controllers.GraphQl.DocumentType BaseType = new Controllers.GraphQl.DocumentType();
    /// <summary>
    /// Request path prefixes under "/api" that still get the normal login redirect instead of a
    /// bare 401. They are compared against the lowercased request path with StartsWith.
    /// </summary>
    private static List<string> NeedRedirectToLoginUrls = new List<string>
    {
      "/api/store/auth"
    };

    static IHostEnvironment HostEnvironment { get; set; }

    static IConfiguration Configuration { get; set; }

    internal static string PathBase { get; private set; }

    internal static string BrowserUnsupportedUri { get; private set; }

    internal static string IdentityServerUrl { get; private set; }

    public static bool EnableProfiler { get; private set; }

    /// <summary>
    /// Captures the environment and configuration that the other methods read from static state. It
    /// must be called before any of them.
    /// </summary>
    internal static void Init(IHostEnvironment hostEnvironment, IConfiguration configuration)
    {
      HostEnvironment = hostEnvironment;
      Configuration = configuration;

      var basePath = Configuration["PathBase"];
      if (!string.IsNullOrWhiteSpace(basePath))
      {
        // Normalizes the base path to one leading slash and no trailing slash. For example
        // "portal/" and "/portal/" both become "/portal".
        PathBase = "/" + basePath.Trim('/');
      }
      else
      {
        // An empty string rather than null, so callers can prepend PathBase without checking it
        // first.
        PathBase = string.Empty;
      }

      BrowserUnsupportedUri = basePath + "/home/browsernotsupported";
      IdentityServerUrl = Configuration["IDENTSERVER_URL"] ?? Configuration["IdentityServer:Url"];

      // The profiler is on if the config flag is true or if the marker file exists relative to the
      // process working directory.
      EnableProfiler = Configuration.GetValue<bool>("Profiler:Enable") || File.Exists("mini-profiler/enable-profiler.f");
    }

    internal static void ConfigureCookie(this IServiceCollection services)
    {
      services.Configure<CookiePolicyOptions>(options =>
      {
        options.HttpOnly = HttpOnlyPolicy.Always;

        var sameSiteOptions = Configuration[ConfigurationKeys.Cookie_SameSite];
        // Enum.TryParse here is case-sensitive, so "Strict" is accepted. "strict", an unknown
        // value or a missing value falls back to Lax.
        if (!string.IsNullOrEmpty(sameSiteOptions) && Enum.TryParse<SameSiteMode>(sameSiteOptions, out var sameSiteMode))
        {
          options.MinimumSameSitePolicy = sameSiteMode;
        }
        else
        {
          options.MinimumSameSitePolicy = SameSiteMode.Lax;
        }

        // Only a case-insensitive "true" makes cookies Secure-only. A missing key or any other
        // value gives CookieSecurePolicy.None.
        options.Secure = Configuration[ConfigurationKeys.Cookie_Secure]?.ToLower() == "true" ? CookieSecurePolicy.Always : CookieSecurePolicy.None;

        var basePath = Configuration[ConfigurationKeys.PathBase];
        if (!string.IsNullOrWhiteSpace(basePath))
        {
          basePath = "/" + basePath.Trim('/');
          // Cookies written for the root path, or with no path, are rescoped to the base path.
          // Cookies that already name a specific path keep it.
          options.OnAppendCookie = context =>
          {
            if ("/" == context.CookieOptions.Path || string.IsNullOrWhiteSpace(context.CookieOptions.Path))
            {
              context.CookieOptions.Path = basePath;
            }
          };
        }
      });
    }

    internal static void AddIdentityService(this IServiceCollection services)
    {
      // Local callback handed to the identity registration so the cookie authentication events can
      // be adjusted. If it is given null events, it changes nothing.
      void CookieEventsHandler(CookieAuthenticationEvents events)
      {
        if (events == null)
        {
          return;
        }

        // For sessions whose cookie holds a stored access token, every request exchanges that
        // reference token for a JWT through TokenExchangeService.
        events.OnValidatePrincipal = async context =>
        {
          if (context.Properties.Items.ContainsKey(".Token.access_token"))
          {
            string scheme = context.Scheme.Name;
            string referenceToken = context.Properties.Items[".Token.access_token"];
            var tokenResponse = await TokenExchangeService.GetTokenFromReferenceTokenAsync(referenceToken);
            if (tokenResponse != null)
            {
              // The exchanged bearer token and the reference token are placed on the incoming
              // request headers, so later handlers in the same request can read them.
              context.Request.Headers.Add("Authorization", "Bearer " + tokenResponse.AccessToken);
              context.Request.Headers.Add("Authorization-Reference", referenceToken);
              context.Request.Headers.Add("Is-Integration", "True");

              JwtSecurityTokenHandler jwtHandler = new JwtSecurityTokenHandler();

              var securityToken = jwtHandler.ReadJwtToken(tokenResponse.AccessToken);
              // The principal is rebuilt from the JWT's claims under the cookie scheme, with
              // "name" and "role" as the claim types for name and role.
              var claimsIdentity = new ClaimsIdentity(securityToken.Claims, scheme, "name", "role");
              context.Principal = new ClaimsPrincipal(claimsIdentity);
            }
            else
            {
              // A failed exchange ends the cookie session. It also marks the response with an
              // "invalid-grant" header that the client can detect.
              await context.HttpContext.SignOutAsync(scheme);
              context.Response.Headers.TryAdd("invalid-grant", "");
            }
          }
        };

        // The original handler is kept so that requests which are not API requests can still be
        // redirected to the login page.
        var defaultOnRedirectToLoginAction = events.OnRedirectToLogin;
        events.OnRedirectToLogin = async context =>
        {
          var requestPath = context.Request.Path.ToString().ToLower();
          bool needToLogin = false;
          foreach (var url in NeedRedirectToLoginUrls)
          {
            if (requestPath.StartsWith(url))
            {
              needToLogin = true;
              break;
            }
          }

          // Example: "/api/users" gets a 401 with no redirect. "/API/store/auth/callback" is
          // lowercased, matches the listed prefix and is redirected. "/home" is redirected.
          if (requestPath.StartsWith("/api") && !needToLogin)
          {
            context.Response.StatusCode = 401;
          }
          else
          {
            await defaultOnRedirectToLoginAction(context);
          }
        };
      }

      // Only the exact value "EN" selects the US region. Any other value, including a missing one,
      // selects CN.
      var identityRegion = Configuration[ConfigurationKeys.ProductEdition] == "EN" ? IdentityRegion.US : IdentityRegion.CN;
      services.AddIdentityService(HostEnvironment, Configuration, identityRegion, CookieEventsHandler);

      // Authorization policies are registered after the identity services they build on.
      AuthorizationPolicyService.AddAuthorizationPolicies(services);
    }

    internal static IMvcBuilder AddMvc(this IServiceCollection services)
    {

      // Also adds the worker assembly's controllers, Razor runtime compilation and Newtonsoft.Json
      // serialization.
      return services.AddControllersWithViews(config =>
        {
          // require authentication by default
          var policy = new AuthorizationPolicyBuilder().RequireAuthenticatedUser().Build();
          // A global filter requires an authenticated user for every controller action unless an
          // action opts out.
          config.Filters.Add(new AuthorizeFilter(policy));

          // Added by type, so the container creates the exception filter.
          config.Filters.Add(typeof(CustomExceptionFilter));
          // Removing the DateTime binder provider lets DateTime parameters bind through the
          // remaining providers.
          config.ModelBinderProviders.RemoveType<DateTimeModelBinderProvider>();

        })
        .AddApplicationPart(typeof(WorkerImpl).GetTypeInfo().Assembly)
        .AddRazorRuntimeCompilation()
        .AddNewtonsoftJson();
    }

    internal static void AddApplicationInsights(this IServiceCollection services)
    {
    }

    internal static void AddConcurrentProvider(this IServiceCollection services)
    {
      // The provider is registered only when the setting parses to false. A missing or unparseable
      // value leaves IConcurrenceProvider unregistered.
      if (bool.TryParse(Configuration["EnableMultipleServers"], out var enableMultipleServers)
          && !enableMultipleServers)
      {
        services.AddSingleton<IConcurrenceProvider, ConcurrentProvider>();
      }
    }

    internal static void ChangeDefaultHttpMessageHandlerBuilder(this IServiceCollection services)
    {
      services.AddTransient<HttpMessageHandlerBuilder>(service =>
      {
        // Replaces the default handler builder with one whose primary handler does not follow
        // redirects. It is transient, so every handler pipeline gets its own builder.
        return new DefaultHttpMessageHandlerBuilder() { PrimaryHandler = new HttpClientHandler() { AllowAutoRedirect = false } };
      });
    }

    internal static void ConfigureCORS(this IServiceCollection services)
    {
      // CORS
      var origins = Configuration["CORS:AllowOrigins"];
      string[] allowOrigins = Array.Empty<string>();
      if (!string.IsNullOrEmpty(origins))
      {
        allowOrigins = origins.Split(';', System.StringSplitOptions.RemoveEmptyEntries).Select(s=>s.TrimEnd('/')).ToArray();
      }


      var headers = Configuration["CORS:ExposedHeaders"];
      string[] exposedHeaders = Array.Empty<string>();
      if (!string.IsNullOrEmpty(headers))
      {
        exposedHeaders = headers.Split(';', System.StringSplitOptions.RemoveEmptyEntries);
      }

      var corsPolicyBuilder = new CorsPolicyBuilder().AllowAnyHeader().AllowAnyMethod().WithExposedHeaders(exposedHeaders);
      if (allowOrigins.Length > 0)
      {
        corsPolicyBuilder.WithOrigins(allowOrigins);
        // Any "*" in an origin switches on wildcard subdomain matching. In that case credentials
        // are not allowed. Exact origin lists do allow credentials.
        if (allowOrigins.Any(o => o.Contains("*")))
        {
          // 当配置origin中有*通配符时，设置检查所有origin的通配符域名(new Regex($"^[\\w|:|.|/]+{value.Substring(atIndex + 2)}$"))的
          // Access-Control-Allow-Origin响应头，默认是检查origin完整匹配的
          corsPolicyBuilder.SetIsOriginAllowedToAllowWildcardSubdomains();
        }
        else
        {
          // 当设置了AllowCredentials时， Access-Control-Allow-Credentials响应头会被设置为true
          corsPolicyBuilder.AllowCredentials();
        }
      }
      else
      {
        // With no configured origins, any origin is accepted, and credentials are never enabled on
        // that path.
        corsPolicyBuilder.AllowAnyOrigin();
      }

      var corsPolicy = corsPolicyBuilder.Build();

      services.AddCors(options =>
      {
        // Other code refers to this policy by the name "SiteCorsPolicy".
        options.AddPolicy("SiteCorsPolicy", corsPolicy);
      });
    }

    internal static void AddHttpClients(this IServiceCollection services)
    {
      // A client for calls back to the server itself, with no timeout and no automatic redirects.
      services.AddHttpClient("for-loopback", client =>
      {
        client.Timeout = Timeout.InfiniteTimeSpan;
      })
      .ConfigurePrimaryHttpMessageHandler(() =>
      {
        return new HttpClientHandler
        {
          AllowAutoRedirect = false
        };
      });

      // The worker client sends requests through AuthDelegateHandler, has no timeout and does not
      // follow redirects.
      services.AddHttpClient("worker", client =>
      {
        client.Timeout = Timeout.InfiniteTimeSpan;
      })
      .AddHttpMessageHandler<AuthDelegateHandler>()
      .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler() { AllowAutoRedirect = false });

      services.AddHttpClient("for-ResourceService", (service, client) =>
      {
        var config = service.GetService(typeof(IConfiguration)) as IConfiguration;
        string url = config[ConfigurationKeys.IdentityServer_Url];
        if (!url.EndsWith("/"))
        {
          url += "/";
        }
        client.BaseAddress = new Uri(url);
        client.Timeout = Timeout.InfiniteTimeSpan;

      })
      .AddHttpMessageHandler<AuthDelegateHandler>()
      .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler() { AllowAutoRedirect = false });
    }

    internal static void AddPlugins(this IServiceCollection services, IMvcBuilder mvcBuilder)
    {
      // The built-in plugins are listed first. External plugins follow, then the shared resources
      // plugin is added last.
      var pluginModules = new PluginRepository
      {
        new PluginInfo(new ServerAsPlugin()),
        new PluginInfo(new PortalPlugin(Configuration[ConfigurationKeys.ProductEdition])),
        new PluginInfo(new SchedulerPlugin())
      };
      // External plugins get priorities from their load order: the first loaded is 0, the next 1,
      // and so on.
      foreach (var p in PluginsImpl.LoadPlugins(Configuration).Select((p, i) => p.SetPriority(i)))
      {
        pluginModules.Add(p);
      }

      pluginModules.Add(new PluginInfo(new Belrovan.SharedResources.Plugin.SharedResourcesPlugin()));

      // Two plugins from the same assembly full name stop startup with an exception after the
      // error is logged.
      if (pluginModules.GroupBy(plugin => plugin.Assembly.FullName).Any(x => x.Count() > 1))
      {
        Log.Error("Detected duplicate plugin.");
        throw new Exception("Detected duplicate plugin.");
      }

      services.AddSingleton(pluginModules);

      // 给module设置默认开关，从配置文件读取
      pluginModules.FillDefaultPluginsSettings(Configuration);

      // Plugin services are configured only after the default on/off settings have been filled
      // from configuration.
      pluginModules.ConfigureServices(services, Configuration);

      // Each plugin contributes its assembly's controllers, any compiled Razor views and its
      // embedded resources. The embedded resources, rooted at the plugin's namespace, are used for
      // runtime view compilation.
      foreach (var plugin in pluginModules.Plugins)
      {
        mvcBuilder.ConfigureApplicationPartManager(apm =>
        {
          apm.ApplicationParts.Add(new AssemblyPart(plugin.Assembly));
        });

        var viewsAssemblyLocation = plugin.Assembly.Location;
        if (File.Exists(viewsAssemblyLocation))
        {
          try
          {
            var viewsAssembly = Assembly.LoadFrom(viewsAssemblyLocation);
            if (viewsAssembly != null)
            {
              var viewsParts = CompiledRazorAssemblyApplicationPartFactory.GetDefaultApplicationParts(viewsAssembly);
              foreach (var view in viewsParts)
              {
                mvcBuilder.ConfigureApplicationPartManager(apm =>
                {
                  apm.ApplicationParts.Add(view);
                });
              }
            }
          }
          catch (Exception ex)
          {
            // A plugin whose views fail to load is logged and skipped, and startup continues.
            Log.Error("Load view failed " + ex.Message);
          }
        }

        services.Configure<MvcRazorRuntimeCompilationOptions>(options =>
        {
          options.FileProviders.Add(new EmbeddedFileProvider(plugin.Assembly, plugin.RootNamespace));
        });
      }

      services.AddSingleton<GraphQlDocumentSchema>(provider =>
      {
        // The schema singleton is built on first resolution from every module's document
        // extensions, all sharing BaseType. If no repository is registered, null is passed.
        var schema = new DocumentSchema(provider.GetService<PluginRepository>()?.Modules.SelectMany(p => p.GetGraphQlDocumentExtensions(BaseType)));

        // Error handling field middleware is always installed first. Metric middleware is added
        // only when a metric provider is registered.
        schema.FieldMiddleware.Use(new ErrorHandlingFieldsMiddleware());
        // add metric middleware if metric provider exists
        var metricProvider = provider.GetService<IGraphQLMetricProvider>();
        metricProvider?.ApplyMetricMiddleware(schema.FieldMiddleware);
        return schema;
      });
    }

    private static IList<CultureInfo> ParseSupportedCultures(string supportedCultures)
    {
      if (string.IsNullOrEmpty(supportedCultures))
      {
        // With no configured list, these five cultures are supported.
        return new[]
        {
            new CultureInfo("en"),
            new CultureInfo("ru"),
            new CultureInfo("ja"),
            new CultureInfo("zh"),
            new CultureInfo("pl")
        };
      }

      // Culture names may be separated by commas, periods or slashes. Example: "en, ja/zh" gives
      // en, ja and zh, each trimmed.
      return supportedCultures
        .Split(new char[] { ',', '.', '/' }, StringSplitOptions.RemoveEmptyEntries)
        .Select(ac => new CultureInfo(ac.Trim()))
        .ToList();
    }

    internal static void AddLicensedPlugins(this IServiceCollection services)
    {
      // Scoped, so the licensed set is computed once per request from that request's user.
      services.AddScoped<ILicensedPlugins>(GatherLicensedPlugins);
    }

    private static ILicensedPlugins GatherLicensedPlugins(IServiceProvider sp)
    {
      var pluginRepo = sp.GetRequiredService<PluginRepository>();
      var httpContext = sp.GetRequiredService<IHttpContextAccessor>().HttpContext;

      // The set holds the values of the user's "license" claims, compared without regard to case.
      var licencedModuleKeys = new HashSet<string>(httpContext.User.Claims
            .Where(claim => claim.Type == "license")
            .Select(claim => claim.Value), StringComparer.OrdinalIgnoreCase);

      // A module is available if it does not need a license or if its key appears in those claims.
      // Example: a claim "Reports" unlocks a module keyed "reports".
      return new LicensedPlugins(pluginRepo.Modules.Where(module => !module.Licenseable || licencedModuleKeys.Contains(module.Key)));
    }

    internal static void AddGraphQLDataLoader(this IServiceCollection services)
    {
      // The data loader context accessor and document listener are singletons shared by all
      // GraphQL requests.
      services.AddSingleton<IDataLoaderContextAccessor, DataLoaderContextAccessor>();
      services.AddSingleton<DataLoaderDocumentListener>();
    }

    internal static void AddGraphQLCore(this IServiceCollection services)
    {
      services.AddSingleton<IGraphQLSerializer, GraphQLSerializer>();
      // Parsed GraphQL documents are cached in memory up to a size limit of 20,000,000. The cache
      // is registered as an IConfigureExecution so that the executer picks it up.
      services.AddSingleton<IConfigureExecution>(_ => new MemoryDocumentCache(Microsoft.Extensions.Options.Options.Create(new MemoryDocumentCacheOptions()
      {
        SizeLimit = 20_000_000,
        SlidingExpiration = null //不启用过期淘汰
      })));
      // The executer receives every IConfigureExecution registration that exists when it is first
      // resolved.
      services.AddSingleton<IDocumentExecuter>(svc =>
        new DocumentExecuter(new GraphQLDocumentBuilder(), new DocumentValidator(), new DefaultExecutionStrategySelector(), svc.GetServices<IConfigureExecution>()));
    }

    internal static void AddStorage(this IServiceCollection services)
    {
      StorageServicesConfiguration.AddStorage(services, Configuration);
    }

    internal static void ConfigureRequestLocalization(this IServiceCollection services)
    {
      services.Configure<RequestLocalizationOptions>(options =>
      {
        // The default culture falls back to "zh-cn" when the setting is missing.
        var defaultCulture = Configuration.GetValue<string>(ConfigurationKeys.server_DefaultCulture, "zh-cn");
        var supportedCultures = ParseSupportedCultures(Configuration[ConfigurationKeys.server_SupportedCultures]);
        options.DefaultRequestCulture = new RequestCulture(defaultCulture);
        options.SupportedCultures = supportedCultures;
        options.SupportedUICultures = supportedCultures;
      });
    }

    internal static void SetupSwagger(this IServiceCollection services)
    {
      // Swagger generation is registered only when EnableSwagger is set to true.
      if (Configuration.GetValue<bool>(ConfigurationKeys.EnableSwagger))
      {
        Services.SwaggerService.SetupSwaggerGen(services);
      }
    }

    /// <summary>
    /// Runs on the built provider and subscribes handlers for tenant and user deletion
    /// notifications. The processors are resolved once here and captured by the subscriptions.
    /// </summary>
    internal static void AddIdentityNotifyEventHandler(this IServiceProvider serviceProvider)
    {
      // 集成租户删除事件监听
      var tenantEventProcess = serviceProvider.GetService<ITenantEventProcess>();
      var userEventProcess = serviceProvider.GetService<IUserEventProcess>();
      var notifyCenter = serviceProvider.GetService<IIdentityNotifyCenter>();
      notifyCenter.Subscribe("TenantsDeleted", (arg) => { tenantEventProcess.OnTenantDeleted(arg); });
      notifyCenter.Subscribe("UserDeleted", (arg) => { userEventProcess.OnUserDeleted(arg);  });
    }

    internal static void AddAkka(this IServiceCollection services)
    {
      // 本地启动
      bool isNeedCluster = string.IsNullOrEmpty(Configuration["PodIP"]);
      // The actor system service is registered only when "PodIP" is empty or missing.
      if (isNeedCluster)
      {
        services.AddSingleton<IActorSystemService, AkkaBackgroundService>();
        // The hosted service resolves the same singleton, so one instance serves as both
        // IActorSystemService and the background service.
        services.AddHostedService(a => (AkkaBackgroundService)a.GetRequiredService<IActorSystemService>());
      }
    }

    internal static void AddNodeService(this IServiceCollection services)
    {
      // 本地启动
      bool isNeedCluster = string.IsNullOrEmpty(Configuration["PodIP"]);
      // Same condition as AddAkka: DefaultNodeService is registered only when "PodIP" is empty or
      // missing.
      if (isNeedCluster)
      {
        services.AddSingleton<INodeService, DefaultNodeService>();
      }
    }

    internal static void AddProfiler(this IServiceCollection services)
    {
      if (EnableProfiler)
      {
        // The results are served under "/profiler", requests under "/dist" are not profiled, and
        // timings are also sent as Server-Timing headers.
        services.AddMiniProfiler(options =>
        {
          options.RouteBasePath = "/profiler";
          options.SqlFormatter = new SqlServerFormatter();
          // The profiler middleware runs before UseAuthentication, so it authenticates the request itself.
          options.ResultsAuthorizeAsync = async request => (await request.HttpContext.AuthenticateAsync()).Succeeded;
          options.ColorScheme = ColorScheme.Auto;
          options.EnableServerTimingHeader = true;

          options.IgnoredPaths.Add("/dist");
        // EF Core command profiling (MiniProfiler.EntityFrameworkCore's AddEntityFramework) is left
        // out: that package is not served.
        });
      }
    }

    internal static void AddLicenseNodeCheck(this IServiceCollection services)
    {
      // 开启集群的情况下，检查集群数量和授权数量是否一致，不一致退出服务
      bool cross = bool.TryParse(Configuration["EnableMultipleServers"], out bool enableMultipleServers) && enableMultipleServers;
      if (cross)
      {
        services.AddSingleton<LicenseNodeCountCheckService>();
      }
    }

    internal static void AddProxyLongRunningTasks(this IServiceCollection services, IConfiguration configuration)
    {
      // Reads the configuration passed in as a parameter, not the static one. The "proxyClient" is
      // added only in multi-server mode.
      bool cross = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var enableMultipleServers) && enableMultipleServers;
     
      if (cross)
      {
        services.AddHttpClient("proxyClient", client =>
        {
          client.Timeout = Timeout.InfiniteTimeSpan;
        });
      }
    }

    /// <summary>
    /// The server runs the schedule service itself ("ScheduleConfig:Mode" InProcess, the default)
    /// or joins the separate scheduler service as its proxy.
    /// </summary>
    internal static void AddScheduler(this IServiceCollection services, IConfiguration configuration)
    {
      // "ScheduleConfig:Mode" defaults to InProcess when missing. Any other mode registers the
      // proxy instead of the local schedule service.
      if (configuration.GetValue("ScheduleConfig:Mode", Grapecity.Enterprise.Scheduler.Configuration.ServiceMode.InProcess) == Grapecity.Enterprise.Scheduler.Configuration.ServiceMode.InProcess)
        Grapecity.Enterprise.Scheduler.Schedule.ServiceProviderExtension.AddScheduleService(services, configuration);
      else
        Grapecity.Enterprise.Scheduler.Proxy.ServiceProviderExtension.AddScheduleServiceProxy(services, configuration);
    }

    /// <summary>
    /// Registers a local task processor under the key "cot-soft-deleted-cleanup" with the shared
    /// SoftDeletedCleanup instance.
    /// </summary>
    internal static void AddInternalSchedules(this IServiceCollection services)
    {
      // 任务服务中自动清理数据任务处理器
      services.RegisterScheduleTaskProcessor(TaskProcessorRegistry.RegisterLocalProcessor<SoftDeletedCleanupProcessor>("cot-soft-deleted-cleanup", SoftDeletedCleanup.Instance));
    }
  }
}
