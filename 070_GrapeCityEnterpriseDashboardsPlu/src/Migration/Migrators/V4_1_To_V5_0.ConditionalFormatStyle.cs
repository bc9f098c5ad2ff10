/*
 * For each scenario whose scenarioType is pivotChart, except pivotTable and dataTable chart types,
 * every conditional format rule gets an extendsStyle object built from its style.color. The rule's
 * color is reused for both a symbol style and a solid 1-wide border style.
 */
using System;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
	public partial class V4_1_To_V5_0 : DocumentMigratorBase
	{
		public void MigrateConditionalFormatStyle(dynamic doc)
		{
			MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) =>
			{
				string subchartType = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
				string chartType = JsonHelper.GetPropertyValue(scenario, "content.chartType");
				// A pivotChart scenario whose chartType is pivotTable or dataTable is skipped.
				if (subchartType == "pivotChart" && chartType != "pivotTable" && chartType !="dataTable")
				{
					var conditionalFormatJson = JsonHelper.GetPropertyValue(scenario, "options.properties.conditionalFormat");
					// When conditionalFormat is missing, the null-conditional gives null, the
					// comparison is false, and the loop is skipped.
					if (conditionalFormatJson?.Count > 0)
					{
						foreach (var item in conditionalFormatJson)
						{
							string color = JsonHelper.GetPropertyValue(item, "style.color");
							dynamic style = new JObject();
							dynamic symbolStyle = new JObject();
							dynamic borderStyle = new JObject();

							symbolStyle.color = color;
							symbolStyle.opacity = 100;
							symbolStyle.symbolSize = 15;
							borderStyle.borderType = "Solid";
							borderStyle.borderColor = color;
							borderStyle.borderWidth = 1;
							style.symbolStyle = symbolStyle;
							style.borderStyle = borderStyle;
							// The symbol gets fixed values: opacity 100 and size 15.
							JsonHelper.AssocPath(item, "extendsStyle", style);
						}
					}
				}
			}));
		}
	}
}
