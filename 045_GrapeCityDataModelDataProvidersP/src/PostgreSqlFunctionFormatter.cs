/*
 * Turns the data model's function calls into PostgreSQL SQL text by splicing already formatted
 * argument expressions into templates. Each result is wrapped in parentheses where the template
 * adds them, so it can be embedded in larger expressions. Date arithmetic relies on PostgreSQL
 * interval and EXTRACT semantics, and the interval argument may arrive quoted, so its quotes are
 * removed before use.
 */
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using System;

namespace GrapeCity.DataModel.DataProviders.PostgreSQL
{
    internal sealed class PostgreSqlFunctionFormatter : FunctionFormatter
    {
        public override string FormatText(string value, string length)
        {
            return $"(CAST({value} AS VARCHAR({length})))";
        }

        public override string FormatBinary(string item)
        {
            // The value is turned into text and cut to its first 16 characters, then cast to
            // bytea.
            return $"(CAST (LEFT(CAST({item} AS TEXT), 16) AS BYTEA))";
        }

        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            // Quotes are stripped so the unit can be placed inside the INTERVAL literal; for
            // example 'day' with units 5 gives datetime + 5 * INTERVAL '1 day'.
            interval = interval.Replace("'", String.Empty);
            // PostgreSQL intervals have no quarter unit, so a quarter is expressed as three months
            // per unit.
            if (interval.ToUpper() == "QUARTER")
                return $"{datetime} + {units} * INTERVAL '3 {"month"}'";
            else
                return $"{datetime} + {units} * INTERVAL '1 {interval}'";
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            interval = interval.Replace("'", String.Empty);
            // In PostgreSQL date - date is an integer, not an interval, so both ends are taken as
            // timestamps.
            startDate = $"CAST({startDate} AS TIMESTAMP)";
            endDate = $"CAST({endDate} AS TIMESTAMP)";

            // Matching is case-insensitive; any unlisted unit throws NotSupportedException
            // carrying the unit name.
            switch (interval.ToUpper())
            {
                case "YEAR":
                    return $"(EXTRACT( YEAR FROM {endDate} ) - EXTRACT( YEAR FROM {startDate} ))";
                case "QUARTER":
                    // Counts whole months between the calendar months and divides by three; for
                    // example January of one year to April of the next gives (1*12)+4-1 = 15, then
                    // 15/3 = 5.
                    return $"((((EXTRACT( YEAR FROM {endDate} ) - EXTRACT( YEAR FROM {startDate} )) * 12) + EXTRACT(MONTH FROM {endDate} ) - EXTRACT(MONTH FROM {startDate} )) / 3)";
                case "MONTH":
                    return $"(((EXTRACT( YEAR FROM {endDate} ) - EXTRACT( YEAR FROM {startDate} )) * 12) + EXTRACT(MONTH FROM {endDate} ) - EXTRACT(MONTH FROM {startDate} ))";
                case "WEEK":
                    // Elapsed seconds are divided by 604800; a 14-day span gives 1209600/604800 =
                    // 2.
                    return $"(CAST(EXTRACT(EPOCH FROM {endDate} - {startDate}) / (7 * 24 * 60 * 60) AS INT))";
                case "DAYOFYEAR":
                // DAYOFYEAR and WEEKDAY share the DAY calculation, so all three return elapsed
                // days.
                case "WEEKDAY":
                case "DAY":
                    return $"(CAST(EXTRACT(EPOCH FROM {endDate} - {startDate}) / (24 * 60 * 60) AS INT))";
                case "HOUR":
                    return $"(CAST(EXTRACT(EPOCH FROM {endDate} - {startDate}) / (60 * 60) AS INT))";
                case "MINUTE":
                    return $"(CAST(EXTRACT(EPOCH FROM {endDate} - {startDate}) / 60 AS INT))";
                case "SECOND":
                    // SECOND keeps any fractional part of the elapsed seconds, and MILLISECOND
                    // below scales the same value by 1000.
                    return $"(EXTRACT(EPOCH FROM {endDate} - {startDate}))";
                case "MILLISECOND":
                    return $"(EXTRACT(EPOCH FROM {endDate} - {startDate}) * 1000)";
                default:
                    throw new NotSupportedException(interval);
            }
        }

