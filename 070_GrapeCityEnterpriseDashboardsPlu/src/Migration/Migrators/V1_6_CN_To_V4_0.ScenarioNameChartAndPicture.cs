/*
 * Rewrites each scenario of a dashboard document, visited through
 * MigratorHelpers.IterateScenarios, into the newer layout by editing it in place. One pass names
 * every scenario after its chart or scenario type, numbered in visit order. Another moves four
 * appearance settings under options.properties. A third moves the picture image setting and folds
 * the listed slicer kinds into one generic slicer type.
 */
using Microsoft.AspNetCore.Http;
using System.Linq;
using System;
using GrapeCity.Enterprise.Dashboards.Core;
using System.Collections.Generic;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// Taking care of the migration tasks on Dashboards file that meets V1.6 CN
    /// </summary>
    public partial class V1_6_CN_To_V4_0 : DocumentMigratorBase
    {
        /// <summary>
        /// Add a Name property to every scenario.
        /// </summary>
        /// <param name="doc">The Dashboards file.</param>
        public void AddNameToScenario(dynamic doc)
        {
            // Counts are kept per type across the whole document, so numbering for a type
            // continues from one scenario to the next in visit order.
            Dictionary<string, int> countsOfChart = new Dictionary<string, int>();

            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                string chartType = (string)MigratorHelpers.GetChartType(scenario);
                // An empty chart type falls back to the scenario type, so scenarios without a
                // chart type are still named after their kind.
                if (chartType == string.Empty)
                {
                    chartType = MigratorHelpers.GetScenarioType(scenario);
                }

                if (!countsOfChart.ContainsKey(chartType))
                {
                    countsOfChart.Add(chartType, 0);
                }
                countsOfChart[chartType]++;
                // This is the zero-based position within the type: three bar scenarios become bar,
                // bar-1 and bar-2, because index 0 adds no suffix.
                int index = countsOfChart[chartType] - 1;

                JsonHelper.AssocPath(scenario, "name", chartType + (index > 0 ? "-" + index : string.Empty));
            }));
        }

        /// <summary>
        /// Migrate the part of chart properties, eg. `options`.
        /// </summary>
        /// <param name="doc"></param>
        public void MigrateChartProperty(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                string[] srcQueryPattern =
                {
                    "options.appearance.autoGradient",
                    "options.appearance.paletteId",
                    "options.appearance.graphOpacity",
                    "options.appearance.cornerRadius",
                };

                string[] dstQueryPattern =
                {
                    "options.properties.autoGradient",
                    "options.properties.paletteId",
                    "options.properties.graphOpacity",
                    "options.properties.cornerRadius",
                };

                // The two arrays are paired by index, and each source path is moved to the
                // destination path at the same position.
                for (int i = 0; i < srcQueryPattern.Length; i++)
                {
                    JsonHelper.MoveValue(scenario as JObject, srcQueryPattern[i], dstQueryPattern[i]);
                }
            }));
        }

        /// <summary>
        /// Migrate the part of the picture chart.
        /// </summary>
        /// <param name="doc"></param>
        public void MigratePictureChart(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                dynamic chartType = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
                if (chartType == "picture")
                {
                    JsonHelper.MoveValue(scenario as JObject, "options.appearance.imageSetting", "options.properties.imageSetting");
                }

                string[] slicerChartType = new[] { "labelSlicer", "treeSlicer", "comboBoxSlicer", "dataRangeSlicer", "dateRangeSlicer", "relativeDateSlicer" };
                // The specific slicer kind is kept in content.slicerType, and then scenarioType is
                // set to the generic slicer.
                if (slicerChartType.Any(v => v == (string)chartType))
                {
                    JsonHelper.AssocPath(scenario, "content.slicerType", chartType);
                    JsonHelper.AssocPath(scenario, "content.scenarioType", "slicer");
                }
            }));
        }
    }
}
