/*
 * Part of the V4.1 to V5.0 document migration: walks every scenario through
 * MigratorHelpers.IterateScenarios and, for date range slicers only, copies two settings from the
 * scenario-wide options.properties object into the payload of each of its slice filters, then
 * deletes them from properties.
 */
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {

        /// <summary>
        /// 日付範囲スライサーの dateRangeMode と isExpanded を各 sliceFilter の payload に移し、options.properties から削除する。
        /// </summary>
        public void MigrateDateRangeModeIsExpanded(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {

                string scenarioType = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");

                // Scenarios that are not slicers, or slicers of another type, are left unchanged.
                if (scenarioType == "slicer")
                {
                    string slicerType = JsonHelper.GetPropertyValue(scenario, "content.slicerType");
                    if (slicerType == "dateRangeSlicer")
                    {
                        var properties = JsonHelper.GetPropertyValue(scenario, "options.properties");
                        var sliceFiltersObject = JsonHelper.GetPropertyValue(scenario, "options.sliceFilters");

                        foreach (var sliceFilter in sliceFiltersObject)
                        {
                            // The setting is stored under a new key: dateRangeMode becomes
                            // payload.mode, while isExpanded keeps its name.
                            JsonHelper.AssocPath(sliceFilter, "payload.mode", properties.dateRangeMode);
                            JsonHelper.AssocPath(sliceFilter, "payload.isExpanded", properties.isExpanded);
                        }

                        // Deletion happens after the loop because every filter reads these two
                        // values from properties.
                        JsonHelper.Dissoc(properties, "dateRangeMode");
                        JsonHelper.Dissoc(properties, "isExpanded");
                    }
                }
            }));
        }
    }
}
