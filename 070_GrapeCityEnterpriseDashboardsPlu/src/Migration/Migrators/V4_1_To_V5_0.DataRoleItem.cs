/*
 * Passes each entry of a data role item's values list, in order, to migratePivotItem during the
 * V4_1_To_V5_0 migration.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {
        private void migrateDataRoleItem(dynamic dataRoleItem)
        {
            if (dataRoleItem != null)
            {
                dynamic values = JsonHelper.GetPropertyValue(dataRoleItem, "values");
                // A null item, a missing values property or an empty list leaves the item
                // unchanged.
                if (values != null && values.Count > 0)
                {
                    int count = values.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        migratePivotItem(values[i]);
                    }
                }
            }
        }
    }
}
