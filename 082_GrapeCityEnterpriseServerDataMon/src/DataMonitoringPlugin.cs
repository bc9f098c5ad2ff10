/*
 * Registers the data monitoring plugin with the server. The constructor sets its identity,
 * licensing, endpoint and stored collection, ConfigureServices registers its services, and
 * Configure wires the storage and scheduler hooks. Configure receives DataMonitoringTaskService
 * and the scheduler from the container, so ConfigureServices must already have registered them.
 * The cache store is chosen by configuration: Redis when multiple servers are enabled, in memory
 * otherwise. On every Quartz store synchronization, a local-admin session gathers the monitoring
 * task data.
 */
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Server.Plugins;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Server.DataMonitoring.Services;
using GrapeCity.Enterprise.Server.DataMonitoring.Utils;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Server.DataMonitoring
{
    /// <summary>
    /// Plugin implementation for DataMonitoring
    /// </summary>
    public class DataMonitoringPlugin : ServerPlugin
    {
        /// <summary>
        /// Assigned only in Configure, so it is null until then; the synchronization handler uses
        /// null-conditional calls for that reason.
        /// </summary>
        private ILogger<DataMonitoringPlugin> _logger;

        /// <summary>
        /// The key "dataMonitoring" matches the constant the controller uses for license checks.
        /// </summary>
        public DataMonitoringPlugin() : base("dataMonitoring", "Data Monitoring Plugin")
        {
            Description = "Data Monitoring Plugin";
            IconCssClass = "mdi mdi-alarm-light";
            // Marks the plugin as licensed, which ties its documents to the licensed count checked
            // before add and edit.
            Licenseable = true;
            EndPoints = new[] {
                new EndPoint
                {
                    // Add-Delete-Get-Update
                    Url = "/api/data/monitorings",
                    AuthorizationRequired = true
                }
            };
            // Declares DataMonitoring as the storage collection this plugin owns.
            StorageCollections = new[] { typeof(DataMonitoring.Models.DataMonitoring) };
        }

        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            // Add plugin services: NotificationService, DataMonitoringTaskService,IDataMonitoringService and Task processor
            // Each controller will receive a new instance of services under 'AddScoped' by default.
            services.AddSingleton<NotificationService>();
            // These are registered as singletons, so each is created once and shared by all
            // requests and by the scheduler hook.
            services.AddSingleton<DataMonitoringTaskService>();
            services.AddSingleton<IDataMonitoringService, DataMonitoringService>();

            // Only a setting that parses as true takes the Redis branch; a missing or malformed
            // value falls back to the in-memory store.
            if (bool.TryParse(configuration["EnableMultipleServers"], out var res) && res)
            {
                var newLifeRedisConfigString = configuration["Cache:DistributedMemoryCache:ConfigString"];
                if (string.IsNullOrEmpty(newLifeRedisConfigString))
                {
                    // In multi-server mode a missing Redis config string fails service
                    // registration instead of falling back.
                    throw new Exception("Invalid redis config string configuration.");
                }
                services.AddSingleton<ICacheStoreService>(provider => new RedisCacheStoreService(newLifeRedisConfigString, provider.GetRequiredService<ILoggerFactory>().CreateLogger<ICacheStoreService>()));
            }
            else
            {
                services.AddSingleton<ICacheStoreService, MemoryCacheStoreService>();
            }

            // Registers a local task processor under the name "data-monitoring-execution", paired
            // with the DataMonitoringExecution singleton.
            services.RegisterScheduleTaskProcessor(TaskProcessorRegistry.RegisterLocalProcessor<DataMonitoringExecutionProcessor>("data-monitoring-execution", DataMonitoringExecution.Instance));
        }

        public void Configure(IStorageSessionFactory documentEngine, ILogger<DataMonitoringPlugin> logger
            , IQuartzScheduler quartzScheduler, DataMonitoringTaskService dataMonitoringTaskService)
        {
            _logger = logger;
            _logger.LogInformation($"Started data monitoring plugin!");

            // DataMonitoringInfo attachments are written and read through the same
            // ModelSerializer, so the two directions stay symmetric.
            documentEngine.RegisterAttachmentSerializer((DataMonitoringInfo dataMonitoringInfo) =>
            {
                return ModelSerializer<DataMonitoringInfo>.Serialize(dataMonitoringInfo);
            }, (Stream stream) =>
            {
                return ModelSerializer<DataMonitoringInfo>.Deserialize(stream);
            });

            // Enables the standard envelope cache for DataMonitoring documents.
            documentEngine.EnvelopeCacheConfig().For<DataMonitoring.Models.DataMonitoring>().RegisterStandardCache();

            // The handler returns the list gathered for synchronization, and the scheduler event
            // awaits it.
            quartzScheduler.QuartzEvent.SynchronizeStore += async () =>
            {
                _logger?.LogInformation("Running quartz job synchronization, prepare to synchronize data montioring task data...");
                // The await runs inside the using block, so the local-admin session stays open
                // until synchronization data is gathered and is disposed afterwards.
                using (var session = documentEngine.OpenSession(Users.LocalAdmin))
                {
                    var list = await dataMonitoringTaskService.SynchronizeStoreAsync(session, _logger);
                    _logger?.LogInformation("The data monitoring data to be synchronized is ready.");
                    return list;
                }
            };
        }

    }
}
