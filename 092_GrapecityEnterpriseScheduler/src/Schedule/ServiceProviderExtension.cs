/*
 * Registers the scheduling services for dependency injection: one Akka-based scheduler singleton
 * behind several interfaces, task processor registries in in-process mode, configuration bound
 * from two sections, streaming senders and receivers, and in-memory context storage.
 */
using Grapecity.Enterprise.Scheduler.Common.Streaming;
using Grapecity.Enterprise.Scheduler.Common.Streaming.Configuration;
using Grapecity.Enterprise.Scheduler.Configuration;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.InternalServices;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System.Linq;

namespace Grapecity.Enterprise.Scheduler.Schedule
{
    public static class ServiceProviderExtension
    {
        public static IServiceCollection AddScheduleService(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<AkkaScheduleService>();
            // These three interfaces resolve through the concrete registration, so all of them
            // return the same AkkaScheduleService instance.
            services.AddSingleton<IScheduleService>(service => service.GetRequiredService<AkkaScheduleService>());
            services.AddSingleton<IQuartzScheduler>(service => service.GetRequiredService<AkkaScheduleService>());
            services.AddSingleton<IClusterNodeManager>(service => service.GetRequiredService<AkkaScheduleService>());
            services.AddSingleton<ListenerManager, ListenerManager>();
            
            // Options are read when the array is first resolved; in any mode other than InProcess,
            // no registries are exposed and an empty array is returned.
            services.AddSingleton<TaskProcessorRegistry[]>(service => {
                var options = service.GetRequiredService< IOptions<ScheduleConfig>>();
                if (options.Value.Mode == ServiceMode.InProcess)
                    return service.GetServices<TaskProcessorRegistry>().ToArray();
                else
                    return new TaskProcessorRegistry[0];
            });

            // Binds the ScheduleConfig section that the registry factory above reads for its mode.
            services.Configure<ScheduleConfig>(configuration.GetSection("ScheduleConfig"));
            services.Configure<StreamingReceiverConfig>(configuration.GetSection("StreamingReceiverConfig"));
            services.AddTransient<IStreamingSender, StreamingSenderImpl>();
            // Each interface has its own registration of StreamingSenderImpl, so the transient and
            // scoped lookups return separate instances; the scoped one is shared within a scope.
            services.AddScoped<IStreamingSenderScope, StreamingSenderImpl>();
            services.AddTransient<IStreamingReceiver, StreamingReceiverImpl>();
            services.AddScoped<IStreamingReceiverScope, StreamingReceiverImpl>();

            services.AddSingleton<IContextStorage, MemoryContextStorage>();
            return services;
        }
    }
}
