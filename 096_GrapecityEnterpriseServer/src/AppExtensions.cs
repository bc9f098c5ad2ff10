/*
 * Extension methods that build the ASP.NET Core request pipeline and run start-up work for the
 * server. They cover path base and culture selection, integration-token exchange and bearer
 * sign-in, error pages, GraphiQL access, license cache clearing, a dashboard WebSocket proxy,
 * audit entries, request logging, extra response headers and correlation IDs, and, with several
 * servers, relaying of job, report preview and worker job requests to the node that owns them.
 * Init must run first, because most methods read the static Configuration and HostEnvironment it
 * stores. A nested task listener picks the culture for scheduled export tasks through the same
 * language-settings service and culture map that the HTTP culture provider uses. Middleware runs
 * in the order the caller invokes these Use methods, so call order decides which step sees which
 * headers.
 */
using Belrovan.Server.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Runtime.Loader;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using CorrelationId.Abstractions;
using Belrovan.Server.Helpers;
using Belrovan.Server.License;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Server.Helpers;
using Grapecity.Enterprise.Server.Proxy;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.AuditLogService;
using Grapecity.Enterprise.Server.Services.WorkerExecution;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.WorkerApp;

using GraphQL.Server.Ui.GraphiQL;

using GrapeCity;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Servicing;

using IdentityModel.Client;

using Microsoft;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;

using Newtonsoft.Json;

using NewLife.Caching;
using NewLife.Serialization;

using Serilog;
using Serilog.Core;
using Serilog.Events;

