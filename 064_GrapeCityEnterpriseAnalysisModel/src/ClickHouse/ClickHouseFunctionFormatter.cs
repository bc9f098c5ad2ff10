/*
 * Maps the query model's functions onto ClickHouse SQL. Many overrides return the base
 * FunctionFormatter result unchanged. Date, conversion, ranking and text functions switch to
 * ClickHouse names such as toDate, toHour or position, and string aggregation and binary casts
 * throw NotSupportedException. Lag and lead are emulated with window frames: FormatLag or
 * FormatLead records its kind in _windowType, and the next FormatOver call appends a one-row frame
 * clause and then resets the field. Because of this shared state, each lag or lead must be
 * followed by its own FormatOver before another window expression is formatted.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.ClickHouse
{
    internal class ClickHouseFunctionFormatter : FunctionFormatter
    {
        /// <summary>
        /// Overrides that only call base, like this one, keep the shared FunctionFormatter syntax
        /// for ClickHouse; editing one here changes only this dialect.
        /// </summary>
        public override string FormatAbs(string number)
        {
            return base.FormatAbs(number);
        }

        public override string FormatAdd(string leftExpression, string rightExpression)
        {
            return base.FormatAdd(leftExpression, rightExpression);
        }

        /// <summary>
        /// Any string aggregation request fails with NotSupportedException instead of producing
        /// SQL.
        /// </summary>
        public override string FormatAggConcat(string aggregate, string sepatator)
        {
            throw new NotSupportedException();
        }

        public override string FormatAnd(string leftExpression, string rightExpression)
        {
            return base.FormatAnd(leftExpression, rightExpression);
        }

        public override string FormatAverage(string aggregate)
        {
            return base.FormatAverage(aggregate);
        }

        public override string FormatBetween(string expression, string value1, string value2)
        {
            return base.FormatBetween(expression, value1, value2);
        }

        /// <summary>
        /// A cast to binary is rejected the same way.
        /// </summary>
        public override string FormatBinary(string item)
        {
            throw new NotSupportedException();
        }

        public override string FormatConcat(string value1, string value2)
        {
            return base.FormatConcat(value1, value2);
        }

        public override string FormatContains(string value, string substring)
        {
            return base.FormatContains(value, substring);
        }

        public override string FormatCount(string aggregate)
        {
            return base.FormatCount(aggregate);
        }

        public override string FormatCountDistinct(string aggregate)
        {
            return base.FormatCountDistinct(aggregate);
        }

        /// <summary>
        /// The parts are concatenated with || into year-month-day text that toDate converts; e.g.
        /// parts y, 3 and 5 give y-3-5.
        /// </summary>
        public override string FormatDate(string year, string month, string day)
        {
            return "toDate(" + year + " || '-' || " + month + " || '-' || " + day + ")";
        }

        /// <summary>
        /// Only single quotes are stripped from the interval, so 'day' becomes day. The arguments
        /// are ordered unit, count, value, as in date_add(day, 3, d).
        /// </summary>
        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            interval = interval.Replace("'", string.Empty);
            return "date_add(" + interval + ", " + units + ", " + datetime + ")";
        }


        /// <summary>
        /// Both dates go through toDateTime before date_diff, so date-only values are compared as
        /// datetimes.
        /// </summary>
        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            interval = interval.Replace("'", string.Empty);
            // Milliseconds come from a second-level difference multiplied by 1000, so the result
            // is always a multiple of 1000; e.g. a 3-second gap gives 3000.
            if (interval.Equals("millisecond", StringComparison.OrdinalIgnoreCase))
            {
                return "1000*date_diff(second, toDateTime(" + startDate + "),toDateTime(" + endDate + "))";
            }

            return "date_diff(" + interval + ", toDateTime(" + startDate + "),toDateTime(" + endDate + "))";
        }

        public override string FormatDateOnly(string date)
        {
            return "toDate(" + date + ")";
        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            // The date parts are joined with '-', the time parts with ':', and zero seconds are
            // appended, so the text passed to toDateTime looks like 2024-3-5 14:30:00.
            return "toDateTime(" + year + " || '-' || " + month + " || '-' || " + day + " || ' ' || " + hour + " || ':' || " + minute + " || ':00')";
        }

        public override string FormatDay(string date)
        {
            return "extract(day from " + date + ")";
        }

        public override string FormatDayOfWeek(string date)
        {
            return "dayofweek(" + date + ")";
        }

        public override string FormatDayOfYear(string date)
        {
            return "dayofyear(" + date + ")";
        }

        /// <summary>
        /// Converts with a fixed scale of 4 decimal places.
        /// </summary>
        public override string FormatDecimal(string value)
        {
            return "toDecimal(" + value + ",4)";
        }

        /// <summary>
        /// The ranking functions are emitted bare and in lowercase, with no arguments.
        /// </summary>
        public override string FormatDenseRank()
        {
            return "dense_rank()";
        }

        /// <summary>
        /// The divisor is converted with toFloat32, so the quotient is computed in floating point;
        /// e.g. 7 and 2 give 3.5.
        /// </summary>
        public override string FormatDivide(string leftExpression, string rightExpression)
        {
            return string.Format("({0} / toFloat32({1}))", leftExpression, rightExpression);
        }

        public override string FormatDoesNotBeginWith(string value, string substring)
        {
            return base.FormatDoesNotBeginWith(value, substring);
        }

        public override string FormatDoesNotContain(string value, string substring)
        {
            return base.FormatDoesNotContain(value, substring);
        }

        public override string FormatEqualTo(string leftExpression, string rightExpression)
        {
            return base.FormatEqualTo(leftExpression, rightExpression);
        }

        /// <summary>
        /// position(value, substring) returns a 1-based index, or 0 when substring is absent; e.g.
        /// position('abc', 'c') is 3.
        /// </summary>
        public override string FormatFind(string value, string substring)
        {
            return "position(" + value + "," + substring + ")";
        }

        public override string FormatFirstValue(string value)
        {
            return base.FormatFirstValue(value);
        }

        /// <summary>
        /// Float conversion is 32-bit, the same type as the divisor cast in FormatDivide.
        /// </summary>
        public override string FormatFloat(string value)
        {
            return "toFloat32(" + value + ")";
        }

        public override string FormatGreaterThan(string leftExpression, string rightExpression)
        {
            return base.FormatGreaterThan(leftExpression, rightExpression);
        }

        public override string FormatGreaterThanOrEqual(string leftExpression, string rightExpression)
        {
            return base.FormatGreaterThanOrEqual(leftExpression, rightExpression);
        }

        /// <summary>
        /// Values are converted to text with toString rather than a typed cast.
        /// </summary>
        public override string FormatGuid(string value)
        {
            return "toString(" + value + ")";
        }

        public override string FormatHour(string date)
        {
            return "toHour(" + date + ")";
        }

        public override string FormatIf(string condition, string trueExpression, string falseExpression)
        {
            return base.FormatIf(condition, trueExpression, falseExpression);
        }

        public override string FormatIn(string item, string set)
        {
            return base.FormatIn(item, set);
        }


        public override string FormatInt(string value)
        {
            return base.FormatInt(value);
        }


        /// <summary>
        /// Lag is emulated by wrapping the value in any() and telling the following FormatOver to
        /// frame only the preceding row, so any() can see only that row's value.
        /// </summary>
        public override string FormatLag(string value)
        {
            _windowType = WindowType.LAG;
            return string.Format("any({0})", value);
        }

        /// <summary>
        /// Works like FormatLag, but the frame covers only the next row.
        /// </summary>
        public override string FormatLead(string value)
        {
            _windowType = WindowType.LEAD;
            return string.Format("any({0})", value);
        }

        public override string FormatLeft(string value, string length)
        {
            return base.FormatLeft(value, length);
        }

        public override string FormatLeftTrim(string value)
        {
            return base.FormatLeftTrim(value);
        }

        public override string FormatLength(string value)
        {
            return base.FormatLength(value);
        }

        public override string FormatLessThan(string leftExpression, string rightExpression)
        {
            return base.FormatLessThan(leftExpression, rightExpression);
        }

        public override string FormatLessThanOrEqualTo(string leftExpression, string rightExpression)
        {
            return base.FormatLessThanOrEqualTo(leftExpression, rightExpression);
        }

        public override string FormatLower(string value)
        {
            return base.FormatLower(value);
        }

        public override string FormatMax(string aggregate)
        {
            return base.FormatMax(aggregate);
        }

        public override string FormatMin(string aggregate)
        {
            return base.FormatMin(aggregate);
        }

        public override string FormatMinute(string date)
        {
            return "toMinute(" + date + ")";
        }

        public override string FormatMod(string number, string divisor)
        {
            return base.FormatMod(number, divisor);
        }
       
        public override string FormatMonth(string date)
        {
            return "toMonth(" + date + ")";
        }

        public override string FormatMultiply(string leftExpression, string rightExpression)
        {
            return base.FormatMultiply(leftExpression, rightExpression);
        }

        public override string FormatNegate(string expr)
        {
            return base.FormatNegate(expr);
        }

        public override string FormatNot(string expr)
        {
            return base.FormatNot(expr);
        }

        public override string FormatNotEqualTo(string leftExpression, string rightExpression)
        {
            return base.FormatNotEqualTo(leftExpression, rightExpression);
        }


        public override string FormatNotIn(string item, string set)
        {
            return base.FormatNotIn(item, set);
        }

        public override string FormatNow()
        {
            return "now()";
        }

        public override string FormatOr(string leftExpression, string rightExpression)
        {
            return base.FormatOr(leftExpression, rightExpression);
        }

        public override string FormatOrderBy(string[] values)
        {
            return base.FormatOrderBy(values);
        }

        /// <summary>
        /// Takes the frame clause recorded by the last FormatLag or FormatLead, adds it after the
        /// supplied OVER parts, and resets _windowType to OTHER so later windows get no frame. For
        /// example, after FormatLag(x), the values [PARTITION BY p, ORDER BY t] reach
        /// base.FormatOver as three entries, the last being rows between 1 PRECEDING and 1
        /// PRECEDING. When the state is OTHER, the values pass through unchanged.
        /// </summary>
        public override string FormatOver(string[] values)
        {
            string extension = string.Empty;
            switch (_windowType)
            {
                case WindowType.LEAD:
                    extension = _leadExtension;
                    break;
                case WindowType.LAG:
                    extension = _lagExtension;
                    break;
            }
            // A new list is built, so the added frame clause does not modify the caller's array.
            var tmp = values.ToList();
            if (!string.IsNullOrEmpty(extension))
                tmp.Add(extension);

            _windowType = WindowType.OTHER;
            return base.FormatOver(tmp.ToArray());
        }

        public override string FormatPartitionBy(string[] values)
        {
            return base.FormatPartitionBy(values);
        }

        public override string FormatPower(string number1, string number2)
        {
            return base.FormatPower(number1, number2);
        }

        public override string FormatQuarter(string date)
        {
            return "toQuarter(" + date + ")";
        }

        public override string FormatRange(string[] values)
        {
            return base.FormatRange(values);
        }

        public override string FormatRank()
        {
            return "rank()";
        }

        public override string FormatReplace(string source, string match, string newValue)
        {
            return base.FormatReplace(source, match, newValue);
        }

        public override string FormatRight(string value, string length)
        {
            return base.FormatRight(value, length);
        }

        public override string FormatRightTrim(string value)
        {
            return base.FormatRightTrim(value);
        }

        public override string FormatRound(string number, string digits)
        {
            return base.FormatRound(number, digits);
        }

        public override string FormatRowNumber()
        {
            return "row_number()";
        }

        public override string FormatRows(string[] values)
        {
            return base.FormatRows(values);
        }

        public override string FormatSecond(string date)
        {
            return "toSecond(" + date + ")";
        }

        public override string FormatSqrt(string number)
        {
            return base.FormatSqrt(number);
        }

        public override string FormatSqSum(string aggregate)
        {
            return base.FormatSqSum(aggregate);
        }

        public override string FormatStDev(string aggregate)
        {
            return base.FormatStDev(aggregate);
        }

        public override string FormatStDevP(string aggregate)
        {
            return base.FormatStDevP(aggregate);
        }

        public override string FormatSubstring(string source, string start, string length)
        {
            return base.FormatSubstring(source, start, length);
        }

        public override string FormatSubtract(string leftExpression, string rightExpression)
        {
            return base.FormatSubtract(leftExpression, rightExpression);
        }

        public override string FormatSum(string aggregate)
        {
            return base.FormatSum(aggregate);
        }

        public override string FormatSumDistinct(string aggregate)
        {
            return base.FormatSumDistinct(aggregate);
        }

        /// <summary>
        /// The length argument is ignored, and the cast is to String.
        /// </summary>
        public override string FormatText(string value, string length)
        {
            return string.Format("(CAST({0} AS String))", value);
        }

        public override string FormatToday()
        {
            return "today()";
        }

        /// <summary>
        /// trunc cuts number to the given digits toward zero instead of rounding.
        /// </summary>
        public override string FormatTrunc(string number, string digits)
        {
            return "trunc(" + number + "," + digits + ")";
        }

        public override string FormatUpper(string value)
        {
            return base.FormatUpper(value);
        }

        public override string FormatVar(string aggregate)
        {
            return base.FormatVar(aggregate);
        }

        public override string FormatVarP(string aggregate)
        {
            return base.FormatVarP(aggregate);
        }

        public override string FormatWeek(string date, string firstDayOfWeekStr)
        {
            return base.FormatWeek(date, firstDayOfWeekStr);
        }

        public override string FormatWinowFrame(string[] values)
        {
            return base.FormatWinowFrame(values);
        }

        public override string FormatYear(string date)
        {
            return "toYear(" + date + ")";
        }

        /// <summary>
        /// toDayOfWeek in its default mode numbers Monday 1 through Sunday 7.
        /// </summary>
        protected override string FormatDayOfISOWeek(string date)
        {
            return "toDayOfWeek(" + date + ")";
        }

        /// <summary>
        /// Week mode 3 gives ISO weeks: Monday-first, numbered 1 to 53.
        /// </summary>
        protected override string FormatISOWeek(string date)
        {
            return "toWeek(" + date + ",3)";
        }

        /// <summary>
        /// Week mode 2 starts weeks on Sunday and numbers them 1 to 53.
        /// </summary>
        protected override string FormatUSWeek(string date)
        {
           return "toWeek(" + date + ",2)";
        }

        /// <summary>
        /// Set by FormatLag or FormatLead and cleared by FormatOver; OTHER means no frame clause is
        /// pending.
        /// </summary>
        private WindowType _windowType = WindowType.OTHER;
        private enum WindowType
        {
            LEAD,
            LAG,
            OTHER
        }

        /// <summary>
        /// Frames that hold exactly one row, after or before the current row, as the any() wrappers
        /// require.
        /// </summary>
        private readonly string _leadExtension = "rows between 1 following and 1 following";
        private readonly string _lagExtension = "rows between 1 PRECEDING and 1 PRECEDING";
    }
}
