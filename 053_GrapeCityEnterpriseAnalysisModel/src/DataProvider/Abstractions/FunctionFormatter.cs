using System;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions
{
    /// <summary>
    /// Base SQL text builder. Every result is wrapped in parentheses so it nests safely inside
    /// larger expressions. Date functions vary by dialect and must be supplied by subclasses; the
    /// other defaults can be overridden per provider.
    /// </summary>
    public abstract class FunctionFormatter
    {
        #region Date

        public abstract string FormatDateAdd(string interval, string units, string datetime);
        public abstract string FormatDateDiff(string interval, string startDate, string endDate);
        public abstract string FormatNow();
        public abstract string FormatDay(string date);
        public abstract string FormatMonth(string date);
        public abstract string FormatYear(string date);
        public abstract string FormatDayOfWeek(string date);
        public abstract string FormatDayOfYear(string date);
        public abstract string FormatQuarter(string date);
        public abstract string FormatHour(string date);
        public abstract string FormatMinute(string date);
        public abstract string FormatSecond(string date);
        public abstract string FormatDate(string year, string month, string day);
        public abstract string FormatDateOnly(string date);
        public abstract string FormatDateTime(string year, string month, string day, string hour, string minute);
        public abstract string FormatToday();

        #endregion

        #region Common

        public virtual string FormatIf(string condition, string trueExpression, string falseExpression)
        {
            return String.Format(@"(CASE WHEN {0} THEN {1} ELSE {2} END)", condition, trueExpression, falseExpression);
        }

        public virtual string FormatIn(string item, string set)
        {
            return String.Format(@"({0} IN ({1}))", item, set);
        }

        public virtual string FormatNotIn(string item, string set)
        {
            return String.Format(@"({0} NOT IN ({1}))", item, set);
        }

        #endregion

        #region Conversion

        public virtual string FormatBinary(string item)
        {
            return String.Format(@"(CAST({0} AS BINARY(16)))", item);
        }

        public virtual string FormatInt(string value)
        {
            return String.Format(@"(CAST({0} AS INT))", value);
        }

        public virtual string FormatDecimal(string value)
        {
            return String.Format(@"(CAST({0} AS DECIMAL(28,8)))", value);
        }

        public virtual string FormatFloat(string value)
        {
            return String.Format(@"(CAST({0} AS FLOAT))", value);
        }

        /// <summary>
        /// The length argument is ignored by this default cast.
        /// </summary>
        public virtual string FormatText(string value, string length)
        {
            return String.Format(@"(CAST({0} AS CHAR))", value);
        }

        public virtual string FormatGuid(string value)
        {
            return String.Format(@"(CAST({0} AS VARCHAR(36)))", value);
        }

        #endregion

        #region Calculation
        /// <summary>
        /// Week number for a week that starts on Sunday (US) or Monday (ISO); other start days are
        /// not supported.
        /// </summary>
        public string FormatWeek(string date, DayOfWeek firstDayOfWeek)
        {
            switch (firstDayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return FormatUSWeek(date);
                case DayOfWeek.Monday:
                    return FormatISOWeek(date);
                default:
                    throw new NotSupportedException("Unsupported Week Number");
            }
        }

        /// <summary>
        /// The first day of the week given as integer text (0 = Sunday); an empty text takes the
        /// current culture's first day.
        /// </summary>
        public virtual string FormatWeek(string date, string firstDayOfWeekStr)
        {
            var firstDayOfWeek = int.TryParse(firstDayOfWeekStr, out var day)
                ? (DayOfWeek)day
                : System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            return FormatWeek(date, firstDayOfWeek);
        }

        /// <summary>
        /// Week of the year counted from the first Sunday-started week.
        /// </summary>
        protected virtual string FormatUSWeek(string date)
        {
            return FormatWeekOfYear(date, DayOfWeek.Sunday);
        }

        /// <summary>
        /// Week of the year counted from the first Monday-started week.
        /// </summary>
        protected virtual string FormatISOWeek(string date)
        {
            return FormatWeekOfYear(date, DayOfWeek.Monday);
        }

        /// <summary>
        /// Day of the week with Monday as the first day.
        /// </summary>
        protected virtual string FormatDayOfISOWeek(string date)
        {
            return FormatMod(String.Format(@"({0} + 5)", FormatDayOfWeek(date)), "7");
        }

        private string FormatWeekOfYear(string date, DayOfWeek firstDayOfWeek)
        {
            return String.Format(@"(1 + {0})", FormatTrunc(FormatDivide(String.Format(@"({0} - 1 + {1})", FormatDayOfYear(date), FormatMod(String.Format(@"({0} - {1} + 7)", FormatDayOfWeek(FormatDateTime(FormatYear(date), "01", "01", "00", "00")), (int)firstDayOfWeek), "7")), "7"), "0"));
        }
        #endregion

        #region Operators

        public virtual String FormatAnd(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} AND {1})", leftExpression, rightExpression);
        }

        public virtual String FormatOr(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} OR {1})", leftExpression, rightExpression);
        }

        public virtual String FormatNot(String expr)
        {
            return String.Format(@"(NOT {0})", expr);
        }

        public virtual String FormatMod(String number, String divisor)
        {
            return String.Format(@"({0} % {1})", number, divisor);
        }

        public virtual String FormatTrunc(String number, String digits)
        {
            return String.Format(@"(TRUNCATE({0}, {1}))", number, digits);
        }

        public virtual String FormatRound(String number, String digits)
        {
            return String.Format(@"(ROUND({0}, {1}))", number, digits);
        }

        public virtual String FormatAdd(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} + {1})", leftExpression, rightExpression);
        }

        public virtual String FormatSubtract(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} - {1})", leftExpression, rightExpression);
        }

        public virtual String FormatMultiply(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} * {1})", leftExpression, rightExpression);
        }

        public virtual String FormatDivide(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} / {1})", leftExpression, rightExpression);
        }

        public virtual String FormatEqualTo(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} = {1})", leftExpression, rightExpression);
        }

        public virtual String FormatGreaterThan(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} > {1})", leftExpression, rightExpression);
        }

        public virtual String FormatGreaterThanOrEqual(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} >= {1})", leftExpression, rightExpression);
        }

        public virtual String FormatLessThan(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} < {1})", leftExpression, rightExpression);
        }

        public virtual String FormatLessThanOrEqualTo(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} <= {1})", leftExpression, rightExpression);
        }

        public virtual String FormatNotEqualTo(String leftExpression, String rightExpression)
        {
            return String.Format(@"({0} <> {1})", leftExpression, rightExpression);
        }

        public virtual String FormatNegate(String expr)
        {
            return String.Format(@"(-({0}))", expr);
        }

        public virtual String FormatPower(String number1, String number2)
        {
            return String.Format(@"(POWER({0}, {1}))", number1, number2);
        }

        public virtual String FormatBetween(String expression, String value1, String value2)
        {
            return String.Format(@"({0} BETWEEN {1} AND {2})", expression, value1, value2);
        }

        /// <summary>
        /// Unlike the other operators, the result is not wrapped in parentheses.
        /// </summary>
        public virtual String FormatConcat(String value1, String value2)
        {
            return String.Format(@"{0} || {1}", value1, value2);
        }

        #endregion

        #region Strings

        public virtual String FormatLength(String value)
        {
            return String.Format(@"(LENGTH({0}))", value);
        }

        public virtual String FormatSubstring(String source, String start, String length)
        {
            return String.Format(@"(SUBSTRING({0}, {1}, {2}))", source, start, length);
        }

        public virtual String FormatLeft(String value, String length)
        {
            return String.Format(@"(LEFT({0}, {1}))", value, length);
        }

        public virtual String FormatRight(String value, String length)
        {
            return String.Format(@"(RIGHT({0}, {1}))", value, length);
        }

        public virtual String FormatUpper(String value)
        {
            return String.Format(@"(UPPER({0}))", value);
        }

        public virtual String FormatLower(String value)
        {
            return String.Format(@"(LOWER({0}))", value);
        }

        public virtual String FormatLeftTrim(String value)
        {
            return String.Format(@"(LTRIM({0}))", value);
        }

        public virtual String FormatRightTrim(String value)
        {
            return String.Format(@"(RTRIM({0}))", value);
        }

        public virtual String FormatReplace(String source, String match, String newValue)
        {
            return String.Format(@"(REPLACE({0}, {1}, {2}))", source, match, newValue);
        }

        /// <summary>
        /// CHARINDEX takes the substring first, so the arguments are swapped.
        /// </summary>
        public virtual String FormatFind(String value, String substring)
        {
            return String.Format(@"(CHARINDEX({0}, {1}))", substring, value);
        }

        /// <summary>
        /// The caller must supply the LIKE pattern, wildcards included.
        /// </summary>
        public virtual String FormatContains(String value, String substring)
        {
            return String.Format(@"({0} LIKE {1})", value, substring);
        }

        public virtual String FormatDoesNotContain(String value, String substring)
        {
            return String.Format(@"({0} NOT LIKE {1})", value, substring);
        }

        public virtual String FormatDoesNotBeginWith(String value, String substring)
        {
            return String.Format(@"({0} NOT LIKE {1})", value, substring);
        }
        #endregion

        #region Aggregates

        public virtual String FormatCount(String aggregate)
        {
            return String.Format(@"(COUNT({0}))", aggregate);
        }

        public virtual String FormatCountDistinct(String aggregate)
        {
            return String.Format(@"(COUNT(DISTINCT {0}))", aggregate);
        }

        public virtual String FormatMax(String aggregate)
        {
            return String.Format(@"(MAX({0}))", aggregate);
        }

        public virtual String FormatMin(String aggregate)
        {
            return String.Format(@"(MIN({0}))", aggregate);
        }

        public virtual String FormatSqSum(String aggregate)
        {
            return String.Format(@"(SUM(({0}) * ({0})))", aggregate);
        }

        public virtual String FormatSum(String aggregate)
        {
            return String.Format(@"(SUM({0}))", aggregate);
        }

        public virtual String FormatAverage(String aggregate)
        {
            return String.Format(@"(AVG({0}))", aggregate);
        }

        /// <summary>
        /// Sample standard deviation computed as sqrt((sum of x squared - n * mean squared) / (n -
        /// 1)). Example: values 1, 2, 3 give (14 - 3*4)/2 = 1, so the result is 1. With one row the
        /// divisor is zero.
        /// </summary>
        public virtual String FormatStDev(String aggregate)
        {
            return String.Format(@"(SQRT((SUM({0}*{0}) - COUNT({0})*AVG({0})*AVG({0}))/(COUNT({0})-1)))", aggregate);
        }

        public virtual String FormatStDevP(String aggregate)
        {
            // Population form, dividing by n. The cast to REAL keeps integer sums from being
            // divided as integers. Example: values 1, 2, 3 give 14/3 - 4 = 0.667.
            return String.Format(@"(SQRT(CAST(SUM({0}*{0}) as REAL)/COUNT({0}) - AVG({0})*AVG({0})))", aggregate);
        }

        public virtual String FormatVar(String aggregate)
        {
            // Sample variance, the same formula as FormatStDev without the square root.
            return String.Format(@"((SUM({0}*{0}) - COUNT({0})*AVG({0})*AVG({0}))/(COUNT({0})-1))", aggregate);
        }

        public virtual String FormatVarP(String aggregate)
        {
            return String.Format(@"(CAST(SUM({0}*{0}) as REAL)/COUNT({0}) - AVG({0})*AVG({0}))", aggregate);
        }
        #endregion

        #region Math
        public virtual String FormatAbs(String number)
        {
            return String.Format(@"(ABS({0}))", number);
        }

        public virtual String FormatSqrt(String number)
        {
            return String.Format(@"(SQRT({0}))", number);
        }
        #endregion

        #region More aggregates
        public virtual String FormatSumDistinct(String aggregate)
        {
            return String.Format(@"(SUM(DISTINCT {0}))", aggregate);
        }

        public virtual String FormatAggConcat(String aggregate, String sepatator)
        {
            return String.Format(@"(STRING_AGG({0}, {1}))", aggregate, sepatator);
        }
        #endregion

        #region Window
        public virtual String FormatRank()
        {
            return "RANK()";
        }

        public virtual String FormatDenseRank()
        {
            return "DENSE_RANK()";
        }

        public virtual String FormatRowNumber()
        {
            return "ROW_NUMBER()";
        }

        public virtual String FormatLag(String value)
        {
            return String.Format(@"LAG({0})", value);
        }

        public virtual String FormatLead(String value)
        {
            return String.Format(@"LEAD({0})", value);
        }

        public virtual String FormatFirstValue(String value)
        {
            return String.Format(@"FIRST_VALUE({0})", value);
        }

        /// <summary>
        /// values[0] is the windowed function; the rest (partition, order, frame) go inside OVER.
        /// </summary>
        public virtual String FormatOver(String[] values)
        {
            return String.Format(@"({0} OVER ({1}))", Unwrap(values[0]), String.Join(" ", values.Skip(1)));
        }

        /// <summary>
        /// The windowed function comes formatted like any expression, e.g. "(SUM(x))"; OVER must
        /// follow the call itself, so one pair of enclosing parentheses is removed.
        /// </summary>
        private static String Unwrap(String function)
        {
            if (function == null || function.Length < 2 || function[0] != '(' || function[function.Length - 1] != ')')
                return function;
            var depth = 0;
            for (var i = 0; i < function.Length - 1; i++)
            {
                depth += function[i] == '(' ? 1 : function[i] == ')' ? -1 : 0;
                if (depth == 0)
                    return function;
            }
            return function.Substring(1, function.Length - 2);
        }

        public virtual String FormatPartitionBy(String[] values)
        {
            return "PARTITION BY " + String.Join(", ", values);
        }

        public virtual String FormatOrderBy(String[] values)
        {
            return "ORDER BY " + String.Join(", ", values);
        }

        public virtual String FormatRows(String[] values)
        {
            return "ROWS " + FormatFrameExtent(values);
        }

        public virtual String FormatRange(String[] values)
        {
            return "RANGE " + FormatFrameExtent(values);
        }

        /// <summary>A frame of one bound (its start), or of two: BETWEEN the start AND the end.</summary>
        private static String FormatFrameExtent(String[] values)
        {
            return values.Length == 2 ? String.Format(@"BETWEEN {0} AND {1}", values[0], values[1]) : String.Join(" ", values);
        }

        /// <summary>
        /// One bound of a frame: values[0] its kind (0 the current row, 1 UNBOUNDED PRECEDING,
        /// 2 UNBOUNDED FOLLOWING, 3 n PRECEDING, 4 n FOLLOWING), values[1] the n.
        /// </summary>
        public virtual String FormatWinowFrame(String[] values)
        {
            switch (values[0]?.Trim().Trim('(', ')'))
            {
                case "0": return "CURRENT ROW";
                case "1": return "UNBOUNDED PRECEDING";
                case "2": return "UNBOUNDED FOLLOWING";
                case "3": return values[1] + " PRECEDING";
                case "4": return values[1] + " FOLLOWING";
            }
            return String.Join(" ", values);
        }
        #endregion

    }
}
