/*
 * Decides whether a report's data snapshot holds any data by walking its result tree of scopes and
 * data regions.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine;
using System.Linq;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    internal static class ReportDataSnapshotExtensions
    {
        public static bool HasData(this ReportDataSnapshot data)
        {
            // Values at the top scope are ignored; only its regions count.
            return HasData(((DataTree<object>.Snapshot)data.ResultTree).Data, false);
        }

        private static bool HasData(DataTree<object>.Scope data, bool checkValue = false) => data.Regions.Any(x => HasData(x, checkValue)) || (checkValue && data.Values.Length > 0);

        private static bool HasData(DataTree<object>.DataRegion x, bool checkValue)
        {
            if (x is DataTree<object>.List l)
            {
                // A list with exactly one group counts when that group has regions or values; with
                // any other group count, any group at all counts.
                return l.Groups.Count == 1
                    ? HasData(x.Scope, checkValue) || HasData(l.Groups.FirstOrDefault(), true)
                    : HasData(x.Scope, checkValue) || l.Groups.Count > 0;
            }

            if (x is DataTree<object>.Tablix t)
            {
                // empty table
                if (t.Body.Count == 1 && t.Body[0].Cells.Length == 0)
                {
                    return false;
                }

                return t.Body != null && t.Body.Count > 0;
            }

            return false;
        }
    }
}
