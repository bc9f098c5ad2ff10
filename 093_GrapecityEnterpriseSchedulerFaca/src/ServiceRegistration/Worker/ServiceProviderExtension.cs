/*
 * Adds a TaskRunnerRegistry instance to a dependency-injection service collection as a singleton
 * and returns that collection so calls can be chained.
 */
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker
{
    /// <summary>
    /// ServiceProvider相关
    /// </summary>
    public static class ServiceProviderExtension
    {
        /// <summary>
        /// 注册TaskRunner的到ServiceProvider
        /// </summary>
        /// <param name="services">IServiceCollection</param>
        /// <param name="registry">TaskRunner</param>
        /// <returns></returns>
        public static IServiceCollection RegisterWorkerTaskRunner(this IServiceCollection services,
            TaskRunnerRegistry registry)
        {
            // Every call adds a separate singleton registration. Resolving a single
            // TaskRunnerRegistry returns the last one added, and IEnumerable<TaskRunnerRegistry>
            // returns them all.
            services.AddSingleton(registry);
            return services;
        }
    }
}
