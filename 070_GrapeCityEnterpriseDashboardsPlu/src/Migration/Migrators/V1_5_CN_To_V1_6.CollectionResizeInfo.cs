/*
 * Part of a document migration that moves the column-width settings of each collection group in a
 * pivot setting into a separate array of fixed-width entries. Each moved entry is linked back to
 * its group by a newly generated key.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Models;
using Newtonsoft.Json.Linq;
using Serilog;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using System;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {
        private void MoveCollectionResizeInfoOut(dynamic? pivotSetting, JArray? fixedColumnsWidthInfo)
        {
            var fieldGroups = JsonHelper.GetPropertyValue(pivotSetting, "collection.groups");
            // If the pivot setting has no collection groups, the null check makes the loop run
            // zero times and nothing is added.
            for (int i = 0; fieldGroups != null && i < fieldGroups.Count; i++)
            {
                var field = fieldGroups[i];
                var options = JsonHelper.GetPropertyValue(field, "options");
                if (options.columnWidth != null)
                {
                    // The same 32-hex-digit GUID goes into the group's options id and into the new
                    // entry's details.key, so the two can be matched later.
                    var pin = Guid.NewGuid().ToString("N");
                    var fixedColumnWidthInfo = new JObject();

                    JsonHelper.AssocPath(options, "id", pin);
                    JsonHelper.AssocPath(fixedColumnWidthInfo, "columnWidth", options.columnWidth);
                    JsonHelper.AssocPath(fixedColumnWidthInfo, "tableWidth", options.tableWidth);

                    dynamic details = new JObject();
                    details.key = pin;
                    JsonHelper.AssocPath(fixedColumnWidthInfo, "details", details);

                    // The widths are removed only after they are copied, so the new entry still
                    // gets their values.
                    JsonHelper.Dissoc(options, "columnWidth");
                    JsonHelper.Dissoc(options, "tableWidth");

                    fixedColumnsWidthInfo.Add(fixedColumnWidthInfo);
                }
            }
        }
    }
}
