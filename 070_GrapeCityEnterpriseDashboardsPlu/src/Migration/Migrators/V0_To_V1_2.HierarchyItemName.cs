/*
 * Looks up the name of one level of a hierarchy in a dataset profile, and returns null whenever
 * the dataset, the hierarchy or the level index cannot be resolved.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /**
     * 
     * This migration encapsulates the work of migrating a document from version 0 to version 1.2.
     * 
     */
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        private dynamic GetHierarchyItemName(dynamic datasetProfiles, dynamic datasetId, dynamic hierarchyId, dynamic hierarchyItemIndex)
        {
            // Empty or null ids, and a null or negative index, stop the lookup before any profile
            // is touched.
            if (datasetId == "" || datasetId == null || hierarchyId == "" || hierarchyId == null || hierarchyItemIndex == null || hierarchyItemIndex < 0) return null;
            var datasetProfile = datasetProfiles[datasetId.ToString()];
            if (datasetProfile == null) return null;
            foreach (var hierarchy in datasetProfile.content.hierarchies)
            {
                // The first hierarchy with a matching id and enough dims wins. For example, index
                // 2 needs at least three dims.
                if (hierarchy.hierarchyId == hierarchyId && hierarchyItemIndex < hierarchy.dims.Count)
                {
                    return hierarchy.dims[(int)hierarchyItemIndex].name;
                }
            }
            return null;
        }
    }

}
