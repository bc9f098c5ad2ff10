/*
 * Gives area, stacked area and percent stacked area scenarios a default trellis padding (left 0,
 * top 8, right 0, bottom 0) when none is set, as part of the v4.0 to v4.1 migration.
 */
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /**
     * 从 v4.0 到 v4.1
     */

    public partial class V4_0_To_V4_1 : DocumentMigratorBase
    {
        public void MigrateTrellisPadding(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((dynamic scenario) =>
            {
                var chartType = MigratorHelpers.GetChartType(scenario);
                // Scenarios of any other chart type match no case and are left unchanged.
                switch (chartType)
                {
                    case "area":
                    case "stackedArea":
                    case "percentStackedArea":
                        dynamic padding = JsonHelper.GetPropertyValue(scenario, "options.properties.trellisPadding");
                        // Defaults are written only when the lookup returns null, so an existing
                        // trellisPadding object, even one with some sides missing, is kept as it
                        // is.
                        if (padding == null)
                        {
                            JsonHelper.AssocPath(scenario, "options.properties.trellisPadding.left", 0);
                            JsonHelper.AssocPath(scenario, "options.properties.trellisPadding.top", 8);
                            JsonHelper.AssocPath(scenario, "options.properties.trellisPadding.right", 0);
                            JsonHelper.AssocPath(scenario, "options.properties.trellisPadding.bottom", 0);
                        }

                        break;
                }
            }));
        }
    }
}
