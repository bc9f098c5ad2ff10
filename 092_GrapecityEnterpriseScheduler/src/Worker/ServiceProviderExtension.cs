using System.Linq;
using Grapecity.Enterprise.Scheduler.Common.Streaming;
using Grapecity.Enterprise.Scheduler.Common.Streaming.Configuration;
using Grapecity.Enterprise.Scheduler.Configuration;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Scheduler.Worker
{
    public static class ServiceProviderExtension
    {
        /// <summary>
        /// Registers the worker node: <see cref="IScheduleWorker"/>, the "WorkerConfig" settings and
        /// the stream sender its runners use for results. Runners are added with
        /// RegisterWorkerTaskRunner.
        /// </summary>
        public static IServiceCollection AddScheduleWorker(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<IScheduleWorker, AkkaScheduleWorker>();
            services.AddSingleton(service => service.GetServices<TaskRunnerRegistry>().ToArray());
            services.Configure<WorkerConfig>(configuration.GetSection("WorkerConfig"));
            services.Configure<StreamingSenderConfig>(configuration.GetSection("StreamingSenderConfig"));
            services.AddTransient<IStreamingSender, StreamingSenderImpl>();
            services.AddScoped<IStreamingSenderScope, StreamingSenderImpl>();
            return services;
        }
    }
}
