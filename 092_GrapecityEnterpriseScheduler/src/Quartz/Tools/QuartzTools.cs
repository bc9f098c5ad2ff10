using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Scheduler.Facade;
using global::Quartz;
using Grapecity.Enterprise.Scheduler.Quartz.QuartzActor;

namespace Grapecity.Enterprise.Scheduler.Quartz.Tools
{
    /// <summary>
    /// Builds the Quartz jobs and triggers of the quartz actor's messages.
    /// </summary>
    internal static class QuartzTools
    {
        public static QuartzScheduleAckMessage CreateFailAck(this QuartzScheduleMessage message, string cause)
        {
            var ack = message.CreateAck();
            ack.Succeed = false;
            ack.FailCause = cause;
            return ack;
        }

        public static IJobDetail BuildJob(string jobId, IDictionary<string, string> contextMap, JobMeta meta)
        {
            if (string.IsNullOrEmpty(jobId))
                throw new ArgumentException("The quartz job id is empty");
            var jobType = meta?.DisallowConcurrentExecution == true ? typeof(NonConcurrentQuartzJob) : typeof(QuartzJob);
            var data = new JobDataMap();
            if (contextMap != null)
            {
                foreach (var pair in contextMap)
                    data.Put(pair.Key, pair.Value);
            }
            return JobBuilder.Create(jobType).WithIdentity(jobId).UsingJobData(data).Build();
        }

        /// <summary>
        /// One cron trigger per pattern; a pattern that is no valid cron expression is refused
        /// before anything is scheduled.
        /// </summary>
        public static IReadOnlyCollection<ITrigger> BuildRecurringTriggers(IJobDetail job, IEnumerable<string> patterns,
            DateTime? startDate, DateTime? endDate, string timeZoneId)
        {
            var list = patterns?.ToArray() ?? Array.Empty<string>();
            if (list.Length == 0)
                throw new ArgumentException("No recurrence pattern was given");
            var timeZone = FindTimeZone(timeZoneId);
            var triggers = new List<ITrigger>();
            for (var i = 0; i < list.Length; i++)
            {
                CronExpression.ValidateExpression(list[i]);
                var builder = TriggerBuilder.Create()
                    .WithIdentity($"{job.Key.Name}-{i}")
                    .ForJob(job)
                    .WithCronSchedule(list[i], b => b.InTimeZone(timeZone));
                builder = startDate.HasValue ? builder.StartAt(startDate.Value) : builder.StartNow();
                if (endDate.HasValue)
                    builder = builder.EndAt(endDate.Value);
                triggers.Add(builder.Build());
            }
            return triggers;
        }

        public static TimeZoneInfo FindTimeZone(string timeZoneId)
            => string.IsNullOrEmpty(timeZoneId) ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
    }
}
