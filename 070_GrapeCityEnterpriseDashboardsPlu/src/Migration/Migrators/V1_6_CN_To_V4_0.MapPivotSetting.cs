/*
 * Removes map-specific pivot binding settings from a dashboard document.
 * MigratorHelpers.IterateScenarios visits each scenario, and for map charts only,
 * JsonHelper.Dissoc removes dotted property paths: scenario-level paths under content.dataBinding
 * first, then group-level paths for each group of the pivot collection.
 */
using Newtonsoft.Json.Linq;
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_CN_To_V4_0 : DocumentMigratorBase
    {
        public void MigrateMapPivotSetting(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                var chartType = GetChartType(scenario);
                // Scenarios whose chart type is anything other than the exact string "map" pass
                // through unchanged.
                if (chartType == "map")
                {
                    JsonHelper.Dissoc(scenario, "content.dataBinding.schemaChanges");
                    JsonHelper.Dissoc(scenario, "content.dataBinding.pivotSetting.location.options.exclusive");
                    JsonHelper.Dissoc(scenario, "content.dataBinding.pivotSetting.collection.variant");
                    JsonHelper.Dissoc(scenario, "content.dataBinding.pivotSetting.collection.options.editable");
                    // The group loop uses Count and an index on this value. If the collection has
                    // no groups, the lookup result is null and the loop is skipped.
                    dynamic groups = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.pivotSetting.collection.groups");
                    for (int i = 0; groups != null && i < groups.Count; ++i)
                    {
                        var group = groups[i];
                        // These paths are relative to each group object, not to the scenario, so
                        // every group loses its variant and its location, lat and long roles.
                        JsonHelper.Dissoc(group, "variant");
                        JsonHelper.Dissoc(group, "roles.location");
                        JsonHelper.Dissoc(group, "roles.lat");
                        JsonHelper.Dissoc(group, "roles.long");
                    }
                }
            }));
        }
    }
}
