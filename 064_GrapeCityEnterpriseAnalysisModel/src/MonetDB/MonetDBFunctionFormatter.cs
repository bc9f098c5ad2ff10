/*
 * Translates the model's abstract function calls into MonetDB SQL text. Operand strings arrive as
 * SQL fragments, and integer literals often arrive wrapped as CAST(n AS INT). GetIntegerFromCast
 * unwraps those wherever a bare number is needed: interval counts, text lengths, rounding digits,
 * window-frame bounds and the week start day. Date differences are computed from extracted
 * calendar parts, from sql_sub day counts or from epoch seconds, depending on the unit. Week
 * numbers dispatch on the first day of the week to either ISO weeks or a US week that moves each
 * date forward by whole days.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.MonetDB
{
    internal sealed class MonetDBFunctionFormatter : FunctionFormatter
    {
        /// <summary>
        /// Day offsets expressed in seconds (86400 per day), used by FormatUSWeek as interval
        /// lengths for sql_add.
        /// </summary>
        private const int ZERO_DAY_TO_SECONDS = 0;
        private const int ONE_DAY_TO_SECONDS = 86400;
        private const int TWO_DAY_TO_SECONDS = 172800;
        private const int THREE_DAY_TO_SECONDS = 259200;
        private const int FOUR_DAY_TO_SECONDS = 345600;
        private const int FIVE_DAY_TO_SECONDS = 432000;
        private const int SIX_DAY_TO_SECONDS = 518400;

        public override string FormatGuid(string value)
        {
            return String.Format("(CAST({0} AS CHAR(36)))", value);
        }

        public override string FormatInt(string value)
        {
            // Returned unchanged, because integer literals from the literal formatter are already
            // cast to INT or BIGINT.
            return value;
        }

        public override string FormatFloat(string value)
        {
            return String.Format("(CAST({0} AS FLOAT))", value);
        }

        public override string FormatDecimal(string value)
        {
            return String.Format("(CAST({0} AS DECIMAL))", value);
        }

        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            string coreInterval = ConvertToMonetDBInterval(interval);
            // Example: units "CAST(2 AS INT)" with interval "Quarter" gives "cast(cast(2 * 3  as
            // string ) as interval Month)". The multiplication is left to the database.
            string suitedUnitsInterval = ConvertExactUnitAndInterval(units, coreInterval);
            return String.Format("({0} + {1})", datetime, suitedUnitsInterval);
        }


        private static string ConvertToMonetDBInterval(string interval)
        {
            return interval.Replace("N'", string.Empty).Replace("'", string.Empty);
        }

        private static string ConvertExactUnitAndInterval(string units,string interval)
        {
            var (succ, value) =GetIntegerFromCast(units);
            if (interval.Equals("Quarter", StringComparison.OrdinalIgnoreCase))
                return "cast(cast(" + value + " * 3  as string ) as interval Month)";
            if (interval.Equals("Week", StringComparison.OrdinalIgnoreCase))
                return "cast(cast(" + value + " * 7  as string ) as interval Day)";
            return "cast(cast(" + value + " as string ) as interval " + interval + ")";
        }
        
        //5 默认跳过 CAST( 符号
        private static (bool, string) GetIntegerFromCast(string castStr)
        {
            // Example: "CAST(42 AS INT)" has " AS " at index 7, so the substring from 5 of length
            // 2 is "42" and the result is (true, "42"). Text that is not a number, such as "col",
            // comes back unchanged as (false, "col").
            int castOffset = 5;
            int indexAs = castStr.IndexOf(" AS ", StringComparison.OrdinalIgnoreCase);

            // The EndsWith test also matches "BIGINT)", so CAST(n AS BIGINT) is unwrapped too.
            return int.TryParse(
                castStr.StartsWith("CAST(", StringComparison.OrdinalIgnoreCase) &&
                castStr.EndsWith("INT)", StringComparison.OrdinalIgnoreCase)
                    ? castStr.Substring(castOffset, indexAs - castOffset)
                    : castStr, out int success) ? (true, success.ToString()) : (false, castStr);
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            // Both ends are cast to timestamp so that sql_sub and sys.epoch accept dates as well
            // as timestamps.
            string castStart = $"cast({startDate} as timestamp)";
            string castEnd = $"cast({endDate} as timestamp)";
            var rawDiff = $"sql_sub({castEnd}, {castStart})";
            var allSeconds = $"(sys.epoch({castEnd}) - sys.epoch({castStart}))";
            string monetDBInterval = ConvertToMonetDBInterval(interval);
            // All six extract expressions are built up front, even though only the year, quarter
            // and month cases use them.
            string startYear = extractStr("YEAR", startDate);
            string startQuarter = extractStr("QUARTER", startDate);
            string startMonth = extractStr("MONTH", startDate);
            string endYear = extractStr("YEAR", endDate);
            string endQuarter = extractStr("QUARTER", endDate);
            string endMonth = extractStr("MONTH", endDate);
            switch (monetDBInterval.ToUpper())
            {
                case "YEAR":
                    // This counts calendar-year boundaries crossed, not full elapsed years.
                    return "(" + endYear + " - " + startYear + ")";
                case "QUARTER":
                    // Quarters are numbered on a running scale (year * 4 + quarter). Example:
                    // start Y Q4 and end Y+1 Q1 give (Y+1)*4+1 - (Y*4+4) = 1.
                    string startCompleteQuarter = "(" + startYear + " * 4  + " + startQuarter + ")";
                    return "((" + endYear + " * 4  + " + endQuarter + ")" + " - " + startCompleteQuarter + ")";
                case "MONTH":
                    string startCompleteMonth = "(" + startYear + " * 12  + " + startMonth + ")";
                    return "((" + endYear + " * 12  + " + endMonth + ")" + " - " + startCompleteMonth + ")";
                case "WEEK":
                    // Whole weeks are the day count of the sql_sub result divided by 7 and cast to
                    // bigint.
                    return $"cast(\"day\"({rawDiff})/7 as bigint)";
                case "DAY":
                    return $"cast(\"day\"({rawDiff}) as bigint)";
                case "HOUR":
                    // Hours and minutes come from the difference in epoch seconds.
                    return $"(({allSeconds})/60/60)";
                case "MINUTE":
                    return $"(({allSeconds})/60)";
                // Any other unit, including "SECOND", falls through to the raw difference in epoch
                // seconds.
                default:
                    return $"({allSeconds})";
            }
        }


        private string extractStr(string interval, string date)
        {
            // The interval name is lowercased, giving for example "extract(year from d)".
            return "extract(" + interval.ToLower() + " from " + date + ")";
        }

        public override string FormatNow()
        {
            return "(current_timestamp())";
        }

        public override string FormatToday()
        {
            return "(current_date())";
        }

        public override string FormatDay(string date)
        {
            return String.Format("(\"day\"({0}))", date);
        }

        public override string FormatMonth(string date)
        {
            return String.Format("(\"month\"({0}))", date);
        }

        public override string FormatYear(string date)
        {
            return String.Format("(\"year\"({0}))", date);
        }

        public override string FormatDayOfWeek(string date)
        {
            // Explicitly uses DAYOFWEEK instead of "dayofweek"
            // to short call path.
            return String.Format("(DAYOFWEEK({0}))", date);
        }

        protected override string FormatDayOfISOWeek(string date)
        {
            return String.Format("(DAYOFWEEK({0}))", date);
        }

        protected override string FormatISOWeek(string date)
        {
            return String.Format("(WEEKOFYEAR({0}))", date);
        }

        public override string FormatDayOfYear(string date)
        {
            // Explicitly uses DAYOFYEAR instead of "dayofyear"
            // to short call path.
            return String.Format("(DAYOFYEAR({0}))", date);
        }

        public override string FormatQuarter(string date)
        {
            return String.Format("(\"quarter\"({0}))", date);
        }

        public override string FormatHour(string date)
        {
            // The argument is cast to timestamp so that hour, minute and second also work on
            // date-typed inputs.
            return String.Format("(\"hour\"(cast( {0} as timestamp)))", date);
        }

        public override string FormatMinute(string date)
        {
            return String.Format("(\"minute\"(cast( {0} as timestamp)))", date);
        }

        public override string FormatSecond(string date)
        {
            return String.Format("(\"second\"(cast( {0} as timestamp)))", date);
        }

        public override string FormatDateOnly(string date)
        {
            return String.Format("(DATE({0}))", date);
        }

        public override string FormatDate(string year, string month, string day)
        {
            // The parts are joined with commas and parsed with the matching '%Y,%m,%d' pattern.
            return String.Format("(STR_TO_DATE(" + year + " || ',' || " + month + " || ',' || " + day + ", '%Y,%m,%d'))");

        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            return String.Format("(STR_TO_TIMESTAMP(" 
                + year + " || ',' || " 
                + month + " || ',' || " 
                + day + " || ',' || " 
                + hour + " || ',' || " 
                + minute + ", '%Y,%m,%d,%H,%M'))" );
        }

        public override string FormatConcat(string value1, string value2)
        {
            return String.Format("(CONCAT({0}, {1}))", value1, value2);
        }

        public override string FormatSubstring(string source, string start, string length)
        {
            return String.Format("(SUBSTR({0}, {1}, {2}))", source, start, length);
        }

        public override string FormatLength(string value)
        {
            return String.Format("(length({0}))", value);
        }

        public override string FormatUpper(string value)
        {
            return String.Format("(upper({0}))", value);
        }

        public override string FormatText(string value, string length)
        {
            // The length is unwrapped from any CAST(... AS INT) so that char() receives a bare
            // number.
            return String.Format("(CAST({0} AS char({1})))", value,GetIntegerFromCast(length).Item2);
        }

        protected override string FormatUSWeek(string date)
        {
            // Every branch moves the date forward to the next day whose dayofweek is 6: 1 goes
            // forward 5 days, 6 goes forward 0 and 7 goes forward 6 (7+6 wraps to 6). It then
            // takes (day of year + 6) / 7 of that shifted date.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append($"( case when dayofweek({date})=1 " +
                                 $" then (dayofyear(sql_add({date},  interval '{FIVE_DAY_TO_SECONDS}' second))+6)/7 ");
            stringBuilder.Append($" when dayofweek({date})=2" +
                                 $" then (dayofyear(sql_add({date},  interval '{FOUR_DAY_TO_SECONDS}' second))+6)/7 ");
            stringBuilder.Append($" when dayofweek({date})=3" +
                                 $" then (dayofyear(sql_add({date},  interval '{THREE_DAY_TO_SECONDS}' second))+6)/7 ");
            stringBuilder.Append($" when dayofweek({date})=4" +
                                 $" then (dayofyear(sql_add({date},  interval '{TWO_DAY_TO_SECONDS}' second))+6)/7 ");
            stringBuilder.Append($" when dayofweek({date})=5" +
                                 $" then (dayofyear(sql_add({date},  interval '{ONE_DAY_TO_SECONDS}' second))+6)/7 ");
            stringBuilder.Append($" when dayofweek({date})=6" +
                                 $" then (dayofyear(sql_add({date},  interval '{ZERO_DAY_TO_SECONDS}' second))+6)/7 ");
            stringBuilder.Append($" when dayofweek({date})=7" +
                                 $" then (dayofyear(sql_add({date},  interval '{SIX_DAY_TO_SECONDS}' second))+6)/7 ");
            stringBuilder.Append(" end )");
            return stringBuilder.ToString();
        }
        
         public override string FormatTrunc(string number, string digits)
         {
             return string.Format("(SYS.MS_TRUNC({0}, {1}))",number,digits);
         }

         public override string FormatAggConcat(string aggregate, string sepatator)
        {
            return String.Format("(LISTAGG({0},{1}))", aggregate, sepatator);
        }

        public override string FormatWinowFrame(string[] values)
        {
            // Each frame value is unwrapped from CAST before the base class builds the frame text.
            // For example, "CAST(3 AS INT)" becomes "3".
            return base.FormatWinowFrame(values.Select(x=>GetIntegerFromCast(x).Item2).ToArray());
        }

        public override string FormatWeek(string date, string firstDayOfWeekStr)
        {
            // An empty argument, or one that does not parse as an integer, falls back to the
            // current thread culture. An integer is cast to DayOfWeek, where 0 is Sunday and 1 is
            // Monday.
            DayOfWeek firstDayOfWeek =
                string.IsNullOrEmpty(firstDayOfWeekStr)
                    ? Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek
                    : GetIntegerFromCast(firstDayOfWeekStr).Item1
                        ? (DayOfWeek) int.Parse(GetIntegerFromCast(firstDayOfWeekStr).Item2)
                        : Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // Sunday-start weeks use FormatUSWeek and Monday-start weeks use FormatISOWeek.
            // Saturday throws NotImplementedException, and every other day throws a general
            // Exception.
            switch (firstDayOfWeek)
            {
                case DayOfWeek.Sunday:
                   return FormatUSWeek(date);
                case DayOfWeek.Monday:
                    return FormatISOWeek(date);
                case DayOfWeek.Saturday:
                    throw new NotImplementedException("Middle Eastern Week Numbering does not implement.");
                default:
                    throw new Exception("Unsupported Week Number");
            }
        }

        public override string FormatRight(string value, string length)
        {
            // Takes everything from position LENGTH - n + 1 to the end. With length 10 and n = 3
            // it starts at 8 and returns characters 8 to 10.
            return String.Format("(SUBSTR({0},LENGTH({0})-{1} + 1 ))", value, length);
        }

        public override string FormatRound(string number, string digits)
        {
            // Only the unwrapped digit text is used; the success flag is ignored.
            var (succ, value) = GetIntegerFromCast(digits);
            return String.Format("(ROUND({0}, {1}))", number,value);
        }
    }
}
