// Stand-in for the maker's reporting engine (GrapeCity.ActiveReports): the message given where
// the engine itself would render or export.
using System;

namespace GrapeCity.ActiveReports
{
    internal static class StandIn
    {
        public static NotSupportedException NotAvailable(string what) =>
            new NotSupportedException($"{what}: the reporting engine is not part of this build (stand-in).");
    }
}
