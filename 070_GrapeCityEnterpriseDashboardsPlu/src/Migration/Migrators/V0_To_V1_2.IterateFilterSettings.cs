/*
 * Lets a migration step visit the filter settings stored inside a scenario's JSON strings and edit
 * them in place. The method parses the scenario's content string and picks where the filters live
 * by scenarioType. It passes each filter object to the caller's action, then re-serializes the
 * parsed objects back onto the scenario so the action's edits persist.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        void IterateAndUpdateFilterSetting(dynamic scenario, Action<dynamic> action)
        {
            var content = JsonHelper.GetPropertyValue(scenario, "content");
            if (content != null)
            {
                var options = JsonConvert.DeserializeObject(content.Value);
                var scenarioType = options.scenarioType?.Value as string;
                if (scenarioType == "pivotChart")
                {
                    if (JsonHelper.GetPropertyValue(options, "pivotFilters")?.Count > 0)
                    {
                        for (int i = 0, count = options.pivotFilters.Count; i < count; i++)
                        {
                            action(options.pivotFilters[i]);
                        }
                    }
                }
                else if (scenarioType.EndsWith("Slicer"))
                {
                    action(options.slicerSetting);
                }
                else if (scenarioType == "richEditor")
                {
                    // Rich editor filters live in the separate options string rather than in
                    // content. Each delta op's inserted expression may carry its own filters list.
                    var scriptOptions = JsonConvert.DeserializeObject(scenario.options.Value);
                    var ops = JsonHelper.GetPropertyValue(scriptOptions, "editorContent.delta.ops");
                    if (ops?.Count > 0)
                    {
                        for (int i = 0, count = ops.Count; i < count; i++)
                        {
                            var op = ops[i];
                            var filters = JsonHelper.GetPropertyValue(op, "insert.expression.config.filters");
                            if (filters?.Count > 0)
                            {
                                for(int j = 0, filterCount = filters.Count; j < filterCount; j++)
                                {
                                    action(filters[j]);
                                }
                            }
                        }
                    }
                    // Written back so that changes the action made through the parsed objects are
                    // kept.
                    scenario.options = JsonConvert.SerializeObject(scriptOptions);
                }
                // The content string is re-serialized in every branch, even when no filter was
                // found.
                scenario.content = JsonConvert.SerializeObject(options);
            }
        }
    }
}
