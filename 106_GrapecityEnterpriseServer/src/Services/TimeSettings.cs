/*
 * Nested subclasses of a data-free base describe when work runs: once at a UTC time, once after a
 * delay, on a cron expression within optional UTC bounds, or every interval after an initial delay
 * until a stop-after span. Consumers branch on the concrete type.
 */
using System;

namespace Grapecity.Enterprise.Server.Services
{
    public abstract class TimeSettings
    {
        protected TimeSettings() { }

        public class Once : TimeSettings
        {
            public DateTime DateUtc { get; set; }
        }

        public class OnceDelayed : TimeSettings
        {
            public TimeSpan Delay { get; set; }
        }

        public class RecurringCron : TimeSettings
        {
            public DateTime? StartAtUtc { get; set; }

            public string Cron { get; set; }

            public DateTime? EndAtUtc { get; set; }
        }

        public class RecurringInterval : TimeSettings
        {
            public TimeSpan Delay { get; set; }

            public TimeSpan Interval { get; set; }

            public TimeSpan StopAfter { get; set; }
        }
    }
}
