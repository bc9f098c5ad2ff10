/*
 * Converts one v1.2 scenario JSON object into a new v1.5 JObject. The v1.2 content and options
 * arrive as JSON strings, so they are parsed in place first. A fresh scenario then keeps only id
 * and pageId and is filled by a fixed chain of migration steps. Each step takes the source and the
 * partly built result and returns the updated result.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// Provides migration from v1.2 to v1.5
    /// </summary>
    public partial class V1_2_To_V1_5 : DocumentMigratorBase
    {
        /// <summary>
        /// Migrates the scenario from version 1.2 to version 1.5.
        /// </summary>
        /// <param name="scenarioV12">The scenario in version 1.2 format.</param>
        /// <returns>The migrated scenario in version 1.5 format.</returns>
        private object MigrateScenario(dynamic scenarioV12)
        {
            dynamic content = JsonHelper.GetPropertyValue(scenarioV12, "content");
            dynamic options = JsonHelper.GetPropertyValue(scenarioV12, "options");

            // Overwrites the source's string with a parsed object, or an empty one when absent, so
            // later steps can read fields from the source directly.
            scenarioV12["content"] = content != null
                ? JObject.Parse((string)content)
                : new JObject();

            scenarioV12["options"] = options != null
                ? JObject.Parse((string)options)
                : new JObject();

            dynamic scenario = new JObject();
            scenario["id"] = scenarioV12.id;
            scenario["pageId"] = scenarioV12.pageId;
            scenario["content"] = new JObject();
            scenario["options"] = new JObject(); ;

			// Scenario type and chart type together select the config that decides which
			// properties MoveProperties carries over.
			string scenarioType = GetScenarioType(scenarioV12);
			string chartType = GetChartType(scenarioV12);
            var scenarioMigrationConfig = GetScenarioMigrationConfig(scenarioType, chartType);

            scenario = MoveProperties(scenarioV12, scenario, scenarioMigrationConfig);
            scenario = MigrateContainer(scenarioV12, scenario);
            scenario = MigratePivotSetting(scenarioV12, scenario);
            scenario = MigratePivotSortInfo(scenarioV12, scenario);
            scenario = MigratePivotRanks(scenarioV12, scenario);
            scenario = MigrateConditionalFormat(scenarioV12, scenario);
            scenario = MigrateCustomData(scenarioV12, scenario);
            scenario = MigrateMap(scenarioV12, scenario);
            // Gets only the new scenario, so it works on what earlier steps produced.
            scenario = MigrateReferenceLine(scenario);
            scenario = MigrateCombineChart(scenarioV12, scenario);

            return scenario;
        }
    }
}
