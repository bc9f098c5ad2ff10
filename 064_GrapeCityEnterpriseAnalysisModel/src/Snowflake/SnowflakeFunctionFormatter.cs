/*
 * Turns abstract date, text and binary operations into Snowflake SQL fragments. Each method only
 * wraps the expression strings it is given in a Snowflake function call and returns the text,
 * without checking them. The whole call is put in parentheses, so the result can be dropped into a
 * larger expression without operator-precedence surprises. Most date functions cast their input
 * with ::TIMESTAMP first, so date, timestamp and castable string inputs all go through the same
 * path.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Snowflake
{
    internal sealed class SnowflakeFunctionFormatter : FunctionFormatter
    {
        public override string FormatBinary(string item)
        {
            // The text is encoded to bytes as UTF-8 through TO_BINARY's format argument.
            return $"(TO_BINARY({item}, 'utf-8'))";
        }

        public override string FormatText(string value, string length)
        {
            // The length argument is not used here; the value is cast to VARCHAR with no size
            // given.
            return $"(CAST({value} AS VARCHAR))";
        }

        public override string FormatDate(string year, string month, string day)
        {
            // The three parts are passed as separate numeric arguments to DATE_FROM_PARTS.
            return $"(DATE_FROM_PARTS({year}, {month}, {day}))";
        }

        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            // The start value is cast to TIMESTAMP, so any time of day is kept when the
            // interval is added.
            return $"(DATEADD({interval}, {units}, {datetime}::TIMESTAMP))";
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            // Both ends are cast to TIMESTAMP, so the interval is counted between full timestamps
            // even when plain dates are passed.
            return $"(DATEDIFF({interval}, {startDate}::TIMESTAMP, {endDate}::TIMESTAMP))";
        }

        public override string FormatDateOnly(string date)
        {
            // DATE of the timestamp keeps the calendar day and drops the time of day.
            return $"(DATE({date}::TIMESTAMP))";
        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            // The parts are passed as separate numeric arguments, with seconds set to zero.
            return $"(TIMESTAMP_FROM_PARTS({year}, {month}, {day}, {hour}, {minute}, 0))";
        }

        public override string FormatDay(string date)
        {
            return $"(DAY({date}::TIMESTAMP))";
        }

        public override string FormatDayOfWeek(string date)
        {
            return $"(DAYOFWEEK({date}::TIMESTAMP))";
        }

        public override string FormatDayOfYear(string date)
        {
            return $"(DAYOFYEAR({date}::TIMESTAMP))";
        }

        public override string FormatHour(string date)
        {
            return $"(HOUR({date}::TIMESTAMP))";
        }

        public override string FormatMinute(string date)
        {
            return $"(MINUTE({date}::TIMESTAMP))";
        }

        public override string FormatMonth(string date)
        {
            return $"(MONTH({date}::TIMESTAMP))";
        }

        public override string FormatNow()
        {
            // The current moment is taken at query time by the database, not in .NET.
            return $"(CURRENT_TIMESTAMP())";
        }

        public override string FormatQuarter(string date)
        {
            return $"(QUARTER({date}::TIMESTAMP))";
        }

        public override string FormatSecond(string date)
        {
            return $"(SECOND({date}::TIMESTAMP))";
        }

        public override string FormatToday()
        {
            // CURRENT_DATE has no time part, unlike FormatNow.
            return $"(CURRENT_DATE())";
        }

        public override string FormatYear(string date)
        {
            return $"(YEAR({date}::TIMESTAMP))";
        }

        protected override string FormatDayOfISOWeek(string date)
        {
            // DAYOFWEEKISO numbers the days from Monday as 1 to Sunday as 7.
            return $"(DAYOFWEEKISO({date}::TIMESTAMP))";
        }

        protected override string FormatISOWeek(string date)
        {
            // The week number is read with WEEKOFYEAR from the timestamp-cast date.
            return $"(WEEKOFYEAR({date}::TIMESTAMP))";
        }
    }
}
