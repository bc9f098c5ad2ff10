/*
 * Runs a caller-supplied action on each element of a dynamic document's "scenarios" collection in
 * index order, and does nothing when that property is missing or empty.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;
using System;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        private void IterateScenarios(dynamic doc, Action<dynamic> action)
        {
            var scenarios = JsonHelper.GetPropertyValue(doc, "scenarios");
            if (scenarios != null && scenarios.Count > 0)
            {
                // The count is read once before the loop, so scenarios the action appends are not
                // visited.
                var n = (int)doc.scenarios.Count;
                for (var i = 0; i < n; i++)
                {
                    dynamic sc = doc.scenarios[i];
                    action(sc);
                }
            }
        }
    }
}
