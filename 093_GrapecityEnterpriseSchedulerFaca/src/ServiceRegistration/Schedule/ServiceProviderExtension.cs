/*
 * Adds a TaskProcessorRegistry instance to a dependency-injection service collection as a
 * singleton and returns the same collection so calls can be chained.
 */
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule
{
    /// <summary>
    /// ServiceProvider相关
    /// </summary>
    public static class ServiceProviderExtension
    {
        /// <summary>
        /// 注册TaskProcessor的到ServiceProvider
        /// </summary>
        /// <param name="services">IServiceCollection</param>
        /// <param name="registry">TaskProcessor</param>
        /// <returns></returns>
        public static IServiceCollection RegisterScheduleTaskProcessor(this IServiceCollection services,
            TaskProcessorRegistry registry)
        {
            // Each call adds another singleton registration of TaskProcessorRegistry. Resolving
            // one instance yields the last one added, while IEnumerable<TaskProcessorRegistry>
            // yields all of them.
            services.AddSingleton(registry);
            return services;
        }
    }
}
