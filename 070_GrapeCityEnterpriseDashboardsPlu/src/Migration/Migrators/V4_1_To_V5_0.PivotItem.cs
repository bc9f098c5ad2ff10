/*
 * Migrates a pivot item's date filter: for a date item with valueType 2, the filter's dateType or
 * datePart value moves to a dateUnit key and the old key is removed.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Migration;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {
        private void migratePivotItem(dynamic value)
        {
            var filter = JsonHelper.GetPropertyValue(value, "filter");
            // Items without a filter are left as they are.
            if (filter != null)
            {
                var type = JsonHelper.GetPropertyValue(value, "type");
                var valueType = JsonHelper.GetPropertyValue(value, "valueType");
                // Items of any other type or value type keep their filter unchanged.
                if (type == "date" && valueType == 2)
                {
                    var dateType = JsonHelper.GetPropertyValue(filter, "dateType");
                    if (dateType != null)
                    {
                        JsonHelper.AssocPath(filter, "dateUnit", dateType);
                        JsonHelper.Dissoc(filter, "dateType");
                    }

                    // This check runs after dateType, so if a filter holds both keys, the datePart
                    // value overwrites the dateUnit set above.
                    var datePart = JsonHelper.GetPropertyValue(filter, "datePart");
                    if (datePart != null)
                    {
                        JsonHelper.AssocPath(filter, "dateUnit", datePart);
                        JsonHelper.Dissoc(filter, "datePart");
                    }
                }
            }
        }
    }
}
