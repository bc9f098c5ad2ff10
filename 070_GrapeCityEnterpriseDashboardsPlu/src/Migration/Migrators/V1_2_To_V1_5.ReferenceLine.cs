/*
 * Moves reference lines from the X axis to the Y axis for pivot charts other than scatter and
 * bubble. The scenario is edited in place and the same object is returned.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using Semver;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_2_To_V1_5: DocumentMigratorBase
    {
        private dynamic MigrateReferenceLine(dynamic scenarioV15)
        {
            var type = (string)JsonHelper.GetPropertyValue(scenarioV15, "content.scenarioType");
            // Other scenario types go back unchanged.
            if (type != "pivotChart") return scenarioV15;
            dynamic chartType = (string)JsonHelper.GetPropertyValue(scenarioV15, "content.chartType");
            if (chartType == "scatter" || chartType == "bubble") return scenarioV15;
            var referenceLines = JsonHelper.GetPropertyValue(scenarioV15, "options.properties.referenceLine");
            // If the referenceLine path is missing, this is null and the loop is skipped; an empty
            // array is skipped too.
            if (referenceLines?.Count > 0)
            {
                int referenceLinesCount = scenarioV15.options.properties.referenceLine.Count;
                for (int i = 0; i < referenceLinesCount; i++)
                {
                    var referenceLine = referenceLines[i];
                    dynamic ax = (string)JsonHelper.GetPropertyValue(referenceLine, "axisType");
                    // Only an exact "X" changes; "Y" or a missing axisType is kept.
                    if (ax == "X")
                    {
                        referenceLine.axisType = "Y";
                    }
                }

            }
            return scenarioV15;
        }
    }
}
