/*
 * Converts hierarchy dimensions in a pivot setting from a numeric expandIndex to a named expandTo,
 * resolving the name from the dataset profiles; every property of the setting is read as a list of
 * dimensions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.Loader;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        private void AdjustPivotSettingHierarchy(dynamic datasetProfiles, dynamic datasetId, dynamic pivotSetting)
        {
            // With no dataset id nothing can be resolved, so the setting stays unchanged.
            if(datasetId == "" || datasetId == null)
            {
                return;
            }

            var pivotSettingJObject = pivotSetting as JObject;

            foreach(var dimensionProperty in pivotSettingJObject.Properties())
            {
                var dimensions = pivotSetting[dimensionProperty.Name];
                foreach(var dimension in dimensions)
                {
                    if(dimension.type == "hierarchy")
                    {
                        var name = GetHierarchyItemName(datasetProfiles, datasetId, dimension.name, dimension.expandIndex);
                        // A null or empty name leaves the dimension and its expandIndex as they
                        // are.
                        var expanded = name != null && name != "";

                        if(expanded)
                        {
                            // Exclude is reset to an empty array and expandIndex is removed, so a
                            // converted dimension carries only the named form.
                            dimension.exclude = new JArray();
                            dimension.expandTo = name;

                            (dimension as JObject).Property("expandIndex").Remove();
                        }
                    }

                }
            }
        }
    }
}
