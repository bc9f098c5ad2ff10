/*
 * Rounds DateTime and DateTimeOffset values to the nearest whole second and returns any other
 * value unchanged; a remainder of exactly half a second rounds down.
 */
using System;

namespace Grapecity.Enterprise.Server.Dataset
{
    static class DateTimeRoundingHelper
    {
        private static readonly long MaxTicks = DateTime.MaxValue.Ticks;
        private const long TicksHalfSecond = TimeSpan.TicksPerSecond/2;

        internal static object RoundIfIsDatetimeValue(object value)
        {
            if (value is DateTime date)
            {
                var ticks = date.Ticks % TimeSpan.TicksPerSecond;
                var ticksToRoundUp = TimeSpan.TicksPerSecond - ticks;
                // Example: a remainder of 6,000,000 ticks (0.6 s) adds 4,000,000 ticks, while
                // exactly 5,000,000 ticks rounds down. Near DateTime.MaxValue the value is
                // truncated instead of rounded up.
                return ticks > TicksHalfSecond && date.Ticks + ticksToRoundUp < MaxTicks ? date.AddTicks(ticksToRoundUp) : date.AddTicks(-ticks);
            }
            else if (value is DateTimeOffset datetimeOffset)
            {
                var ticks = datetimeOffset.Ticks % TimeSpan.TicksPerSecond;
                var ticksChange = ticks > TicksHalfSecond ? TimeSpan.TicksPerSecond - ticks : -ticks;
                return datetimeOffset.AddTicks(ticksChange);
            }
            else
                return value;
        }
    }
}
