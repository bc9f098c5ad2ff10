using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Scheduler.Delivery;
using Grapecity.Enterprise.Server.Scheduler.Schedule.Recurrence;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Grapecity.Enterprise.Server.Scheduler.Schedule
{
    /// <summary>
    /// Stored and transferred form of a scheduled task: kept in <see cref="Entities.ScheduledTaskEntity"/>
    /// and, as JSON, in each Quartz job ("taskInfo"). Plug-ins (data monitoring) write the same shape.
    /// </summary>
    public class ScheduledTaskInfoDTO
    {
        public ScheduledTaskInfoDTO()
        {
        }

        public ScheduledTaskInfoDTO(ScheduledTaskInfo taskInfo)
        {
            if (taskInfo == null)
            {
                throw new ArgumentNullException(nameof(taskInfo));
            }
            DocumentId = taskInfo.DocumentId;
            Description = taskInfo.Description;
            InternalScheduleKey = taskInfo.InternalScheduleKey;
            TemplateId = taskInfo.TemplateId;
            IsActive = taskInfo.IsActive;
            Task = taskInfo.Task;
            DeployTo = taskInfo.DeployTo;
            Trigger = taskInfo.Trigger switch
            {
                Once once => new TriggerDTO { Once = once.Date },
                Recurring recurring => new TriggerDTO
                {
                    Pattern = new RecurrenceInfoDTO
                    {
                        StartDate = recurring.Pattern.StartDate ?? default,
                        EndDate = recurring.Pattern.EndDate,
                        Patterns = recurring.Pattern.Patterns.Select(p => p.Value).ToList(),
                        TimeZoneId = recurring.Pattern.TimeZoneId
                    }
                },
                _ => new TriggerDTO()
            };
        }

        public string DocumentId { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Unique type of the local task processor that runs a <see cref="TaskType.InternalSchedule"/> task.
        /// </summary>
        public string InternalScheduleKey { get; set; }

        /// <summary>
        /// Schedule template the task was made from, if any.
        /// </summary>
        public string TemplateId { get; set; }

        public bool? IsActive { get; set; }

        public TaskInfoDTO Task { get; set; }

        public TriggerDTO Trigger { get; set; }

        public DeployToDTO DeployTo { get; set; }

        /// <summary>
        /// The task in its checked form, or null when the stored data cannot be run: no task type,
        /// an internal schedule without key, a recurrence without patterns.
        /// </summary>
        public ScheduledTaskInfo ValidInstance()
        {
            if (Task?.TaskType == null || Trigger == null)
            {
                return null;
            }
            if (Task.TaskType == TaskType.InternalSchedule && string.IsNullOrEmpty(InternalScheduleKey))
            {
                return null;
            }

            TaskTrigger trigger;
            if (Trigger.Once.HasValue)
            {
                trigger = new Once(Trigger.Once.Value);
            }
            else if (Trigger.Pattern != null)
            {
                var patterns = Trigger.Pattern.Patterns?.Where(p => !string.IsNullOrWhiteSpace(p)).ToList();
                if (patterns == null || patterns.Count == 0)
                {
                    return null;
                }
                trigger = new Recurring(new RecurrencePattern(patterns.Select(p => new CronPattern(p)).ToList(),
                    Trigger.Pattern.StartDate == default ? null : Trigger.Pattern.StartDate,
                    Trigger.Pattern.EndDate,
                    Trigger.Pattern.TimeZoneId));
            }
            else
            {
                trigger = Explicit.Instance;
            }

            return new ScheduledTaskInfo
            {
                DocumentId = DocumentId,
                Description = Description,
                InternalScheduleKey = InternalScheduleKey,
                TemplateId = TemplateId,
                IsActive = IsActive,
                Task = Task,
                Trigger = trigger,
                DeployTo = DeployTo
            };
        }
    }

    public class TaskInfoDTO
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public TaskType? TaskType { get; set; }

        /// <summary>
        /// JSON text of the payload handed to the task processor.
        /// </summary>
        public string Payload { get; set; }

        public UserDetailsDTO UserDetails { get; set; }

        /// <summary>
        /// Set while the document is soft-deleted: whether the task was active before.
        /// </summary>
        public bool? StatusBeforeSoftDeleted { get; set; }
    }

    /// <summary>
    /// The user a scheduled run acts for.
    /// </summary>
    public class UserDetailsDTO
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string EncryptedRefreshToken { get; set; }

        public bool? CreatedByIntegration { get; set; }
    }

    /// <summary>
    /// Either a single run (Once) or a recurrence (Pattern); neither means the task runs only on demand.
    /// </summary>
    public class TriggerDTO
    {
        public DateTime? Once { get; set; }

        public RecurrenceInfoDTO Pattern { get; set; }
    }

    public class RecurrenceInfoDTO
    {
        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public List<string> Patterns { get; set; }

        public string TimeZoneId { get; set; }
    }
}
