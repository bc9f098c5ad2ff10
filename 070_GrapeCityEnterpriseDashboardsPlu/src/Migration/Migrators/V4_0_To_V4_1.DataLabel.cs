/*
 * Runs a callback over each scenario handed out by MigratorHelpers.IterateScenarios and edits it
 * in place through JsonHelper path calls. Scenarios that have a dataLabelPosition get new
 * placement properties chosen by chart type, and a true showConnectingLine flag is replaced by
 * dataLabelConnectingLineMode "Always".
 */
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_0_To_V4_1 : DocumentMigratorBase
    {
        public void MigrateDataLabel(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) =>
            {
                // Scenarios with no dataLabelPosition skip the placement step but still reach the
                // connecting-line step below.
                if (JsonHelper.GetPropertyValue(scenario, "options.properties.dataLabelPosition") != null)
                {
                    var chartType = MigratorHelpers.GetChartType(scenario);
                    // Chart types not listed in this switch get no placement properties.
                    switch (chartType)
                    {
                        case "column":
                        case "stackedColumn":
                        case "percentStackedColumn":
                        case "bar":
                        case "stackedBar":
                        case "percentStackedBar":
                        case "combined":
                        case "funnel":
                            // A position of 1 becomes "Far"; any other value, for example 0,
                            // becomes "Center".
                            JsonHelper.AssocPath(scenario, "options.properties.dataLabelYPlacement",
                                JsonHelper.GetPropertyValue(scenario, "options.properties.dataLabelPosition") ==
                                (1) ? "Far" : ("Center"));
                            break;
                        case "pie":
                        case "donut":
                        case "sunburst":
                            // These types always get "Near", whatever the old position value was.
                            JsonHelper.AssocPath(scenario, "options.properties.dataLabelXPlacement", "Near");
                            break;
                        case "rose":
                        case "radialStackedBar":
                            JsonHelper.AssocPath(scenario, "options.properties.dataLabelYPlacement", "Far");
                            break;
                        case "barInPolar":
                        case "stackedBarInPolar":
                            JsonHelper.AssocPath(scenario, "options.properties.dataLabelYPlacement", "Center");
                            JsonHelper.AssocPath(scenario, "options.properties.dataLabelXPlacement", "Far");
                            JsonHelper.AssocPath(scenario, "options.properties.dataLabelAngle", "Horizontal");
                            break;
                    }
                }

                var showConnectingLine = JsonHelper.GetPropertyValue(scenario, "options.properties.showConnectingLine");
                // Comparing with true leaves null or false values untouched, so the old key stays
                // in those cases.
                if (showConnectingLine == true)
                {
                    JsonHelper.AssocPath(scenario, "options.properties.dataLabelConnectingLineMode", "Always");
                    // The old key is removed only after the new mode has been written.
                    JsonHelper.Dissoc(scenario, "options.properties.showConnectingLine");
                }
            }));
        }
    }
}
