/*
 * Configures services and the request pipeline for the worker host that Program builds.
 * ConfigureServices sets up several things: JWT bearer authentication; MVC controllers, including
 * those in the assembly that defines WorkerImpl; and one memory cache shared by the font and
 * user-function services. It also adds in-memory sessions, request localization, long-running
 * tasks, and the schedule worker with a "reporting" export task runner. Configure then orders the
 * middleware, hooks the schedule worker to the host's stopping token and starts it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Reflection;
using System.Text;
using IdentityModel;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Grapecity.Enterprise.ReportingWorker.Controllers;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.FileProviders;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using Grapecity.Enterprise.WorkerApp;
using Grapecity.Enterprise.ReportingWorker.UserFunctions;
using System.Collections.Concurrent;
using Microsoft.Extensions.Hosting.Internal;
using Grapecity.Enterprise.LongRunningTask;
using Grapecity.Enterprise.Scheduler.Worker;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.ReportingWorker.Services;

namespace Grapecity.Enterprise.ReportingWorker
{
    public class Startup
    {
        private readonly ILogger<Startup> _logger;

        #pragma warning disable CS0618 // Type or member is obsolete
        public Startup(IConfiguration configuration, ILogger<Startup> logger)
        {
            // Clearing the default inbound map keeps JWT claim names such as "sub" as they appear
            // in the token instead of translating them to long URI claim types.
            JwtSecurityTokenHandler.DefaultInboundClaimTypeMap.Clear();
            Configuration = configuration;
            _logger = logger;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            services.AddAuthentication("Bearer")
            .AddJwtBearer(options =>
            {
                // IDENTSERVER_URL wins over IdentityServer:Url; if neither is set, the Authority
                // is null.
                options.Authority = Configuration["IDENTSERVER_URL"] ?? Configuration["IdentityServer:Url"];
                // Allows the authority's metadata to be fetched over plain HTTP.
                options.RequireHttpsMetadata = false;
                // With SaveToken false, the raw bearer token is not stored in the authentication
                // properties after validation.
                options.SaveToken = false;
                // IdentityServer4.AccessTokenValidation (not served) checked no audience when no ApiName was set.
                options.TokenValidationParameters.ValidateAudience = false;
                }
            );

            // AddApplicationPart makes controllers defined in WorkerImpl's assembly discoverable
            // alongside those in this assembly.
            services.AddControllersWithViews()
                .AddApplicationPart(typeof(WorkerImpl).GetTypeInfo().Assembly);

            services.AddSingleton(Configuration);
            services.AddMemoryCache();
            services.AddAuthorization();
            services.AddHttpContextAccessor();

            // Both singletons receive the one IMemoryCache registered above; the font manager also
            // gets the Startup logger captured in the constructor.
            services.AddSingleton<IFontsFactoryManager>(sp => new BelrovanFontsFactoryManager(Configuration, sp.GetService<IMemoryCache>(), _logger));
            services.AddSingleton<IUserFunctionsService>(sp => new UserFunctionsService(Configuration, sp.GetService<IMemoryCache>()));

            // Session state needs an IDistributedCache; the in-memory one keeps sessions per
            // process. A session left idle for 60 seconds is dropped.
            services.AddDistributedMemoryCache();
            services.AddSession(options =>
            {
                options.Cookie.Name = ".ReportingWorker.Session";
                options.IdleTimeout = TimeSpan.FromSeconds(60);
            });

            services.AddWorkerAppServices();
            services.AddLongRunningTasks();
            services.AddLocalization();
            services.Configure<RequestLocalizationOptions>(options =>
            {
                // When server:DefaultCulture is absent, the default request culture is "en".
                var defaultCulture = Configuration.GetValue("server:DefaultCulture", "en");
                var supportedCultures = ParseSupportedCultures(Configuration["server:SupportedCultures"]);
                options.DefaultRequestCulture = new RequestCulture(defaultCulture);
                options.SupportedCultures = supportedCultures;
                options.SupportedUICultures = supportedCultures;
            });
            services.AddScheduleWorker(Configuration);
            services.RegisterWorkerTaskRunner(TaskRunnerRegistry.RegisterRunner<ReportingExportWorkerTaskRunner>("reporting", RptExport.Instance));
        }

        /// <summary>
        /// A null or empty setting yields en, ru, ja and zh. Otherwise the text is split on commas,
        /// periods and slashes, and each trimmed piece becomes a culture. For example, " en ,
        /// ja/ru" gives en, ja, ru. An unknown culture name makes the CultureInfo constructor throw
        /// when the options are built.
        /// </summary>
        private static IList<CultureInfo> ParseSupportedCultures(string supportedCultures)
        {
            if (string.IsNullOrEmpty(supportedCultures))
            {
                return new List<CultureInfo>
                {
                    new CultureInfo("en"),
                    new CultureInfo("ru"),
                    new CultureInfo("ja"),
                    new CultureInfo("zh"),
                };
            }
            return supportedCultures.Split(new[] { ',', '.', '/' }, StringSplitOptions.RemoveEmptyEntries).Select(ac => new CultureInfo(ac.Trim())).ToList();
        }

        /// <summary>
        /// Order matters here: UseRouting comes before UseAuthorization and UseEndpoints so that
        /// authorization can see the matched endpoint's metadata.
        /// </summary>
        public void Configure(IApplicationBuilder app, IHostApplicationLifetime applicationLifetime, IScheduleWorker worker)
        {
            app.UseAuthentication();
            app.UseSession();
            app.UseStaticFiles();
            app.UseRequestLocalization();

            app.UseRouting();
            app.UseAuthorization();
            app.UseWorkerTokenCache();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllerRoute(
                    name: "default",
                    pattern: "{controller}/{action=Index}/{id?}");
            });

            app.UseLongRunningTasks();
            // The stopping token is handed to the worker before Start, so the worker is already
            // tied to host shutdown when it begins.
            worker.RegisterStop(applicationLifetime.ApplicationStopping);
            worker.Start();

            // OnShutdown only writes a console line when the host begins stopping.
            applicationLifetime.ApplicationStopping.Register(OnShutdown);
        }

        private void OnShutdown()
        {
            Console.WriteLine("Worker shutting down...");
        }

    }
}
