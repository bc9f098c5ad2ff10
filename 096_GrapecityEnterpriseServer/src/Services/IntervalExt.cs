/*
 * Converts a count-plus-unit duration setting into a number of seconds, or null when the unit is
 * not one of hours, days, weeks, months or years.
 */
using System;

namespace Grapecity.Enterprise.Server.Services
{
    // ReSharper disable once InconsistentNaming
    internal static class IntervalExt
    {
        public static double? ToSeconds(this DurationSettings durationSettings)
        {
            switch(durationSettings.Unit)
            {
                case DurationUnit.Hours:
                     return TimeSpan.FromHours(durationSettings.Count).TotalSeconds;
                case DurationUnit.Days:
                     return TimeSpan.FromDays(durationSettings.Count).TotalSeconds;
                case DurationUnit.Weeks:
                     return TimeSpan.FromDays(7 * durationSettings.Count).TotalSeconds;
                case DurationUnit.Months:
                     // Months are a fixed 30 days and years a fixed 365 days, with no calendar
                     // involved, so a count of 2 months gives 60 days, which is 5,184,000 seconds.
                     return TimeSpan.FromDays(30 * durationSettings.Count).TotalSeconds;
                case DurationUnit.Years:
                     return TimeSpan.FromDays(365 * durationSettings.Count).TotalSeconds;
            }

            // Reached for any other unit value, so callers must handle a null result.
            return null;
        }
    }
}
