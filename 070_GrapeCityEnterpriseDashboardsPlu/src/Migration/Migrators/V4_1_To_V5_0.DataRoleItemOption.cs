/*
 * Moves per-item display options in dashboard JSON from role-level arrays into each bound value.
 * For each scenario, MigrateDataRoleItemOption picks which option keys each role owns and their
 * defaults from the scenario and widget type. ChangePivotSettingOptions then rewrites the roles in
 * place. For example, options.alignment ["Left", null] on a two-item role becomes
 * options.alignment "Left" on item 0 and "Default" on item 1.
 */
using Newtonsoft.Json.Linq;
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {

        /// <summary>
        /// Each property of pivotSetting is a role keyed by its name. The role-to-keys map decides
        /// which roles are touched and which option keys they lose. The defaults map fills in any
        /// missing or null entries.
        /// </summary>
        private void ChangePivotSettingOptions(
            JObject pivotSetting,
            Dictionary<string,string[]> mapRoleToOptionKeys,
            Dictionary<string,object> mapOptionToDefaultValue)
        {
            foreach (var role in pivotSetting)
            {
                string[] options;
                // Roles that are not in the map keep their options unchanged.
                if (mapRoleToOptionKeys.TryGetValue (role.Key, out options))
                {
                    var oldOptions = role.Value["options"] as JObject;
                    var values     = role.Value["values"]  as JArray;
                    // The comparison with a null Count is false, so a role without a values array
                    // gets no loop iterations.
                    for (int i = 0; i < values?.Count; i++)
                    {
                        var newOptions = new JObject();
                        foreach (var option in options)
                        {
                            var value = oldOptions[option] as JArray;
                            // A key with no default leaves defaultValue null, so that option is
                            // written as null.
                            mapOptionToDefaultValue.TryGetValue(option, out dynamic defaultValue);
                            // Position i in the old array belongs to value item i. A shorter array
                            // or an explicit JSON null at that position falls back to the default.
                            newOptions[option] =
                                (value?.Count > i && !(value[i].Equals(JValue.CreateNull()))) ? value[i]
                                    : defaultValue;
                        }
                        ((JObject)values[i]).AssocPath("options", newOptions);
                    }
                    // The keys are removed only after every item has been filled. Removing them
                    // inside the loop would leave later items with only defaults.
                    foreach (var option in options)
                        oldOptions.Dissoc(option);
                }
            }
        }

        public void MigrateDataRoleItemOption(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((dynamic scenario) =>
            {
                string chartType = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
                JObject pivotSetting = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.pivotSetting");
                var rendererOptions = new Dictionary<string, object>()
                {
                    {"alignment","Default"},
                    {"itemsFormat","General"},
                    {"itemsDisplayUnit", 0},
                    {"renderSetting","text"}
                };
                // The keys listed for a role are the only options moved for it. Any other keys
                // stay in the role's old options object.
                var roleToOptionKeys = new Dictionary<string, string[]>() {
                    { "values", new string[] { "alignment", "itemsFormat", "itemsDisplayUnit" } },
                    { "rows", new string[] { "alignment", "itemsFormat", "renderSetting" } },
                    { "columns", new string[] { "itemsFormat", "renderSetting" } },
                    { "trellisColumns", new string[] { "itemsFormat" } },
                    { "trellisRows", new string[] { "alignment", "itemsFormat" } },
                    { "value", new string[] { "alignment", "itemsFormat", "itemsDisplayUnit" } },
                    { "image", new string[] { "renderSetting" } },
                    { "imageSource", new string[] { "renderSetting" } }
                };
                // Scenario types other than pivotChart and picture, and other pivotChart widget
                // types, are left unmigrated.
                if (chartType == "pivotChart")
                {
                    string widgetType = JsonHelper.GetPropertyValue(scenario, "content.chartType");
                    if (widgetType == "pivotTable")
                    {
                        ChangePivotSettingOptions(pivotSetting, roleToOptionKeys, rendererOptions);
                    }
                    else if (widgetType == "dataTable")
                    {
                        // Data tables also move alignment and itemsDisplayUnit for columns.
                        roleToOptionKeys.Remove("columns");
                        roleToOptionKeys.Add(
                            "columns",
                            new string[] { "alignment", "itemsFormat", "itemsDisplayUnit", "renderSetting" });
                        ChangePivotSettingOptions(pivotSetting, roleToOptionKeys, rendererOptions);
                    }
                    else if (widgetType == "kpiMatrix")
                    {
                        // The top-level roles are migrated before the default changes, so they get
                        // renderSetting "text". Only the group roles below get "imageUrl".
                        ChangePivotSettingOptions(pivotSetting, roleToOptionKeys, rendererOptions);
                        rendererOptions.Remove("renderSetting");
                        rendererOptions.Add("renderSetting", "imageUrl");
                        var widgetGroups = JsonHelper.GetPropertyValue(pivotSetting, "collection.groups");
                        // A missing groups collection is treated as empty, so only the top-level
                        // roles are migrated.
                        foreach (var group in widgetGroups ?? new JArray())
                        {
                            var roles = group["roles"];
                            ChangePivotSettingOptions(roles   , roleToOptionKeys, rendererOptions);
                        }
                    }
                }
                else if (chartType == "picture")
                {
                    // Pictures default renderSetting to "imageUrl" instead of "text".
                    rendererOptions.Remove("renderSetting");
                    rendererOptions.Add("renderSetting", "imageUrl");
                    ChangePivotSettingOptions(pivotSetting, roleToOptionKeys, rendererOptions);
                }
            }));
        }

    }
}
