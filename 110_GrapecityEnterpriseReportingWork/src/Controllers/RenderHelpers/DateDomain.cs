/*
 * Enumerates five date domains, from a full date-time down to the year alone.
 */
using System;

namespace Grapecity.Enterprise.ReportingWorker.Controllers.RenderHelpers
{
  public enum DateDomain
  {
    DateTime,
    Day,
    Month,
    MonthFixedYear,
    Year
  }
}
