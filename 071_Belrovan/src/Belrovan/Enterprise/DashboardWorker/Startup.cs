/*
 * Sets up the web host that runs the dashboard export worker. ConfigureServices puts every MVC
 * action behind an authenticated-user filter, validates bearer tokens against an identity server
 * whose address comes from configuration, and adds a named HTTP client aimed at the backend
 * server. It also registers the long-running-task and schedule-worker services and adds
 * DashboardWorkerTaskRunner under the "dashboard" key. Configure builds the request pipeline, ties
 * the worker's stop to the host's shutdown and then starts the worker.
 */
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Grapecity.Enterprise.DashboardWorker.Services;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Worker;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using System.Net.Http;
using System.Threading;
using System;
using Grapecity.Enterprise.LongRunningTask;
using Grapecity.Enterprise.WorkerApp;

namespace Belrovan.Enterprise.DashboardWorker
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            // Clearing the default inbound map keeps JWT claim names as the token issues them,
            // rather than remapping them to long schema URIs.
            System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler.DefaultInboundClaimTypeMap.Clear();
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllersWithViews(config =>
            {
                var policy = new AuthorizationPolicyBuilder().RequireAuthenticatedUser().Build();
                config.Filters.Add(new AuthorizeFilter(policy));
            }).AddNewtonsoftJson();

            services.AddAuthentication("Bearer")
              .AddIdentityServerAuthentication(options =>
              {
                  // The IDENTSERVER_URL setting wins over IdentityServer:Url when both are
                  // present.
                  options.Authority = Configuration["IDENTSERVER_URL"] ?? Configuration["IdentityServer:Url"];
                  // This allows an authority that is reached over plain http.
                  options.RequireHttpsMetadata = false;
                  options.SaveToken = false;
              });
            services.AddAuthorization();
            services.AddMemoryCache();
            services.AddSingleton(Configuration);
            services.AddHttpContextAccessor();
            // The timeout is infinite so long exports are not cut off. The base address is read
            // when the client is first created, and new Uri throws if Backend:ServerUrl is
            // missing.
            services.AddHttpClient("for-dbd$export",
               (serviceProvider, client) =>
               {
                   client.Timeout = Timeout.InfiniteTimeSpan;
                   client.BaseAddress = new Uri(serviceProvider.GetService<IConfiguration>()["Backend:ServerUrl"]);
               })
               .ConfigurePrimaryHttpMessageHandler(() =>
               {
                   // With redirects off, a redirect response is passed back to the caller instead
                   // of being followed.
                   return new HttpClientHandler
                   {
                       AllowAutoRedirect = false,
                   };
               });
            // The server's worker jobs (api/export/{id}) run through the long-running-task store.
            services.AddWorkerAppServices();
            services.AddLongRunningTasks();
            services.AddScheduleWorker(Configuration)
               .RegisterWorkerTaskRunner(TaskRunnerRegistry.RegisterRunner<DashboardWorkerTaskRunner>("dashboard", DashboardExport.Instance));
        }

        public void Configure(IApplicationBuilder app, IHostEnvironment env, IScheduleWorker worker, IHostApplicationLifetime applicationLifetime)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            // Routing has to come before authentication and authorization so they can see the
            // endpoint's metadata, and both must come before UseEndpoints.
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllerRoute(
                    name: "default",
                    pattern: "{controller=Home}/{action=Index}/{id?}");
            });
            app.UseLongRunningTasks();
            // When the host begins stopping, the worker's stop is signalled through
            // ApplicationStopping.
            worker.RegisterStop(applicationLifetime.ApplicationStopping);
            worker.Start();
        }
    }
}
