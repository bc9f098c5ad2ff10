/*
 * Turns already-rendered SQL operand strings into SQLite expression text for date arithmetic,
 * date-part extraction, date construction, numeric truncation and substring functions. Each method
 * splices its arguments unchanged into a fixed template through string.Format, so every argument
 * must already be a valid SQL fragment. Date values are built and read with STRFTIME and DATETIME,
 * which work on text.
 */
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

// ReSharper disable once CheckNamespace
namespace GrapeCity.DataModel.DataProviders.SQLite
{
    internal sealed class SqLiteFunctionFormatter : FunctionFormatter
    {
        /// <summary>
        /// The interval arrives as a SQL literal, so the N' prefix and quotes are stripped first:
        /// N'month' becomes month, then matches case-insensitively. The units expression is
        /// concatenated with a unit word to form a STRFTIME modifier, e.g. units 2 with YEAR gives
        /// '2 years'.
        /// </summary>
        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            interval = interval.Replace("N'", string.Empty).Replace("'", string.Empty);

            switch (interval.ToUpper())
            {
                case "YEAR":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' years')))", datetime, units);

                case "QUARTER":
                    // A quarter is expressed as three months, so units 2 becomes the modifier '6
                    // months'.
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ((3 * {1}) || ' months')))", datetime, units);

                case "MONTH":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' months')))", datetime, units);

                case "WEEK":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ((7 * {1}) || ' days')))", datetime, units);

                // ReSharper disable StringLiteralTypo
                case "DAYOFYEAR":
                // ReSharper restore StringLiteralTypo

                // ReSharper disable StringLiteralTypo
                case "WEEKDAY":
                // ReSharper restore StringLiteralTypo

                case "DAY":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' days')))", datetime, units);

                case "HOUR":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' hours')))", datetime, units);

                case "MINUTE":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' minutes')))", datetime, units);

                case "SECOND":
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, ({1} || ' seconds')))", datetime, units);

                case "MILLISECOND":
                    // Milliseconds become fractional seconds; dividing by 1000.0 rather than 1000
                    // keeps the fraction, so 1500 becomes '1.5 seconds'.
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}, (({1} / 1000.0) || ' seconds')))", datetime, units);

                default:
                    return string.Format("(STRFTIME('%Y-%m-%d %H:%M:%f', {0}) + STRFTIME('%Y-%m-%d %H:%M:%f', {1}, 'unixepoch'))", datetime, units);
            }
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
            return "(DATETIME('NOW', 'START OF DAY'))";
        }

        public override string FormatDay(string date)
        {
            return string.Format("(STRFTIME('%d', {0}))", date);
        }

        public override string FormatMonth(string date)
        {
            return string.Format("(STRFTIME('%m', {0}))", date);
        }

        public override string FormatYear(string date)
        {
            return string.Format("(STRFTIME('%Y', {0}))", date);
        }

        public override string FormatDayOfWeek(string date)
        {
            // Shifts the numbering so Monday is 1 and Sunday is 7: Sunday 0 gives (0 + 6) % 7 + 1
            // = 7, and Monday 1 gives 7 % 7 + 1 = 1.
            return string.Format("((STRFTIME('%w', {0}) + 6) % 7 +1)", date); // %w - Sunday (0) to Saturday (6)
        }

        public override string FormatDayOfYear(string date)
        {
            // %j - 001 to 366
            return string.Format("(STRFTIME('%j', {0}))", date);
        }

        public override string FormatQuarter(string date)
        {
            // The month text is coerced to a number and divided as an integer, e.g. month 5 gives
            // 1 + 4 / 3 = 2.
            return string.Format("(1 + ((STRFTIME('%m', {0}) - 1) / 3))", date);
        }

        public override string FormatHour(string date)
        {
            return string.Format("(STRFTIME('%H', {0}))", date);
        }

        public override string FormatMinute(string date)
        {
            return string.Format("(STRFTIME('%M', {0}))", date);
        }

        public override string FormatSecond(string date)
        {
            return string.Format("(STRFTIME('%S', {0}))", date);
        }

        public override string FormatDateOnly(string date)
        {
            return string.Format("(DATETIME({0}, 'START OF DAY'))", date);
        }

        public override string FormatDate(string year, string month, string day)
        {
            // Each part is left-padded with zeros and then its last characters are taken, since a
            // negative SUBSTR start counts from the end: year 987 becomes '0000987' and then
            // '0987', and month 3 becomes '03'.
            return string.Format("(DATETIME(SUBSTR('0000' || {0}, -4, 4) || '-' || SUBSTR('00' || {1}, -2, 2) || '-' || SUBSTR('00' || {2}, -2, 2)))", year, month, day);
        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            // Same padding as FormatDate, with hour and minute added and seconds fixed at zero.
            return string.Format("(DATETIME(SUBSTR('0000' || {0}, -4, 4) || '-' || SUBSTR('00' || {1}, -2, 2) || '-' || SUBSTR('00' || {2}, -2, 2) || ' ' || SUBSTR('00' || {3}, -2, 2) || ':' || SUBSTR('00' || {4}, -2, 2) || ':00.000'))", year, month, day, hour, minute);
        }

        public override string FormatTrunc(string number, string digits)
        {
            // Scales up, drops the fraction with the integer cast, then scales back: 3.14159 with
            // 2 digits gives 314.159, then 314, then 3.14.
            return string.Format("(CAST({0} * POWER(10, {1}) AS INTEGER) * POWER(10, -{1}))", number, digits);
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
            // The start position is length minus count plus one, so 'hello' with count 2 starts at
            // 4 and yields 'lo'.
            return string.Format("(SUBSTR({0}, LENGTH({0}) - {1} + 1, {1}))", value, length);
        }
    }

}
