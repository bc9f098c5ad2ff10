/*
 * Migrates a dynamic date-range object for a dataset column, but only when the column is Number or
 * DateTime: an open bound is filled with the extreme date, and each supplied bound goes through
 * MigrateDateRangeMin or MigrateDateRangeMax.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Dashboards.Core;
using Newtonsoft.Json.Linq;
using System;
using Newtonsoft.Json;
using Serilog;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {
        private void MigrateDateRange(string datasetId, string columnName, dynamic dateRange)
        {
            // Both ids are needed to look up the column type, so without them the range is left
            // untouched.
            if (string.IsNullOrEmpty(datasetId) || string.IsNullOrEmpty(columnName))
            {
                return;
            }
            if (dateRange == null)
            {
                return;
            }

            var type = GetDatasetColumnType(datasetId, columnName);

            // 如果是NumberColumn或者DatetimeColumn
            if (type != COTEntryColumnType.Number && type != COTEntryColumnType.DateTime)
            {
                return;
            }
            // A range with neither bound stays unchanged and unbounded.
            if (dateRange.min == null && dateRange.max == null)
            {
                return;
            }
            if (dateRange.min == null && dateRange.max != null)
            {
                // An open lower bound becomes the earliest date and is included, so only max needs
                // conversion.
                dateRange.min = DateTime.MinValue.ToString(DATE_STRING_FORMAT);
                dateRange.minIncluded = true;

                MigrateDateRangeMax(type, dateRange);
                return;
            }
            // An open upper bound becomes the latest date and is excluded. Only min then goes
            // through conversion.
            if (dateRange.min != null && dateRange.max == null)
            {
                dateRange.max = DateTime.MaxValue.ToString(DATE_STRING_FORMAT);
                dateRange.maxIncluded = false;

                MigrateDateRangeMin(type, dateRange);
                return;
            }

            // Both bounds were supplied, so each is converted.
            MigrateDateRangeMin(type, dateRange);
            MigrateDateRangeMax(type, dateRange);
        }
    }
}
