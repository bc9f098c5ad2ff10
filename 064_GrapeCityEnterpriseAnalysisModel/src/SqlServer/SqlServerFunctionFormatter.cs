/*
 * Renders T-SQL expressions for the shared function set, mostly DATEPART calls and CAST or CONVERT
 * templates wrapped in parentheses. Date-add and date-diff pass the interval straight to DATEADD
 * and DATEDIFF once its quotes are stripped. Date construction goes through text, parsed with
 * CONVERT styles 102 and 121.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.SqlServer
{
    internal sealed class SqlServerFunctionFormatter : FunctionFormatter
    {
        public override string FormatText(string value, string length)
        {
            return string.Format("(CAST({0} AS NVARCHAR({1})))", value, length);
        }

        public override string FormatGuid(string value)
        {
            return string.Format("(CAST({0} AS UNIQUEIDENTIFIER))", value);
        }

        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            return string.Format("(DATEADD({0}, {1}, {2}))",
                ConvertToMsSqlInterval(interval), units, datetime);
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            return string.Format("(DATEDIFF({0}, {1}, {2}))",
                ConvertToMsSqlInterval(interval), startDate, endDate);
        }

        /// <summary>
        /// DATEADD and DATEDIFF take the date part as a bare keyword, not a string, so N'month' or
        /// 'month' becomes month. Every quote in the text is removed, not only the outer ones.
        /// </summary>
        private static string ConvertToMsSqlInterval(string interval)
        {
            return interval.Replace("N'", string.Empty).Replace("'", string.Empty);
        }

        public override string FormatNow()
        {
            return "(GETDATE())";
        }

        public override string FormatToday()
        {
            // Style 102 renders yyyy.mm.dd, so converting GETDATE() to ten characters and back
            // drops the time and yields midnight today. FormatDateOnly uses the same round trip on
            // its argument.
            return "(CONVERT(DATETIME, CONVERT(VARCHAR(10), GETDATE(), 102), 102))";
        }

        public override string FormatDay(string date)
        {
            return string.Format("(DATEPART(DAY, {0}))", date);
        }

        public override string FormatMonth(string date)
        {
            return string.Format("(DATEPART(MONTH, {0}))", date);
        }

        public override string FormatYear(string date)
        {
            return string.Format("(DATEPART(YEAR, {0}))", date);
        }

        public override string FormatDayOfWeek(string date)
        {
            // Adding @@DATEFIRST cancels out the session's first-day setting, giving Monday 1
            // through Sunday 7. With DATEFIRST 7, Sunday's WEEKDAY of 1 gives (1 + 7 - 2) % 7 + 1
            // = 7, and Monday's 2 gives 1.
            return string.Format("((DATEPART(WEEKDAY, {0}) + @@DATEFIRST - 2) % 7 + 1)", date);
        }

        protected override string FormatDayOfISOWeek(string date)
        {
            return FormatDayOfWeek(date);
        }

        protected override string FormatISOWeek(string date) => string.Format("(DATEPART(ISO_WEEK from {0}))", date);

        public override string FormatDayOfYear(string date)
        {
            return string.Format("(DATEPART(DAYOFYEAR, {0}))", date);
        }

        public override string FormatQuarter(string date)
        {
            return string.Format("(DATEPART(QUARTER, {0}))", date);
        }

        public override string FormatHour(string date)
        {
            return string.Format("(DATEPART(HOUR, {0}))", date);
        }

        public override string FormatMinute(string date)
        {
            return string.Format("(DATEPART(MINUTE, {0}))", date);
        }

        public override string FormatSecond(string date)
        {
            return string.Format("(DATEPART(SECOND, {0}))", date);
        }

        public override string FormatDateOnly(string date)
        {
            return
                string.Format("(CONVERT(DATETIME, CONVERT(CHAR(10), {0}, 102), 102))", date);
        }

        public override string FormatDate(string year, string month, string day)
        {
            // The parts are joined with dots and parsed under style 102 (yyyy.mm.dd).
            return string.Format(
                "(CONVERT(DATETIME, CAST({0} AS VARCHAR(4)) + '.' + CAST({1} AS VARCHAR(2)) + '.' + CAST({2} AS VARCHAR(2)), 102))",
                year, month, day);
        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            // The parts are joined as yyyy-mm-dd hh:mi:00.000 and parsed under style 121.
            return string.Format(
                "(CONVERT(DATETIME, CAST({0} AS VARCHAR(4)) + '-' + CAST({1} AS VARCHAR(2)) + '-' + CAST({2} AS VARCHAR(2)) + ' ' + CAST({3} AS VARCHAR(2)) + ':' + CAST({4} AS VARCHAR(2)) + ':00.000', 121))",
                year, month, day, hour, minute);
        }

        public override string FormatPower(string number1, string number2)
        {
            // POWER returns the type of its first argument. The DECIMAL(28,8) cast keeps
            // fractional results that an integer base would lose: POWER(2, -1) is 0 as int.
            return string.Format("(POWER(CAST({0} AS DECIMAL(28,8)), {1}))", number1, number2);
        }

        public override string FormatTrunc(string number, string digits)
        {
            // A nonzero third argument makes ROUND truncate instead of round.
            return string.Format("(ROUND({0}, {1}, 1))", number, digits);
        }

        public override string FormatConcat(string value1, string value2)
        {
            // With string operands, + concatenates in T-SQL.
            return string.Format("({0} + {1})", value1, value2);
        }

        public override string FormatLength(string value)
        {
            return string.Format("(LEN({0}))", value);
        }

        public override string FormatStDev(string aggregate)
        {
            // STDEV and VAR give sample statistics, and STDEVP and VARP give population
            // statistics.
            return string.Format("(STDEV({0}))", aggregate);
        }

        public override string FormatStDevP(string aggregate)
        {
            return string.Format("(STDEVP({0}))", aggregate);
        }

        public override string FormatVar(string aggregate)
        {
            return string.Format("(VAR({0}))", aggregate);
        }

        public override string FormatVarP(string aggregate)
        {
            return string.Format("(VARP({0}))", aggregate);
        }

        public override string FormatInt(string value)
        {
            return $"CAST({value} AS BIGINT)";
        }
    }
}
