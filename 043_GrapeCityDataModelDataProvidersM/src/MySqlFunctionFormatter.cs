/*
 * Turns SQL fragments that have already been rendered into MySQL expressions for the shared
 * function set. Each method only wraps its string arguments in a parenthesized MySQL call, so
 * callers must pass valid SQL text. Date constructors build a comma-joined string and parse it
 * with STR_TO_DATE.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

#nullable enable

namespace GrapeCity.DataModel.DataProviders.MySQL
{
    internal sealed class MySqlFunctionFormatter : FunctionFormatter
    {
        public override string FormatGuid(string value) => string.Format("(CAST({0} AS CHAR(36)))", value);

        public override string FormatInt(string value) => string.Format("(CAST({0} AS SIGNED))", value);

        public override string FormatFloat(string value) => string.Format("(CAST({0} AS DECIMAL(28,8)))", value);

        /// <summary>
        /// The arguments go in the order MySQL needs: the datetime first, then units as the count,
        /// then the bare interval keyword. For example, interval 'MONTH', units 3 and datetime d
        /// give (DATE_ADD(d, INTERVAL 3 MONTH)).
        /// </summary>
        public override string FormatDateAdd(string interval, string units, string datetime) => string.Format("(DATE_ADD({0}, INTERVAL {1} {2}))", datetime, units, ConvertToMySqlInterval(interval));

        public override string FormatDateDiff(string interval, string startDate, string endDate) => string.Format("(TIMESTAMPDIFF({0}, {1}, {2}))", ConvertToMySqlInterval(interval), startDate, endDate);

        /// <summary>
        /// Removes the N' prefix and every single quote, so a quoted literal such as N'DAY' becomes
        /// the bare keyword DAY that DATE_ADD and TIMESTAMPDIFF expect.
        /// </summary>
        private static string ConvertToMySqlInterval(string interval) => interval.Replace("N\'", string.Empty).Replace("\'", string.Empty);

        public override string FormatNow() => "(NOW())";

        public override string FormatToday() => "(DATE(NOW()))";

        public override string FormatDay(string date) => string.Format("(DAY({0}))", date);

        public override string FormatMonth(string date) => string.Format("(MONTH({0}))", date);

        public override string FormatYear(string date) => string.Format("(YEAR({0}))", date);

        /// <summary>
        /// WEEKDAY returns 0 for Monday through 6 for Sunday. Adding 1 gives the range 1 to 7, with
        /// Monday as 1.
        /// </summary>
        public override string FormatDayOfWeek(string date) => string.Format("(WEEKDAY({0}) + 1)", date);

        public override string FormatDayOfYear(string date) => string.Format("(DAYOFYEAR({0}))", date);

        public override string FormatQuarter(string date) => string.Format("(QUARTER({0}))", date);

        public override string FormatHour(string date) => string.Format("(HOUR({0}))", date);

        public override string FormatMinute(string date) => string.Format("(MINUTE({0}))", date);

        public override string FormatSecond(string date) => string.Format("(SECOND({0}))", date);

        public override string FormatDateOnly(string date) => string.Format("(DATE({0}))", date);

        /// <summary>
        /// Each part is cast to text and the parts are joined with commas, so y, m and d become
        /// "y,m,d", which is parsed with "%Y,%m,%d". The year is cast to at most four characters.
        /// </summary>
        public override string FormatDate(string year, string month, string day) => string.Format("(STR_TO_DATE(CONCAT_WS(\'{0}\', CAST({1} AS CHAR(4)), CAST({2} AS CHAR), CAST({3} AS CHAR)), \'{4}\'))", ",", year, month, day, "%Y,%m,%d");

        /// <summary>
        /// This works the same way with hour and minute added; %H reads a 24-hour hour and %i reads
        /// minutes, so seconds come out as zero.
        /// </summary>
        public override string FormatDateTime(string year, string month, string day, string hour, string minute) => string.Format("(STR_TO_DATE(CONCAT_WS(\'{0}\', CAST({1} AS CHAR(4)), CAST({2} AS CHAR), CAST({3} AS CHAR), CAST({4} AS CHAR), CAST({5} AS CHAR)), \'{6}\'))", ",", year, month, day, hour, minute, "%Y,%m,%d,%H,%i");

        public override string FormatConcat(string value1, string value2) => string.Format("(CONCAT({0}, {1}))", value1, value2);

        public override string FormatSubstring(string source, string start, string length) => string.Format("(SUBSTR({0}, {1}, {2}))", source, start, length);

        /// <summary>
        /// INSTR takes the searched value first, so the arguments are swapped here. An empty
        /// substring gives 0 instead of a match position. Otherwise the result is 1-based, or 0
        /// when the substring is not found.
        /// </summary>
        public override string FormatFind(string value, string substring) => string.Format("(CASE WHEN (LENGTH({0}) = 0) THEN 0 ELSE INSTR({1}, {0}) END)", substring, value);

        /// <summary>
        /// The _SAMP functions compute sample statistics and the _POP functions compute population
        /// statistics.
        /// </summary>
        public override string FormatStDev(string aggregate) => string.Format("(STDDEV_SAMP({0}))", aggregate);

        public override string FormatStDevP(string aggregate) => string.Format("(STDDEV_POP({0}))", aggregate);

        public override string FormatVar(string aggregate) => string.Format("(VAR_SAMP({0}))", aggregate);

        public override string FormatVarP(string aggregate) => string.Format("(VAR_POP({0}))", aggregate);
    }
}
