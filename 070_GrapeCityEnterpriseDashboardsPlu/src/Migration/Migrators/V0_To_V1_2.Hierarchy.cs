/*
 * Migrates hierarchy data in a dashboard document, where dataset profiles and scenario contents
 * are kept as JSON strings. The profiles are parsed, adjusted, and written back only if they
 * changed; then each pivot chart scenario's pivot setting is adjusted against the same parsed
 * profiles.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        public void AdjustHierarchy(dynamic doc)
        {
            var datasetProfiles = JsonConvert.DeserializeObject(JsonHelper.GetPropertyValue(doc, "datasetProfiles")?.Value);
            var adjusted = AdjustDatasetProfilesHierarchy(datasetProfiles);
            // Scenarios stay untouched when the profiles need no change.
            if (adjusted)
            {
                doc.datasetProfiles = JsonConvert.SerializeObject(datasetProfiles);
                IterateScenarios(doc, (System.Action<dynamic>)(scenario =>
                {
                    dynamic content = JsonHelper.GetPropertyValue(scenario, "content");
                    if (content == null)
                        return;

                    // Scenario content is itself a JSON string, so it is parsed before reading its
                    // fields.
                    var serialized = JsonConvert.DeserializeObject(content.Value);
                    var scenarioType = serialized.scenarioType;
                    if (scenarioType != "pivotChart")
                        return;

                    var pivotSetting = serialized.pivotSetting;
                    AdjustPivotSettingHierarchy(datasetProfiles, serialized.datasetId, pivotSetting);
                    // Re-serializes the whole parsed content so the stored string carries any
                    // change made through pivotSetting.
                    scenario.content = JsonConvert.SerializeObject(serialized);
                }));
            }
        }
    }
}
