/*
 * Two migration steps for dashboard documents, each passing a callback to
 * MigratorHelpers.IterateScenarios that reads scenario properties by dotted path through
 * JsonHelper. The pivot chart step uses the chart type to choose which data roles under
 * content.dataBinding.pivotSetting are handed to fixDataRole. The picture step adds a default
 * content.dataBinding to picture scenarios that lack one. The two steps act on different scenario
 * types and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {
        public void MigratePivotChartDataRoles(dynamic doc)
        {
            // Chart types whose conditionalFormatValues role is passed to fixDataRole; unlike the
            // tooltip list below, it leaves out scatter.
            var cfList = new string[] {
"column", "rangeColumn", "stackedColumn", "percentStackedColumn",
"bar", "rangeBar", "stackedBar", "percentStackedBar",
"area", "rangeArea", "stackedArea", "percentStackedArea",
"line","pie","donut","rose","radialStackedBar","sunburst",
"barInPolar","stackedBarInPolar","radar","filledRadar","bubble",
"treeMap","combined","funnel","pivotTable","dataTable","map","floorPlan"
            };
            // Chart types whose tooltip role is fixed: the same entries as the list above plus
            // scatter.
            var tooltipList = new string[] {
"column", "rangeColumn", "stackedColumn", "percentStackedColumn",
"bar", "rangeBar", "stackedBar", "percentStackedBar",
"area", "rangeArea", "stackedArea", "percentStackedArea",
"line","pie","donut","rose","radialStackedBar","sunburst",
"barInPolar","stackedBarInPolar","radar","filledRadar","scatter","bubble",
"treeMap","combined","funnel","pivotTable","dataTable","map","floorPlan"
            };
            // KPI, gauge and indicator charts get both trellis roles passed to fixDataRole.
            var trellisList = new string[] {
"KPI","gauge","indicator"
};
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                string scenarioType = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
                if (scenarioType == "pivotChart")
                {
                    string chartType = JsonHelper.GetPropertyValue(scenario, "content.chartType");
                    var encoding = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.pivotSetting");
                    // The three checks are independent, so a type such as column goes through both
                    // the conditional-format and tooltip calls, while a chart type in no list is
                    // left untouched.
                    if (((IEnumerable<string>)cfList).Contains(chartType))
                    {
                        fixDataRole(encoding, "conditionalFormatValues");
                    }
                    if (((IEnumerable<string>)tooltipList).Contains(chartType))
                    {
                        fixDataRole(encoding, "tooltip");
                    }
                    if (((IEnumerable<string>)trellisList).Contains(chartType))
                    {
                        fixDataRole(encoding, "trellisRows");
                        fixDataRole(encoding, "trellisColumns");
                    }
                }
            }));
        }

		public void MigratePictureDataBinding(dynamic doc)
		{
			MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
			{
				string scenarioType = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
				var encoding = JsonHelper.GetPropertyValue(scenario, "content.dataBinding");
				// Only picture scenarios with no dataBinding are changed; an existing binding is
				// kept, so running this step again changes nothing.
				if (scenarioType == "picture" && (encoding == null))
				{
					// The default binding has no dataset and an imageSource role with empty
					// options and values, plus empty sort, rank and filter containers.
					var dataBinding = new JObject
					{
						{ "datasetId", null },
						{ "pivotSetting", new JObject
						{
							{ "imageSource", new JObject
							{
								{ "options", new JObject() }
								,{ "values", new JArray() }
							}}
						}},
						{ "sortInfo", new JObject() },
						{ "ranks", new JArray() },
						{ "filters", new JArray() }
					};
					// Written at the same dotted path that was read above.
					JsonHelper.AssocPath(scenario, "content.dataBinding", dataBinding);
				}
			}));
		}
    }
}
