using Grapecity.Enterprise.CotWorker.Services;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.DependencyInjection;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker;
using Grapecity.Enterprise.Scheduler.Worker;
using Grapecity.Enterprise.WorkerApp;
using GrapeCity.Enterprise.CotManager;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Grapecity.Enterprise.CotWorker
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddWorkerAppServices();
            services.AddMonetDbClusterClient(Configuration);
            services.AddCotManager(_ => Configuration["TempDataFileDirectory"],
                writeFileBufferSize: _ => Configuration.GetValue("WriteFileBufferSize", 8 * 1024 * 1024));
            services.AddScheduleWorker(Configuration);
            services.RegisterWorkerTaskRunner(TaskRunnerRegistry.RegisterRunner<CotWorkerTaskRunner>("cot", DatasetRefresh.Instance));
        }

        public void Configure(IApplicationBuilder app, IHostApplicationLifetime applicationLifetime, IScheduleWorker worker, IMonetDbClusterClient monetDbClusterClient)
        {
            app.UseWorkerTokenCache();
            monetDbClusterClient.RegisterStop(applicationLifetime.ApplicationStopping);
            worker.RegisterStop(applicationLifetime.ApplicationStopping);
            worker.Start();
        }
    }
}
