/*
 * Migrates a dashboard document's JSON by renaming date-unit properties and passing pivot data to
 * helper migrators. The document-level filters are handled first, then each scenario is visited
 * through MigratorHelpers.IterateScenarios and branched on its content.scenarioType. Date range
 * slicers rename dynamicRange.dateType to dateUnit, and relative date slicers rename each range
 * item's datePart to dateUnit. Pivot chart and visual scenarios send their filters and
 * pivotSetting entries to migratePivotFilters and migrateDataRoleItem, while rich editor scenarios
 * send expression configs to migratePivotFilters and migratePivotItem.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

using PropertyHelpers = GrapeCity.Enterprise.Dashboards.Plugin.Utils.JsonHelper;
namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {
        public void MigrateRenameRelativeSlicerProperty(dynamic doc)
        {
            // Paths are dotted, so this reads content, then its filters property.
            var filterItems = PropertyHelpers.GetPropertyValue(doc, "content.filters");

            migratePivotFilters(filterItems);

            MigratorHelpers.IterateScenarios(doc, (Action<dynamic>)(scenario =>
            {
                var scenarioType = PropertyHelpers.GetPropertyValue(scenario, "content.scenarioType");

                // Scenarios of any other type go through this callback unchanged.
                if (scenarioType == "slicer")
                {
                    var sliceType = PropertyHelpers.GetPropertyValue(scenario, "content.slicerType");

                    if (sliceType == "dateRangeSlicer")
                    {
                        var dynamicRange = PropertyHelpers.GetPropertyValue(scenario, "content.dynamicRange");
                        
                        if (dynamicRange != null)
                        {
                            var dateType = PropertyHelpers.GetPropertyValue(dynamicRange, "dateType");

                            // The value is copied to dateUnit before dateType is removed, so the
                            // step acts as a rename; reversing the two calls would read a value
                            // that had already been removed.
                            PropertyHelpers.AssocPath(dynamicRange, "dateUnit", dateType);
                            PropertyHelpers.Dissoc(dynamicRange, "dateType");
                        }
                        return;
                    }
                    else if (sliceType == "relativeDateSlicer")
                    {
                        var items = PropertyHelpers.GetPropertyValue(scenario, "content.range.items");

                        // A null or empty items array skips the loop; otherwise every item is
                        // renamed in place, datePart to dateUnit.
                        if (items != null && items.Count > 0)
                        {
                            for (int i = 0; i < items.Count; i++)
                            {
                                var item = items[i];
                                var datePart = PropertyHelpers.GetPropertyValue(item, "datePart");
                                PropertyHelpers.AssocPath(item, "dateUnit", datePart);
                                PropertyHelpers.Dissoc(item, "datePart");
                            }
                        }

                        return;
                    }
                }
                else if (scenarioType == "pivotChart"
                || scenarioType == "visual")
                {
                    var filters = PropertyHelpers.GetPropertyValue(scenario, "content.dataBinding.filters");
                    migratePivotFilters(filters);

                    // The cast to JObject lets the property names be listed; when pivotSetting is
                    // null, the ?. leaves fields null and nothing below runs.
                    var setting = (JObject) PropertyHelpers.GetPropertyValue(scenario, $"content.dataBinding.pivotSetting");
                    var fields = setting?.Properties().Select(p => p.Name).ToList();

                    if (fields != null && fields.Count > 0) {
                        for (int i = 0; i < fields.Count; i++)
                        {
                            // The collection key is nested one level deeper, as groups that each
                            // hold a roles object. Every other key is one data role item at
                            // pivotSetting.<key>; for example, a key values is read from
                            // content.dataBinding.pivotSetting.values.
                            if (fields[i] == "collection")
                            {
                                var itemsKey = $"content.dataBinding.pivotSetting.collection.groups";
                                var items = PropertyHelpers.GetPropertyValue(scenario, itemsKey);
                                if (items != null && items.Count > 0)
                                {
                                    for (int j = 0; j < items.Count; j++)
                                    {
                                        var values = (JObject) PropertyHelpers.GetPropertyValue(items[j], "roles");
                                        // Each named property of this group's roles object is
                                        // passed on to migrateDataRoleItem.
                                        var roles = values.Properties().Select(p => p.Name).ToList();
                                        for (int z = 0; z < roles.Count; z++)
                                        {
                                            migrateDataRoleItem(PropertyHelpers.GetPropertyValue(values, roles[z]));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                var qKey = $"content.dataBinding.pivotSetting.{fields[i]}";
                                var query = PropertyHelpers.GetPropertyValue(scenario, qKey);

                                migrateDataRoleItem(query);
                            }
                        }
                    }
                }
                else if (scenarioType == "richEditor")
                {
                    var opsArray = PropertyHelpers.GetPropertyValue(scenario, "content.editorContent.delta.ops");

                    if (opsArray != null && opsArray.Count > 0) {
                        // Ops whose insert carries no expression.config are skipped; for the rest,
                        // both the config's filters and its value are migrated.
                        for (int i = 0; i < opsArray.Count; i++)
                        {
                            var item = opsArray[i];
                            var expConfig = PropertyHelpers.GetPropertyValue(item, "insert.expression.config");

                            if (expConfig != null) 
                            {
                                migratePivotFilters(PropertyHelpers.GetPropertyValue(expConfig, "filters"));
                                migratePivotItem(PropertyHelpers.GetPropertyValue(expConfig, "value"));
                            }
                        }
                    }
                }
                return;
            }));
        }
    }
}
