/*
 * Upgrades pivot-table scenarios in a dashboard document, leaving other chart types untouched. For
 * each sort entry of type 5, and for each fixed-column width entry, it sets a measure valueType of
 * 2 when the measure has a calculation and 1 otherwise. Width entries then get their measure name
 * and method moved to columnName and aggregationMethod.
 */
using Newtonsoft.Json.Linq;
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_0_To_V4_1 : DocumentMigratorBase
    {
        public void MigratePivotTableCellInfo(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario => {
                var chartType = MigratorHelpers.GetChartType(scenario);
                if (chartType == "pivotTable")
                {
                    var uiSortInfo = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.uiSortInfo");
                    if (uiSortInfo != null)
                    {
                        // uiSortInfo is walked as key/value pairs, so each sort rule is read
                        // through sortInfo.Value.
                        foreach (var sortInfo in uiSortInfo)
                        {
                            if (sortInfo.Value["type"] == 5)
                            {
                                // For example, a measure with sortBy.measure.calculation set gets
                                // valueType 2, and one without it gets 1.
                                int calcType = JsonHelper.GetPropertyValue(sortInfo.Value, "sortBy.measure.calculation") != null ? 2 : 1;
                                JsonHelper.AssocPath(sortInfo.Value, "sortBy.measure.valueType", calcType);
                            }
                        }
                    }

                    var fixedColumnsWidthInfo = JsonHelper.GetPropertyValue(scenario, "content.fixedColumnsWidthInfo");
                    if (fixedColumnsWidthInfo != null)
                    {
                        for (int i = 0; i < fixedColumnsWidthInfo.Count; i++)
                        {
                            var p = fixedColumnsWidthInfo[i];
                            var details = JsonHelper.GetPropertyValue(p, "details.path");
                            var measure = JsonHelper.GetPropertyValue(p, "details.measure");
                            // The path is cleared only when it holds exactly one element and the
                            // measure's name and method are both empty strings. A null path makes
                            // this false, so the entry goes to the valueType branch instead.
                            var clearPath = details?.Count == 1 && measure.name == "" && measure.method == "";
                            if (clearPath)
                            {
                                JsonHelper.AssocPath(p, "details.path", new JArray());
                            }
                            else
                            {
                                int calcType = JsonHelper.GetPropertyValue(p, "details.measure.calculation") != null ? 2 : 1;
                                JsonHelper.AssocPath(p, "details.measure.valueType", calcType);
                            }
                            // These moves run on every entry, including those whose path was just
                            // cleared.
                            JsonHelper.MoveValue(fixedColumnsWidthInfo[i], "details.measure.name", "details.measure.columnName");
                            JsonHelper.MoveValue(fixedColumnsWidthInfo[i], "details.measure.method", "details.measure.aggregationMethod");
                        }
                    }
                }
            }));
        }
    }
}
