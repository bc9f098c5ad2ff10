using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Event;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;
using Grapecity.Enterprise.Scheduler.Quartz.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using global::Quartz;
using global::Quartz.Impl;
using global::Quartz.Impl.Matchers;

namespace Grapecity.Enterprise.Scheduler.Quartz.QuartzActor
{
    /// <summary>
    /// Owns the in-memory Quartz scheduler of the schedule node (/user/schedule/quartz). Every
    /// message is answered with its acknowledgement; a failure is reported in the ack instead of
    /// being thrown. Jobs carry the context map as job data; when a trigger fires, the job raises
    /// <see cref="IQuartzEventTrigger.OnExecute"/> with the "taskId" and "taskInfo" entries.
    /// </summary>
    internal class QuartzActor : ReceiveActor
    {
        internal const string TaskIdKey = "taskId";
        internal const string TaskInfoKey = "taskInfo";

        private readonly ILoggingAdapter _logger;
        private global::Quartz.IScheduler _scheduler;

        public QuartzActor()
        {
            _logger = Context.GetLogger();

            ReceiveAsync<ScheduleOnceMessage>(m => Reply(m, async () =>
            {
                var job = QuartzTools.BuildJob(m.QuartzJobId, m.ContextMap, m.Meta);
                var trigger = TriggerBuilder.Create().WithIdentity(m.QuartzJobId).ForJob(job).StartAt(m.Date).Build();
                await _scheduler.ScheduleJob(job, new[] { trigger }, true).ConfigureAwait(false);
                return new ScheduleOnceAckMessage();
            }));
            ReceiveAsync<ScheduleRecurringMessage>(m => Reply(m, async () =>
            {
                var job = QuartzTools.BuildJob(m.QuartzJobId, m.ContextMap, m.Meta);
                var triggers = QuartzTools.BuildRecurringTriggers(job, m.Patterns, m.StartDate, m.EndDate, m.TimeZoneId);
                await _scheduler.ScheduleJob(job, triggers, true).ConfigureAwait(false);
                return new ScheduleRecurringAckMessage();
            }));
            ReceiveAsync<ImmediateRunMessage>(m => Reply(m, async () =>
            {
                var job = QuartzTools.BuildJob(Guid.NewGuid().ToString("N"), m.ContextMap, m.Meta);
                var trigger = TriggerBuilder.Create().ForJob(job).StartNow().Build();
                await _scheduler.ScheduleJob(job, new[] { trigger }, true).ConfigureAwait(false);
                return new ImmediateRunAckMessage();
            }));
            ReceiveAsync<RemoveJobMessage>(m => Reply(m, async () => new RemoveJobAckMessage
            {
                Remove = await _scheduler.DeleteJob(new JobKey(m.QuartzJobId)).ConfigureAwait(false)
            }));
            ReceiveAsync<CheckExistsMessage>(m => Reply(m, async () => new CheckExistsAckMessage
            {
                Exist = await _scheduler.CheckExists(new JobKey(m.QuartzJobId)).ConfigureAwait(false)
            }));
            ReceiveAsync<GetQuartzTaskListMessage>(m => Reply(m, async () => new GetQuartzTaskListAckMessage
            {
                QuartzTasks = await GetTasks(m.DocumentId).ConfigureAwait(false),
                UseStreaming = true
            }));
            ReceiveAsync<PauseTaskMessage>(m => Reply(m, async () =>
            {
                var key = new JobKey(m.JobId);
                if (!await _scheduler.CheckExists(key).ConfigureAwait(false))
                    throw new InvalidOperationException($"The quartz job {m.JobId} does not exist");
                if (m.Pause)
                    await _scheduler.PauseJob(key).ConfigureAwait(false);
                else
                    await _scheduler.ResumeJob(key).ConfigureAwait(false);
                return new PauseTaskAckMessage();
            }));
            ReceiveAsync<GetNextRunDateMessage>(m => Reply(m, async () => new GetNextRunDateAckMessage
            {
                NextRunDate = await GetNextRunDate(m).ConfigureAwait(false)
            }));
            ReceiveAsync<SyncStoreMessage>(m => Reply(m, async () =>
            {
                foreach (var task in m.ToBeScheduled ?? new List<ExecutableTaskDTO>())
                {
                    try
                    {
                        await ScheduleStoredTask(task).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        // One bad stored task must not keep the others from being scheduled.
                        _logger.Error(e, "schedule the stored task <{taskId}> failed", task.TaskId);
                    }
                }
                return new SyncStoreAckMessage();
            }));
        }

