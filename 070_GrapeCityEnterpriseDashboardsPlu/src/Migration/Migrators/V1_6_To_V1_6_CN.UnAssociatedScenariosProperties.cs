/*
 * Rewrites dashboard scenario JSON during migration: each scenario's list of unassociated scenario
 * ids becomes an options.interactionSetting object, and the old list is removed. A separate helper
 * sets date range properties from the type of a dataset column.
 */
using System;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {

        public void MigrateUnAssociatedScenariosProperties(dynamic doc)
        {
            // The lambda runs once per scenario the helper visits and edits that scenario in
            // place.
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                // The value is null when the property is missing, which is why the later checks
                // use null-conditional counts.
                var unAssociatedScenarios = (JArray)JsonHelper.GetPropertyValue(scenario, "content.unAssociatedScenarios");
                var chartType = JsonHelper.GetPropertyValue(scenario, "content.chartType");
                var interactionSettingValue = new JObject();
                if (unAssociatedScenarios?.Count > 0)
                {
                    foreach (var item in unAssociatedScenarios)
                    {
                        var id = (string)item;
                        var path = new[] { id, "unassociate" };
                        // Each id becomes a key, so ["a","b"] gives
                        // {"a":{"unassociate":true},"b":{"unassociate":true}}.
                        JsonHelper.AssocPath(interactionSettingValue, path, true);
                    }
                    JsonHelper.AssocPath(scenario, "options.interactionSetting", interactionSettingValue);
                }
                else if (chartType == "dataTable" || chartType == "pivotTable" || unAssociatedScenarios?.Count == 0)
                {
                    // An empty setting is still written for data tables, pivot tables and empty
                    // lists. Other scenarios without the list get no interactionSetting.
                    JsonHelper.AssocPath(scenario, "options.interactionSetting", interactionSettingValue);
                }

                if (unAssociatedScenarios != null)
                {
                    // This also runs for an empty list, so only a missing property is left
                    // untouched.
                    JsonHelper.Dissoc(scenario, "content.unAssociatedScenarios");
                }
            }));
        }

        /// <summary>
        /// 迁移日期范围属性
        /// </summary>
        private void MigrateDateRangeProperties(string datasetId, string columnName, dynamic properties)
        {
            // Without both values the column type can't be looked up, so properties stays
            // unchanged.
            if (string.IsNullOrEmpty(datasetId) || string.IsNullOrEmpty(columnName))
            {
                return;
            }
            var columnType = GetDatasetColumnType(datasetId, columnName);
            var isExpanded = true;
            string dateRangeMode;
            // DateTime maps to "second"; Date and every other type map to "date".
            switch (columnType)
            {
                case COTEntryColumnType.DateTime:
                    dateRangeMode = "second";
                    break;
                case COTEntryColumnType.Date:
                    dateRangeMode = "date";
                    break;
                default:
                    dateRangeMode = "date";
                    break;
            }
            properties["isExpanded"] = isExpanded;
            properties["dateRangeMode"] = dateRangeMode;
        }
    }
}
