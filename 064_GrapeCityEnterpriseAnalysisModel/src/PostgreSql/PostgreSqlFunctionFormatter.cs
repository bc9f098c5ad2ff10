/*
 * Turns SQL operand text that has already been rendered into PostgreSQL expressions for the shared
 * function set: casts, date parts and date arithmetic, string slicing, rounding and statistical
 * aggregates. Each method only splices its arguments into a template, and most wrap the result in
 * parentheses so it can sit inside a larger expression without changing precedence. Nothing is
 * evaluated or checked here. Date-add and date-diff first strip single quotes from the interval,
 * so a quoted literal such as 'month' is matched as month. Date-diff throws for any interval it
 * does not list.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.PostgreSql
{
    internal sealed class PostgreSqlFunctionFormatter : FunctionFormatter
    {
        public override string FormatText(string value, string length)
        {
            return string.Format("(CAST({0} AS VARCHAR({1})))", value, length);
        }

        public override string FormatBinary(string item)
        {
            // The operand is cast to text and cut to its first 16 characters before the BYTEA
            // cast, so the binary result comes from at most 16 characters of the value's text
            // form.
            return string.Format("(CAST (LEFT(CAST({0} AS TEXT), 16) AS BYTEA))", item);
        }

        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            // Only single quotes are removed, and the match below ignores case through ToUpper. A
            // quarter becomes three months per unit: units 2 gives datetime + 2 * INTERVAL '3
            // month'. Any other interval goes into the INTERVAL text as it is: day with units 5
            // gives datetime + 5 * INTERVAL '1 day'.
            interval = interval.Replace("'", String.Empty);
            if (interval.ToUpper() == "QUARTER")
            {
                return string.Format("{0} + {1} * INTERVAL '3 {2}'", datetime, units, "month");
            }
            else
                return string.Format("{0} + {1} * INTERVAL '1 {2}'", datetime, units, interval);
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            interval = interval.Replace("'", String.Empty);
            switch (interval.ToUpper())
            {
                case "YEAR":
                    // YEAR subtracts calendar years only, so a span from the last day of one year
                    // to the first day of the next gives 1.
                    return string.Format("(EXTRACT( YEAR FROM {0} ) - EXTRACT( YEAR FROM {1} ))", endDate, startDate);
                case "QUARTER":
                    // Counts quarter boundaries crossed: Jan (Q1) to Jul (Q3) gives 2
                    // quarters.
                    return string.Format("(((EXTRACT( YEAR FROM {0} ) - EXTRACT( YEAR FROM {1} )) * 4) + EXTRACT(QUARTER FROM {0} ) - EXTRACT(QUARTER FROM {1} ))", endDate, startDate);
                case "MONTH":
                    // MONTH counts boundaries in the same way: November to February of the next
                    // year gives 1 * 12 + 2 - 11 = 3.
                    return string.Format("(((EXTRACT( YEAR FROM {0} ) - EXTRACT( YEAR FROM {1} )) * 12) + EXTRACT(MONTH FROM {0} ) - EXTRACT(MONTH FROM {1} ))", endDate, startDate);
                case "WEEK":
                    // WEEK and the smaller units use elapsed EPOCH seconds rather than calendar
                    // boundaries. The seconds are divided by the length of one unit (604800 for a
                    // week) and cast to INT.
                    return string.Format("(CAST((EXTRACT(EPOCH FROM {0}) - EXTRACT(EPOCH FROM {1})) / (7 * 24 * 60 * 60) AS INT))", endDate, startDate);
                case "DAYOFYEAR":
                case "WEEKDAY":
                case "DAY":
                    return string.Format("(CAST((EXTRACT(EPOCH FROM {0}) - EXTRACT(EPOCH FROM {1})) / (24 * 60 * 60) AS INT))", endDate, startDate);
                case "HOUR":
                    return string.Format("(CAST((EXTRACT(EPOCH FROM {0}) - EXTRACT(EPOCH FROM {1})) / (60 * 60) AS INT))", endDate, startDate);
                case "MINUTE":
                    return string.Format("(CAST((EXTRACT(EPOCH FROM {0}) - EXTRACT(EPOCH FROM {1})) / 60 AS INT))", endDate, startDate);
                case "SECOND":
                    // SECOND has no INT cast, so it can return fractional seconds; MILLISECOND
                    // scales the same difference by 1000.
                    return string.Format("((EXTRACT(EPOCH FROM {0}) - EXTRACT(EPOCH FROM {1})))", endDate, startDate);
                case "MILLISECOND":
                    return string.Format("((EXTRACT(EPOCH FROM {0}) - EXTRACT(EPOCH FROM {1})) * 1000)", endDate, startDate);
            }
            // Reached for any interval not listed above; the message carries the interval after
            // its quotes are removed.
            throw new NotSupportedException(interval);
        }

        public override string FormatNow()
        {
            return string.Format("(now())");
        }

        public override string FormatToday()
        {
            return string.Format("(current_date)");
        }

        public override string FormatDay(string date)
        {
            return string.Format("(extract(day from {0}))", date);
        }

        public override string FormatMonth(string date)
        {
            return string.Format("(extract(month from {0}))", date);
        }

        public override string FormatYear(string date)
        {
            return string.Format("(extract(year from {0}))", date);
        }

        public override string FormatDayOfWeek(string date)
        {
            // EXTRACT(dow) numbers Sunday 0 to Saturday 6. Adding 6, taking modulo 7 and adding 1
            // shifts this to Monday 1 through Sunday 7: Sunday gives (0 + 6) % 7 + 1 = 7 and
            // Monday gives (1 + 6) % 7 + 1 = 1.
            return string.Format("((CAST(extract(dow from {0}) AS INT) + 6) % 7 + 1)", date);
        }

        protected override string FormatDayOfISOWeek(string date)
        {
            // isodow already numbers Monday 1 to Sunday 7, so no shift is needed.
            return string.Format("CAST(extract(isodow from {0}) AS INT)", date);
        }

        protected override string FormatISOWeek(string date) => string.Format("(extract(week from {0}))",date);

        public override string FormatDayOfYear(string date)
        {
            return string.Format("(extract(doy from {0}))", date);
        }

        public override string FormatQuarter(string date)
        {
            return string.Format("(extract(quarter from {0}))", date);
        }

        public override string FormatHour(string date)
        {
            return string.Format("(extract(hour from {0}))", date);
        }

        public override string FormatMinute(string date)
        {
            return string.Format("(extract(minute from {0}))", date);
        }

        public override string FormatSecond(string date)
        {
            return string.Format("(extract(second from {0}))", date);
        }

        public override string FormatDateOnly(string date)
        {
            // The ::date cast drops the time of day.
            return string.Format("(({0})::date)", date);
        }

        public override string FormatDate(string year, string month, string day)
        {
            // The year, month and day expressions are joined with dots as text and parsed with the
            // YYYY.MM.DD pattern.
            return
                string.Format(
                    "(to_date({0} || '.' || {1} || '.' || {2}, 'YYYY.MM.DD'))",
                    year, month, day);
        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            return
                string.Format(
                    "(to_timestamp({0} || '-' || {1} || '-' || {2} || ' ' || {3} || ':' || {4} || ':00.000', 'YYYY.MM.DD HH24.MI.SS'))",
                    year, month, day, hour, minute);
        }

        public override string FormatTrunc(string number, string digits)
        {
            // PostgreSQL's two-argument TRUNC and ROUND take numeric, so the operand is cast to
            // DECIMAL first; FormatRound does the same.
            return string.Format("(TRUNC((CAST ({0} AS DECIMAL)), {1}))", number, digits);
        }

        public override string FormatRound(string number, string digits)
        {
            return string.Format("(ROUND((CAST ({0} AS DECIMAL)), {1}))", number, digits);
        }

        public override string FormatSubstring(string source, string start, string length)
        {

            return string.Format("(SUBSTRING({0} from {1} for {2}))", source, start, length);
        }

        public override string FormatLeft(string value, string length)
        {
            return string.Format("(SUBSTRING({0} from 1 for {1}))", value, length);
        }

        public override string FormatRight(string value, string length)
        {
            // The start is counted back from the end: a value of length 10 with length argument 3
            // reads from 10 - 3 + 1 = 8 for 3 characters, which are the last three.
            return string.Format("(SUBSTRING({0} from length({0}) - {1} + 1 for {1}))", value, length);
        }

        public override string FormatFind(string value, string substring)
        {
            // The arguments are swapped into POSITION(substring in value), which returns a 1-based
            // index, or 0 when the substring is absent. An empty substring returns 0 before
            // POSITION is reached.
            return string.Format("(CASE WHEN (LENGTH({0}) = 0) THEN 0 ELSE POSITION({0} in {1}) END)", substring, value);
        }

        public override string FormatStDev(string aggregate)
        {
            // The _SAMP functions give sample statistics and the _POP functions give population
            // statistics, matching StDev and Var against StDevP and VarP.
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

        public override string FormatInt(string value)
        {
            return $"(CAST({value} AS BIGINT))";        
        }
    }
}
