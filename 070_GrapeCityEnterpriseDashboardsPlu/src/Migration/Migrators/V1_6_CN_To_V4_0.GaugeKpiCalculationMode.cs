/*
 * Sets calculationMode to "Delta" under options.properties for each KPI or gauge scenario that
 * MigratorHelpers.IterateScenarios hands to the callback.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using System;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators;

public partial class V1_6_CN_To_V4_0 : DocumentMigratorBase
{
    public void MigrateGaugeKPICalculationMode(dynamic doc)
    {
        MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
        {
            dynamic chartType = GetChartType(scenario);
            // The comparison is case-sensitive, so only the exact spellings "KPI" and "gauge" are
            // migrated.
            if (chartType == "KPI" || chartType == "gauge")
            {
                var options = JsonHelper.GetPropertyValue(scenario, "options.properties");
                // Scenarios without options.properties are left unchanged.
                if (options != null)
                {
                    JsonHelper.AssocPath(scenario, "options.properties.calculationMode", "Delta");
                }
            }
        }));
    }
}
