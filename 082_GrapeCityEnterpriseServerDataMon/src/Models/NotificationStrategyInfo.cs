using System;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// When to notify: "Notification_On_Every_Trigger" on each run that reaches the threshold, or
    /// "Notification_On_A_Period_Of_Time_Trigger" at most once within Definition's window.
    /// </summary>
    public class NotificationStrategyInfo : ICloneable
    {
        public string Type { get; set; }

        public NotificationStrategyDefination Definition { get; set; }

        public object Clone()
        {
            return new NotificationStrategyInfo()
            {
                Type = this.Type,
                Definition = (NotificationStrategyDefination)this.Definition?.Clone()
            };
        }
    }

    public class NotificationStrategyDefination : ICloneable
    {
        public string Within { get; set; }

        public string TimeUnit { get; set; }

        /// <summary>
        /// The window in seconds, worked out from Within and TimeUnit when the monitoring is saved.
        /// </summary>
        public long TotalSeconds { get; set; }

        public object Clone()
        {
            return new NotificationStrategyDefination()
            {
                Within = this.Within,
                TimeUnit = this.TimeUnit,
                TotalSeconds = this.TotalSeconds
            };
        }
    }

    /// <summary>
    /// When the monitoring runs: one cron pattern between StartDate and EndDate in the time zone.
    /// </summary>
    public class RecurrenceInfo : ICloneable
    {
        public string Pattern { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string TimezoneId { get; set; }

        public object Clone()
        {
            return new RecurrenceInfo()
            {
                Pattern = this.Pattern,
                StartDate = this.StartDate,
                EndDate = this.EndDate,
                TimezoneId = this.TimezoneId
            };
        }
    }
}
