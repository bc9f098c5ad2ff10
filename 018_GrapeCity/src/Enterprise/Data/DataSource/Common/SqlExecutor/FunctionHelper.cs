using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.Data.DataSource.Common.Abstraction;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    /// <summary>
    /// Value-level operations of the in-memory SQL executor: null tests, comparisons, arithmetic
    /// (result types from DataTypeConverterMatrix), LIKE and the SQL string and date functions.
    /// Null and DBNull are both SQL NULL.
    /// </summary>
    public static class FunctionHelper
    {
        public static bool IsNull(this object value)
        {
            return value == null || value is DBNull;
        }

        public static bool IsNotNull(this object value)
        {
            return !IsNull(value);
        }

        /// <summary>
        /// ISNULL(value1, value2): value1 unless it is NULL, else value2; type tells the type of the result.
        /// </summary>
        public static object IsNull(object value1, object value2, out Type type)
        {
            var result = IsNull(value1) ? value2 : value1;
            type = IsNull(result) ? typeof(DBNull) : result.GetType();
            return result;
        }

        public static bool Equal(object left, object right)
        {
            return Equal(left, right, null);
        }

        public static bool Equal(object left, object right, Type compatibleType)
        {
            if (IsNull(left) || IsNull(right))
            {
                return false;
            }
            return Compare(left, right) == 0;
        }

        public static bool NotEqual(object left, object right, Type compatibleType)
        {
            if (IsNull(left) || IsNull(right))
            {
                return false;
            }
            return Compare(left, right) != 0;
        }

        public static bool GreaterThan(object left, object right)
        {
            return !IsNull(left) && !IsNull(right) && Compare(left, right) > 0;
        }

        public static bool GreaterThanOrEqual(object left, object right)
        {
            return !IsNull(left) && !IsNull(right) && Compare(left, right) >= 0;
        }

        public static bool LessThan(object left, object right)
        {
            return !IsNull(left) && !IsNull(right) && Compare(left, right) < 0;
        }

        public static bool LessThanOrEqual(object left, object right)
        {
            return !IsNull(left) && !IsNull(right) && Compare(left, right) <= 0;
        }

        private static int Compare(object left, object right)
        {
            if (left is string ls && right is string rs)
            {
                return string.Compare(ls, rs, StringComparison.Ordinal);
            }
            if (IsNumber(left) && IsNumber(right))
            {
                if (left is double || left is float || right is double || right is float)
                {
                    return Convert.ToDouble(left).CompareTo(Convert.ToDouble(right));
                }
                return Convert.ToDecimal(left).CompareTo(Convert.ToDecimal(right));
            }
            if (left.GetType() != right.GetType())
            {
                var (_, compatibleType, converter) = DataTypeConverterMatrix.GetCompatibleTypeConverter(left.GetType(), right.GetType());
                if (converter != null)
                {
                    if (compatibleType == left.GetType()) right = converter(right);
                    else left = converter(left);
                }
            }
            if (left is IComparable comparable)
            {
                return comparable.CompareTo(right);
            }
            return left.Equals(right) ? 0 : string.Compare(left.ToString(), right.ToString(), StringComparison.Ordinal);
        }

        private static bool IsNumber(object value)
        {
            return value.GetType().IsNumericType();
        }

        /// <summary>
        /// True for the integral and floating-point types and decimal.
        /// </summary>
        public static bool IsNumericType(this Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// SQL LIKE: % any run of characters, _ one character, [..] a character set; case-insensitive.
        /// </summary>
        public static bool Like(object value, string pattern)
        {
            if (IsNull(value) || pattern == null)
            {
                return false;
            }
            var regex = new System.Text.StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                var ch = pattern[i];
                switch (ch)
                {
                    case '%': regex.Append(".*"); break;
                    case '_': regex.Append('.'); break;
                    case '[':
                        var end = pattern.IndexOf(']', i + 1);
                        if (end > i)
                        {
                            var set = pattern.Substring(i + 1, end - i - 1);
                            regex.Append('[').Append(set.StartsWith("^") ? "^" + Regex.Escape(set.Substring(1)) : Regex.Escape(set)).Append(']');
                            i = end;
                        }
                        else
                        {
                            regex.Append(Regex.Escape(ch.ToString()));
                        }
                        break;
                    default: regex.Append(Regex.Escape(ch.ToString())); break;
                }
            }
            regex.Append('$');
            return Regex.IsMatch(Convert.ToString(value, CultureInfo.InvariantCulture), regex.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        public static bool NotLike(object value, string pattern)
        {
            if (IsNull(value) || pattern == null)
            {
                return false;
            }
            return !Like(value, pattern);
        }

        public static object Add(object left, object right) => Calculate("+", left, right);

        public static object Sub(object left, object right) => Calculate("-", left, right);

        public static object Mul(object left, object right) => Calculate("*", left, right);

        public static object Div(object left, object right) => Calculate("/", left, right);

        public static object Mod(object left, object right) => Calculate("%", left, right);

        /// <summary>
        /// Applies +, -, *, / or % to two values. The result type comes from DataTypeConverterMatrix; a
        /// NULL operand gives DBNull.
        /// </summary>
        public static object Calculate(string operation, object left, object right)
        {
            if (IsNull(left) || IsNull(right))
            {
                return DBNull.Value;
            }
            var (resultType, op) = DataTypeConverterMatrix.GetOperationResult(operation, left.GetType(), right.GetType());
            if (op != null)
            {
                return op(left, right);
            }
            if (resultType == null)
            {
                throw new InvalidOperationException($"Operator '{operation}' can not be applied to {left.GetType().Name} and {right.GetType().Name}.");
            }
            if (resultType == typeof(string))
            {
                if (operation != "+")
                {
                    throw new InvalidOperationException($"Operator '{operation}' can not be applied to strings.");
                }
                return Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
            }
            if (resultType == typeof(DateTime))
            {
                var date = left is DateTime d ? d : (DateTime)right;
                var other = left is DateTime ? right : left;
                var span = other is TimeSpan ts ? ts : TimeSpan.FromDays(Convert.ToDouble(other));
                return operation == "-" ? date - span : date + span;
            }
            if (resultType == typeof(TimeSpan))
            {
                if (left is DateTime l && right is DateTime r) return l - r;
                var lt = left is TimeSpan a ? a : TimeSpan.FromDays(Convert.ToDouble(left));
                var rt = right is TimeSpan b ? b : TimeSpan.FromDays(Convert.ToDouble(right));
                return operation == "-" ? lt - rt : lt + rt;
            }
            switch (Type.GetTypeCode(resultType))
            {
                case TypeCode.Double:
                case TypeCode.Single:
                    {
                        var l = Convert.ToDouble(left);
                        var r = Convert.ToDouble(right);
                        var value = Apply(operation, l, r);
                        return Convert.ChangeType(value, resultType, CultureInfo.InvariantCulture);
                    }
                case TypeCode.Decimal:
                    return Apply(operation, Convert.ToDecimal(left), Convert.ToDecimal(right));
                case TypeCode.UInt64:
                    return Convert.ChangeType(Apply(operation, Convert.ToDecimal(left), Convert.ToDecimal(right)), resultType, CultureInfo.InvariantCulture);
                default:
                    {
                        var l = Convert.ToInt64(left);
                        var r = Convert.ToInt64(right);
                        long value = operation switch
                        {
                            "+" => l + r,
                            "-" => l - r,
                            "*" => l * r,
                            "/" => l / r,
                            _ => l % r
                        };
                        return Convert.ChangeType(value, resultType, CultureInfo.InvariantCulture);
                    }
            }
        }

        private static double Apply(string operation, double l, double r) => operation switch
        {
            "+" => l + r,
            "-" => l - r,
            "*" => l * r,
            "/" => l / r,
            _ => l % r
        };

        private static decimal Apply(string operation, decimal l, decimal r) => operation switch
        {
            "+" => l + r,
            "-" => l - r,
            "*" => l * r,
            "/" => l / r,
            _ => l % r
        };

        public static int IndexOf(string value, string search, int startIndex)
        {
            if (value == null || search == null)
            {
                return -1;
            }
            if (startIndex < 0 || startIndex > value.Length)
            {
                return -1;
            }
            return value.IndexOf(search, startIndex, StringComparison.Ordinal);
        }

        public static string Format(object value, string format)
        {
            if (IsNull(value))
            {
                return null;
            }
            return value is IFormattable formattable ? formattable.ToString(format, CultureInfo.CurrentCulture) : value.ToString();
        }

        public static string Concat(string[] values)
        {
            return string.Concat(values.Where(v => v != null));
        }

        /// <summary>
        /// SQL SUBSTRING: startIndex is 1-based; the part outside the string is ignored.
        /// </summary>
        public static object Substring(string value, int startIndex, int length)
        {
            if (value == null)
            {
                return null;
            }
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }
            var begin = startIndex - 1;
            var end = begin + length;
            if (begin < 0) begin = 0;
            if (end > value.Length) end = value.Length;
            return end <= begin ? string.Empty : value.Substring(begin, end - begin);
        }

        public static string Left(string value, int length)
        {
            if (value == null) return null;
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            return length >= value.Length ? value : value.Substring(0, length);
        }

        public static string Right(string value, int length)
        {
            if (value == null) return null;
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            return length >= value.Length ? value : value.Substring(value.Length - length);
        }

        public static DateTime DateAdd(EDatePart datePart, int number, DateTime date)
        {
            switch (Normalize(datePart))
            {
                case EDatePart.Year: return date.AddYears(number);
                case EDatePart.Quarter: return date.AddMonths(number * 3);
                case EDatePart.Month: return date.AddMonths(number);
                case EDatePart.DayOfYear:
                case EDatePart.Day:
                case EDatePart.WeekDay: return date.AddDays(number);
                case EDatePart.Week: return date.AddDays(number * 7);
                case EDatePart.Hour: return date.AddHours(number);
                case EDatePart.Minute: return date.AddMinutes(number);
                case EDatePart.Second: return date.AddSeconds(number);
                default: return date.AddMilliseconds(number);
            }
        }

        /// <summary>
        /// SQL DATEDIFF: the number of datePart boundaries crossed between startDate and endDate.
        /// </summary>
        public static double DateDiff(EDatePart datePart, DateTime startDate, DateTime endDate)
        {
            switch (Normalize(datePart))
            {
                case EDatePart.Year: return endDate.Year - startDate.Year;
                case EDatePart.Quarter: return (endDate.Year - startDate.Year) * 4 + ((endDate.Month - 1) / 3 - (startDate.Month - 1) / 3);
                case EDatePart.Month: return (endDate.Year - startDate.Year) * 12 + endDate.Month - startDate.Month;
                case EDatePart.DayOfYear:
                case EDatePart.Day:
                case EDatePart.WeekDay: return (endDate.Date - startDate.Date).TotalDays;
                case EDatePart.Week: return Math.Floor((endDate.Date.AddDays(-(int)endDate.DayOfWeek) - startDate.Date.AddDays(-(int)startDate.DayOfWeek)).TotalDays / 7);
                case EDatePart.Hour: return Math.Floor((Truncate(endDate, TimeSpan.TicksPerHour) - Truncate(startDate, TimeSpan.TicksPerHour)).TotalHours);
                case EDatePart.Minute: return Math.Floor((Truncate(endDate, TimeSpan.TicksPerMinute) - Truncate(startDate, TimeSpan.TicksPerMinute)).TotalMinutes);
                case EDatePart.Second: return Math.Floor((Truncate(endDate, TimeSpan.TicksPerSecond) - Truncate(startDate, TimeSpan.TicksPerSecond)).TotalSeconds);
                default: return Math.Floor((Truncate(endDate, TimeSpan.TicksPerMillisecond) - Truncate(startDate, TimeSpan.TicksPerMillisecond)).TotalMilliseconds);
            }
        }

        public static int DatePart(EDatePart datePart, DateTime date)
        {
            switch (Normalize(datePart))
            {
                case EDatePart.Year: return date.Year;
                case EDatePart.Quarter: return (date.Month - 1) / 3 + 1;
                case EDatePart.Month: return date.Month;
                case EDatePart.DayOfYear: return date.DayOfYear;
                case EDatePart.Day: return date.Day;
                case EDatePart.Week: return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                case EDatePart.WeekDay: return (int)date.DayOfWeek + 1;
                case EDatePart.Hour: return date.Hour;
                case EDatePart.Minute: return date.Minute;
                case EDatePart.Second: return date.Second;
                default: return date.Millisecond;
            }
        }

        /// <summary>
        /// SQL EOMONTH: the last day of the month monthsToAdd months after date.
        /// </summary>
        public static DateTime EOMonth(DateTime date, int monthsToAdd)
        {
            var month = new DateTime(date.Year, date.Month, 1).AddMonths(monthsToAdd);
            return month.AddDays(DateTime.DaysInMonth(month.Year, month.Month) - 1);
        }

        private static DateTime Truncate(DateTime date, long ticks)
        {
            return new DateTime(date.Ticks - date.Ticks % ticks, date.Kind);
        }

        private static EDatePart Normalize(EDatePart datePart)
        {
            switch (datePart)
            {
                case EDatePart.yyyy:
                case EDatePart.yy: return EDatePart.Year;
                case EDatePart.qq:
                case EDatePart.q: return EDatePart.Quarter;
                case EDatePart.mm:
                case EDatePart.m: return EDatePart.Month;
                case EDatePart.dy:
                case EDatePart.y: return EDatePart.DayOfYear;
                case EDatePart.dd:
                case EDatePart.d: return EDatePart.Day;
                case EDatePart.wk:
                case EDatePart.ww: return EDatePart.Week;
                case EDatePart.dw: return EDatePart.WeekDay;
                case EDatePart.hh: return EDatePart.Hour;
                case EDatePart.mi:
                case EDatePart.n: return EDatePart.Minute;
                case EDatePart.ss:
                case EDatePart.s: return EDatePart.Second;
                case EDatePart.ms: return EDatePart.MilliSecond;
                default: return datePart;
            }
        }
    }
}
