/*
 * Registers one shared job store for the application and inserts the middleware that answers the
 * job status, result, error and cancel requests.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.LongRunningTask {
    public static class LongRunningTasks {

        public static void AddLongRunningTasks(this IServiceCollection services) {
            services.AddSingleton<IJobStore, JobStoreService>();
        }
        public static IApplicationBuilder UseLongRunningTasks(this IApplicationBuilder builder) {
            return builder.UseMiddleware<JobStatusMiddleware>();
        }
    }
}
