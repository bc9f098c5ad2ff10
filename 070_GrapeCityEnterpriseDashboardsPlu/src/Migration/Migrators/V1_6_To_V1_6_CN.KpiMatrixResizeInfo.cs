/*
 * Finds every scenario whose chart type is "kpiMatrix" and cleans up each entry in its
 * content.fixedColumnsWidthInfo list. It removes details.path, and it also removes details.columns
 * when that list is empty and a path had been present. Entries without a path keep their details
 * unchanged.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using System;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {
        public void RemoveExtraResizeInfoInKPIMatrix(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) =>
            {
                var chartType = GetChartType(scenario);
                if (chartType == "kpiMatrix")
                {
                    dynamic fixedColumnsWidthInfoList = JsonHelper
                        .GetPropertyValue(scenario, "content.fixedColumnsWidthInfo");
                    // A missing or empty width-info list leaves nothing to clean up, so the
                    // scenario is skipped.
                    if (fixedColumnsWidthInfoList != null && fixedColumnsWidthInfoList.Count > 0) // if there's KpiMatrix that has fixedColumnsWidthInfo
                    {
                        foreach (var fixedColumnsWidthInfo in fixedColumnsWidthInfoList)
                        {
                            // Both values are read before anything is removed, so the columns
                            // check below still knows whether this entry had a path.
                            dynamic path = JsonHelper.GetPropertyValue(fixedColumnsWidthInfo, "details.path");
                            dynamic columns = JsonHelper.GetPropertyValue(fixedColumnsWidthInfo, "details.columns");
                            if (path != null)
                            {
                                JsonHelper.Dissoc(fixedColumnsWidthInfo, "details.path");
                            }

                            // remove the empty columns list when a path was present
                            if (columns != null && columns.Count == 0)
                            {
                                // For example, columns [] with no path is kept, while columns []
                                // alongside a path is dropped.
                                if (path != null)
                                {
                                    JsonHelper.Dissoc(fixedColumnsWidthInfo, "details.columns");
                                }
                            }
                        }
                    }
                }
            }));
        }
    }
}
