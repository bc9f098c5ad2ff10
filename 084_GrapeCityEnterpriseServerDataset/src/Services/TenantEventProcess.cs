/*
 * Handles tenant added and deleted events by converting the JObject payload to a TenantBizModel
 * and logging its id and name; neither handler does anything else. The constructor resolves its
 * dependencies from the given provider and keeps that provider as Services.
 */
using System;
using Grapecity.Enterprise.LongRunningTask;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// 对租户表的一些事件的处理
    /// </summary>
    internal class TenantEventProcess : ITenantEventProcess
    {
        private readonly ILogger _logger;
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly IDatasetTaskManager _taskManager;
        private readonly IJobStore JobStore;

        /// <summary>
        /// GetService yields null when no logger is registered, whereas GetRequiredService throws
        /// if the storage session factory or task manager is missing.
        /// </summary>
        public TenantEventProcess(IServiceProvider services, IJobStore jobStore)
        {
            Services = services;
            _logger = services.GetService<ILogger<TenantEventProcess>>();
            _sessionFactory = services.GetRequiredService<IStorageSessionFactory>();
            _taskManager = services.GetRequiredService<IDatasetTaskManager>();
            this.JobStore = jobStore;
        }
        public IServiceProvider Services { get; }

        public void OnTenantAdded(object arg)
        {
            // arg must be a JObject; any other type makes the cast throw.
            var reEntry = ((JObject)arg).ToObject<TenantBizModel>();
            _logger.LogInformation($"OnTenantAdded: {reEntry.Id}, {reEntry.Name}");
        }


        public void OnTenantDeleted(object arg)
        {
            var reEntry = ((JObject)arg).ToObject<TenantBizModel>();
            _logger.LogInformation($"OnTenantDeleted: {reEntry.Id}, {reEntry.Name}");
        }
    }
}