        protected override void PreStart()
        {
            var properties = new NameValueCollection
            {
                ["quartz.scheduler.instanceName"] = "schedule-quartz-" + Guid.NewGuid().ToString("N"),
                ["quartz.jobStore.type"] = "Quartz.Simpl.RAMJobStore, Quartz",
                ["quartz.threadPool.maxConcurrency"] = "10",
            };
            _scheduler = new StdSchedulerFactory(properties).GetScheduler().GetAwaiter().GetResult();
            _scheduler.Start().GetAwaiter().GetResult();
        }

        protected override void PostStop()
        {
            _scheduler?.Shutdown(false).GetAwaiter().GetResult();
        }

        private async Task Reply(QuartzScheduleMessage message, Func<Task<QuartzScheduleAckMessage>> action)
        {
            QuartzScheduleAckMessage ack;
            try
            {
                ack = await action().ConfigureAwait(false);
                ack.Succeed = true;
            }
            catch (Exception e)
            {
                _logger.Warning("quartz operation {message} failed: {cause}", message.GetType().Name, e.Message);
                ack = message.CreateFailAck(e.Message);
            }
            Sender.Tell(ack);
        }

        private Task ScheduleStoredTask(ExecutableTaskDTO task)
        {
            var contextMap = new Dictionary<string, string>
            {
                [TaskIdKey] = task.TaskId,
                [TaskInfoKey] = task.TaskInfo?.ToString(Formatting.None)
            };
            var job = QuartzTools.BuildJob(task.TaskId, contextMap, task.Meta);
            var args = task.TriggerArguments ?? new JArray();
            IReadOnlyCollection<ITrigger> triggers;
            switch (task.TriggerType)
            {
                case TriggerType.Once:
                    triggers = new[] { TriggerBuilder.Create().WithIdentity(task.TaskId).ForJob(job).StartAt(args[0].ToObject<DateTime>()).Build() };
                    break;
                case TriggerType.Recurring:
                    triggers = QuartzTools.BuildRecurringTriggers(job,
                        args[0].ToObject<string[]>(),
                        args.Count > 1 ? args[1].ToObject<DateTime?>() : null,
                        args.Count > 2 ? args[2].ToObject<DateTime?>() : null,
                        args.Count > 3 ? args[3].ToObject<string>() : null);
                    break;
                default:
                    throw new NotSupportedException($"Unsupported trigger type {task.TriggerType}");
            }
            return _scheduler.ScheduleJob(job, triggers, true);
        }

        private async Task<IEnumerable<QuartzTaskDTO>> GetTasks(string documentId)
        {
            var result = new List<QuartzTaskDTO>();
            foreach (var key in await _scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()).ConfigureAwait(false))
            {
                var detail = await _scheduler.GetJobDetail(key).ConfigureAwait(false);
                if (detail == null)
                    continue;
                var data = detail.JobDataMap;
                var taskInfoText = data.ContainsKey(TaskInfoKey) ? data.GetString(TaskInfoKey) : null;
                var taskInfo = string.IsNullOrEmpty(taskInfoText) ? null : JObject.Parse(taskInfoText);
                if (documentId != null
                    && taskInfo?.GetValue("DocumentId", StringComparison.OrdinalIgnoreCase)?.ToString() != documentId)
                    continue;
                var triggers = await _scheduler.GetTriggersOfJob(key).ConfigureAwait(false);
                result.Add(new QuartzTaskDTO
                {
                    Id = key.Name,
                    TaskId = data.ContainsKey(TaskIdKey) ? data.GetString(TaskIdKey) : null,
                    TaskInfo = taskInfo,
                    Count = triggers.Count
                });
            }
            return result;
        }

        private async Task<DateTime?> GetNextRunDate(GetNextRunDateMessage m)
        {
            if (string.IsNullOrEmpty(m.PatternString))
            {
                var triggers = await _scheduler.GetTriggersOfJob(new JobKey(m.QuartzTaskId)).ConfigureAwait(false);
                return triggers.Select(t => t.GetNextFireTimeUtc()).Where(t => t.HasValue).Min()?.UtcDateTime;
            }
            var expression = new CronExpression(m.PatternString) { TimeZone = QuartzTools.FindTimeZone(m.TimeZoneId) };
            var after = m.StartDate.HasValue ? new DateTimeOffset(m.StartDate.Value) : DateTimeOffset.UtcNow;
            if (after < DateTimeOffset.UtcNow)
                after = DateTimeOffset.UtcNow;
            return expression.GetNextValidTimeAfter(after)?.UtcDateTime;
        }

