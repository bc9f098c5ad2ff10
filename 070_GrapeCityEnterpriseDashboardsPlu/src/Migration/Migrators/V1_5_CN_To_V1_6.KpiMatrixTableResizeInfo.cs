/*
 * Gives each scenario of a dashboard document a new fixedColumnsWidthInfo array. For kpiMatrix
 * scenarios, the pivot setting under content.dataBinding.pivotSetting and that array go to two
 * resize-info helpers in turn. pivotTable and dataTable scenarios only get the empty array.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using static GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators.MigratorHelpers;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// 主要迁移以下两项：
    /// 1. kpiMatrix/dataTable 列宽调整信息中的链接列固定列宽列不再使用，实际固定列宽列会都保存在resizeInfo里
    /// 2. kpiMatrix/pivotTable 和 kpiMatrix/dataTable 的列宽调整信息的每个column都新增了index，这个index几乎为column的顺序，故如果缺失成列的情况都特殊处理
    /// </summary>
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {
        public void MoveKpiMartixTableResizeInfoOut(dynamic doc)
        {
            var scenarios = doc.scenarios;

            IterateScenarios(doc, (Action<dynamic>)((scenario) =>
            {
                if (scenario.content.chartType == "kpiMatrix")
                {
                    scenario.content.fixedColumnsWidthInfo = new JArray();
                    var content = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.pivotSetting");
                    // Both helpers receive the same array instance created above, so the order of
                    // these two calls decides the order of anything they add to it.
                    MoveCollectionResizeInfoOut(content, scenario.content.fixedColumnsWidthInfo);
                    MoveRowsResizeInfoOut(content, scenario.content.fixedColumnsWidthInfo);
                }

                {
                    // A kpiMatrix scenario also reaches this block but fails the check and
                    // returns, so the array the helpers worked on is kept.
                    var isMark = scenario.content.chartType == "pivotTable" || scenario.content.chartType == "dataTable";
                    if (!isMark)
                        return;

                    scenario.content.fixedColumnsWidthInfo = new JArray();
                }
            }));
        }
    }
   
}
