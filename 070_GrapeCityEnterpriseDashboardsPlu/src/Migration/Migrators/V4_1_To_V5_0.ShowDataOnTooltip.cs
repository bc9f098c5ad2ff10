/*
 * Rewrites each scenario in a dashboard document so that pivot-chart scenarios drawn as
 * pivotTable, dataTable or kpiMatrix with showDataOnTooltip set to true use a clickAction of
 * showTooltip instead.
 */
using System;
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {
        public void MigrateShowDataOnTooltip(dynamic doc)
        {
            // The lambda is cast to Action<dynamic> because C# cannot pass an untyped lambda to a
            // dynamically dispatched call.
            MigratorHelpers.IterateScenarios(doc, (Action<dynamic>)((dynamic scenario) =>
            {
                var scenarioType = (string)JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
                if (scenarioType == "pivotChart")
                {
                    var chartType = (string)JsonHelper.GetPropertyValue(scenario, "content.chartType");
                    if (chartType == "pivotTable" || chartType == "dataTable" || chartType == "kpiMatrix")
                    {
                        JObject properties = JsonHelper.GetPropertyValue(scenario, "options.properties");
                        // The flag is nullable so a missing flag reads as null; both null and
                        // false skip the rewrite.
                        bool? showDataOnTooltip = JsonHelper.GetPropertyValue(properties, "showDataOnTooltip");
                        if (showDataOnTooltip == true)
                        {
                            // A false flag is left in place, since only true values are converted.
                            JsonHelper.AssocPath(properties, "clickAction", "showTooltip");
                            JsonHelper.Dissoc(properties, "showDataOnTooltip");
                        }
                    }
                }
            }));
        }
    }
}
