using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// The task info the server's scheduler keeps with each Quartz job ("taskInfo"), in the shape of
    /// the server's ScheduledTaskInfoDTO: an internal schedule names its task type in
    /// InternalScheduleKey and carries its data in Task.Payload.
    /// </summary>
    public class ScheduledTaskInfoDTO
    {
        public string DocumentId { get; set; }

        public string Description { get; set; }

        public string InternalScheduleKey { get; set; }

        public bool? IsActive { get; set; }

        public TaskInfoDTO Task { get; set; }

        public RecurrenceDTO Trigger { get; set; }
    }

    public class TaskInfoDTO
    {
        public ScheduleTaskType? TaskType { get; set; }

        public string Payload { get; set; }

        public UserDetailsDTO UserDetails { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScheduleTaskType
    {
        InternalSchedule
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

    public class RecurrenceDTO
    {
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
