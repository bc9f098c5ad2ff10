/*
 * Fills in default background colors for table-like components in every scenario of a dashboard
 * document, during migration to the newer format. MigrateDefaultTableStyle walks the scenarios
 * through MigratorHelpers.IterateScenarios and reads each one's component type with GetChartType.
 * It then writes theme-based or transparent colors under "options.properties" with
 * JsonHelper.AssocPath. Each key is written only when JsonHelper.GetPropertyValue returns null for
 * it, so values the document already holds are left alone.
 */
using System;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_CN_To_V4_0 : DocumentMigratorBase
    {
        public void MigrateDefaultTableStyle(dynamic doc)
        {
            // Documents whose edition is "ZH" are returned unchanged, so none of the defaults
            // below are added to them.
            if (_edition == "ZH") return;
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) =>
            {
                var comp = GetChartType(scenario);
                string path = "options.properties";
                // The checks nest, so the number of paths filled grows with the type: three for
                // dataTable, five for kpiMatrix and eight for pivotTable.
                if(comp is "dataTable" or "kpiMatrix" or "pivotTable")
                {
                    var p1 = path + ".colHeader.backColor";
                    var p2 = path + ".firstDataStripe.backColor";
                    var p3 = path + ".secondDataStripe.backColor";
                    var v1 = JsonHelper.GetPropertyValue(scenario, p1);
                    // Only a null result leads to a write, which keeps any color the scenario
                    // already sets, even one that differs from the default.
                    if (v1 == null)
                    {
                        JsonHelper.AssocPath(scenario, p1, "=Theme.Colors!Accent1");
                    }
                    var v2 = JsonHelper.GetPropertyValue(scenario, p2);
                    if (v2 == null)
                    {
                        JsonHelper.AssocPath(scenario, p2, "transparent");
                    }
                    var v3 = JsonHelper.GetPropertyValue(scenario, p3);
                    if (v3 == null)
                    {
                        JsonHelper.AssocPath(scenario, p3, "transparent");
                    }
                    // Corner and row header defaults are added only for kpiMatrix and pivotTable,
                    // not for dataTable.
                    if(comp == "kpiMatrix" || comp == "pivotTable")
                    {
                        var p1_0 = path + ".corner.backColor";
                        var p2_0 = path + ".rowHeader.backColor";
                        var v1_0 = JsonHelper.GetPropertyValue(scenario, p1_0);
                        if (v1_0 == null)
                        {
                            JsonHelper.AssocPath(scenario, p1_0, "=Theme.Colors!Accent1");
                        }
                        var v2_0 = JsonHelper.GetPropertyValue(scenario, p2_0);
                        if (v2_0 == null)
                        {
                            JsonHelper.AssocPath(scenario, p2_0, "transparent");
                        }
                        if (comp == "pivotTable")
                        {
                            var p1_1 = path + ".subTotals.backColor";
                            var p2_1 = path + ".subTotals.foreColor";
                            var p3_1 = path + ".grandTotals.backColor";
                            var v1_1 = JsonHelper.GetPropertyValue(scenario, p1_1);
                            if (v1_1 == null)
                            {
                                JsonHelper.AssocPath(scenario, p1_1, "=Theme.Colors(0,4,0.8)");
                            }
                            // The check reads subTotals.foreColor, but the default is written to
                            // subTotals.textStyle.color instead.
                            var v2_1 = JsonHelper.GetPropertyValue(scenario, p2_1);
                            if (v2_1 == null)
                            {
                                JsonHelper.AssocPath(scenario, path + ".subTotals.textStyle.color", "=Theme.Colors!Dark1");
                            }
                            var v3_1 = JsonHelper.GetPropertyValue(scenario, p3_1);
                            if (v3_1 == null)
                            {
                                JsonHelper.AssocPath(scenario, p3_1, "=Theme.Colors!Accent1");
                            }
                        }
                    }
                }
            }));
        }
    }
}
