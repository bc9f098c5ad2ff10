/*
 * Visits each scenario of a dashboard document and, for KPI matrix scenarios only, removes schema
 * changes, several pivot collection properties, and each group's variant and row roles.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_CN_To_V4_0 : DocumentMigratorBase
    {
        /// <summary>
        /// CDB-9329 迁移旧版透视表数据设置
        /// </summary>
        /// <param name="doc">dashboard 文档对象</param>
        public void MigrateKPIMatrixPivotSetting(dynamic doc)
        {
            // The cast to object is needed because a lambda cannot be passed as an argument in a
            // call that has a dynamic argument.
            MigratorHelpers.IterateScenarios((object)doc,
                (dynamic scenario) =>
                {
                    var type = GetChartType(scenario);
                    if (type == "kpiMatrix")
                    {
                        JsonHelper.Dissoc(scenario, "content.dataBinding.schemaChanges");
                        JsonHelper.Dissoc(scenario, "content.dataBinding.pivotSetting.collection.variant");
                        JsonHelper.Dissoc(scenario, "content.dataBinding.pivotSetting.collection.options.editable");
                        var groups = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.pivotSetting.collection.groups");
                        // The null check in the loop condition skips the loop when groups is
                        // absent.
                        for (int i = 0; groups != null && i < groups.Count; i++)
                        {
                            var g = groups[i];
                            JsonHelper.Dissoc(g, "variant");
                            JsonHelper.Dissoc(g, "roles.rows");
                        }
                    }
                });
        }
    }
}
