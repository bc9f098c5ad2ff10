/*
 * Turns SQL fragments that are already rendered into MySQL-dialect expressions for AnalyticDB.
 * Each override splices its argument text into a fixed template, and most wrap the result in
 * parentheses so it can be nested inside a larger expression. Nothing is escaped or validated
 * here, so callers must pass complete SQL fragments. The two date-arithmetic templates share one
 * helper that strips quoting from the interval keyword. Functions not overridden keep
 * FunctionFormatter's syntax.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;


namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.ALIAnalyticDBMySql
{
    internal sealed class ALIAnalyticDBMySqlFunctionFormatter : FunctionFormatter
    {
        public override string FormatGuid(string value)
        {
            return string.Format("(CAST({0} AS CHAR(36)))", value);
        }

        public override string FormatBinary(string item)
        {
            return string.Format("(CAST({0} AS VARBINARY))", item);
        }

        public override string FormatInt(string value)
        {
            return string.Format("(CAST({0} AS BIGINT))", value);
        }

        public override string FormatFloat(string value)
        {
            return string.Format("(CAST({0} AS FLOAT))", value);
        }

        /// <summary>
        /// ADDDATE takes the datetime first, then the count and the bare unit keyword; e.g.
        /// interval N'DAY', units 3 and datetime d give (ADDDATE(d, INTERVAL 3 DAY)).
        /// </summary>
        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            return string.Format("(ADDDATE({0}, INTERVAL {1} {2}))", datetime, units, ConvertToMySqlInterval(interval));
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            // TIMESTAMPDIFF counts whole units from startDate to endDate, so the result is
            // positive when endDate is the later value.
            return string.Format("(TIMESTAMPDIFF({0}, {1}, {2}))", ConvertToMySqlInterval(interval), startDate, endDate);
        }

        /// <summary>
        /// The N' prefix is removed before the single quotes, so N'DAY' becomes DAY; with the two
        /// Replace calls swapped, it would become NDAY.
        /// </summary>
        private static string ConvertToMySqlInterval(string interval)
        {
            return interval.Replace("N'", string.Empty).Replace("'", string.Empty);
        }

        public override string FormatNow()
        {
            return "(NOW())";
        }

        public override string FormatToday()
        {
            return "(DATE(NOW()))";
        }

        public override string FormatDay(string date)
        {
            return string.Format("(DAY({0}))", date);
        }

        public override string FormatMonth(string date)
        {
            return string.Format("(MONTH({0}))", date);
        }

        public override string FormatYear(string date)
        {
            return string.Format("(YEAR({0}))", date);
        }

        /// <summary>
        /// WEEKDAY numbers Monday 0 through Sunday 6, so adding 1 gives Monday 1 through Sunday 7;
        /// FormatDayOfISOWeek emits the same expression.
        /// </summary>
        public override string FormatDayOfWeek(string date)
        {
            return string.Format("(WEEKDAY({0}) + 1)", date);
        }

        protected override string FormatDayOfISOWeek(string date)
        {
            return string.Format("(WEEKDAY({0})+1)", date);
        }

        protected override string FormatISOWeek(string date)
        {
            return string.Format("(WEEKOFYEAR({0}))", date);
        }

        public override string FormatDayOfYear(string date)
        {
            return string.Format("(DAYOFYEAR({0}))", date);
        }

        public override string FormatQuarter(string date)
        {
            return string.Format("(QUARTER({0}))", date);
        }

        public override string FormatHour(string date)
        {
            return string.Format("(HOUR({0}))", date);
        }

        public override string FormatMinute(string date)
        {
            return string.Format("(MINUTE({0}))", date);
        }

        public override string FormatSecond(string date)
        {
            return string.Format("(SECOND({0}))", date);
        }

        public override string FormatDateOnly(string date)
        {
            return string.Format("(DATE({0}))", date);
        }

        public override string FormatDate(string year, string month, string day)
        {
            // Each part is cast to text, the parts are joined with commas, and the text is parsed
            // back with a matching pattern; e.g. year y, month 3 and day 5 become y,3,5 before
            // STR_TO_DATE reads it.
            return string.Format("(STR_TO_DATE(CONCAT_WS(',', CAST({0} AS CHAR(4)), CAST({1} AS CHAR), CAST({2} AS CHAR)), '%Y,%m,%d'))", year, month, day);
        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            // The same scheme with hour and minute added, so the seconds are always zero and %H
            // reads a 24-hour value.
            return string.Format("(STR_TO_DATE(CONCAT_WS(',', CAST({0} AS CHAR(4)), CAST({1} AS CHAR), CAST({2} AS CHAR), CAST({3} AS CHAR), CAST({4} AS CHAR)), '%Y,%m,%d,%H,%i'))", year, month, day, hour, minute);
        }

        public override string FormatConcat(string value1, string value2)
        {
            return string.Format("(CONCAT({0}, {1}))", value1, value2);
        }

        public override string FormatSubstring(string source, string start, string length)
        {
            return string.Format("(SUBSTR({0}, {1}, {2}))", source, start, length);
        }

        /// <summary>
        /// The template takes substring as {0} and value as {1}, so INSTR searches value and
        /// returns a 1-based position, or 0 when there is no match. An empty substring is forced to
        /// 0, because INSTR would report it at position 1.
        /// </summary>
        public override string FormatFind(string value, string substring)
        {
            return string.Format("(CASE WHEN (LENGTH({0}) = 0) THEN 0 ELSE INSTR({1}, {0}) END)", substring, value);
        }

        /// <summary>
        /// STDDEV_SAMP divides by n - 1, while FormatStDevP uses the population form; FormatVar and
        /// FormatVarP pair the same way for variance.
        /// </summary>
        public override string FormatStDev(string aggregate)
        {
            return string.Format("(STDDEV_SAMP({0}))", aggregate);
        }

        public override string FormatStDevP(string aggregate)
        {
            return string.Format("(STDDEV_POP({0}))", aggregate);
        }

        public override string FormatVar(string aggregate)
        {
            return string.Format("(VAR_SAMP({0}))", aggregate);
        }

        public override string FormatVarP(string aggregate)
        {
            return string.Format("(VAR_POP({0}))", aggregate);
        }
    }
}
