/*
 * Moves a DateTime's millisecond value in the range 991 to 999 to a nearby value and leaves every
 * other time unchanged.
 */
using System;

namespace GrapeCity.DataModel.DataProviders.MSSQL
{
  internal static class MsSqlExtensions
  {
    public static DateTime MsSqlRound(this DateTime value)
    {
      int millisecond = value.Millisecond;
      if (millisecond >= 995)
        millisecond = 997;
      else if (millisecond >= 992)
        millisecond = 993;
      else if (millisecond == 991)
        millisecond = 990;
      // Traces: 996 becomes 997, 992 becomes 993 and 991 becomes 990. A rebuilt value loses any
      // sub-millisecond ticks.
      if (millisecond != value.Millisecond)
        value = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, millisecond, value.Kind);
      return value;
    }
  }
}