        public static Props Props() => Akka.Actor.Props.Create(() => new QuartzActor());
    }

    #region Messages

    internal abstract class QuartzScheduleMessage
    {
        internal abstract QuartzScheduleAckMessage CreateAck();
    }

    internal abstract class QuartzScheduleAckMessage
    {
        public bool Succeed { get; set; }

        public string FailCause { get; set; }

        /// <summary>
        /// A large answer is pushed to a remote asker through a stream instead of one message.
        /// </summary>
        [JsonIgnore]
        public bool UseStreaming { get; set; }
    }

    internal class ScheduleOnceMessage : QuartzScheduleMessage
    {
        public string QuartzJobId { get; set; }
        public IDictionary<string, string> ContextMap { get; set; }
        public JobMeta Meta { get; set; }
        public DateTime Date { get; set; }
        internal override QuartzScheduleAckMessage CreateAck() => new ScheduleOnceAckMessage();
    }

    internal class ScheduleOnceAckMessage : QuartzScheduleAckMessage
    {
    }

    internal class ScheduleRecurringMessage : QuartzScheduleMessage
    {
        public string QuartzJobId { get; set; }
        public IDictionary<string, string> ContextMap { get; set; }
        public JobMeta Meta { get; set; }
        public IEnumerable<string> Patterns { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string TimeZoneId { get; set; }
        internal override QuartzScheduleAckMessage CreateAck() => new ScheduleRecurringAckMessage();
    }

    internal class ScheduleRecurringAckMessage : QuartzScheduleAckMessage
    {
    }

    internal class ImmediateRunMessage : QuartzScheduleMessage
    {
        public IDictionary<string, string> ContextMap { get; set; }
        public JobMeta Meta { get; set; }
        internal override QuartzScheduleAckMessage CreateAck() => new ImmediateRunAckMessage();
    }

    internal class ImmediateRunAckMessage : QuartzScheduleAckMessage
    {
    }

    internal class RemoveJobMessage : QuartzScheduleMessage
    {
        public string QuartzJobId { get; set; }
        internal override QuartzScheduleAckMessage CreateAck() => new RemoveJobAckMessage();
    }

    internal class RemoveJobAckMessage : QuartzScheduleAckMessage
    {
        public bool Remove { get; set; }
    }

    internal class CheckExistsMessage : QuartzScheduleMessage
    {
        public string QuartzJobId { get; set; }
        internal override QuartzScheduleAckMessage CreateAck() => new CheckExistsAckMessage();
    }

    internal class CheckExistsAckMessage : QuartzScheduleAckMessage
    {
        public bool Exist { get; set; }
    }

    internal class GetQuartzTaskListMessage : QuartzScheduleMessage
    {
        public string DocumentId { get; set; }
        internal override QuartzScheduleAckMessage CreateAck() => new GetQuartzTaskListAckMessage();
    }

    internal class GetQuartzTaskListAckMessage : QuartzScheduleAckMessage
    {
        public IEnumerable<QuartzTaskDTO> QuartzTasks { get; set; }
    }

    internal class PauseTaskMessage : QuartzScheduleMessage
    {
        public string JobId { get; set; }
        public bool Pause { get; set; }
        internal override QuartzScheduleAckMessage CreateAck() => new PauseTaskAckMessage();
    }

    internal class PauseTaskAckMessage : QuartzScheduleAckMessage
    {
    }

    internal class GetNextRunDateMessage : QuartzScheduleMessage
    {
        public string QuartzTaskId { get; set; }
        public string PatternString { get; set; }
        public DateTime? StartDate { get; set; }
        public string TimeZoneId { get; set; }
        internal override QuartzScheduleAckMessage CreateAck() => new GetNextRunDateAckMessage();
    }

    internal class GetNextRunDateAckMessage : QuartzScheduleAckMessage
    {
        public DateTime? NextRunDate { get; set; }
    }

    /// <summary>
    /// Schedules the tasks kept in the server's store. Without tasks, the schedule actor first
    /// loads them through <see cref="IQuartzEventTrigger.OnSynchronizeStore"/>.
    /// </summary>
    internal class SyncStoreMessage : QuartzScheduleMessage
    {
        public List<ExecutableTaskDTO> ToBeScheduled { get; set; }
        internal override QuartzScheduleAckMessage CreateAck() => new SyncStoreAckMessage();
    }

    internal class SyncStoreAckMessage : QuartzScheduleAckMessage
    {
    }

    #endregion
}
