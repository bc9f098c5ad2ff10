/*
 * Builds a link object from a bare href and decides, from scenario and chart type, whether a
 * scenario needs migrating.
 */
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        private static dynamic MigrateOuterLink(dynamic href)
        {
            // The href doubles as the link's name.
            dynamic o = new JObject();
            o.name = href;
            o.type = "outerURL";
            o.openMode = "newWindow";
            o.href = href;

            return o;
        }

        private static bool NeedMigrate(dynamic scenarioType, dynamic chartType)
        {
            // pivotChart qualifies unless its chart is pivotTable, dataTable or webContent.
            return (scenarioType == "pivotChart" && chartType != "pivotTable" && chartType != "dataTable" && chartType != "webContent")
                || scenarioType == "picture"
                || scenarioType == "richEditor";
        }
    }
}
