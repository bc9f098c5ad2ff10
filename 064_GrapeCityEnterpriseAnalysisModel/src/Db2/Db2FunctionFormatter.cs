/*
 * Translates the model's abstract function calls into DB2 SQL text. Each override takes operand
 * expressions that are already SQL strings and wraps them in a parenthesised DB2 function call or
 * arithmetic expression, so results can nest inside larger expressions. Date addition first strips
 * the quoting from the interval name, then folds quarters into months and weeks into days. The US
 * week number reuses this class's own date-add and ISO day-of-week output, along with the base
 * class's modulo formatter.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Db2
{
    internal sealed class Db2FunctionFormatter : FunctionFormatter
    {
        /// <summary>
        /// Example: interval "N'Quarter'" with units "2" becomes "Quarter", then ("6", "MONTHS"),
        /// giving "(d + 6 MONTHS)". Other intervals pass through unchanged, so "Day" with "3" gives
        /// "(d + 3 Day)".
        /// </summary>
        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            string coreInterval = ConvertToMonetDBInterval(interval);
            var suitedUnitsInterval = ConvertQuarterAndWeek(units, coreInterval);

            return String.Format("({0} + {1} {2})", datetime, suitedUnitsInterval.Item1, suitedUnitsInterval.Item2);
        }

        /// <summary>
        /// Removes every "N'" prefix and every single quote, so "N'Week'" and "'Week'" both become
        /// "Week". Interval names are then compared as bare words.
        /// </summary>
        private static string ConvertToMonetDBInterval(string interval)
        {
            return interval.Replace("N'", string.Empty).Replace("'", string.Empty);
        }

        private static (string, string) ConvertQuarterAndWeek(string units, string interval)
        {
            // Plain integer text is multiplied here. An expression such as a column name is
            // multiplied in SQL instead.
            if (interval.Equals("Quarter", StringComparison.OrdinalIgnoreCase))
                return (int.TryParse(units, out var quarters) ? (quarters * 3).ToString() : String.Format("(({0}) * 3)", units), "MONTHS");
            // Example: "2" weeks becomes ("14", "DAYS"), while a column expression "col" becomes
            // ("((col) * 7)", "DAYS").
            if (interval.Equals("Week", StringComparison.OrdinalIgnoreCase))
                return (int.TryParse(units, out var weeks) ? (weeks * 7).ToString() : String.Format("(({0}) * 7)", units), "DAYS");
            return (units, interval);
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            // Unlike date addition, quarters and weeks are not converted here; the unquoted
            // interval name goes straight into TIMESTAMPDIFF.
            return String.Format("(TIMESTAMPDIFF({0}, {1}, {2}))", ConvertToMonetDBInterval(interval), startDate, endDate);
        }

        public override string FormatNow()
        {
            return "(NOW())";
        }

        public override string FormatToday()
        {
            // Wrapping NOW() in DATE() drops the time part, so the result is the current date
            // only.
            return "(DATE(NOW()))";
        }

        public override string FormatDay(string date)
        {
            return String.Format("(DAY({0}))", date);
        }

        public override string FormatMonth(string date)
        {
            return String.Format("(MONTH({0}))", date);
        }

        public override string FormatYear(string date)
        {
            return String.Format("(YEAR({0}))", date);
        }

        public override string FormatDayOfWeek(string date)
        {
            // Explicitly uses DAYOFWEEK_ISO instead of "DAYOFWEEK"
            // to short call path.
            return String.Format("(DAYOFWEEK_ISO({0}))", date);
        }

        protected override string FormatDayOfISOWeek(string date)
        {
            return String.Format("(DAYOFWEEK_ISO({0}))", date);
        }

        protected override string FormatISOWeek(string date)
        {
            return String.Format("(WEEK_ISO({0}))", date);
        }

        public override string FormatDayOfYear(string date)
        {
            // Explicitly uses DAYOFYEAR instead of "DAYOFYEAR"
            // to short call path.
            return String.Format("(DAYOFYEAR({0}))", date);
        }

        public override string FormatQuarter(string date)
        {
            return String.Format("(QUARTER({0}))", date);
        }

        public override string FormatHour(string date)
        {
            return String.Format("(HOUR({0}))", date);
        }

        public override string FormatMinute(string date)
        {
            return String.Format("(MINUTE({0}))", date);
        }

        public override string FormatSecond(string date)
        {
            return String.Format("(SECOND({0}))", date);
        }

        public override string FormatDateOnly(string date)
        {
            return String.Format("(DATE({0}))", date);
        }

        public override string FormatDate(string year, string month, string day)
        {
            // Parts are joined as text with '-' separators and parsed with the 'YYYY-MM-DD'
            // pattern. Callers must supply parts that concatenate into that shape.
            return String.Format("(to_date({0} || '-' || {1} || '-' || {2}, 'YYYY-MM-DD'))", year, month, day);
        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            return String.Format("(to_timestamp({0} || '-' || {1} || '-' || {2} || ' ' || {3} || ':' || {4} , 'YYYY-MM-DD HH24:MI'))", year, month, day, hour, minute);
        }

        public override string FormatInt(string value)
        {
            // A NULL input is replaced by 0 before the cast, so this expression yields 0 rather
            // than NULL.
            return String.Format("(CAST((CASE WHEN {0} IS NULL THEN 0 ELSE {0} END) AS BIGINT))", value);
        }

        public override string FormatText(string value, string length)
        {
            return String.Format("(CAST({0} AS char({1})))", value, length);
        }

        public override string FormatFind(string value, string substring)
        {
            // The arguments are swapped on purpose, because LOCATE takes the string being searched
            // for first and the string searched in second.
            return String.Format("(LOCATE({0}, {1}))", substring, value);
        }
        /// <summary>
        /// Moves the date forward by (6 - ISO day mod 7) days, takes the day of year of that
        /// shifted date, adds 6, divides by 7 and floors. A Monday (ISO 1) shifts 5 days and a
        /// Sunday (ISO 7, mod 0) shifts 6, so every date lands on the Saturday that ends its
        /// Sunday-start week. If that Saturday is day 1 of the year, the week number is (1+6)/7 =
        /// 1. The shift is built as "(date + (6-...) DAYS)" through FormatDateAdd's pass-through
        /// path.
        /// </summary>
        protected override string FormatUSWeek(string date)
        {
            return String.Format(@"FLOOR(({0}) / 7)",
                       FormatDayOfYear(
                           string.Format("{0}", FormatDateAdd("DAYS", string.Format("(6-{0})", FormatMod(FormatDayOfISOWeek(date), "7")), date)))
                       + "+6");
        }
    }
}
