/*
 * Renders SQLite expressions for the shared function set. Most date results are built with
 * STRFTIME and its modifiers, and date parts are read back as integers. Dates are handled as text
 * in the '%Y-%m-%d %H:%M:%f' form. Date-add strips N' and ' from the quoted interval and maps it
 * to a modifier such as '3 months'. Day of week, ISO day of week and quarter are worked out with
 * arithmetic on STRFTIME text, and date construction zero-pads each part before DATETIME parses
 * it.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.SqLite
{
    internal sealed class SqLiteFunctionFormatter : FunctionFormatter
    {
        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            // The interval may arrive as N'..' or '..'; both the prefix and the quotes are removed
            // before the match, which ignores case.
            interval = interval.Replace("N'", string.Empty).Replace("'", string.Empty);
            switch (interval.ToUpper())
            {
                case "YEAR":
                    // The %f field writes seconds with three decimals, so the results keep
                    // millisecond precision.
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' years')))", datetime, units);
                case "QUARTER":
                    // Units are scaled before the modifier is built: QUARTER uses 3 * units months
                    // and WEEK uses 7 * units days. For QUARTER, units 2 gives the modifier '6
                    // months'.
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ((3 * {1}) || ' months')))", datetime, units);
                case "MONTH":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' months')))", datetime, units);
                case "WEEK":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ((7 * {1}) || ' days')))", datetime, units);
                case "DAYOFYEAR":
                // DAYOFYEAR and WEEKDAY add whole days, as DAY does.
                case "WEEKDAY":
                case "DAY":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' days')))", datetime, units);
                case "HOUR":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' hours')))", datetime, units);
                case "MINUTE":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' minutes')))", datetime, units);
                case "SECOND":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' seconds')))", datetime, units);
                case "MILLISECOND":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ('0.' || {1} || ' seconds')))", datetime,
                        units);
            }
            return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}) + STRFTIME('%Y-%m-%d %H:%M:%f', {1}, 'unixepoch'))", datetime, units);
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            return string.Format("(DATEDIFF({0}, {1}, {2}))", interval, startDate, endDate);
        }

        public override string FormatBinary(string value)
        {
            return string.Format("(CAST ({0} AS BLOB))", value);
        }

        public override string FormatNow()
        {
            return "(DATETIME('NOW'))";
        }

        public override string FormatToday()
        {
            // START OF DAY moves the current moment back to midnight, and the text still carries a
            // time part.
            return "(DATETIME('NOW', 'START OF DAY'))";
        }

        public override string FormatDay(string date)
        {
            return string.Format("(CAST(STRFTIME('%d', {0}) AS INTEGER))", date);
        }

        public override string FormatMonth(string date)
        {
            return string.Format("(CAST(STRFTIME('%m', {0}) AS INTEGER))", date);
        }

        public override string FormatYear(string date)
        {
            return string.Format("(CAST(STRFTIME('%Y', {0}) AS INTEGER))", date);
        }

        public override string FormatDayOfWeek(string date)
        {
            // STRFTIME('%w') gives Sunday 0 to Saturday 6 as text. The arithmetic turns it into a
            // number and shifts it to Monday 1 through Sunday 7: Sunday gives (0 + 6) % 7 + 1 = 7.
            return string.Format("((STRFTIME('%w', {0}) + 6) % 7 +1)", date);
        }

        protected override string FormatDayOfISOWeek(string date)
        {
            // The Monday-first numbering above already matches ISO day numbers.
            return FormatDayOfWeek(date);
        }

        /// <summary>The ISO week: the day of the year of the week's Thursday, in sevens, rounded up.</summary>
        protected override string FormatISOWeek(string date) => string.Format("((CAST(STRFTIME('%j', DATE({0}, '-3 days', 'weekday 4')) AS INTEGER) + 6) / 7)", date);

        public override string FormatDayOfYear(string date)
        {
            return string.Format("(CAST(STRFTIME('%j', {0}) AS INTEGER))", date);
        }

        public override string FormatQuarter(string date)
        {
            // Integer division groups the months in threes: month 07 gives 1 + (7 - 1) / 3 = 3.
            return string.Format("(1 + ((STRFTIME('%m', {0}) - 1) / 3))", date);
        }

        public override string FormatHour(string date)
        {
            return string.Format("(CAST(STRFTIME('%H', {0}) AS INTEGER))", date);
        }

        public override string FormatMinute(string date)
        {
            return string.Format("(CAST(STRFTIME('%M', {0}) AS INTEGER))", date);
        }

        public override string FormatSecond(string date)
        {
            return string.Format("(CAST(STRFTIME('%S', {0}) AS INTEGER))", date);
        }

        public override string FormatDateOnly(string date)
        {
            // Applies the same START OF DAY truncation to the given value.
            return string.Format("(DATETIME({0}, 'START OF DAY'))", date);
        }

        public override string FormatDate(string year, string month, string day)
        {
            // Each part is left-padded with zeros and then cut to its width: month 7 becomes '007'
            // and then '07', and year 5 becomes '0005'. This gives the fixed YYYY-MM-DD text that
            // DATETIME expects.
            return
                string.Format(
                    "(DATETIME(SUBSTR('0000' || {0}, -4, 4) || '-' || SUBSTR('00' || {1}, -2, 2) || '-' || SUBSTR('00' || {2}, -2, 2)))",
                    year, month, day);
        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            // Pads hour and minute in the same way, with seconds fixed at 00.000.
            return
                string.Format(
                    "(DATETIME(SUBSTR('0000' || {0}, -4, 4) || '-' || SUBSTR('00' || {1}, -2, 2) || '-' || SUBSTR('00' || {2}, -2, 2) || ' ' || SUBSTR('00' || {3}, -2, 2) || ':' || SUBSTR('00' || {4}, -2, 2) || ':00.000'))",
                    year, month, day, hour, minute);
        }

        public override string FormatTrunc(string number, string digits)
        {
            return string.Format("(ROUND({0} * POWER(10, {1})) * POWER(10, -{1}))", number, digits);
        }

        public override string FormatSubstring(string source, string start, string length)
        {
            return string.Format("(SUBSTR({0}, {1}, {2}))", source, start, length);
        }

        public override string FormatLeft(string value, string length)
        {
            return string.Format("(SUBSTR({0}, 1, {1}))", value, length);
        }

        public override string FormatRight(string value, string length)
        {
            // The start is counted back from the end for the 1-based SUBSTR: a length of 10 with 3
            // requested starts at 8.
            return string.Format("(SUBSTR({0}, LENGTH({0}) - {1} + 1, {1}))", value, length);
        }
    }
}
