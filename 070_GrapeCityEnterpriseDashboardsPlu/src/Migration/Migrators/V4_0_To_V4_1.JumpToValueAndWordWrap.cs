/*
 * Two migration steps for dashboard documents, each applied to every scenario through
 * MigratorHelpers.IterateScenarios. The jump-to step rewrites each entry of options.drillThrough,
 * so that dashboard targets use a parameters list and dataset-column parameter values become
 * arrays. The word-wrap step sets enableWordWrap to false for pivot, KPI matrix and data table
 * scenarios.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_0_To_V4_1 : DocumentMigratorBase
    {
        /*
        * Migrate the jump to page settings
        */
        public void MigrateJumpToValue(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                dynamic drillThroughSettings = JsonHelper.GetPropertyValue(scenario, "options.drillThrough");
                if (drillThroughSettings != null)
                {
                    // Each entry is migrated and the results are collected into a new JArray,
                    // which replaces the old array at the same path.
                    var newDrillThroughSettings = (drillThroughSettings as JArray).Select(jumpToItem => MigrateJumpToSettingItem(jumpToItem as JObject)).ToList();
                    JsonHelper.AssocPath(scenario as JObject, "options.drillThrough", JArray.FromObject(newDrillThroughSettings));
                }
            }));
        }

        dynamic MigrateJumpToSettingItem(JObject jumpToItem)
        {
            string jumpToType = (string)JsonHelper.GetPropertyValue(jumpToItem, "type");

            if (jumpToType == "dashboard")
            {
                // Rename dashboardParameters as parameters
                JsonHelper.MoveValue(jumpToItem, "dashboardParameters", "parameters");
            }
            // This read comes after the rename, so dashboard entries find their parameters under
            // the new name, while other types are read as they are.
            dynamic parameters = JsonHelper.GetPropertyValue(jumpToItem, "parameters");
            if ((object)parameters != null)
            {
                if (parameters.Count > 0)
                {
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        var parameter = parameters[i];
                        if ((string)parameter.valueType == "datasetColumn")
                        {
                            string columnName = (string)parameter.value;
                            // A single column name is wrapped into a one-element array, for
                            // example "Region" becomes ["Region"]; parameters of any other
                            // valueType are left as they are.
                            JsonHelper.AssocPath(parameter as JObject, "value", JArray.FromObject(new string[] { columnName }));
                        }
                    }
                }
            }
            // The entry is changed in place and returned so the Select in MigrateJumpToValue can
            // collect it.
            return jumpToItem;
        }
        /*
        * Migrate the word wrap settings for pivot, matrix and table 
        */
        public void MigrateWordWrapInTable(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                string[] chartTypes = { "pivotTable", "kpiMatrix", "dataTable" };
                var chartType = MigratorHelpers.GetChartType(scenario);
                // IndexOf returns -1 for any chart type not in the list, so other scenarios are
                // not touched.
                if (Array.IndexOf(chartTypes, chartType) > -1)
                {
                    // set the information about whether word wrap is enabled to this scenario. 
                    JsonHelper.AssocPath(scenario, "options.properties.whole.enableWordWrap", false);
                }
            }));
        }

    }
}
