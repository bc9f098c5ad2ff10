/*
 * Removes fieldIdentifier.valueType from conditional-format rules in a dashboard document when the
 * rule's field is unaggregated, meaning aggregationMethod is null or "none". Each scenario passed
 * to the callback is checked.
 */
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_0_To_V4_1 : DocumentMigratorBase
    {
        public void MigrateConditionalFormatFieldIdentifier(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) =>
            {
                var conditionalFormat =
                    JsonHelper.GetPropertyValue(scenario, "options.properties.conditionalFormat");
                // If the conditionalFormat list is missing or empty, this test is false and the
                // scenario is left unchanged.
                if (conditionalFormat?.Count > 0)
                {
                    for (int i = 0, len = conditionalFormat.Count; i < len; i++)
                    {
                        var cfItem = conditionalFormat[i];
                        var aggregationMethod =
                            JsonHelper.GetPropertyValue(cfItem, "fieldIdentifier.aggregationMethod");
                        // A rule with any other aggregation value keeps its valueType.
                        if (aggregationMethod == null || aggregationMethod == "none")
                        {
                            JsonHelper.Dissoc(cfItem, "fieldIdentifier.valueType");
                        }
                    }
                }
            }));
        }
    }
}
