/*
 * Builds and starts a Quartz scheduler from configuration. SetupPersistenceConnection reads
 * Scheduling:Engine, and every value, known or not, leads to the in-memory property set from
 * SetupInMemory. CreateScheduler then passes that set to a StdSchedulerFactory and starts the
 * scheduler synchronously before returning it.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl;

namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    public static class PersistenceInitUtils
    {
        public static IScheduler SetupPersistenceConnection(ILogger logger, IConfiguration configuration)
        {
            var engine = configuration["Scheduling:Engine"];
            var cs = configuration["Scheduling:ConnectionString"];

            // A null engine skips the null-conditional call and lands in default. Matching ignores
            // case, so "InMemory" becomes "inmemory".
            switch (engine?.ToLower())
            {
                case "inmemory":
                    logger.LogInformation("Initializing not persistent in-memory task storage...");
                    return CreateScheduler(SetupInMemory());
                default:
                    if (string.IsNullOrEmpty(engine))
                        logger.LogWarning(
                            "Configuration for scheduling persistence engine not provided, falling back to in-memory storage. Set \"Scheduling:Engine\" to \"InMemory\", \"SQLite\" or \"Postgres\".");

                    else
                        logger.LogWarning("Unknown scheduling persistence engine " + engine + ", falling back to in-memory storage. Set \"Scheduling:Engine\" to \"InMemory\", \"SQLite\" or \"Postgres\".");

                    return CreateScheduler(SetupInMemory());
            }
        }

        private static NameValueCollection SetupInMemory()
        {
            // Quartz properties: binary job-data serialization and a pool of 100 worker threads.
            var props = new NameValueCollection
            {
                {"quartz.serializer.type", "binary"},
                {"quartz.threadPool.threadCount", "100"},
            };

            return props;
        }

        private static IScheduler CreateScheduler(NameValueCollection props)
        {
            var factory = new StdSchedulerFactory(props);
            IScheduler scheduler = null;

            var task = Task.Run(async () =>
            {
                // A fresh GUID gives each call's scheduler a distinct instance name.
                props.Add("quartz.scheduler.instanceName", Guid.NewGuid().ToString());
                scheduler = await factory.GetScheduler().ConfigureAwait(false);

                await scheduler.Start().ConfigureAwait(false);
            });
            // Blocks the caller until the scheduler has started. A failure inside the task is
            // rethrown here wrapped in an AggregateException.
            task.Wait();

            if (scheduler == null)
                throw new InvalidOperationException("Unexpectedly failed to create scheduler");

            return scheduler;
        }
    }
}