        public override string FormatNow()
        {
            return $"(now())";
        }

        public override string FormatToday()
        {
            return $"(current_date)";
        }

        public override string FormatDay(string date)
        {
            return $"(extract(day from {date}))";
        }

        public override string FormatMonth(string date)
        {
            return $"(extract(month from {date}))";
        }

        public override string FormatYear(string date)
        {
            return $"(extract(year from {date}))";
        }

        public override string FormatDayOfWeek(string date)
        {
            // PostgreSQL dow numbers Sunday as 0, so this shifts to Monday = 1 through Sunday = 7;
            // Sunday gives (0+6)%7+1 = 7 and Monday gives (1+6)%7+1 = 1.
            return $"((CAST(extract(dow from {date}) AS INT) + 6) % 7 + 1)";
        }

        public override string FormatDayOfYear(string date)
        {
            return $"(extract(doy from {date}))";
        }

        public override string FormatQuarter(string date)
        {
            return $"(extract(quarter from {date}))";
        }

        public override string FormatHour(string date)
        {
            return $"(extract(hour from {date}))";
        }

        public override string FormatMinute(string date)
        {
            return $"(extract(minute from {date}))";
        }

        public override string FormatSecond(string date)
        {
            return $"(extract(second from {date}))";
        }

        public override string FormatDateOnly(string date)
        {
            // The ::date cast drops the time of day.
            return $"(({date})::date)";
        }

        public override string FormatDate(string year, string month, string day)
        {
            // The parts are joined with dots and parsed with a matching pattern, so year 2024,
            // month 3 and day 5 become to_date('2024.3.5', 'YYYY.MM.DD').
            return $"(to_date({year} || '.' || {month} || '.' || {day}, 'YYYY.MM.DD'))";
        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            // Seconds are always fixed at zero; only the date, hour and minute come from the
            // arguments.
            return $"(to_timestamp({year} || '-' || {month} || '-' || {day} || ' ' || {hour} || ':' || {minute} || ':00.000', 'YYYY.MM.DD HH24.MI.SS'))";
        }

        public override string FormatTrunc(string number, string digits)
        {
            // The number is cast to DECIMAL first so the two-argument TRUNC applies to it.
            return $"(TRUNC((CAST ({number} AS DECIMAL)), {digits}))";
        }

        public override string FormatSubstring(string source, string start, string length)
        {
            return $"(SUBSTRING({source} from {start} for {length}))";
        }

        public override string FormatLeft(string value, string length)
        {
            return $"(SUBSTRING({value} from 1 for {length}))";
        }

        public override string FormatRight(string value, string length)
        {
            // Starts length minus count plus one characters in; for a 10-character value and a
            // length of 3 it reads characters 8 through 10.
            return $"(SUBSTRING({value} from length({value}) - {length} + 1 for {length}))";
        }

        public override string FormatFind(string value, string substring)
        {
            // An empty search string yields 0 instead of reaching POSITION, which gives a 1-based
            // position or 0 when the text is not found.
            return $"(CASE WHEN (LENGTH({substring}) = 0) THEN 0 ELSE POSITION({substring} in {value}) END)";
        }

        public override string FormatStDev(string aggregate)
        {
            return $"(STDDEV_SAMP({aggregate}))";
        }

        public override string FormatStDevP(string aggregate)
        {
            return $"(STDDEV_POP({aggregate}))";
        }

        public override string FormatVar(string aggregate)
        {
            return $"(VAR_SAMP({aggregate}))";
        }

        public override string FormatVarP(string aggregate)
        {
            return $"(VAR_POP({aggregate}))";
        }
    }
}
