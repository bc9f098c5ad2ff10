/*
 * Migrates kpiMatrix pivot-chart scenarios in a dashboard document. For each such scenario, every
 * schema change is passed to one helper along with the full groups list, then each group is passed
 * to a template helper. Schema changes are handled before group templates.
 */
using System;
using  GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {
        public void UpdateKpiMatrixSparkline(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((dynamic scenario) =>
            {
                if (GetScenarioType(scenario) == "pivotChart" && GetChartType(scenario) == "kpiMatrix")
                {
                    // Either path may be missing. The null-conditional Count checks below then
                    // skip that step instead of throwing.
                    var groups = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.pivotSetting.collection.groups");
                    var schemaChanges = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.schemaChanges");
                    if (schemaChanges?.Count > 0)
                    {
                        // Schema changes are processed only when groups exist, because the helper
                        // receives the whole groups list.
                        if (groups?.Count > 0)
                        {
                            for (int i = 0, n = schemaChanges.Count; i < n; i++)
                            {
                                var change = schemaChanges[i];
                                UpdateKpiMatrixSparklineSchemaChangeItemItem(change, groups);
                            }
                        }
                    }
                    // This runs independently of schemaChanges, so groups still get their template
                    // update when there are no schema changes.
                    if (groups?.Count > 0)
                    {
                        for (int i = 0,n=groups.Count; i < n; i++)
                        {
                            UpdateKpiMatrixSparklineTemplateItem(groups[i]);
                        }
                    }
                }
            }));
        }
    }
}
