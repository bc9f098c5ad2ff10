/*
 * Rewrites a sparkline template item in place according to its name and options type, and reads
 * the scenario type and chart type strings from a scenario's content.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {
        private void UpdateKpiMatrixSparklineTemplateItem(dynamic templateItem)
        {            
            // A missing item or name gives null, which matches no case, so the item is left
            // unchanged.
            switch (templateItem?.name?.Value)
            {
                case "value":
                    switch (templateItem?.options?.type?.Value)
                    {
                        case "hbar":
                            // The item is renamed and its parameters object is replaced entirely,
                            // so any earlier parameters are dropped.
                            templateItem.name = "hBar";
                            templateItem.options.parameters = new JObject
                            {
                                ["barSize"] = 70
                            };
                            break;

                        case "pareto":
                            templateItem.name = "pareto";
                            templateItem.options.parameters = new JObject
                            {
                                ["barSize"] = 80,
                                ["target"] = 80
                            };
                            break;
                    }
                    (templateItem.options as JObject)?.Property("type")?.Remove();
                    break;

                case "bullet":
                    // Overwrites barSize on the existing parameters object.
                    templateItem.options.parameters.barSize = 60;
                    break;
            }
        }

        private string GetScenarioType(JObject scenario)
        {
            // An empty string is passed as the fallback for the content.scenarioType lookup.
            return (string)scenario.PathValueOr(string.Empty, "content.scenarioType");
        }

        private string GetChartType(JObject scenario)
        {
            return (string)scenario.PathValueOr(string.Empty, "content.chartType");
        }
    }
}
