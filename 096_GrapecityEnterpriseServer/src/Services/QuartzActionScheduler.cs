/*
 * Runs in-process Actions on a Quartz scheduler. Quartz builds jobs by type, so each Action is
 * kept in a static dictionary under a new GUID. That GUID is both the Quartz job and trigger name
 * and the "actionId" value LambdaJob uses to fetch the Action when it fires. TimeSettings variants
 * are turned into Quartz triggers, and removal and pause/resume rebuild the job key from the same
 * GUID and fixed group. The Obsolete attribute has error set to true, so any reference to this
 * class fails to compile.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Quartz;
using System.Collections.Concurrent;
using Quartz.Impl;
using System.Collections.Specialized;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// An action scheduler based on Quartz.
    /// </summary>
    [Obsolete("The Server no longer uses Quartz components directly", true)]
    public class QuartzActionScheduler : IScheduler, IDisposable
    {
        /// <summary>
        /// Every job goes into this one group, so RemoveJobAsync and PauseTask only need the id to
        /// rebuild the key.
        /// </summary>
        const string DefaultGroupName = "UserActions";
        ILogger _logger;
        private global::Quartz.IScheduler _scheduler;
        /// <summary>
        /// Static so that LambdaJob, which Quartz instantiates itself, can reach the Actions by id.
        /// </summary>
        internal static ConcurrentDictionary<string, Action> Actions = new ConcurrentDictionary<string, Action>();

        /// <summary>
        /// Constructor for QuartzActionScheduler. Normally called from DI container.
        /// </summary>
        public QuartzActionScheduler(ILogger<QuartzActionScheduler> logger)
        {
            _logger = logger;
            _logger.LogDebug("Initializing runtime action scheduling service...");
            // A random instance name makes the factory create a new scheduler for each service
            // instead of returning one already registered under the same name.
            var schedulerFactory = new StdSchedulerFactory(new NameValueCollection()
            {
                {
                    "quartz.serializer.type", "binary"
                },
                {
                    "quartz.scheduler.instanceName", Guid.NewGuid().ToString()
                }
            });
            // Constructors cannot await, so the async setup runs on the thread pool and is waited
            // on synchronously.
            var initTask = Task.Run(async () =>
            {
                _scheduler = await schedulerFactory.GetScheduler();
                await _scheduler.Start();
            });
            initTask.Wait();
            // Guards against the factory returning no scheduler, so later calls never reach a null
            // _scheduler.
            if (null == _scheduler)
            {
                throw new InvalidOperationException("Initializing runtime action scheduling service - Quartz is not initialized!");
            }
            _logger.LogDebug("Runtime action scheduling service initialized.");
        }

        /// <summary>
        /// Shuts down the Quartz service.
        /// </summary>
        public void Dispose()
        {
            _logger.LogDebug("Shutting down Quartz service...");
            // Blocks until Quartz has shut down.
            Task.Run(async () => await _scheduler?.Shutdown()).Wait();
            _logger.LogDebug("Quartz service shut down.");
        }

        /// <summary>
        /// Schedules an action.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="timeSettings"></param>
        public async Task<string> ScheduleAsync(Action action, TimeSettings timeSettings)
        {
            if (null == action)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (null == timeSettings)
            {
                throw new ArgumentNullException(nameof(timeSettings));
            }

            // A fresh GUID per call keeps job names unique within the shared group.
            var newId = Guid.NewGuid().ToString();
            JobKey jobKey = new JobKey(newId, DefaultGroupName);

            // define the job and tie it to our action
            IJobDetail job = JobBuilder.Create<LambdaJob>()
                .WithIdentity(jobKey.Name, jobKey.Group)
                .Build();
            // LambdaJob reads this value back to find the Action.
            job.JobDataMap["actionId"] = jobKey.Name;
            // Fails only if the generated id is already registered.
            if (!Actions.TryAdd(jobKey.Name, action))
            {
                throw new InvalidOperationException("Failed to memorize action.");
            }

            // The trigger takes the job's name and group; trigger keys and job keys are separate
            // in Quartz, so they do not clash.
            ITrigger trigger = ResolveTimeSettings(jobKey.Name, jobKey.Group, timeSettings);
            if (null == trigger)
            {
                throw new InvalidOperationException("Failed to create trigger!");
            }

            // Tell quartz to schedule the job **memorized** action...
            var trig = await _scheduler.ScheduleJob(job, trigger);

            // The caller passes this id to RemoveJobAsync or PauseTask.
            return newId;
        }

        private ITrigger ResolveTimeSettings(string quartzJobId, string quartzGroup, TimeSettings timeSettings)
        {
            TriggerBuilder trigger = null;

            switch (timeSettings)
            {
                // Fires once at the given UTC time.
                case TimeSettings.Once once:
                    {
                        return TriggerBuilder.Create()
                            .WithIdentity(quartzJobId, quartzGroup)
                            .StartAt(once.DateUtc)
                            .Build();
                    }
                // Fires once after a delay from now: a 5-minute Delay requested at 12:00 UTC fires
                // at 12:05.
                case TimeSettings.OnceDelayed onceDelayed:
                    {
                        return TriggerBuilder.Create()
                        .WithIdentity(quartzJobId, quartzGroup)
                        .StartAt(DateTime.UtcNow.Add(onceDelayed.Delay))
                        .Build();
                    }
                case TimeSettings.RecurringCron recurringCron:
                    {
                        trigger = TriggerBuilder.Create()
                            .WithIdentity(quartzJobId, quartzGroup);
                        // Only a null or empty expression is rejected here; invalid cron syntax is
                        // left to WithCronSchedule to reject.
                        if (string.IsNullOrEmpty(recurringCron.Cron))
                        {
                            throw new ArgumentException("Missing cron expression");
                        }
                        trigger.WithCronSchedule(recurringCron.Cron);
                        if (recurringCron.StartAtUtc.HasValue)
                        {
                            trigger.StartAt(recurringCron.StartAtUtc.Value);
                        }
                        if (recurringCron.EndAtUtc.HasValue)
                        {
                            trigger.EndAt(recurringCron.EndAtUtc.Value);
                        }
                        return trigger.Build();
                    }
                case TimeSettings.RecurringInterval recurringInterval:
                    {
                        // First fire after Delay, then repeats every Interval with no count limit.
                        trigger = TriggerBuilder.Create()
                            .WithIdentity(quartzJobId, quartzGroup)
                            .StartAt(DateTime.UtcNow.Add(recurringInterval.Delay))
                            .WithSimpleSchedule(s =>
                            {
                                s.WithInterval(recurringInterval.Interval)
                                    .RepeatForever();
                            });
                        // The end time is now + Delay + StopAfter. With a 1-minute Delay, 2-minute
                        // Interval and 10-minute StopAfter, it fires at 1, 3, 5, 7, 9 and 11
                        // minutes, then stops. A zero or negative StopAfter repeats forever.
                        if (recurringInterval.StopAfter > TimeSpan.Zero ) {
                            trigger.EndAt(DateTime.UtcNow.Add(recurringInterval.Delay).Add(recurringInterval.StopAfter));
                        }
                        return trigger.Build();
                    }
                // Fires immediately; ScheduleAsync rejects null settings before it gets here.
                case null:
                    {
                        return TriggerBuilder.Create()
                            .WithIdentity(quartzJobId, quartzGroup)
                            .StartNow()
                            .Build();
                    }
                default: break;
            }
            // Reached for any TimeSettings subtype not handled above.
            throw new NotImplementedException($"Unknown TimeSettings {timeSettings.GetType()}");
        }

        /// <summary>
        /// Removes a job with supplied id from the scheduling mechanism.
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public async Task<bool> RemoveJobAsync(string jobId)
        {
            if (null == jobId)
            {
                throw new ArgumentNullException(nameof(jobId));
            }

            // Returns Quartz's result, which is false when no job with this key exists.
            return await _scheduler.DeleteJob(new JobKey(jobId, DefaultGroupName));
        }

        /// <summary>
        /// Pauses or resumes the given task
        /// </summary>
        /// <param name="jobId"></param>
        /// <param name="pause"></param>
        /// <returns></returns>
        public async Task PauseTask(string jobId, bool pause)
        {
            // An empty id is reported as ArgumentNullException as well.
            if (string.IsNullOrEmpty(jobId))
            {
                throw new ArgumentNullException(nameof(jobId));
            }
            JobKey jobKey = new JobKey(jobId, DefaultGroupName);
            // Checked first so an unknown id throws instead of being ignored by PauseJob or
            // ResumeJob.
            bool exists = await _scheduler.CheckExists(jobKey);
            if (!exists)
            {
                throw new InvalidOperationException("Failed to pause scheduled task: external task doesn't exist!");
            }
            if (pause)
            {
                await _scheduler.PauseJob(jobKey);
            }
            else
            {
                await _scheduler.ResumeJob(jobKey);
            }
        }

        // job

        /// <summary>
        /// An implementation of Job that looks up an supplied id and executes the saved Action.
        /// </summary>
        private class LambdaJob : IJob
        {
            /// <summary>
            /// Quartz calls this when a trigger fires. It looks up the stored Action by the id in
            /// the job data and runs it on the thread pool; a missing entry makes the returned task
            /// fault.
            /// </summary>
            public Task Execute(IJobExecutionContext context)
            {
                return Task.Run(() =>
                {
                    var actionId = context.JobDetail.JobDataMap["actionId"] as string;
                    if (false == Actions.TryGetValue(actionId, out Action act))
                    {
                        throw new InvalidOperationException("Failed to get memorized action.");
                    }
                    act?.Invoke();
                });
            }
        }
    }
}