using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// Holds static state shared by every extension. Configuration is also written at run time, by
    /// RestorePluginConfiguration for plugin settings and by WaitDataImporterTasks for the
    /// initializing flag, so later reads of those keys during a request see the written values.
    /// </summary>
    static class AppExtensions
    {
        /// <summary>
        /// Name of the marker cookie written next to the token cookie. It is set with HttpOnly
        /// false, so client script can tell that an integration token cookie exists without reading
        /// the token itself.
        /// </summary>
        public static readonly string HasIntegrationTokenCookieName = "has-integration-token";
        /// <summary>
        /// Name of the HttpOnly cookie that holds the integration token. UseTokenAuthorization
        /// reads it back when a request has neither an Authorization header nor the token query
        /// parameter.
        /// </summary>
        public static readonly string IntegrationTokenCookieName = "integration-token";
        /// <summary>
        /// DESKTOP and MOBILE are the two values UseRequestInfo writes into the RequestDevice
        /// header.
        /// </summary>
        private const string DESKTOP = "Desktop";
        private const string MOBILE = "Mobile";

        /// <summary>
        /// Collapses runs of whitespace and of escaped sequences written out as text (a backslash
        /// followed by r, n or t) into one space, so a logged GraphQL body stays on one line.
        /// Example: a body holding the text {\n  "q": 1} is logged as { "q": 1}.
        /// </summary>
        private static readonly Regex _matchExtraCharactersRegex = new(@"(\\r|\\n|\\t|\s)+", RegexOptions.Compiled);
        /// <summary>
        /// Captures the job key as the path segment after /api/job/, stopping at the next slash or
        /// '?'. Example: "/api/job/abc123/status" gives jobKey "abc123". Matching ignores case.
        /// </summary>
        private static readonly Regex _matchJobEndpointRegex = new Regex(@"\/api\/job\/(?<jobKey>[^?\/]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Captures the report session id after /api/reporting/view/ or /api/reporting/session/.
        /// Example: "/api/reporting/session/s42?x=1" gives sessionId "s42".
        /// </summary>
        private static readonly Regex _matchReportPreviewRegex = new Regex(@"\/api\/reporting\/(view|session)\/(?<sessionId>[^?\/]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Captures the result id after /api/workerjob/. Example: "/API/WorkerJob/r7/file" gives
        /// resultId "r7", because the match ignores case.
        /// </summary>
        private static readonly Regex _matchWorkerJobRegex = new Regex(@"\/api\/workerjob\/(?<resultId>[^?\/]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Set only by Init. Every method that uses it throws NullReferenceException if Init has
        /// not run first.
        /// </summary>
        static IConfiguration Configuration { get; set; }

        static IHostEnvironment HostEnvironment { get; set; }

        /// <summary>
        /// Stores the host environment and configuration for the static methods below. It must be
        /// called before any of them.
        /// </summary>
        public static void Init(IHostEnvironment hostEnvironment, IConfiguration configuration)
        {
            HostEnvironment = hostEnvironment;
            Configuration = configuration;
        }

        /// <summary>
        /// Adds the profiler middleware only when the profiler flag from service registration is
        /// on. Otherwise the pipeline is left unchanged.
        /// </summary>
        internal static void UseProfiler(this IApplicationBuilder app)
        {
            if (ServicesExtensions.EnableProfiler)
            {
                app.UseMiniProfiler();
            }
        }

        /// <summary>
        /// 配置访问路径前缀。
        /// 根据appsettings.json文件中的配置，配置应用程序的访问路径前缀。如果没有进行相关配置，则会直接使用原始的URL访问。
        /// </summary>
        /// <param name="app"></param>
        public static void SetPathBase(this IApplicationBuilder app)
        {

            // With no prefix configured, nothing is added and URLs are used as they arrive. With a
            // prefix, UsePathBase moves a matching prefix from Path into PathBase, and the inline
            // middleware then forces PathBase to the configured prefix even for requests that did
            // not carry it, so links built from PathBase always include it.
            string pathBase = ServicesExtensions.PathBase;
            if (!string.IsNullOrWhiteSpace(pathBase))
            {
                app.UsePathBase(pathBase);
                app.Use(async (context, next) =>
                {
                    context.Request.PathBase = pathBase;
                    // Strips the prefix a second time if it is still there. Example: with prefix
                    // "/reports", the path "/reports/reports/api/x" becomes "/reports/api/x" after
                    // UsePathBase and "/api/x" here.
                    if (context.Request.Path.StartsWithSegments(pathBase, out PathString remainingPath))
                    {
                        context.Request.Path = remainingPath;
                    }
                    await next();
                });
            }
        }

        /// <summary>
        /// Replaces all default culture providers with one custom provider, so the culture comes
        /// only from the user's language settings combined with the User-Language header or the lng
        /// query value.
        /// </summary>
        internal static void ConfigureRequestCultureProviders(this IApplicationBuilder app, ILogger<Startup> logger)
        {
            var requestCultureOptions = app.ApplicationServices.GetService<IOptions<RequestLocalizationOptions>>().Value;

            // Clearing the list first means the query-string, cookie and Accept-Language providers
            // never run, and the custom provider decides alone.
            requestCultureOptions.RequestCultureProviders.Clear();

            // Serves as a thread-safe, case-insensitive set of culture names already accepted. It
            // starts with the configured supported cultures, and each value is just a placeholder
            // flag.
            var concurrentCulture = new ConcurrentDictionary<string, bool>(requestCultureOptions
                .SupportedCultures
                .Select(p => new KeyValuePair<string, bool>(p.Name, true)),
                StringComparer.OrdinalIgnoreCase);

            requestCultureOptions.RequestCultureProviders.Insert(0,
                 new CustomRequestCultureProvider(async context =>
                 {
                     var languageSettingsFactory = context.RequestServices.GetService<ILanguageSettingsFactory>();

                     var lngCodeFromQueryStr = "";
                     // The User-Language header wins over the lng query value. If both are
                     // missing, an empty code is passed on, and the language settings service
                     // decides alone.
                     if (context.Request.Headers.TryGetValue("User-Language", out var headerValues))
                     {
                         // Casting StringValues to string joins several header values with commas.
                         // A single value is passed through unchanged.
                         lngCodeFromQueryStr = (string)headerValues;
                     }
                     else if (context.Request.Query.TryGetValue("lng", out var queryValues))
                     {
                         lngCodeFromQueryStr = queryValues.FirstOrDefault();
                     }

                     // The settings service is built from the current user's claims, so each
                     // user's stored language preference can affect the result.
                     var languageSettingsService = languageSettingsFactory.Create(context.User.Claims);
                     var cultureProviderResult = await GetCultureResult(languageSettingsService, lngCodeFromQueryStr);
                     // Only the first culture name is checked. The culture map always builds the
                     // result with both culture and UI culture set to the same name.
                     var currentCultureName = cultureProviderResult.Cultures[0].Value;
                     // TryAdd returns true only the first time a name is seen, so the supported
                     // lists are rebuilt once per new language. Example: supported zh-cn and
                     // en-us, and a user asks for "ja". Then "ja" is added and both lists become
                     // three entries long.
                     if (concurrentCulture.TryAdd(currentCultureName, true))
                     {
                         // Each known name is turned into a CultureInfo. A name the runtime
                         // rejects is logged and dropped, so one bad code does not stop the others
                         // from being listed.
                         var supportedCultureList = concurrentCulture.Keys.Select(p =>
                         {
                             try
                             {
                                 return new CultureInfo(p);
                             }
                             catch (Exception ex)
                             {
                                 logger.LogWarning(ex, "Language code not support in SupportedCultures: {0}", currentCultureName);
                                 return null;
                             }
                         }).Where(p => p != null).ToList();
                         // Replaces the lists on the shared options object. The localization
                         // middleware checks the chosen culture against these lists, so the newly
                         // added language is accepted from then on.
                         requestCultureOptions.SupportedCultures = supportedCultureList;
                         requestCultureOptions.SupportedUICultures = supportedCultureList;
                     }
                     return cultureProviderResult;
                 }));
        }

        internal static void UseTaskLocalization(this Grapecity.Enterprise.Scheduler.Facade.IScheduleService scheduleService, IServiceProvider serviceProvider)
        {
            // Falls back to NullLogger when no logger factory is registered, so the error below
            // can always be written.
            ILogger<TaskLocalizationListener> logger = serviceProvider.GetService<ILoggerFactory>()?.CreateLogger<TaskLocalizationListener>()
                ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<TaskLocalizationListener>.Instance;
            // A null schedule service only logs an error and returns. Export tasks then run
            // without a culture feature.
            if (scheduleService == null)
            {
                logger.LogError("Cannot get the ScheduleService instance.");
                return;
            }

            // The filter limits the listener to report export tasks. No other task type receives a
            // culture.
            scheduleService.AddWorkerTaskListener(new TaskLocalizationListener(serviceProvider, logger),
                task => task.Type == Grapecity.Enterprise.Scheduler.Facade.Models.RptExport.Instance);
        }

        /// <summary>
        /// Redirects to the unsupported-browser page only when all three checks pass. A request
        /// without a User-Agent header, or one that is not for an app page, goes on unchanged.
        /// </summary>
        internal static void UseBrowsernotsupportedRedirect(this IApplicationBuilder app)
        {
            app.Use(async (context, next) =>
            {
                if (BrowserDetectionHelper.IsRequestAppPage(context.Request.Path)
                    && context.Request.Headers.TryGetValue("User-Agent", out var userAgent)
                    && !BrowserDetectionHelper.IsSupportedBrowser(userAgent))
                {
                    // Ends the request here without calling next, so no later middleware runs for
                    // the redirected request.
                    context.Response.Redirect(ServicesExtensions.BrowserUnsupportedUri);
                    return;
                }
                await next();
            });
        }

        /// <summary>
        /// Picks a culture and UI culture for a report export task before it runs. It resolves them
        /// the way the request localization middleware does: the user's language through the
        /// culture map, then a supported-list match with optional parent fallback, then the default
        /// culture for whichever side is missing.
        /// </summary>
        class TaskLocalizationListener : Grapecity.Enterprise.Scheduler.Facade.TaskListener.IWorkerTaskListener
        {
            /// <summary>
            /// Caps how many trailing segments the parent-culture fallback may strip from one name.
            /// </summary>
            private static readonly System.Int32 MaxCultureFallbackDepth = 5;

            public String Name => nameof(TaskLocalizationListener);

            readonly RequestLocalizationOptions _options;
            readonly GrapeCity.Enterprise.Storage.Facade.IStorageSessionFactory _sessionFactory;
            readonly Microsoft.Extensions.Configuration.IConfiguration _config;
            readonly ISupportLanguageService _supportLanguageService;
            readonly ILanguageSettingsFactory _languageSettingsFactory;
            readonly ILogger _logger;

            /// <summary>
            /// Resolves all dependencies when the listener is built. GetRequiredService throws
            /// InvalidOperationException for a missing service, so a missing registration fails in
            /// UseTaskLocalization rather than when a task runs.
            /// </summary>
            public TaskLocalizationListener(IServiceProvider serviceProvider, ILogger logger)
            {
                var requestCultureOptions = serviceProvider.GetRequiredService<IOptions<RequestLocalizationOptions>>();

                _sessionFactory = serviceProvider.GetRequiredService<GrapeCity.Enterprise.Storage.Facade.IStorageSessionFactory>();
                _config = serviceProvider.GetRequiredService<Microsoft.Extensions.Configuration.IConfiguration>();
                _supportLanguageService = serviceProvider.GetRequiredService<ISupportLanguageService>();
                _languageSettingsFactory = serviceProvider.GetRequiredService<ILanguageSettingsFactory>();

                _options = requestCultureOptions.Value;
                _logger = logger;
            }

            /// <summary>
            /// Runs when a task is created. It stores the chosen cultures in the task's
            /// TaskCultureFeature, then calls next so the rest of the listener chain and the task
            /// itself see them.
            /// </summary>
            async Task<Grapecity.Enterprise.Scheduler.Facade.Models.TaskResponseMessage> Grapecity.Enterprise.Scheduler.Facade.TaskListener.IWorkerTaskListener.AfterCreated(
                    Grapecity.Enterprise.Scheduler.Facade.Context.IExecutionContext context,
                    Grapecity.Enterprise.Scheduler.Facade.Models.TaskRequestMessage task,
                    System.Threading.CancellationToken token,
                    System.Action<string> progress,
                    Grapecity.Enterprise.Scheduler.Facade.TaskListener.IWorkerTaskListener.Listener_AfterCreatedDelegate next)
            {
                IList<StringSegment> cultureNames = new List<StringSegment>();
                IList<StringSegment> uiCultureNames = new List<StringSegment>();
                var userInfo = task.Claims?.FirstOrDefault(c => c.Type == "userid")?.Value;
                var user = task.GetUser();
                // The user's claims come from the "Claims" entry of ExtendedInfo. If that entry is
                // missing or is not a claim sequence, null is passed to the settings factory.
                var userClaims = user.ExtendedInfo?["Claims"] as IEnumerable<Claim>;

                var languageSettingsService = _languageSettingsFactory.Create(userClaims);
                // No query or header code exists for a task, so the language comes only from the
                // user's stored settings.
                var cultureProviderResult = await GetCultureResult(languageSettingsService);

                (cultureNames, uiCultureNames) = (cultureProviderResult.Cultures, cultureProviderResult.UICultures);


                // Stays the default culture unless at least one of the culture or UI culture below
                // resolves.
                var requestCulture = _options.DefaultRequestCulture;

                CultureInfo cultureInfo = null;
                CultureInfo uiCultureInfo = null;

                if (_options.SupportedCultures != null)
                {
                    // Tries each candidate name in order and takes the first that is supported,
                    // directly or through a parent. Null means nothing matched, which is only
                    // logged.
                    cultureInfo = GetCultureInfo(cultureNames, _options.SupportedCultures, _options.FallBackToParentCultures);
                    if (cultureInfo == null)
                    {
                        _logger.LogWarning("Unsupported cultures: {@culture}", cultureNames);
                    }
                }

                if (_options.SupportedUICultures != null)
                {
                    uiCultureInfo = GetCultureInfo(uiCultureNames, _options.SupportedUICultures, _options.FallBackToParentUICultures);
                    if (uiCultureInfo == null)
                    {
                        _logger.LogWarning("Unsupported UI cultures: {@culture}", uiCultureNames);
                    }
                }

                if (cultureInfo != null || uiCultureInfo != null)
                {
                    // If we were only able to resolve one of either the Culture / UICulture
                    // then default to the value from the _options.DefaultRequestCulture.
                    if (cultureInfo == null && uiCultureInfo != null)
                    {
                        cultureInfo = _options.DefaultRequestCulture.Culture;
                    }
                    if (cultureInfo != null && uiCultureInfo == null)
                    {
                        uiCultureInfo = _options.DefaultRequestCulture.UICulture;
                    }

                    RequestCulture requestCulture1;
                    requestCulture1 = new RequestCulture(cultureInfo, uiCultureInfo);
                    if (requestCulture1 != null)
                    {
                        requestCulture = requestCulture1;
                    }
                }
                // The feature is set before next is awaited, so code that runs inside the task can
                // read the culture.
                task.Features.Set(new Grapecity.Enterprise.Scheduler.Facade.Features.TaskCultureFeature { Culture = requestCulture.Culture, UICulture = requestCulture.UICulture });
                var ret = await next(context, task, token, progress);
                return ret;
            }

            /// <summary>
            /// Returns the first name in the list that resolves. An empty list or all-unmatched
            /// names give null, and the caller then falls back to the default culture.
            /// </summary>
            static CultureInfo GetCultureInfo(IList<StringSegment> cultureNames, IList<CultureInfo> supportedCultures, bool fallbackToParentCultures)
            {
                foreach (var cultureName in cultureNames)
                {
                    if (cultureName != null)
                    {
                        var culture = GetCultureInfo(cultureName, supportedCultures, fallbackToParentCultures, currentDepth: 0);

                        if (culture != null)
                        {
                            return culture;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Matches a name against the supported list, ignoring case. It returns null if the
            /// name is null, the list is null, or nothing matches.
            /// </summary>
            private static CultureInfo GetCultureInfo(StringSegment name, IList<CultureInfo> supportedCultures)
            {
                if (name == null || supportedCultures == null)
                {
                    return null;
                }

                // Compares the full name only. "zh-CN-u-co-stroke" does not match "zh-CN" here;
                // the parent fallback in the overload below handles that.
                var supportedCulture = supportedCultures.FirstOrDefault(
                    supportedCulture => StringSegment.Equals(supportedCulture.Name, name, StringComparison.OrdinalIgnoreCase));

                if (supportedCulture == null)
                {
                    return null;
                }

                // Always return a new CultureInfo to be thread-safe so that application developers can change the CultureInfo.Current instances
                // within their code safely without affecting the thread where the instance is retrieved from.
                return CultureInfo.ReadOnly(supportedCulture);
            }

            /// <summary>
            /// Tries an exact match, then, if parent fallback is on, cuts the last hyphen segment
            /// and retries, up to the depth cap. Example: "en-GB" unmatched with only "en"
            /// supported becomes "en" and matches at depth 1.
            /// </summary>
            private static CultureInfo GetCultureInfo(StringSegment cultureName, IList<CultureInfo> supportedCultures, bool fallbackToParentCultures, int currentDepth)
            {
                var culture = GetCultureInfo(cultureName, supportedCultures);

                // Check supported cultures in the tree
                // zh-CN-u-co-stroke -> zh-CN -> zh
                if (culture == null && fallbackToParentCultures && currentDepth < MaxCultureFallbackDepth)
                {
                    // LastIndexOf returns -1 for a name with no hyphen, such as "en", and 0 for a
                    // leading hyphen. In both cases recursion stops and the result stays null.
                    var lastIndex = cultureName.LastIndexOf('-');
                    if (lastIndex > 0)
                    {
                        culture = GetCultureInfo(
                            cultureName.Subsegment(0, lastIndex),
                            supportedCultures,
                            fallbackToParentCultures,
                            currentDepth + 1);
                    }
                }

                return culture;
            }
        }


        /// <summary>
        /// Maps language codes to culture results. The map is used only to pick the default. Any
        /// other name is passed through lowercased and is not looked up.
        /// </summary>
        static class CyravexCultures
        {
            private static readonly Dictionary<string, ProviderCultureResult> _cultures = new Dictionary<string, ProviderCultureResult>(StringComparer.OrdinalIgnoreCase)
            {
                { "zh", new ProviderCultureResult("zh-cn","zh-cn") },
                { "en", new ProviderCultureResult("en-us","en-us") },
            };

            /// <summary>
            /// The default is the "zh" entry, which sets both culture and UI culture to zh-cn.
            /// </summary>
            private static readonly ProviderCultureResult _defaultCulture = _cultures["zh"];

            /// <summary>
            /// A null or empty code gives the zh-cn default. Any other code gives a result with
            /// both cultures set to the lowercased code. Example: "en-US" becomes "en-us".
            /// </summary>
            public static ProviderCultureResult GetCultureResult(string cultureName)
            {
                if (string.IsNullOrEmpty(cultureName))
                {
                    return _defaultCulture;
                }

                return new ProviderCultureResult(cultureName.ToLower());
            }
        }

        /// <summary>
        /// 获取用户当前语言的UI文化对象
        /// </summary>
        /// <param name="lngCodeFromQueryStr"></param>
        /// <returns></returns>
        private static async Task<ProviderCultureResult> GetCultureResult(ILanguageSettingsService languageSettingsService, string lngCodeFromQueryStr = "")
        {
            // The language settings service decides how a requested code combines with the user's
            // settings. Its answer then goes through the culture map, so a null or empty answer
            // yields zh-cn.
            var langCode = await languageSettingsService.GetCurrrentLanguageAsync(lngCodeFromQueryStr);
            return CyravexCultures.GetCultureResult(langCode);
        }

        /// <summary>
        /// 创建集成身份验证令牌中间件。
        /// 集成身份验证令牌是由集成业务系统总线传入的JSON Web Token（JWT）。
        /// </summary>
        /// <param name="app"></param>
        internal static void UseTokenAuthorization(this IApplicationBuilder app)
        {
            // Gets a logger once when the pipeline is built, rather than on each request.
            var logger = StaticLoggerHelper.GetLogger(nameof(UseTokenAuthorization));
            app.Use(async (context, next) =>
            {
                // An explicit Authorization header skips the whole token search and exchange.
                // Bearer sign-in below still runs for unauthenticated users.
                if (!context.Request.Headers.ContainsKey("Authorization"))
                {
                    // The token query parameter name comes from configuration and falls back to
                    // "token" when the setting is empty.
                    var integrationTokenName = string.IsNullOrEmpty(Configuration["IntegrationTokenName"]) ? "token" : Configuration["IntegrationTokenName"];
                    if (!context.Request.Query.TryGetValue(integrationTokenName, out var token))
                    {
                        // 如果IntegrationTokenName配置的不是token字符串时，这里进行兼容性处理
                        if (context.Request.Headers.TryGetValue("Reference-Token", out var reference_token))
                        {
                            // Takes the first Reference-Token header value. A token cookie or an
                            // authToken found below replaces it, because those steps run later and
                            // write to the same variable.
                            token = reference_token.First();
                        }
                        // 如果获取不到token参数，判断Cookie中是否有保存的Token。这样就能绕过填写token参数。
                        if (context.Request.Cookies.TryGetValue(IntegrationTokenCookieName, out var tokenInCookie))
                        {
                            // A stored cookie replaces a Reference-Token header value. The extra
                            // header records that the token came from the cookie.
                            token = tokenInCookie;

                            context.Request.Headers.Add("Integration-Token-From-Cookie", tokenInCookie);
                        }


                        // 如果获取不到token参数，则判断是否有通过authToken参数获取的Token
                        //在authToken参数中传入authToken
                        if (context.Request.Query.TryGetValue("authToken", out var authToken))
                        {

                            // The entry is read and deleted in one call, so an authToken value can
                            // be used only once. A second request with the same value finds
                            // nothing and still gets redirected, just without cookies.
                            var tokenEntry = await AuthTokenDbService.GetAndDeleteAsync(authToken);
                            if (tokenEntry != null)
                            {
                                // 在响应中写入cookie
                                context.Response.Cookies.Append(IntegrationTokenCookieName, tokenEntry.Token, new CookieOptions
                                {
                                    HttpOnly = true,
                                    SameSite = SameSiteMode.Lax,
                                    MaxAge = TimeSpan.FromSeconds(tokenEntry.CookieLifetime),
                                    Secure = context.Request.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase),
                                });
                                // 向 server端返回一个标记cookie
                                context.Response.Cookies.Append(HasIntegrationTokenCookieName, "true", new CookieOptions
                                {
                                    HttpOnly = false,
                                    SameSite = SameSiteMode.Lax,
                                    MaxAge = TimeSpan.FromSeconds(tokenEntry.CookieLifetime),
                                    Secure = context.Request.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase),
                                });

                                // Even when the entry is found, the request ends in the redirect
                                // below. The exchanged token therefore takes effect on the next
                                // request, through the cookie just written.
                                token = tokenEntry.Token;
                            }

                            // 把原地址重定向过去，方便以后收藏。
                            var sb = new StringBuilder();
                            // The redirect target is PathBase plus Path, so the configured prefix
                            // is kept.
                            sb.Append(context.Request.PathBase);
                            sb.Append(context.Request.Path);
                            var redirectPath = sb.ToString();
                            if (redirectPath.StartsWith("//") || redirectPath.StartsWith("/\\"))
                            {
                                // A target starting with "//" or "/\" would be read by browsers as
                                // a host name, so all leading slashes and backslashes are
                                // collapsed to one. Example: "//host/x" becomes "/host/x".
                                sb.Clear().Append('/').Append(redirectPath.TrimStart('/', '\\'));
                            }
                            // Removes the authToken pair from the query so the redirected URL can
                            // be bookmarked. Example: "?a=1&authToken=x" becomes "?a=1",
                            // "?authToken=x&a=1" becomes "?a=1", and "?authToken=x" becomes "",
                            // which Length > 1 leaves off.
                            var queryOtherThanAuthToken = context.Request.QueryString.Value.Replace($"?authToken={authToken}&", "?", StringComparison.CurrentCultureIgnoreCase).Replace($"?authToken={authToken}", "", StringComparison.CurrentCultureIgnoreCase).Replace($"&authToken={authToken}", "", StringComparison.CurrentCultureIgnoreCase);
                            if (queryOtherThanAuthToken.Length > 1)
                            {
                                sb.Append(queryOtherThanAuthToken);
                            }
                            // The request ends here, and the browser reloads the same address
                            // without authToken, carrying the new cookies.
                            context.Response.Redirect(sb.ToString());
                            return;
                        }
                    }
                    else
                    {
                        // 如果传进来的整合token有多个参数时，只取第1个
                        if (token.Count > 1)
                        {
                            // When the token parameter appears several times, only the first value
                            // is kept. Example: "?token=a&token=b" uses "a".
                            token = token.FirstOrDefault();
                        }
                    }

                    // Skips the exchange when no token was found from any source. The request then
                    // goes on to plain bearer sign-in.
                    if (token != StringValues.Empty)
                    {
                        context.Request.Cookies = null; //cookie中的token无需解析+不能影响到access_token的显式设置

                        // 替换为 JWT 令牌
                        var tokenResponseInfo = await TokenExchangeService.GetTokenFromReferenceTokenAsync(token);
                        // A non-null response means the reference token was exchanged. The access
                        // token is then added as a Bearer header, so the AuthenticateAsync call
                        // below signs the user in from it.
                        if (tokenResponseInfo != null)
                        {
                            context.Request.Headers.Add("Authorization", "Bearer " + tokenResponseInfo.AccessToken);
                            // 这里把token存放一份到请求的上下文中，后面编辑时要留作二次校验。编辑状态切换时，会把之前的token发过来，跟这里对比。如果跟本次token一样，那说明没有真正切换用户，旧token不能报“invalid_grant”错误，否则编辑页会被其他报表存储程序逻辑重定向到首页
                            context.Request.Headers.Add("Authorization-Reference", token);
                            // 为了能分析latch规则，集成访问时下发1个标志头字段
                            context.Request.Headers.Add("Is-Integration", "True");
                            // Marks the exchange as successful for later handlers, alongside the
                            // reference and integration headers above.
                            context.Request.Headers.Add("Jwt-Token-Exchange", "Succeed");
                        }
                        else
                        {
                            // With EnableTokenFailsPolicy set to a true value, an invalid token
                            // ends the request with 403. A missing or unparsable setting counts as
                            // off, and the request goes on unauthenticated with the Failed marker.
                            if (bool.TryParse(Configuration["EnableTokenFailsPolicy"], out bool enabledFailsPolicy) && enabledFailsPolicy)
                            {
                                logger.LogError("EnableTokenFailsPolicy is turned on, and the token is invalid, will response 403.");
                                context.Response.StatusCode = StatusCodes.Status403Forbidden;
                                return;
                            }

                            //如果参考token无效，则传递给server一个标记，用于access_token为空时处理异常
                            //这样用户就能登录没有权限的界面，而不会报无效的授权方式
                            context.Request.Headers.Add("Jwt-Token-Exchange", "Failed");
                            logger.LogError("Jwt-Token-Exchange failed");
                        }
                    }
                }

                // Runs only when no earlier step has signed the user in. It picks up the Bearer
                // header this middleware may have just added.
                if (context.User == null || context.User.Identity == null || !context.User.Identity.IsAuthenticated)
                {
                    // 如果设置了cookie/header，则提供bearer方式的验证支持
                    try
                    {
                        // Runs the "Bearer" authentication scheme directly. A missing or invalid
                        // token gives a result with no principal, and the user stays anonymous.
                        var authResult = await context.AuthenticateAsync("Bearer");
                        if (authResult?.Principal != null)
                        {
                            context.User = authResult.Principal;
                            // If the first identity uses a different role claim type, it is
                            // rebuilt with "name" and "role" as name and role types. Only that
                            // first identity's claims are kept, and role checks then read "role"
                            // claims.
                            if (context.User.Identities.First().RoleClaimType != "role")// 如果role-type发生变化，则修改claim块
                            {
                                var identity = new ClaimsIdentity(context.User.Identities.First().Claims, "Bearer", "name", "role");
                                context.User = new ClaimsPrincipal(identity);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from authentication is logged and swallowed, and the
                        // request continues anonymous.
                        logger.LogError(ex, "Bearer auth failed");
                    }
                }
                // next runs in every path that did not already return with a redirect or 403.
                await next();
            });
        }

        internal static void UseHttpsScheme(this IApplicationBuilder app)
        {
            // GetValue returns false when RequireHttps is missing. In that case no middleware is
            // added and the real scheme is kept.
            if (Configuration.GetValue<bool>("RequireHttps"))
            {
                app.Use(async (context, next) =>
                {
                    // Forces the scheme to https for every request, so later code that checks the
                    // scheme, such as the Secure cookie flag in UseTokenAuthorization, treats the
                    // request as https.
                    context.Request.Scheme = "https";
                    await next();
                });    
            }
        }

        /// <summary>
        /// Server提供的保存图片的API没有统一，所以在中间件 里转换
        /// </summary>
        /// <param name="app"></param>
        public static void UseAccountApiPathCorrector(this IApplicationBuilder app)
        {
            // Strips the "/admin/api/accountmanagement" prefix so these calls reach the same
            // routes as the plain API. Example: "/admin/api/accountmanagement/users/1" becomes
            // "/users/1".
            app.Use(async (context, next) =>
            {
                if (context.Request.Path.StartsWithSegments("/admin/api/accountmanagement", out var remainingPath))
                {
                    context.Request.Path = remainingPath;
                }
                await next();
            });
        }

        internal static void UseExceptionsHandler(this IApplicationBuilder app)
        {
            // Add custom error handling middleware
            if (HostEnvironment.IsDevelopment())
            {
                // In development, unhandled exceptions show the detailed developer page. Otherwise
                // the request is re-run against /Home/Error.
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Home/Error");
            }
        }

        internal static void UseConcurrenceTokenValidation(this IApplicationBuilder app)
        {
            //使用单机版本的并发令牌刷新
            if (bool.TryParse(Configuration["EnableMultipleServers"], out var isEnableMultipleServers) && isEnableMultipleServers == false)
            {
                // The concurrence token middleware is added only when EnableMultipleServers parses
                // as false. A missing or unparsable value adds nothing, and so does true.
                app.UseMiddleware<ConcurrenceTokenValidateMiddleware>();
            }
        }

        internal static void UseGraphiQL(this IApplicationBuilder app)
        {
            #region 仅管理员可访问Graph/QL
            // Runs before the GraphiQL UI, so a non-admin never reaches the page. Other paths pass
            // through untouched.
            app.Use(async (context, next) =>
            {
                // graphiql页面仅管理员可以访问
                if (context.Request.Path.StartsWithSegments("/graphiql", StringComparison.OrdinalIgnoreCase) && !context.User.IsSystemAdmin())
                {
                    // Example: with PathBase "/reports", a non-admin is sent to
                    // "/reports/error?errorid=common_10003". An empty PathBase gives
                    // "/error?errorid=common_10003".
                    context.Response.Redirect(context.Request.PathBase.ToString().TrimEnd('/') + "/error?errorid=common_10003");
                    return;
                }
                await next();
            });
            #endregion

            // Reads the raw PathBase setting so the UI calls the GraphQL endpoint under the same
            // prefix the app is served from.
            var prefix = Configuration["PathBase"];
            if (!string.IsNullOrWhiteSpace(prefix))
            {
                // Slashes are trimmed from both ends before one is added back. Example: a prefix
                // of "/reports/" gives "/reports/api/graphql".
                app.UseGraphQLGraphiQL("/graphiql", new GraphiQLOptions { GraphQLEndPoint = $"/{prefix.AsSpan().Trim('/')}/api/graphql" });
            }
            else
            {
                app.UseGraphQLGraphiQL("/graphiql", new GraphiQLOptions { GraphQLEndPoint = "/api/graphql" });
            }
        }

        internal static void UseLicenseValidation(this IApplicationBuilder app)
        {
            // Resolved once when the pipeline is built. It is used only from the completion
            // callback below.
            var licenseNodeCountCheckService = app.ApplicationServices.GetService<LicenseNodeCountCheckService>();

            var logger = StaticLoggerHelper.GetLogger(nameof(UseLicenseValidation));
            app.Use(async (context, next) =>
            {
                // When an earlier step has put an invalid-grant header on the response, this
                // middleware stops the pipeline. It issues an authentication challenge if the
                // response is still an unstarted 200.
                if (context.Response.Headers.ContainsKey("invalid-grant"))
                {
                    if (!context.Response.HasStarted && context.Response.StatusCode == 200)
                    {
                        // https://learn.microsoft.com/en-us/aspnet/core/security/authentication/account-confirmation?view=aspnetcore-6.0#side-effects
                        await context.ChallengeAsync();
                    }
                    // Returns without calling next, so nothing later runs for a request marked
                    // invalid-grant.
                    return;
                }
                //使分布式缓存中的许可证节点数失效
                context.Response.OnCompleted(() =>
                {
                    // The callback runs after the response is sent. It acts only on license
                    // changes, meaning POST, PUT or DELETE under /api/v1/license; ToUpper makes
                    // the method match the uppercase HttpMethods constants.
                    if (context.Request.Path.StartsWithSegments("/api/v1/license", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var method = context.Request.Method?.ToUpper();
                        if (method == HttpMethods.Post || method == HttpMethods.Delete || method == HttpMethods.Put)
                        {
                            // 刷新缓存的token
                            TokenExchangeService.ClearCache();
                            // 如果开启了多服务器，才让缓存失效
                            if (bool.TryParse(Configuration["EnableMultipleServers"], out var enableMultipleServers) && enableMultipleServers == true)
                            {
                                // Clearing the shared node-count cache only matters with several
                                // servers. A failure is logged so it cannot affect the finished
                                // response.
                                try
                                {
                                    licenseNodeCountCheckService.ClearLicenseNodeCountCache();
                                }
                                catch (Exception ex)
                                {
                                    logger.LogError(ex, "[DistributedCache] Clear license node count Cache Error.");
                                }
                            }
                        }
                    }
                    // The completion callback must return a Task, and all its work is synchronous.
                    return Task.CompletedTask;
                });

                try
                {
                    // Cancellations and WebSocket failures from later middleware are logged at
                    // information and debug level instead of surfacing as unhandled errors.
                    // TaskCanceledException must be caught before OperationCanceledException
                    // because it derives from it.
                    await next();
                }
                catch (TaskCanceledException tcex)
                {
                    // remove TaskCanceledException errors
                    logger.LogInformation("Unhandled TaskCanceledException Message:{Message}", tcex.Message);
                    logger.LogDebug("Unhandled TaskCanceledException StackTrace:{StackTrace}", tcex.StackTrace);
                }
                catch (OperationCanceledException ope)
                {
                    // remove OperationCanceledException errors
                    logger.LogInformation("Unhandled OperationCanceledException Message:{Message}", ope.Message);
                    logger.LogDebug("Unhandled OperationCanceledException StackTrace:{StackTrace}", ope.StackTrace);
                }
                catch (WebSocketException ex)
                {
                    // remove WebSocketException errors
                    logger.LogInformation("Unhandled WebSocketException Message:{Message}", ex.Message);
                    logger.LogDebug("Unhandled WebSocketException StackTrace:{StackTrace}", ex.StackTrace);
                }
            });
        }

        internal static void UseDashboardNode(this IApplicationBuilder app)
        {
            app.Use(async (context, next) =>
            {
                context.Request.Path.StartsWithSegments("/dashboardNode");
                await next();
            });

            // Requests under /dashboardNode go to this branch and never return to the main
            // pipeline. Map moves the prefix from Path into PathBase before the proxy runs.
            app.Map("/dashboardNode", innerApp =>
            {
                innerApp.UseWebSockets();
                // The stopping token is handed to the proxy so open connections can be ended when
                // the host shuts down.
                var appStopping = innerApp.ApplicationServices.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping;
                // One client is shared by every request on this branch for the app's lifetime. The
                // infinite timeout keeps long-lived WebSocket and streaming connections open, and
                // redirects are passed back to the caller rather than followed.
                var neverTimeOutHttpClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                Func<Task<Uri>> uriBuilder = async () =>
                {
                    var configurationService = app.ApplicationServices.GetService<IConfigurationService>();
                    var url = configurationService["DashboardNodeWorkerUrl"];
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        url = url.TrimEnd('/');
                    }
                    return new UriBuilder(url + "/dashboardNode").Uri;
                };
                innerApp.Run(async context => {
                    // The proxy receives the target Uri as a Task, together with the shared client
                    // and the stopping token.
                    var _ = await NodeProxy.PerformProxyRequest(context, neverTimeOutHttpClient, uriBuilder(), appStopping, true);
                });
            });
        }

        internal static void UseWebpackDevMiddleware(this IApplicationBuilder app)
        {
        }

        internal static void CreateDataCacheDatabase(this IApplicationBuilder app)
        {
            //如果DataExtraction的存储类型是MySQL的话，那么在初始化时创建Database。
            if (!Enum.TryParse(Configuration[ConfigurationKeys.DataExtraction_StorageType], true, out StorageEngineDatabaseType storageType))
            {
                // The storage type is parsed ignoring case. An unknown value throws here and stops
                // start-up before any database is created.
                throw new Exception("Configuration[DataExtraction:StorageType] is invalid.");
            }
            var connectionString = Configuration[ConfigurationKeys.DataExtraction_ConnectionString];

            // The database is created from the configured storage type and connection string.
            DatabaseCreator.CreateDatabase(storageType, connectionString);
        }

        internal static void UseAuditLog(this IApplicationBuilder app, IHostApplicationLifetime applicationLifetime)
        {
            var auditLogClockService = app.ApplicationServices.GetService<AuditLogClockService>();

            // The callback runs when the host begins stopping. It builds a fresh audit service
            // from the stored configuration and writes a shutdown entry.
            applicationLifetime.ApplicationStopping.Register(() =>
            {
                var auditLogService = new AuditLogService(Configuration);

                auditLogService.AddServiceLog(new ServiceInfo { Type = "Cyravex Service", Content = "Shut down", IsSuccess = true });
            });
        }

        internal static void UseIdentityService(this IApplicationBuilder app)
        {
            // Forwards to the identity extension with the environment and configuration stored by
            // Init.
            app.UseIdentityService(HostEnvironment, Configuration);
        }

        internal static void UseRequestInfo(this IApplicationBuilder app)
        {
            app.Use(async (context, next) =>
             {
                 // TryAdd keeps any value already present, including one the client sent. These
                 // headers are only filled in when missing.
                 context.Request.Headers.TryAdd("RemoteIpAddress", context.Connection.RemoteIpAddress.ToString());
                 // The device header is set from the User-Agent. Any agent the helper does not
                 // treat as desktop is reported as Mobile, including an empty one.
                 context.Request.Headers.TryAdd("RequestDevice", BrowserDetectionHelper.IsDesktopAgent(context.Request.Headers.UserAgent.ToString()) ? DESKTOP : MOBILE);
                 context.Request.Headers.TryAdd("RequestSource", "Server");

                 await next();
             });
        }

        /// <summary>
        /// On an authenticated user's first request, when no UserInfo record exists yet, this
        /// creates one with the welcome page enabled. It also creates a Favorites tag owned by that
        /// user.
        /// </summary>
        internal static void UseFavTagAndUserHandler(this IApplicationBuilder app)
        {
            var factory = app.ApplicationServices.GetRequiredService<GrapeCity.Enterprise.Storage.Facade.IStorageSessionFactory>();
            ILogger errorLogger = app.ApplicationServices.GetService<ILoggerFactory>()?.CreateLogger(nameof(UseFavTagAndUserHandler));
            app.Use(async (context, next) =>
            {
                // Needs both a non-empty name and a userid claim. Anonymous requests pass straight
                // through.
                if (!String.IsNullOrEmpty(context.User.Identity.Name) && context.User.Claims.Any(c => c.Type == "userid"))
                {
                    var userKey = context.User.Claims.First(c => c.Type == "userid").Value;
                    // The session opens as the local admin so it can read and write any user's
                    // records. It is disposed at the end of this if block, before next runs.
                    using var session = factory.OpenSession(Users.LocalAdmin);
                    var user = await session.ReadCacheOrFetchAsync<UserInfo>("UserKey", userKey);
                    if (user == null)
                    {
                        var newUser = new UserInfo { UserKey = userKey, ShowWelcomeOnStartup = true };
                        try
                        {
                            var result = await session.AddAsync(userKey, newUser);
                            // Looks for a favorites tag already created by this user, so a retry
                            // after a partial failure does not add a second one.
                            var any = await session.AsAsync<Envelope<Tag>>(from t in session.Query<Tag>()
                                                                           where t.CreatedBy == newUser.UserKey && t.Value.IsFavorites
                                                                           select t).AnyAsync();
                            if (!any)
                            {
                                var tagEnvelope = await session.AddAsync(new Tag { Name = "Favorites", IconCssClass = null, Color = null, IsFavorites = true, Order = 1 });
                                // Rewrites the tag's creator to the new user and keeps its created
                                // time. The favorites query above then finds it as the user's own.
                                await ((ILowLevelStorage)session).OverwriteCreatedAsync(tagEnvelope, newUser.UserKey, tagEnvelope.Created);
                            }
                            // All changes are applied together. Any failure is logged and ignored,
                            // and the request continues.
                            await session.ApplyChangesAsync();
                        }
                        catch (Exception ex)
                        {
                            //如果报错，忽略不影响功能正常运行。
                            errorLogger?.LogError(ex, "Failed to synchronize UserInfo for user {@userid}.", newUser.UserKey);
                        }
                    }
                }
                await next();
            });
        }

        internal static void UseEndpoints(this IApplicationBuilder app)
        {
            // Routes are registered in order, with the specific error, state and portal routes
            // first. The final catch-all sends every unmatched path to Home/Index so client-side
            // routes load the app page.
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllerRoute(name: "default", pattern: "{controller=Home}/{action=Index}/{id?}");
                endpoints.MapControllerRoute(
                    name: "ErrorRoute",
                    pattern: "Error",
                    defaults: new { controller = "Home", action = "Error" });

                endpoints.MapControllerRoute(
                    name: "NoConnectionRoute",
                    pattern: "No-Connection",
                    defaults: new { controller = "Home", action = "NoConnection" });

                endpoints.MapControllerRoute(
                    name: "ServerInitializingRoute",
                    pattern: "Initializing",
                    defaults: new { controller = "Home", action = "Initializing" });

                endpoints.MapControllerRoute(
                    name: "ConcurrenceCountInsufficientRoute",
                    pattern: "ConcurrenceCountInsufficient",
                    defaults: new { controller = "Home", action = "ConcurrenceCountInsufficient" });

                endpoints.MapControllerRoute(
                    name: "ServerDisconnectedRoute",
                    pattern: "ServerDisconnected",
                    defaults: new { controller = "Home", action = "ServerDisconnected" });

                endpoints.MapControllerRoute(
                    name: "RetryRoute",
                    pattern: "Retry",
                    defaults: new { controller = "Home", action = "Retry" });

                endpoints.MapControllerRoute(
                    name: "ServerStateRoute",
                    pattern: "ServerState",
                    defaults: new { controller = "Home", action = "ServerState" });

                // The Logout route maps to the Error action of the Logout controller.
                endpoints.MapControllerRoute(
                    name: "LogoutRoute",
                    pattern: "Logout",
                    defaults: new { controller = "Logout", action = "Error" });

                endpoints.MapControllerRoute(
                    name: "AdminPortalRoute",
                    pattern: "Admin/{*spaUrl}",
                    defaults: new { controller = "Admin", action = "Index" });

                // The integration resource route is placed before the general Integration route so
                // "/Integration/Resource/..." reaches the Resource action.
                endpoints.MapControllerRoute(
                    name: "ResourcePortalIntegrationRoute",
                    pattern: "/Integration/Resource/{*spaUrl}",
                    defaults: new { controller = "Integration", action = "Resource" });

                endpoints.MapControllerRoute(
                    name: "ResourcePortalRoute",
                    pattern: "Resource/{*spaUrl}",
                    defaults: new { controller = "Resource", action = "Index" });

                endpoints.MapControllerRoute(
                    name: "DocumentPortalIntegrationRoute",
                    pattern: "Integration/{*spaUrl}",
                    defaults: new { controller = "Integration", action = "Index" });

                endpoints.MapControllerRoute(
                    name: "DocumentPortalRoute",
                    pattern: "{*spaUrl}",
                    defaults: new { controller = "Home", action = "Index" });
            });
        }

        /// <summary>
        /// 恢复插件的配置。
        /// 这需要放置到app.Run之前，将这些插件的配置的全文作为配置的内存对象，一同添加到进程里。
        /// 这样，插件的配置就能持久化了。
        /// </summary>
        /// <param name="app"></param>
        internal static void RestorePluginConfiguration(this IApplicationBuilder app, GrapeCity.Enterprise.Storage.Facade.IStorageSessionFactory sessionFactory)
        {
            // Must run before the app starts, so plugin settings stored in the database are
            // present in configuration when first read.
            using var session = sessionFactory.OpenSession(Users.LocalAdmin);

            var list = session.Query<PluginSettingsGroupEntry>().ToList();
            foreach (var g in list)
            {
                Dictionary<string, string> dict = null;
                // An attachment, when present, is preferred over the inline Settings text. Invalid
                // JSON in either throws and ends this method.
                if (!string.IsNullOrEmpty(g.AttachmentId))
                {
                    using (var stream = session.GetAttachmentContent(g))
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
                    }
                }
                else if (!string.IsNullOrEmpty(g.Value.Settings))
                {
                    dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(g.Value.Settings);
                }

                if (dict != null)
                {
                    foreach (var kv in dict)
                    {
                        // Builds the configuration key from the group's fields. Example: plugin
                        // "p", group "g", key "k" gives "p:g:k", and with tenant "t1" it gives
                        // "t1:p:g:k".
                        var k = string.IsNullOrEmpty(g.Value.TenantId) ?
                                $"{g.Value.PluginKey}:{g.Value.SettingsGroupKey}:{kv.Key}" :
                                $"{g.Value.TenantId}:{g.Value.PluginKey}:{g.Value.SettingsGroupKey}:{kv.Key}";
                        var v = kv.Value;
                        // Writes through the configuration indexer, so later reads of that key see
                        // the restored value.
                        Configuration[k] = v;
                    }
                }
            }
        }

        /// <summary>
        /// Starts the worker monitor with the program-wide cancellation token, so the monitor stops
        /// when that token is cancelled.
        /// </summary>
        internal static void UseWorkerAndJobMonitor(this IApplicationBuilder app, IServiceProvider serviceProvider)
        {
            //启动Worker监控
            WorkerInitExt.StartWorkersMonitor(serviceProvider, Program._progCancSource.Token);

            // 由宿主托管的常驻服务（IHostedService）可以使用IJobStore自动接口。
            // (Build mend: 086's job store starts its disposal monitor when it is constructed and
            // stops it when the container disposes it, so resolving it here starts the monitor.)
            serviceProvider.GetService<Grapecity.Enterprise.LongRunningTask.IJobStore>();
        }

        internal static void WaitDataImporterTasks(this IApplicationBuilder app, IServiceProvider serviceProvider)
        {
            var configuration = serviceProvider.GetRequiredService<IConfiguration>();
            // Multi-server mode is on only when the setting parses as true. Anything else runs the
            // imports without a distributed lock.
            var isEnableMultipleServers = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var enabled) && enabled;

            // Single-server mode uses the no-op releaser, so the continuation below can dispose
            // the lock in either mode.
            ILockReleaser @lock = DistributedLock.NullLockReleaser;
            var cancellationSource = new CancellationTokenSource();
            if (isEnableMultipleServers)
            {
                var dBlock = DistributedLock.FromConfiguration(configuration);
                // Blocks start-up until this server holds the import lock, so only one server runs
                // the built-in imports at a time.
                @lock = dBlock.Lock("ServerSampleDataImport", default).Result;

                //服务维持
                var heartbeatTask = Task.Run(async () =>
                {
                    // Refreshes the lock every 10 seconds until the imports finish and cancel the
                    // token. It stops early if a refresh fails.
                    while (!cancellationSource.IsCancellationRequested)
                    {
                        if (!@lock.Refresh())
                        {
                            return;
                        }

                        await Task.Delay(10_000, cancellationSource.Token);
                    }
                });

            }

            // The four imports start together and run at the same time. This method returns
            // without waiting for them.
            List<Task> tasks = new List<Task>();
            //一次性创建sample file数据集
            var importSampleFilesTask = BuiltInDataImporter.Execute(serviceProvider, BuiltInDataImporter.ImportType.SampleFiles);
            tasks.Add(importSampleFilesTask);

            //内置主题包更新
            var updateCustomThemes = CustomThemeUpdater.Execute(serviceProvider, null);
            tasks.Add(updateCustomThemes);

            //导入系统主题
            var importSystemThemesTask = BuiltInDataImporter.Execute(serviceProvider, BuiltInDataImporter.ImportType.SystemTheme);
            tasks.Add(importSystemThemesTask);

            // 导入官方语言包
            var importOfficialLanguageTask = BuiltInDataImporter.Execute(serviceProvider, BuiltInDataImporter.ImportType.OfficialLanguagePackage);
            tasks.Add(importOfficialLanguageTask);

            // ContinueWith with no options runs even when an import fails. The server therefore
            // always leaves the initializing state, releases the lock and stops the heartbeat.
            Task.WhenAll(tasks).ContinueWith(t =>
            {
                Configuration[ConfigurationKeys.ServerInitializing] = "false";
                @lock.Dispose();

                cancellationSource.Cancel();
                cancellationSource.Dispose();
            });
        }

        internal static void AddCyravexStartUpSuccessAuditLog(this IApplicationBuilder app)
        {
            // Writes a start-up entry to the audit log, the counterpart of the shutdown entry from
            // UseAuditLog.
            var auditLogService = new AuditLogService(Configuration);

            auditLogService.AddServiceLog(new ServiceInfo { Type = "Cyravex Service", Content = "Start up", IsSuccess = true });
        }

        internal static void UseExtraHttpResponseHeaders(this IApplicationBuilder app, IConfiguration configuration)
        {
            // Each child of the ExtraHttpHeaders section is a header name and its value. Example:
            // a child "X-Frame-Options" with value "DENY".
            var headers = configuration.GetSection("ExtraHttpHeaders");

            if (headers == null)
            {
                return;
            }

            app.Use(async (context, next) =>
            {
                // OnStarting runs just before the headers are sent, after the app has set its own,
                // so a configured header replaces any existing value of the same name.
                context.Response.OnStarting(() =>
                {
                    // The section is read for every response, so the current configuration values
                    // are used.
                    foreach (var h in headers.GetChildren())
                    {
                        if (context.Response.Headers.ContainsKey(h.Key))
                        {
                            context.Response.Headers[h.Key] = h.Value;
                        }
                        else
                        {
                            context.Response.Headers.Add(h.Key, h.Value);
                        }
                    }

                    return Task.CompletedTask;
                });
                await next();
            });
        }

        internal static void UseLogCorrelationId(this IApplicationBuilder app, ICorrelationContextAccessor correlationContextAccessor)
        {
            app.Use(async (context, next) =>
            {
                // Copies the correlation ID into the logging correlation context for this request.
                // It is null when no accessor or context is present.
                CorrelationContext.SetCorrelationId(correlationContextAccessor?.CorrelationContext?.CorrelationId);
                await next();
            });
        }

        internal static void DetectDistributedTracing(this IApplicationBuilder app)
        {
            // 路由跳转URL里的集成token参数后，导致相关性ID发生丢失
            // 这里检测链接里是否追加了相关性ID在baggage里
            app.Use(async (context, next) =>
            {
                if (context.Request.Headers.TryGetValue("Correlation-Context", out var correlationContext))
                {
                    // Finds a header value that starts with the correlation ID entry. Example:
                    // "X-Correlation-ID=abc%20d" gives "abc d" after URL decoding.
                    var kv = correlationContext.FirstOrDefault(v => v.StartsWith("X-Correlation-ID="));
                    if (!string.IsNullOrEmpty(kv))
                    {
                        try
                        {
                            context.Request.Headers["X-Correlation-ID"] = WebUtility.UrlDecode(kv.Substring("X-Correlation-ID".Length + 1));
                            // Server-Loopback marks the request as coming back from this server.
                            // Request logging uses this marker to lower the level of
                            // /connect/token entries.
                            context.Request.Headers["Server-Loopback"] = "true";
                        }
                        catch { }
                    }
                }
                await next();
            });
        }
        internal static void UseDistributedTracing(this IApplicationBuilder app)
        {
            app.Use(async (context, next) =>
            {
                // Without a correlation ID, the request goes on with no extra activity.
                var logContext = CorrelationContext.GetCorrelationId();
                if (!String.IsNullOrEmpty(logContext))
                {
                    // Starts an activity carrying the correlation ID as baggage for the whole rest
                    // of the pipeline. Baggage flows to child activities, and
                    // DetectDistributedTracing reads it back from the Correlation-Context header
                    // on a receiving server.
                    using (var activity = new Activity("LinkToCorrelationId"))
                    {
                        activity?.AddBaggage("X-Correlation-ID", logContext);
                        activity?.Start();

                        await next();
                    }
                    // Returns here so next is not called a second time after the activity ends.
                    return;
                }
                await next();
            });
        }

        internal static void UseRequestLogging(this IApplicationBuilder app)
        {
            var logger = Serilog.Log.ForContext("SourceContext", "UseRequestLogging");
            // The level is checked once, when the pipeline is built. If Information is off at that
            // point, neither body buffering nor request logging is added.
            if (logger.IsEnabled(LogEventLevel.Information))
            {
                // Carries the buffered body from the buffering middleware to the enrich callback,
                // which has no direct access to the stream.
                AsyncLocal<RequestBufferingStream> requestBufferingStreamAsyncLocal = new();
                app.Use(async (context, next) =>
                {
                    RequestBufferingStream requestBufferingStream = null;
                    // Only GraphQL request bodies are buffered, so the query text can be added to
                    // the log line.
                    if (context.Request.Path.StartsWithSegments("/api/graphql"))
                    {

                        try
                        {
                            // Wraps the body with no size limit, so the whole body the app reads
                            // is kept. Any failure here leaves the body unwrapped and only drops
                            // the content from the log.
                            requestBufferingStream = (RequestBufferingStream)(context.Request.Body = new RequestBufferingStream(context.Request.Body, Int32.MaxValue, Encoding.UTF8));
                            requestBufferingStreamAsyncLocal.Value = requestBufferingStream;
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                    try
                    {
                        await next();
                    }
                    finally
                    {
                        // Runs after Serilog's middleware, which is registered later and so sits
                        // inside this one. The enrich callback has therefore already read the
                        // content before it is cleared.
                        requestBufferingStream?.Dispose();
                        requestBufferingStreamAsyncLocal.Value = null;
                    }
                });
                app.UseSerilogRequestLogging(options =>
                {
                    var notLoggingPaths = new PathString[] {
                        "/api/workers",
                        "/api/queuestats",
                        "/api/healthcheck",
                        "/heartbeat",
                        "/api/node/metrics"
                    };

                    options.Logger = logger;
                    options.GetLevel = (ctx, elapsed, ex) =>
                    {
                        // Polling and health paths are logged at Verbose, which usually hides them
                        // at the normal minimum level.
                        if (notLoggingPaths.Any(s => ctx.Request.Path.StartsWithSegments(s)))
                        {
                            return LogEventLevel.Verbose;
                        }
                        // 集成访问时，访问 /connect/token 认证或 /api/usersettings/Preferences，单次认证日志跨有3次会话
                        if (ctx.Request.Path.StartsWithSegments("/connect/token") && ctx.Request.Headers.ContainsKey("Server-Loopback"))
                        {
                            // Token calls marked by DetectDistributedTracing as loopbacks are also
                            // logged at Verbose, so one integration sign-in does not produce
                            // several Information entries.
                            return LogEventLevel.Verbose;
                        }
                        return LogEventLevel.Information;
                    };
                    options.EnrichDiagnosticContext = (diagnosticContext, httpContext) =>
                    {
                        diagnosticContext.Set("Protocol", httpContext.Request.Protocol);
                        diagnosticContext.Set("ContentType", httpContext.Response.ContentType);
                        var requestBuffering = requestBufferingStreamAsyncLocal.Value;
                        string requestBody = null;
                        if (requestBuffering != null)
                        {
                            requestBody = requestBuffering.Content;
                        }
                        // An empty or missing body is logged as "-", and any other body is
                        // collapsed to one line by the whitespace regex.
                        diagnosticContext.Set("RequestContent", string.IsNullOrEmpty(requestBody) ? "-" : _matchExtraCharactersRegex.Replace(requestBody, " "));
                    };
                    options.MessageTemplate = "Request finished {Protocol} {RequestMethod} {RequestPath} {RequestContent} {StatusCode} {ContentType} {Elapsed:0.0000} ms";
                });
            }
        }

        internal static void UseProxyLongRunningTasks(this IApplicationBuilder app, IConfiguration configuration)
        {
            // Relaying applies only to several servers. In single-server mode no middleware is
            // added.
            var isEnableMultipleServers = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var enabled) && enabled;
            if (!isEnableMultipleServers)
            {
                return;
            }

            // This node's address comes from PodIP, falling back to Cluster:Host. With neither
            // set, start-up fails, because owner records could not name this node.
            var ipAddress = configuration["PodIP"];
            if (string.IsNullOrEmpty(ipAddress))
            {
                ipAddress = configuration["Cluster:Host"];
            }
            if (string.IsNullOrEmpty(ipAddress))
            {
                throw new Exception("Cannot get Server Host");
            }

            var connectionString = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new Exception("Invalid redis config string configuration.");
            }
            // One Redis client shared by the relay check and the recording middleware. Both use
            // keys of the form "Server:...:{id}" whose value is "scheme:host:port".
            var redis = new Redis();
            redis.Init(connectionString);
            // Passes the chosen target from the MapWhen check to the proxy callback within the
            // same request.
            var relayAsyncLocal = new AsyncLocal<(string scheme, string ip, string port)>();
            app.MapWhen(context =>
            {
                // A request already relayed by another node carries the Proxy marker and is always
                // handled locally, so it is not relayed again.
                if (context.Request.Headers.TryGetValue("Proxy", out var value) && value.Contains("LongRunningTask"))
                {
                    return false;
                }

                var match = _matchJobEndpointRegex.Match(context.Request.Path);
                if (match.Success && match.Groups["jobKey"].Success)
                {
                    var jobKey = match.Groups["jobKey"].Value;
                    var relayUrl = redis.Get<string>("Server:LongRunningTask:RedirectUrl:" + jobKey);
                    if (!string.IsNullOrEmpty(relayUrl))
                    {
                        // Relays only when the stored owner is another node. Example: a stored
                        // value "http:hostA:5000" on node "http:hostB:5000" splits into scheme,
                        // host and port and returns true.
                        if (!$"{context.Request.Scheme}:{ipAddress}:{context.Connection.LocalPort}".Equals(relayUrl, StringComparison.OrdinalIgnoreCase))
                        {
                            var relays = relayUrl.Split(':');
                            relayAsyncLocal.Value = (relays[0], relays[1], relays[2]);
                            return true;
                        }
                    }
                }

                // Report preview sessions are checked the same way, under their own key prefix.
                match = _matchReportPreviewRegex.Match(context.Request.Path);
                if (match.Success && match.Groups["sessionId"].Success)
                {
                    var sessionId = match.Groups["sessionId"].Value;
                    var relayUrl = redis.Get<string>("Server:Reporting:Preview:" + sessionId);
                    if (!string.IsNullOrEmpty(relayUrl))
                    {
                        if (!$"{context.Request.Scheme}:{ipAddress}:{context.Connection.LocalPort}".Equals(relayUrl, StringComparison.OrdinalIgnoreCase))
                        {
                            var relays = relayUrl.Split(':');
                            relayAsyncLocal.Value = (relays[0], relays[1], relays[2]);
                            return true;
                        }
                    }
                }

                // Worker job results are checked last, under the WorkerJob key prefix.
                match = _matchWorkerJobRegex.Match(context.Request.Path);
                if (match.Success && match.Groups["resultId"].Success)
                {
                    var resultId = match.Groups["resultId"].Value;
                    var relayUrl = redis.Get<string>("Server:Reporting:WorkerJob:" + resultId);
                    if (!string.IsNullOrEmpty(relayUrl))
                    {
                        if (!$"{context.Request.Scheme}:{ipAddress}:{context.Connection.LocalPort}".Equals(relayUrl, StringComparison.OrdinalIgnoreCase))
                        {
                            var relays = relayUrl.Split(':');
                            relayAsyncLocal.Value = (relays[0], relays[1], relays[2]);
                            return true;
                        }
                    }
                }

                // With no match, or with this node as owner, the request stays in the main
                // pipeline.
                return false;
            }, builder =>
            {
                // The branch ends the request by proxying it. The named "proxyClient" HttpClient
                // comes from the client factory for each request.
                builder.RunProxy(new ProxyOptions
                {
                    Host = ipAddress,
                    ChangeRequestMessage = (ctx, reqMsg) =>
                    {
                        // Reads the target stored by the MapWhen check for this request.
                        var relay = relayAsyncLocal.Value;
                        // The forwarded URL keeps the original path and query. A leading "~/"
                        // loses its "~", and a missing leading slash is added.
                        var pathAndQuery = $"{ctx.Request.Path}{ctx.Request.QueryString}";
                        if (pathAndQuery.StartsWith("~/"))
                        {
                            pathAndQuery = pathAndQuery.Substring(1);
                        }
                        if (!pathAndQuery.StartsWith("/"))
                        {
                            pathAndQuery = "/" + pathAndQuery;
                        }

                        // The Host header is set to the target node so it sees its own address.
                        reqMsg.Headers.Host = relay.ip + ":" + relay.port;
                        reqMsg.RequestUri = new Uri($"{relay.scheme}://{relay.ip}:{relay.port}{pathAndQuery}");
                        reqMsg.Method = new HttpMethod(ctx.Request.Method);
                        var correlationContextAccessor = ctx.RequestServices.GetService<ICorrelationContextAccessor>();
                        if (correlationContextAccessor != null)
                        {
                            // The Proxy marker is added only when a correlation accessor is
                            // registered. The receiving node's MapWhen check looks for this
                            // marker.
                            reqMsg.Headers.Add(correlationContextAccessor.CorrelationContext.Header, correlationContextAccessor.CorrelationContext.CorrelationId);
                            reqMsg.Headers.Add("Proxy", "LongRunningTask");
                        }
                    },
                    ClientRetrieval = ctx => builder.ApplicationServices.GetService<IHttpClientFactory>().CreateClient("proxyClient"),
                });
            });

            // Runs after the rest of the pipeline has produced the response, and records in Redis
            // which node owns a newly created job, preview or worker job. Relayed requests never
            // reach here because the branch above ends them.
            app.Use(async (context, next) =>
            {
                await next();
                // Only 2xx responses are recorded. Errors and redirects leave Redis untouched.
                if (context.Response.StatusCode < 200 || context.Response.StatusCode > 299)
                {
                    return;
                }
                // A 202 response with a Location header pointing at /api/job/{key} creates an
                // owner record for that job.
                if (context.Response.StatusCode == (int)HttpStatusCode.Accepted)
                {
                    if (context.Response.Headers.TryGetValue("Location", out var locationHeaders) && locationHeaders.Count > 0)
                    {
                        var match = _matchJobEndpointRegex.Match(locationHeaders.First());
                        if (match.Success && match.Groups["jobKey"].Success)
                        {
                            var jobKey = match.Groups["jobKey"].Value;
                            // The record lives for maxExecLimit seconds. A missing, zero or
                            // negative value gives the 7200-second (two-hour) default.
                            var configMax = configuration.GetSection("server:queue").GetValue<int>("maxExecLimit");
                            var expiryMax = 7200;
                            if (configMax > 0)
                            {
                                expiryMax = configMax;
                            }
                            redis.Set<string>("Server:LongRunningTask:RedirectUrl:" + jobKey, $"{context.Request.Scheme}:{ipAddress}:{context.Connection.LocalPort}", expiryMax);
                        }
                    }
                }
                else if (context.Response.StatusCode == (int)HttpStatusCode.OK)
                {
                    // A 200 response can name the job in LRTStatusLocation instead of Location.
                    // The same owner record and expiry rule apply.
                    if (context.Response.Headers.TryGetValue("LRTStatusLocation", out var locationHeaders) && locationHeaders.Count > 0)
                    {
                        var match = _matchJobEndpointRegex.Match(locationHeaders.First());
                        if (match.Success && match.Groups["jobKey"].Success)
                        {
                            var jobKey = match.Groups["jobKey"].Value;
                            var configMax = configuration.GetSection("server:queue").GetValue<int>("maxExecLimit");
                            var expiryMax = 7200;
                            if (configMax > 0)
                            {
                                expiryMax = configMax;
                            }
                            redis.Set<string>("Server:LongRunningTask:RedirectUrl:" + jobKey, $"{context.Request.Scheme}:{ipAddress}:{context.Connection.LocalPort}", expiryMax);
                        }
                    }
                }

                // Preview sessions are recorded for one day (86400 seconds), and the preview id
                // header wins over the worker job id header.
                if (context.Response.Headers.TryGetValue("preview-sessionId", out var sessionIdHeaders) && sessionIdHeaders.Any())
                {
                    redis.Set<string>("Server:Reporting:Preview:" + sessionIdHeaders.First(), $"{context.Request.Scheme}:{ipAddress}:{context.Connection.LocalPort}", (int)TimeSpan.FromDays(1).TotalSeconds);
                }
                else if (context.Response.Headers.TryGetValue("workerJob-resultId", out var workerJobResultHeaders) && workerJobResultHeaders.Any())
                {
                    // Worker job owner records use the same maxExecLimit expiry, with 7200 seconds
                    // as the default.
                    var configMax = configuration.GetSection("server:queue").GetValue<int>("maxExecLimit");
                    var expiryMax = 7200;
                    if (configMax > 0)
                    {
                        expiryMax = configMax;
                    }
                    redis.Set<string>("Server:Reporting:WorkerJob:" + workerJobResultHeaders.First(), $"{context.Request.Scheme}:{ipAddress}:{context.Connection.LocalPort}", expiryMax);
                }
            });
        }
    }
}
