/*
 * Rewrites the bounds of a date-range filter. A non-null min is marked as included. A literal max
 * is marked as excluded and moved forward by one unit, so the same dates still match: one day for
 * Date columns and one second for any other column type. Parameter-expression maxima keep their
 * text and are marked as included. Shifted values are written with DATE_STRING_FORMAT.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.IO;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {
        #region 在 Dashboards V1.6 中，dateRange 目前只支持“大于等于”与“小于”两种筛选方式
        // V1.6 => V1.6_CN 日期区间“年”选择器兼容
        // COT 数据查询支持该区间，但简单维度集及其筛选器、基于数据库的维度集及其筛选区间目前不支持选择“年”
        private string AddOneDay(string dateStr)
        {
            DateTime preDateParser;
            // A string that does not parse as a date is returned unchanged by the else branch.
            if (DateTime.TryParse(dateStr, out preDateParser))
            {
                try
                {
                    // For example, a max of 2020-01-31 becomes 2020-02-01, formatted with
                    // DATE_STRING_FORMAT.
                    var nextDate = preDateParser.AddDays(1);
                    return nextDate.ToString(DATE_STRING_FORMAT);
                }
                catch
                {
                    // AddDays throws when the result would pass DateTime.MaxValue, so the bound is
                    // clamped to MaxValue instead.
                    return DateTime.MaxValue.ToString(DATE_STRING_FORMAT);
                }
            }
            else return dateStr;
        }

        private string AddOneSecond(string dateStr)
        {
            DateTime preDateParser;
            if (DateTime.TryParse(dateStr, out preDateParser))
            {
                try
                {
                    // The shift can cross a day boundary: 23:59:59 becomes 00:00:00 on the next
                    // day.
                    var nextDate = preDateParser.AddSeconds(1);
                    return nextDate.ToString(DATE_STRING_FORMAT);
                }
                catch
                {
                    return DateTime.MaxValue.ToString(DATE_STRING_FORMAT);
                }
            }
            else return dateStr;
        }

        private void MigrateDateRangeMax(COTEntryColumnType columnType, dynamic dateRange)
        {
            if (dateRange.max == null) return;
            else
            {
                string dateStr = dateRange.max;
                // A parameter expression cannot be shifted by date arithmetic, so its text is kept
                // and the bound is marked as included.
                if (IsParameterExpression(dateStr))
                {
                    dateRange.maxIncluded = true;
                }
                else
                {
                    dateRange.maxIncluded = false;
                    // 增加一个时间点
                    if (columnType == COTEntryColumnType.Date)
                    {
                        dateRange.max = AddOneDay(dateStr);
                    }
                    else
                    {
                        dateRange.max = AddOneSecond(dateStr);
                    }
                }
            }
        }

        private void MigrateDateRangeMin(COTEntryColumnType columnType, dynamic dateRange)
        {
            // When min is null, minIncluded is left unset.
            if (dateRange.min == null) return;
            else
            {
                dateRange.minIncluded = true;
            }
        }
        #endregion


    }
}
