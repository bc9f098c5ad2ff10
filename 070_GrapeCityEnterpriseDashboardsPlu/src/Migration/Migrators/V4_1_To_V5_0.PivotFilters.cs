/*
 * Rewrites relative-date pivot filters in place so their unit sits under range.dateUnit instead of
 * range.datePart or range.dateType, leaving filters with other rules as they are.
 */
using System.Dynamic;
using System.Runtime.CompilerServices;

using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {
        private void migratePivotFilters(dynamic pivotFilters)
        {
            // A null list makes the lifted comparison false, so null and empty lists are both
            // skipped without error.
            if (pivotFilters?.Count > 0)
            {
                for (int i = 0, n = pivotFilters.Count; i < n; i++)
                {
                    var filter = pivotFilters[i];
                    var rule = JsonHelper.GetPropertyValue(filter, "rule");

                    if (rule == "relative_date")
                    {
                        var datePart = JsonHelper.GetPropertyValue(filter, "range.datePart");
                        if (datePart != null)
                        {
                            JsonHelper.AssocPath(filter, "range.dateUnit", datePart);
                            JsonHelper.Dissoc(filter, "range.datePart");
                        }

                        // This check runs after the datePart one, so when a filter has both keys
                        // the dateType value is written last and is the one left in
                        // range.dateUnit.
                        var dateType = JsonHelper.GetPropertyValue(filter, "range.dateType");
                        if (dateType != null)
                        {
                            JsonHelper.AssocPath(filter, "range.dateUnit", dateType);
                            JsonHelper.Dissoc(filter, "range.dateType");
                        }
                    }
                }
            }
        }
    }
}
