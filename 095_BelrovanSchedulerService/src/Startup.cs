using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Schedule;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;

namespace Belrovan.Scheduler.Service
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllersWithViews();
            // Register Scheduler Service via DI (Dependency Injection)
            services.AddScheduleService(Configuration);
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IHostApplicationLifetime lifetime, IWebHostEnvironment env, IScheduleService schedule, ILoggerFactory loggerFactory)
        {
            loggerFactory.AddSerilog();
            // Ties scheduler shutdown to host shutdown. It is registered before Start so the
            // scheduler never runs without it.
            schedule.RegisterStop(lifetime.ApplicationStopping);

            // Only in Development, because this page exposes stack traces in responses.
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            app.UseRouting();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });

            // Started last, after the request pipeline is built. Configure runs once at host
            // startup.
            schedule.Start();
        }
    }
}
