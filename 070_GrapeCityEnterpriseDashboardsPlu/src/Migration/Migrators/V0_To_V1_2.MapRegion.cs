/*
 * Renames the mapRegion setting to adcode in bubble-map and color-gradient-map scenarios, which
 * are visited through IterateScenarios. Each scenario's content is a JSON string that is parsed,
 * edited and written back as a string.
 */
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        public void AdjustMapRegion(dynamic doc)
        {
            IterateScenarios(doc, (Action<dynamic>)(scenario =>
    {
        var content = JsonHelper.GetPropertyValue(scenario, "content");
        // Scenarios without content are left as they are.
        if (content == null) return;
 
        dynamic data = JsonConvert.DeserializeObject(content?.Value);

        var chartType = data.chartType;

        // Scenarios with any other chart type keep their content string unchanged.
        if (chartType != "bubbleMap" && chartType != "colorGradientMap")
            return;

        // The value is copied to adcode before the old property is removed.
        data.adcode = data.mapRegion;
        (data as JObject).Property("mapRegion").Remove();
 
        // The content is stored back as a serialized string, the same form it was read in.
        scenario.content = JsonConvert.SerializeObject(data);
    }));
        }
    }
}
