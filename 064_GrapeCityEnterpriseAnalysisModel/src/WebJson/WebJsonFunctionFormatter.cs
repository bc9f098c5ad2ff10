/*
 * Turns date, string-search and truncation operations into SQL for the DuckDB engine that serves
 * web JSON data. Most methods wrap the argument expressions in a DuckDB function and parenthesize
 * the result. Date-difference and date-add take a quoted interval name, strip the quotes and
 * branch on the name. Trunc builds its scaling factor as literal text from an integer digit count
 * through two private helpers.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.WebJson
{
    internal sealed class WebJsonFunctionFormatter : FunctionFormatter
    {
        /// <summary>
        /// The three parts are joined with commas and parsed back by strptime using the matching
        /// '%Y,%m,%d' pattern.
        /// </summary>
        public override string FormatDate(string year, string month, string day)
        {
            //cast as and STRPTIME to date
            return $"(strptime(CONCAT_WS(',', CAST({year} AS CHAR(4)), CAST({month} AS CHAR), CAST({day} AS CHAR)), '%Y,%m,%d'))";
        }

        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            // The interval arrives as a quoted literal, so 'day' becomes day before it is placed
            // inside the INTERVAL text.
            interval = interval.Replace("'", string.Empty);
            // DuckDB intervals here have no quarter unit, so a quarter is written as three months:
            // 2 units give 2 * INTERVAL '3 month', six months.
            if (interval.ToUpper() == "QUARTER")
            {
                return $"{datetime} + {units} * INTERVAL '3 {"month"}'";
            }
            else
            {
                return $"{datetime} + {units} * INTERVAL '1 {interval}'";
            }
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            interval = interval.Replace("'", string.Empty);
            // The name is matched in upper case, so any casing works. Names not listed throw
            // NotSupportedException.
            switch (interval.ToUpper())
            {
                case "YEAR":
                    // Only calendar year numbers are subtracted, so the result ignores month and
                    // day within the year.
                    return $"(YEAR( {endDate} ) - YEAR ( {startDate} ))";
                case "QUARTER":
                    // Counts quarter boundaries crossed: Jan (Q1) to Jun (Q2) gives 1.
                    return $"(((YEAR( {endDate} ) - YEAR( {startDate} )) * 4) + QUARTER ( {endDate} ) - QUARTER ( {startDate} ))";
                case "MONTH":
                    // Months crossed: from November of one year to February of the next gives 12 +
                    // 2 - 11 = 3.
                    return $"(((YEAR ( {endDate} ) - YEAR ( {startDate} )) * 12) + MONTH ( {endDate} ) - MONTH ( {startDate} ))";
                case "WEEK":
                    // From WEEK down, the difference of epoch seconds is divided by the seconds in
                    // one unit. Here 7 * 24 * 60 * 60 = 604800 per week.
                    return $"((EPOCH({endDate}) - EPOCH({startDate})) / (7 * 24 * 60 * 60))";
                case "DAYOFYEAR":
                // DAYOFYEAR and WEEKDAY are counted the same way as plain days.
                case "WEEKDAY":
                case "DAY":
                    return $"((EPOCH({endDate}) - EPOCH({startDate})) / (24 * 60 * 60))";
                case "HOUR":
                    return $"((EPOCH({endDate}) - EPOCH({startDate})) / (60 * 60))";
                case "MINUTE":
                    return $"((EPOCH({endDate}) - EPOCH({startDate})) / 60)";
                case "SECOND":
                    return $"(EPOCH({endDate}) - EPOCH({startDate}))";
                case "MILLISECOND":
                    // Seconds are scaled up by 1000, so a 2-second gap gives 2000.
                    return $"((EPOCH({endDate}) - EPOCH({startDate})) * 1000)";
                default:
                    throw new NotSupportedException(interval);
            }
        }

        public override string FormatDateOnly(string date)
        {
            // Casting to date drops the time of day.
            return $"(({date})::date)";
        }

        /// <summary>
        /// The parts are joined into a year-month-day hour:minute text, with seconds fixed at
        /// :00.000, then parsed back with the matching strptime pattern.
        /// </summary>
        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            //cast as and STRPTIME to date
            return $"(strptime(CONCAT(CAST({year} AS VARCHAR(4)), '-', CAST({month} AS VARCHAR(2)), '-', CAST({day} AS VARCHAR(2)), ' ', CAST({hour} AS VARCHAR(2)), ':', CAST({minute} AS VARCHAR(2)), ':00.000'), '%Y-%m-%d %H:%M:%S.%g'))";
        }

        public override string FormatDay(string date)
        {
            return $"(day({date}))";
        }

        public override string FormatDayOfWeek(string date)
        {
            // DuckDB's dayofweek runs from Sunday 0 to Saturday 6. This maps Monday to 1 and
            // Sunday to 7: Sunday gives (0+6)%7+1 = 7, and Monday gives (1+6)%7+1 = 1.
            return $"((dayofweek({date}) + 6) % 7 + 1)";
        }

        public override string FormatDayOfYear(string date)
        {
            return $"(dayofyear({date}))";
        }

        public override string FormatHour(string date)
        {
            return $"(hour({date}))";
        }

        public override string FormatMinute(string date)
        {
            return $"(minute({date}))";
        }

        public override string FormatMonth(string date)
        {
            return $"(month({date}))";
        }

        public override string FormatNow()
        {
            return $"(now())";
        }

        public override string FormatQuarter(string date)
        {
            return $"(quarter({date}))";
        }

        public override string FormatSecond(string date)
        {
            return $"(second({date}))";
        }

        public override string FormatToday()
        {
            return $"(current_date)";
        }

        public override string FormatYear(string date)
        {
            return $"(year({date}))";
        }

        protected override string FormatDayOfISOWeek(string date)
        {
            // isodow numbers the days from Monday 1 to Sunday 7.
            return $"(isodow({date}))";
        }

        protected override string FormatISOWeek(string date)
        {
            return $"(week({date}))";
        }

        public override string FormatFind(string value, string substring)
        {
            // INSTR gives the 1-based position of the substring, or 0 when it is not found.
            return $"(INSTR({value}, {substring}))";
        }

        public override string FormatTrunc(string number, string digits)
        {
            // The digit count must be an integer literal in the query text; a column or other
            // expression fails the parse and raises ArgumentException.
            if (int.TryParse(digits, out int length))
            {
                // For 2 digits, share is 10*10 and cast is 10/10, used as multiplier and divisor
                // text.
                string share = CreateSuplementText("*", "10", length);
                string cast = CreateSuplementText("/", "10", length);
                if (length > 0)
                {
                    // Positive digits scale up, cut by trunc (DuckDB's integer cast rounds) and
                    // scale back: 3.456 with 2 digits gives trunc(345.6) = 345, then 3.45.
                    return " (" + CreateCastText(CreateCastText($"trunc({number}*{share})", "INTEGER"), "DOUBLE") + $"/{cast}) ";
                }
                else
                {
                    // Zero or negative digits divide first, cut by trunc, then multiply: 1234 with
                    // -2 gives 1234/10/10 = 12.34, cut to 12, times 100 gives 1200.
                    return " (" + CreateCastText("trunc(" + CreateCastText($"{number}", "DOUBLE") + $"/{cast})", "INTEGER") + $" * {share}) ";
                }
            }
            else
            {
                throw new ArgumentException("Trunc function's second parameter isn't an integer.");
            }
        }

        // For creating formated suplement text.
        private string CreateSuplementText(string op, string number, int length)
        {
            // The sign is dropped, so -2 and 2 both produce two tens; the caller's branch decides
            // whether to multiply or divide.
            length = Math.Abs(length);
            // Zero digits give "1", so the expression neither scales up nor down. Three digits
            // with op "*" give 10*10*10.
            string result = length == 0 ? "1" : string.Join($"{op}", System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, length), x => number));
            return result;
        }

        // For creating formated cast text.
        private string CreateCastText(string original, string targetType)
        {
            // Spaces around the cast keep it apart from the operators next to it when
            // concatenated.
            return " (cast(" + original + " as " + targetType + ")) ";
        }
    }
}
