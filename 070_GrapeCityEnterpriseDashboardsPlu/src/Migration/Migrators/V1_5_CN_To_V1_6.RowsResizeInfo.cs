/*
 * Moves per-row width settings out of a pivot's row options into a caller-supplied list of
 * fixed-column width entries, linking them by a newly generated id.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using System;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {
        private void MoveRowsResizeInfoOut(dynamic pivotSetting, JArray fixedColumnsWidthInfo)
        {
            // Format "N" gives 32 hex digits without hyphens, and the same id goes on the row
            // options and on every entry's details.key.
            var newCellFragmentId = Guid.NewGuid().ToString("N");
            var rows = JsonHelper.GetPropertyValue(pivotSetting, "rows.values");
            var rowOption = JsonHelper.GetPropertyValue(pivotSetting, "rows.options");
            if (rowOption.columnWidths != null)
            {
                rowOption.id = newCellFragmentId;
                // Row i's columnName is paired with the i-th columnWidths and tableWidths values.
                for (var i = 0; i < rows.Count; i++)
                {
                    dynamic entity = new JObject();
                    var row = rows[i];
                    JsonHelper.AssocPath(entity, "columnWidth", rowOption.columnWidths[i]);
                    JsonHelper.AssocPath(entity, "tableWidth", rowOption.tableWidths[i]);
                    entity.details = new JObject();
                    entity.details.columns = new JArray();
                    entity.details.columns.Add(row.columnName);
                    entity.details.key = newCellFragmentId;
                    fixedColumnsWidthInfo.Add(entity);
                }
                // Widths are removed only after copying, so they then live only in
                // fixedColumnsWidthInfo.
                JsonHelper.Dissoc(rowOption, "columnWidths");
                JsonHelper.Dissoc(rowOption, "tableWidths");
            }
        }
    }
}
