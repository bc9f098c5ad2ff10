/*
 * Static helpers let migrators walk a dashboard document's JSON: each iterator calls a callback
 * per entry of "scenarios", "datasetProfiles" or "parameters", and two readers fetch a scenario's
 * chart or scenario type from its "content" path, defaulting to an empty string.
 */
using Newtonsoft.Json.Linq;
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public static class MigratorHelpers
    {
        public static void IterateScenarios(dynamic doc, Action<dynamic> action)
        {
            // When "scenarios" is missing or has no elements, the callback is never called.
            if (JsonHelper.GetPropertyValue(doc, "scenarios")?.Count > 0)
            {
                // The count is read once before looping, so scenarios the action appends are not
                // visited.
                for (int i = 0, length = doc.scenarios.Count; i < length; i++)
                    action(doc.scenarios[i]);
            }
        }

        public static void IterateScenariosWithIndex(dynamic doc, Action<dynamic, int> action)
        {
            if (JsonHelper.GetPropertyValue(doc, "scenarios")?.Count > 0)
            {
                // The index is the scenario's zero-based array position.
                for (int i = 0, length = doc.scenarios.Count; i < length; i++)
                    action(doc.scenarios[i], i);
            }
        }

        public static string GetChartType(JObject scenario)
        {
             return (string)JsonHelper.PathValueOr(scenario, string.Empty, "content.chartType");
        }

        public static string GetScenarioType(JObject scenario)
        {
            return (string)JsonHelper.PathValueOr(scenario, string.Empty, "content.scenarioType");
        }

        public static void IterateDatasetProfiles(dynamic doc, Action<dynamic, string> action)
        {
            var dataSetProfiles = JsonHelper.GetPropertyValue(doc, "datasetProfiles");

            // Each profile is passed with its property name, so a property "sales" yields (value,
            // "sales").
            foreach (JProperty prop in dataSetProfiles.Properties())
            {
                action(prop.Value, prop.Name);
            }
        }

        public static void IterateParameters(dynamic doc, Action<dynamic> action)
        {
            JArray parameters = JsonHelper.GetPropertyValue(doc, "parameters");
            // A null or empty array returns without calling the action.
            if (JsonHelper.IsNullOrEmpty(parameters))
                return;
            foreach (var item in parameters)
                action(item);
        }
    }
}
