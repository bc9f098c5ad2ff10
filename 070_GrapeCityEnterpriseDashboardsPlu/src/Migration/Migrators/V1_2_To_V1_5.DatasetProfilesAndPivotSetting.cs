/*
 * Part of the 1.2-to-1.5 dashboard migrator: it parses a document's stored datasetProfiles string,
 * and it moves a 1.2 scenario's pivot settings into the 1.5 scenario by picking a schema name for
 * TranslatePsBySchema.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Models;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
	/// <summary>
	/// dashboard version 1.2 -> 1.5
	/// </summary>
    public partial class V1_2_To_V1_5 : DocumentMigratorBase
	{
        private object MigrateDatasetProfiles(dynamic doc)
        {
			// A missing property yields an empty JArray, not a JObject.
			if (JsonHelper.GetPropertyValue(doc, "datasetProfiles") == null)
            {
                return new JArray();
            }
            // The 1.2 value is a JSON string, so it is parsed here.
            return JsonConvert.DeserializeObject<JObject>((string)doc.datasetProfiles);
        }

        private object MigratePivotSetting(dynamic scenarioV12, dynamic scenarioV15)
        {
            var content = scenarioV12.content;
            var scenarioType = content.scenarioType;

            if(scenarioType == "webContent")
            {
                TranslatePsBySchema("webContent", scenarioV12, scenarioV15);
            }

            // Pivot charts use their chartType as the schema name; scenario types other than these
            // two pass through untouched.
            if(scenarioType == "pivotChart")
            {
                string type = content.chartType;
                TranslatePsBySchema(type, scenarioV12, scenarioV15);
            }

            // The same scenarioV15 object passed in is returned.
            return scenarioV15;
        }
    }
}
