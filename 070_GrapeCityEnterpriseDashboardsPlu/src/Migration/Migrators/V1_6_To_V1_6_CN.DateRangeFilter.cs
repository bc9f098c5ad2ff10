/*
 * Finds every date-range filter and date-range slicer in a dynamic dashboard document and passes
 * each to the date-range migration methods of this class. Filters are searched in three places:
 * the document-level content.filters list, the binding filters of pivotChart scenarios, and the
 * expression configs inside richEditor delta ops. Scenarios are reached through
 * MigratorHelpers.IterateScenarios, which calls the lambda below once per scenario.
 */
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {
        public void MigrateDateRangeFilter(dynamic doc)
        {
            // The loop runs only when the document-level filter list has at least one entry.
            if (JsonHelper.GetPropertyValue(doc, "content.filters")?.Count > 0)
            {
                // The count is read once, before the loop starts.
                for (int i = 0, count = doc.content.filters.Count; i < count; i++)
                {
                    dynamic filter = doc.content.filters[i];
                    if (filter.rule == "date_range")
                    {
                        // Each document-level filter supplies its own datasetId.
                        MigrateFilterDateRange(filter.datasetId, filter);
                    }
                }
            }
            // The lambda is cast to Action<dynamic> because doc is dynamic, and C# cannot pass a
            // bare lambda to a dynamically dispatched call.
            MigratorHelpers.IterateScenarios(doc, (Action<dynamic>)(scenario =>
            {
                dynamic scenarioType = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
                if (scenarioType == "dateRangeSlicer")
                {
                    dynamic datasetId = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.datasetId");
                    dynamic columnNames = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.columnNames");
                    // Only the first bound column is used; with no columns, columnName stays null
                    // and null is passed on.
                    dynamic columnName = columnNames != null && columnNames.Count > 0 ? columnNames[0] : null;
                    dynamic range = JsonHelper.GetPropertyValue(scenario, "content.range");
                    dynamic properties = JsonHelper.GetPropertyValue(scenario, "options.properties");
                    // The range is migrated even when it is null; that case is left to
                    // MigrateDateRange.
                    MigrateDateRange((string)datasetId, (string)columnName, range);
                    // Slicer properties are migrated only when the range has a min or max. If the
                    // range is null, the properties are not migrated.
                    if (range != null && (range.min != null || range.max != null))
                    {
                        MigrateDateRangeProperties((string)datasetId, (string)columnName, properties);
                    }
                }
                else if (scenarioType == "pivotChart")
                {
                    dynamic datasetId = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.datasetId");
                    dynamic filters = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.filters");
                    if (filters != null && filters.Count > 0)
                    {
                        for (int j = 0; j < filters.Count; j++)
                        {
                            dynamic filter = filters[j];
                            if (filter.rule == "date_range")
                            {
                                // Every filter in a pivotChart shares the datasetId of the
                                // scenario's data binding.
                                MigrateFilterDateRange(datasetId, filter);
                            }
                        }
                    }
                }
                else if (scenarioType == "richEditor")
                {
                    dynamic ops = JsonHelper.GetPropertyValue(scenario, "content.editorContent.delta.ops");
                    if (ops != null && ops.Count > 0)
                    {
                        for (int j = 0; j < ops.Count; j++)
                        {
                            dynamic op = ops[j];
                            // Each op is read through its own path, so ops without an expression
                            // give null here and their empty filter list is skipped.
                            dynamic datasetId = JsonHelper.GetPropertyValue(op, "insert.expression.config.datasetId");
                            dynamic filters = JsonHelper.GetPropertyValue(op, "insert.expression.config.filters");
                            if (filters != null && filters.Count > 0)
                            {
                                for (int k = 0; k < filters.Count; k++)
                                {
                                    dynamic filter = filters[k];
                                    if (filter.rule == "date_range")
                                    {
                                        // Each op's filters use the datasetId from that same op's
                                        // config.
                                        MigrateFilterDateRange(datasetId, filter);
                                    }
                                }
                            }
                        }
                    }
                }
            }));
        }

    }
}
