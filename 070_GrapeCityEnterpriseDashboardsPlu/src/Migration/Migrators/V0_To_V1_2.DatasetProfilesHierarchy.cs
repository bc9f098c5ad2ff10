/*
 * Copies each hierarchy's hierarchyId into its display field across all dataset profiles,
 * reporting whether any hierarchy existed.
 */
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        private bool AdjustDatasetProfilesHierarchy(dynamic datasetProfiles)
        {
            var anyHierarchy = false;
            foreach (var property in (datasetProfiles as JObject).Properties())
            {
                // Each profile's content.hierarchies is looked up through dynamic binding at
                // runtime.
                foreach (var datasetProfile in datasetProfiles[property.Name].content.hierarchies)
                {
                    anyHierarchy = true;
                    datasetProfile.display = datasetProfile.hierarchyId;
                }
            }
            // False when there are no profiles or every hierarchy list is empty.
            return anyHierarchy;
        }
    }
}
