/*
 * Hands each date_range filter to MigrateDateRange with its dataset id, first column name and
 * range, and leaves filters with other rules untouched.
 */
using Serilog;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {
        private void MigrateFilterDateRange(dynamic datasetId, dynamic filter)
        {
            if (filter.rule == "date_range")
            {
                var columnNames = filter.columnNames;
                // Missing or empty columnNames gives a null column name, which is still passed on.
                var columnName = columnNames != null && columnNames.Count > 0 ? columnNames[0] : null;
                var range = filter.range;
                MigrateDateRange((string)datasetId, (string)columnName, range);
            }
        }
    }
}
