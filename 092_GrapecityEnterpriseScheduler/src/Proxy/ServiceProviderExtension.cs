/*
 * Registers the schedule service proxy and its supporting services in a dependency injection
 * container, binding two option types from configuration sections. A single ScheduleServiceProxy
 * singleton backs three service interfaces, and streaming sender and receiver implementations are
 * registered under both transient and scoped interfaces.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.DependencyInjection;
using Akka.Remote.Hosting;
using Grapecity.Enterprise.Scheduler.Common;
using Grapecity.Enterprise.Scheduler.Common.Messages;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;
using Grapecity.Enterprise.Scheduler.Common.Streaming;
using Grapecity.Enterprise.Scheduler.Common.Streaming.Configuration;
using Grapecity.Enterprise.Scheduler.Configuration;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.InternalServices;
using Grapecity.Enterprise.Scheduler.Proxy.Actors;
using Grapecity.Enterprise.Scheduler.Proxy.Exceptions;
using Grapecity.Enterprise.Scheduler.Proxy.Messages.Internals;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace Grapecity.Enterprise.Scheduler.Proxy
{
    public static class ServiceProviderExtension
    {
        public static IServiceCollection AddScheduleServiceProxy(
            this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<ScheduleServiceProxy>();
            // These factories resolve the concrete singleton, so IScheduleService,
            // IQuartzScheduler and IClusterNodeManager all return that same proxy instance instead
            // of three separate ones.
            services.AddSingleton<IScheduleService>(service => service.GetRequiredService<ScheduleServiceProxy>());
            services.AddSingleton<IQuartzScheduler>(service => service.GetRequiredService<ScheduleServiceProxy>());
            services.AddSingleton<IClusterNodeManager>(service => service.GetRequiredService<ScheduleServiceProxy>());
            services.AddSingleton<ListenerManager>();
            // Collects every TaskProcessorRegistry registration into one array singleton, built on
            // first resolution; with no registrations it is an empty array.
            services.AddSingleton(service => service.GetServices<TaskProcessorRegistry>().ToArray());
            // Options class and section name differ: ScheduleProxyConfig binds from
            // "ScheduleConfig".
            services.Configure<ScheduleProxyConfig>(configuration.GetSection("ScheduleConfig"));
            services.Configure<StreamingReceiverConfig>(configuration.GetSection("StreamingReceiverConfig"));
            // One implementation under two lifetimes: the plain interface yields a new instance
            // per resolution, the scope interface one instance per DI scope, and the two never
            // share an instance.
            services.AddTransient<IStreamingSender, StreamingSenderImpl>();
            services.AddScoped<IStreamingSenderScope, StreamingSenderImpl>();
            services.AddTransient<IStreamingReceiver, StreamingReceiverImpl>();
            services.AddScoped<IStreamingReceiverScope, StreamingReceiverImpl>();
            services.AddSingleton<IContextStorage, MemoryContextStorage>();
            return services;
        }
    }
}
