/*
 * For every scenario, KPI, gauge and indicator charts get options.properties.valueAxisDisplayUnit
 * copied into dataLabelDisplayUnit, and the source key is then deleted except on gauges.
 */
using System;

using GrapeCity.Enterprise.Dashboards.Plugin;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_CN_To_V4_0 : DocumentMigratorBase
    {
        /// <summary>
        /// 到 V4.0 时，对比图表显示单位显示位数问题，
        /// 需要从 一个值皆为 none 的字段，移到另一个对象里，
        /// 并将这个字段命名变更为统一命名的 valueAxisDisplayUnit 属性上。
        /// 
        /// 解决此问题的理念：对比图的显示单位，实际应该是指 counter scenario 的显示单位
        /// </summary>
        public void MigrateCompareChartDisplayUnit(dynamic doc)
        {
            //找到图表仪表组件
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(GetEChartsFromCounters));
            // Local function used as the per-scenario callback; it edits each scenario object in
            // place.
            void GetEChartsFromCounters(dynamic scenario)
            {
                var scenarioChartType = GetChartType(scenario);
                // The comparison is exact and case-sensitive, so any other chart type is left
                // untouched.
                if (scenarioChartType == "KPI" || scenarioChartType == "gauge" || scenarioChartType == "indicator")//本质上还是一个图表，支持通用仪表，新版兼容图表区分了KIP卡
                {
                    var counterWidgetValueAxisDisplayUnit = JsonHelper.GetPropertyValue(scenario, "options.properties.valueAxisDisplayUnit");
                    // A missing or null unit leaves the scenario unchanged: nothing is written and
                    // nothing is removed.
                    if (counterWidgetValueAxisDisplayUnit != null)
                    {
                        JsonHelper.AssocPath(scenario, "options.properties.dataLabelDisplayUnit", counterWidgetValueAxisDisplayUnit);
                        // The key is removed only after the copy, so the value survives under its
                        // new name.
                        if(scenarioChartType != "gauge")
                        {
                            JsonHelper.Dissoc(scenario, "options.properties.valueAxisDisplayUnit");    //仪表保留原字段，怕之后出问题没法复原
                        }
                    }
                }
            }
        }
    }
}
