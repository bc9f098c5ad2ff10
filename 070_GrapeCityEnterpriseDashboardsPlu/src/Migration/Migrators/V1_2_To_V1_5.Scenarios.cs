/*
 * Builds a fresh scenario array for the document being migrated by passing each entry of its
 * "scenarios" array through MigrateScenario, keeping their order.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_2_To_V1_5 : DocumentMigratorBase
    {
        private object MigrateScenarios(dynamic doc)
        {
            JArray newScenarios = new JArray();
            // A null lookup or an empty list skips the loop, so the result is an empty array
            // rather than null.
            if (JsonHelper.GetPropertyValue(doc, "scenarios")?.Count > 0)
            {
                // The count is read once, before the loop starts.
                for (int index = 0, count = doc.scenarios.Count; index < count; index++)
                {
                    var scenario = doc.scenarios[index];
                    newScenarios.Add(MigrateScenario(scenario));
                }
            }

            return newScenarios;
        }
    }
}
