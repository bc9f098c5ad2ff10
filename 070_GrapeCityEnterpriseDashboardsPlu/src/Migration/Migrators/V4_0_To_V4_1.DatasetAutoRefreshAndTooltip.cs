/*
 * Converts dashboard documents in place through two dynamic migrations. The first goes through
 * dataset profiles from MigratorHelpers and turns a boolean reloadData.autoReload into a named
 * mode. The second goes through scenarios and replaces options.properties.tooltip with tooltipMode
 * for listed chart types. Both read and write values through JsonHelper path strings.
 */
using System;
using Microsoft.CSharp.RuntimeBinder;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators {
  public partial class V4_0_To_V4_1 : DocumentMigratorBase {
    public void MigrateDatasetAutoRefresh(dynamic doc)
    {
      MigratorHelpers.IterateDatasetProfiles(doc, new Action<dynamic, string>((profile, datasetId) => {
        dynamic auto = JsonHelper.GetPropertyValue(profile, "reloadData.autoReload");
        if (auto != null) {
          // A true value becomes "polling" and false becomes "none"; when the value is null, the
          // profile stays unchanged.
          if ((bool)auto) {
            JsonHelper.AssocPath(profile, "reloadData.autoReload", "polling");
          } else {
            JsonHelper.AssocPath(profile, "reloadData.autoReload", "none");
          }
        }
      }));
    }

    public void MigrateTooltip(dynamic doc)
    {
      MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) => {
        dynamic tooltip = JsonHelper.GetPropertyValue(scenario, "options.properties.tooltip");
        if (tooltip != null) {
          dynamic chartType = MigratorHelpers.GetChartType(scenario);
          // If the chart type is not a string or is not in the list below, the old tooltip
          // property stays untouched.
          if (chartType is string) {
            switch ((string)chartType) {
              case "radar":
              case "filledRadar":
              case "scatter":
              case "bubble":
              case "column":
              case "stackedColumn":
              case "percentStackedColumn":
              case "bar":
              case "stackedBar":
              case "percentStackedBar":
              case "line":
              case "area":
              case "stackedArea":
              case "percentStackedArea":
              case "treeMap":
              case "combined":
              case "funnel":
              case "floorPlan":
              case "pie":
              case "donut":
              case "rose":
              case "radialStackedBar":
              case "sunburst":
              case "barInPolar":
              case "stackedBarInPolar":
              case "map":
                // A true tooltip gives "dataPoint", and false gives "none".
                JsonHelper.AssocPath(scenario, "options.properties.tooltipMode", tooltip == true ? "dataPoint" : "none");
                // The old key is removed only after tooltipMode has been written from it.
                JsonHelper.Dissoc(scenario, "options.properties.tooltip");
                break;
            }
          }
        }
      }));
    }
  }
}
