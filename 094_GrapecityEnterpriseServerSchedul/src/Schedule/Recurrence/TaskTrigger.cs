using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Scheduler.Schedule.Recurrence
{
    /// <summary>
    /// When a scheduled task runs.
    /// </summary>
    public abstract class TaskTrigger
    {
    }

    /// <summary>
    /// Runs a single time.
    /// </summary>
    public sealed class Once : TaskTrigger
    {
        public Once(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; }
    }

    /// <summary>
    /// Runs on cron patterns between optional start and end dates.
    /// </summary>
    public sealed class Recurring : TaskTrigger
    {
        public Recurring(RecurrencePattern pattern)
        {
            Pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
        }

        public RecurrencePattern Pattern { get; }
    }

    /// <summary>
    /// Runs only when started by hand; gets no execution entry.
    /// </summary>
    public sealed class Explicit : TaskTrigger
    {
        private Explicit() { }

        public static Explicit Instance { get; } = new Explicit();
    }

    public sealed class RecurrencePattern
    {
        public RecurrencePattern(IReadOnlyList<CronPattern> patterns, DateTime? startDate, DateTime? endDate, string timeZoneId)
        {
            Patterns = patterns;
            StartDate = startDate;
            EndDate = endDate;
            TimeZoneId = timeZoneId;
        }

        public IReadOnlyList<CronPattern> Patterns { get; }

        public DateTime? StartDate { get; }

        public DateTime? EndDate { get; }

        public string TimeZoneId { get; }
    }

    public sealed class CronPattern
    {
        public CronPattern(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
