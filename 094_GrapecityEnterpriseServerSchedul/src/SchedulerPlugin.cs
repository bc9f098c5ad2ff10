using System.Threading.Tasks;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Scheduler.Entities;
using Grapecity.Enterprise.Server.Scheduler.Execution;
using Grapecity.Enterprise.Server.Scheduler.Services;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Scheduler
{
    /// <summary>
    /// Built-in plug-in of the server for scheduled document tasks: stores tasks, their runs and schedule
    /// templates, runs the jobs the schedule service fires and gives it the stored tasks when it rebuilds
    /// its jobs.
    /// </summary>
    public class SchedulerPlugin : ServerPlugin
    {
        private ILogger<SchedulerPlugin> _logger;

        public SchedulerPlugin() : base("scheduler", "Scheduler")
        {
            Description = "Scheduled tasks of documents";
            StorageCollections = new[] { typeof(ScheduledTaskEntity), typeof(TaskHistoryEntity), typeof(ScheduleTemplate) };
        }

        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<TaskExecutionService>();
            services.AddSingleton<WorkerTokenService>();
            services.AddSingleton<IScheduleTemplateOperationService, ScheduleTemplateOperationService>();
        }

        public void Configure(IStorageSessionFactory sessionFactory, IQuartzScheduler quartzScheduler,
            TaskExecutionService executionService, ILogger<SchedulerPlugin> logger)
        {
            _logger = logger;
            quartzScheduler.QuartzEvent.Execute += executionService.OnJobFired;
            quartzScheduler.QuartzEvent.SynchronizeStore += () =>
            {
                _logger?.LogInformation("Running quartz job synchronization, preparing scheduled document tasks...");
                using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    return Task.FromResult(TaskStoreSyncAdapter.GetExecutableTasks(session, _logger));
                }
            };
        }
    }
}
