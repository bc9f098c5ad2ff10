/*
 * Sets the result type of dividing a value of the first type by one of the second. Numeric pairs
 * take the same result types as addition, so int / int is typed Int32 rather than a floating type.
 * Every cell involving string, bool, object, Guid, byte[], DateTime or DateTimeOffset stays null.
 * A TimeSpan can be divided by integers, float or double, giving TimeSpan, or by another TimeSpan,
 * giving double. Only decimal mixed with float or double also stores a Div_Operation.
 */
using System;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    public partial class DataTypeConverterMatrix
    {
        /// <summary>
        /// Rows follow _fennetixDataTypes order. Unlike the addition table, this one has no string
        /// results, so "a" / 2 and 2 / "a" both get a null result type.
        /// </summary>
        private static void InitDivResults()
        {
            // Types that GetOperationResult maps to object cannot be divided by anything, nor
            // divide anything.
            RegisterDiv<object, object>(null);
            RegisterDiv<object, string>(null);
            RegisterDiv<object, bool>(null);
            RegisterDiv<object, sbyte>(null);
            RegisterDiv<object, byte>(null);
            RegisterDiv<object, char>(null);
            RegisterDiv<object, short>(null);
            RegisterDiv<object, ushort>(null);
            RegisterDiv<object, int>(null);
            RegisterDiv<object, uint>(null);
            RegisterDiv<object, long>(null);
            RegisterDiv<object, ulong>(null);
            RegisterDiv<object, decimal>(null);
            RegisterDiv<object, float>(null);
            RegisterDiv<object, double>(null);
            RegisterDiv<object, TimeSpan>(null);
            RegisterDiv<object, DateTime>(null);
            RegisterDiv<object, DateTimeOffset>(null);
            RegisterDiv<object, Guid>(null);
            RegisterDiv<object, byte[]>(null);

            // No string cell is set, so text is not divided even when it holds a number, such as
            // "8" / 2.
            RegisterDiv<string, object>(null);
            RegisterDiv<string, string>(null);
            RegisterDiv<string, bool>(null);
            RegisterDiv<string, sbyte>(null);
            RegisterDiv<string, byte>(null);
            RegisterDiv<string, char>(null);
            RegisterDiv<string, short>(null);
            RegisterDiv<string, ushort>(null);
            RegisterDiv<string, int>(null);
            RegisterDiv<string, uint>(null);
            RegisterDiv<string, long>(null);
            RegisterDiv<string, ulong>(null);
            RegisterDiv<string, decimal>(null);
            RegisterDiv<string, float>(null);
            RegisterDiv<string, double>(null);
            RegisterDiv<string, TimeSpan>(null);
            RegisterDiv<string, DateTime>(null);
            RegisterDiv<string, DateTimeOffset>(null);
            RegisterDiv<string, Guid>(null);
            RegisterDiv<string, byte[]>(null);

            // bool is not numeric here: true / 1 is null.
            RegisterDiv<bool, object>(null);
            RegisterDiv<bool, string>(null);
            RegisterDiv<bool, bool>(null);
            RegisterDiv<bool, sbyte>(null);
            RegisterDiv<bool, byte>(null);
            RegisterDiv<bool, char>(null);
            RegisterDiv<bool, short>(null);
            RegisterDiv<bool, ushort>(null);
            RegisterDiv<bool, int>(null);
            RegisterDiv<bool, uint>(null);
            RegisterDiv<bool, long>(null);
            RegisterDiv<bool, ulong>(null);
            RegisterDiv<bool, decimal>(null);
            RegisterDiv<bool, float>(null);
            RegisterDiv<bool, double>(null);
            RegisterDiv<bool, TimeSpan>(null);
            RegisterDiv<bool, DateTime>(null);
            RegisterDiv<bool, DateTimeOffset>(null);
            RegisterDiv<bool, Guid>(null);
            RegisterDiv<bool, byte[]>(null);

            // Narrow integers promote to Int32, as in addition: 7 / 2 between sbytes is typed
            // Int32. Div_Operation stays null for these integer cells.
            RegisterDiv<sbyte, object>(null);
            RegisterDiv<sbyte, string>(null);
            RegisterDiv<sbyte, bool>(null);
            RegisterDiv<sbyte, sbyte>(typeof(Int32));
            RegisterDiv<sbyte, byte>(typeof(Int32));
            RegisterDiv<sbyte, char>(typeof(Int32));
            RegisterDiv<sbyte, short>(typeof(Int32));
            RegisterDiv<sbyte, ushort>(typeof(Int32));
            RegisterDiv<sbyte, int>(typeof(Int32));
            // sbyte / uint is Int64, the smallest signed type spanning both ranges.
            RegisterDiv<sbyte, uint>(typeof(Int64));
            RegisterDiv<sbyte, long>(typeof(Int64));
            // This cell is null, because no integer type spans a negative sbyte and all of ulong.
            RegisterDiv<sbyte, ulong>(null);
            // An integer divided by decimal is Decimal; divided by float or double, the result
            // takes the floating type.
            RegisterDiv<sbyte, decimal>(typeof(Decimal));
            RegisterDiv<sbyte, float>(typeof(float));
            RegisterDiv<sbyte, double>(typeof(double));
            // A number cannot be divided by a duration or a date, so these cells are null.
            RegisterDiv<sbyte, TimeSpan>(null);
            RegisterDiv<sbyte, DateTime>(null);
            RegisterDiv<sbyte, DateTimeOffset>(null);
            RegisterDiv<sbyte, Guid>(null);
            RegisterDiv<sbyte, byte[]>(null);

            // Unsigned rows keep unsigned results: byte / uint is UInt32 and byte / ulong is
            // UInt64.
            RegisterDiv<byte, object>(null);
            RegisterDiv<byte, string>(null);
            RegisterDiv<byte, bool>(null);
            RegisterDiv<byte, sbyte>(typeof(Int32));
            RegisterDiv<byte, byte>(typeof(Int32));
            RegisterDiv<byte, char>(typeof(Int32));
            RegisterDiv<byte, short>(typeof(Int32));
            RegisterDiv<byte, ushort>(typeof(Int32));
            RegisterDiv<byte, int>(typeof(Int32));
            RegisterDiv<byte, uint>(typeof(UInt32));
            RegisterDiv<byte, long>(typeof(Int64));
            RegisterDiv<byte, ulong>(typeof(UInt64));
            RegisterDiv<byte, decimal>(typeof(Decimal));
            RegisterDiv<byte, float>(typeof(float));
            RegisterDiv<byte, double>(typeof(double));
            RegisterDiv<byte, TimeSpan>(null);
            RegisterDiv<byte, DateTime>(null);
            RegisterDiv<byte, DateTimeOffset>(null);
            RegisterDiv<byte, Guid>(null);
            RegisterDiv<byte, byte[]>(null);

            // char divides like ushort: 'd' / 2 is typed Int32.
            RegisterDiv<char, object>(null);
            RegisterDiv<char, string>(null);
            RegisterDiv<char, bool>(null);
            RegisterDiv<char, sbyte>(typeof(Int32));
            RegisterDiv<char, byte>(typeof(Int32));
            RegisterDiv<char, char>(typeof(Int32));
            RegisterDiv<char, short>(typeof(Int32));
            RegisterDiv<char, ushort>(typeof(Int32));
            RegisterDiv<char, int>(typeof(Int32));
            RegisterDiv<char, uint>(typeof(UInt32));
            RegisterDiv<char, long>(typeof(Int64));
            RegisterDiv<char, ulong>(typeof(UInt64));
            RegisterDiv<char, decimal>(typeof(Decimal));
            RegisterDiv<char, float>(typeof(float));
            RegisterDiv<char, double>(typeof(double));
            RegisterDiv<char, TimeSpan>(null);
            RegisterDiv<char, DateTime>(null);
            RegisterDiv<char, DateTimeOffset>(null);
            RegisterDiv<char, Guid>(null);
            RegisterDiv<char, byte[]>(null);

            // The short row repeats the sbyte row: uint widens to Int64, and ulong is refused.
            RegisterDiv<short, object>(null);
            RegisterDiv<short, string>(null);
            RegisterDiv<short, bool>(null);
            RegisterDiv<short, sbyte>(typeof(Int32));
            RegisterDiv<short, byte>(typeof(Int32));
            RegisterDiv<short, char>(typeof(Int32));
            RegisterDiv<short, short>(typeof(Int32));
            RegisterDiv<short, ushort>(typeof(Int32));
            RegisterDiv<short, int>(typeof(Int32));
            RegisterDiv<short, uint>(typeof(Int64));
            RegisterDiv<short, long>(typeof(Int64));
            RegisterDiv<short, ulong>(null);
            RegisterDiv<short, decimal>(typeof(Decimal));
            RegisterDiv<short, float>(typeof(float));
            RegisterDiv<short, double>(typeof(double));
            RegisterDiv<short, TimeSpan>(null);
            RegisterDiv<short, DateTime>(null);
            RegisterDiv<short, DateTimeOffset>(null);
            RegisterDiv<short, Guid>(null);
            RegisterDiv<short, byte[]>(null);

            // The ushort row repeats the byte row.
            RegisterDiv<ushort, object>(null);
            RegisterDiv<ushort, string>(null);
            RegisterDiv<ushort, bool>(null);
            RegisterDiv<ushort, sbyte>(typeof(Int32));
            RegisterDiv<ushort, byte>(typeof(Int32));
            RegisterDiv<ushort, char>(typeof(Int32));
            RegisterDiv<ushort, short>(typeof(Int32));
            RegisterDiv<ushort, ushort>(typeof(Int32));
            RegisterDiv<ushort, int>(typeof(Int32));
            RegisterDiv<ushort, uint>(typeof(UInt32));
            RegisterDiv<ushort, long>(typeof(Int64));
            RegisterDiv<ushort, ulong>(typeof(UInt64));
            RegisterDiv<ushort, decimal>(typeof(Decimal));
            RegisterDiv<ushort, float>(typeof(float));
            RegisterDiv<ushort, double>(typeof(double));
            RegisterDiv<ushort, TimeSpan>(null);
            RegisterDiv<ushort, DateTime>(null);
            RegisterDiv<ushort, DateTimeOffset>(null);
            RegisterDiv<ushort, Guid>(null);
            RegisterDiv<ushort, byte[]>(null);

            // int / uint widens to Int64, and int / ulong is null.
            RegisterDiv<int, object>(null);
            RegisterDiv<int, string>(null);
            RegisterDiv<int, bool>(null);
            RegisterDiv<int, sbyte>(typeof(Int32));
            RegisterDiv<int, byte>(typeof(Int32));
            RegisterDiv<int, char>(typeof(Int32));
            RegisterDiv<int, short>(typeof(Int32));
            RegisterDiv<int, ushort>(typeof(Int32));
            RegisterDiv<int, int>(typeof(Int32));
            RegisterDiv<int, uint>(typeof(Int64));
            RegisterDiv<int, long>(typeof(Int64));
            RegisterDiv<int, ulong>(null);
            RegisterDiv<int, decimal>(typeof(Decimal));
            RegisterDiv<int, float>(typeof(float));
            RegisterDiv<int, double>(typeof(double));
            RegisterDiv<int, TimeSpan>(null);
            RegisterDiv<int, DateTime>(null);
            RegisterDiv<int, DateTimeOffset>(null);
            RegisterDiv<int, Guid>(null);
            RegisterDiv<int, byte[]>(null);

            // uint divided by a signed type narrower than long widens to Int64; divided by an
            // unsigned type, it stays UInt32. So uint / int is Int64 and uint / ushort is UInt32.
            RegisterDiv<uint, object>(null);
            RegisterDiv<uint, string>(null);
            RegisterDiv<uint, bool>(null);
            RegisterDiv<uint, sbyte>(typeof(Int64));
            RegisterDiv<uint, byte>(typeof(UInt32));
            RegisterDiv<uint, char>(typeof(UInt32));
            RegisterDiv<uint, short>(typeof(Int64));
            RegisterDiv<uint, ushort>(typeof(UInt32));
            RegisterDiv<uint, int>(typeof(Int64));
            RegisterDiv<uint, uint>(typeof(UInt32));
            RegisterDiv<uint, long>(typeof(Int64));
            RegisterDiv<uint, ulong>(typeof(UInt64));
            RegisterDiv<uint, decimal>(typeof(Decimal));
            RegisterDiv<uint, float>(typeof(float));
            RegisterDiv<uint, double>(typeof(double));
            RegisterDiv<uint, TimeSpan>(null);
            RegisterDiv<uint, DateTime>(null);
            RegisterDiv<uint, DateTimeOffset>(null);
            RegisterDiv<uint, Guid>(null);
            RegisterDiv<uint, byte[]>(null);

            // long divided by any integer except ulong is Int64.
            RegisterDiv<long, object>(null);
            RegisterDiv<long, string>(null);
            RegisterDiv<long, bool>(null);
            RegisterDiv<long, sbyte>(typeof(Int64));
            RegisterDiv<long, byte>(typeof(Int64));
            RegisterDiv<long, char>(typeof(Int64));
            RegisterDiv<long, short>(typeof(Int64));
            RegisterDiv<long, ushort>(typeof(Int64));
            RegisterDiv<long, int>(typeof(Int64));
            RegisterDiv<long, uint>(typeof(Int64));
            RegisterDiv<long, long>(typeof(Int64));
            RegisterDiv<long, ulong>(null);
            RegisterDiv<long, decimal>(typeof(Decimal));
            RegisterDiv<long, float>(typeof(float));
            RegisterDiv<long, double>(typeof(double));
            RegisterDiv<long, TimeSpan>(null);
            RegisterDiv<long, DateTime>(null);
            RegisterDiv<long, DateTimeOffset>(null);
            RegisterDiv<long, Guid>(null);
            RegisterDiv<long, byte[]>(null);

            // ulong refuses signed divisors: ulong / int is null, while ulong / uint is UInt64.
            RegisterDiv<ulong, object>(null);
            RegisterDiv<ulong, string>(null);
            RegisterDiv<ulong, bool>(null);
            RegisterDiv<ulong, sbyte>(null);
            RegisterDiv<ulong, byte>(typeof(UInt64));
            RegisterDiv<ulong, char>(typeof(UInt64));
            RegisterDiv<ulong, short>(null);
            RegisterDiv<ulong, ushort>(typeof(UInt64));
            RegisterDiv<ulong, int>(null);
            RegisterDiv<ulong, uint>(typeof(UInt64));
            RegisterDiv<ulong, long>(null);
            RegisterDiv<ulong, ulong>(typeof(UInt64));
            RegisterDiv<ulong, decimal>(typeof(Decimal));
            RegisterDiv<ulong, float>(typeof(float));
            RegisterDiv<ulong, double>(typeof(double));
            RegisterDiv<ulong, TimeSpan>(null);
            RegisterDiv<ulong, DateTime>(null);
            RegisterDiv<ulong, DateTimeOffset>(null);
            RegisterDiv<ulong, Guid>(null);
            RegisterDiv<ulong, byte[]>(null);

            // A decimal divided by any integer stays Decimal.
            RegisterDiv<decimal, object>(null);
            RegisterDiv<decimal, string>(null);
            RegisterDiv<decimal, bool>(null);
            RegisterDiv<decimal, sbyte>(typeof(Decimal));
            RegisterDiv<decimal, byte>(typeof(Decimal));
            RegisterDiv<decimal, char>(typeof(Decimal));
            RegisterDiv<decimal, short>(typeof(Decimal));
            RegisterDiv<decimal, ushort>(typeof(Decimal));
            RegisterDiv<decimal, int>(typeof(Decimal));
            RegisterDiv<decimal, uint>(typeof(Decimal));
            RegisterDiv<decimal, long>(typeof(Decimal));
            RegisterDiv<decimal, ulong>(typeof(Decimal));
            RegisterDiv<decimal, decimal>(typeof(Decimal));
            // Divides in float after converting the decimal. A zero float divisor gives infinity
            // or NaN, whereas decimal division by zero throws DivideByZeroException.
            RegisterDiv<decimal, float, float>((dec, flt) => Convert.ToSingle(dec) / flt);
            // Double version: 1m / 0.0 converts to 1.0 / 0.0 and yields positive infinity.
            RegisterDiv<decimal, double, double>((dec, dbl) => Convert.ToDouble(dec) / dbl);
            RegisterDiv<decimal, TimeSpan>(null);
            RegisterDiv<decimal, DateTime>(null);
            RegisterDiv<decimal, DateTimeOffset>(null);
            RegisterDiv<decimal, Guid>(null);
            RegisterDiv<decimal, byte[]>(null);

            // float divided by any integer is float.
            RegisterDiv<float, object>(null);
            RegisterDiv<float, string>(null);
            RegisterDiv<float, bool>(null);
            RegisterDiv<float, sbyte>(typeof(float));
            RegisterDiv<float, byte>(typeof(float));
            RegisterDiv<float, char>(typeof(float));
            RegisterDiv<float, short>(typeof(float));
            RegisterDiv<float, ushort>(typeof(float));
            RegisterDiv<float, int>(typeof(float));
            RegisterDiv<float, uint>(typeof(float));
            RegisterDiv<float, long>(typeof(float));
            RegisterDiv<float, ulong>(typeof(float));
            // float / 0m converts the divisor to 0f first, so the result is infinity or NaN rather
            // than an exception.
            RegisterDiv<float, decimal, float>((flt, dec) => flt / Convert.ToSingle(dec));
            RegisterDiv<float, float>(typeof(float));
            // float / double widens to double.
            RegisterDiv<float, double>(typeof(double));
            RegisterDiv<float, TimeSpan>(null);
            RegisterDiv<float, DateTime>(null);
            RegisterDiv<float, DateTimeOffset>(null);
            RegisterDiv<float, Guid>(null);
            RegisterDiv<float, byte[]>(null);

            // double divided by any numeric type is double.
            RegisterDiv<double, object>(null);
            RegisterDiv<double, string>(null);
            RegisterDiv<double, bool>(null);
            RegisterDiv<double, sbyte>(typeof(double));
            RegisterDiv<double, byte>(typeof(double));
            RegisterDiv<double, char>(typeof(double));
            RegisterDiv<double, short>(typeof(double));
            RegisterDiv<double, ushort>(typeof(double));
            RegisterDiv<double, int>(typeof(double));
            RegisterDiv<double, uint>(typeof(double));
            RegisterDiv<double, long>(typeof(double));
            RegisterDiv<double, ulong>(typeof(double));
            // The operands must be a boxed double followed by a boxed decimal, since the wrapper
            // unboxes without converting.
            RegisterDiv<double, decimal, double>((dbl, dec) => dbl / Convert.ToDouble(dec));
            RegisterDiv<double, float>(typeof(double));
            RegisterDiv<double, double>(typeof(double));
            RegisterDiv<double, TimeSpan>(null);
            RegisterDiv<double, DateTime>(null);
            RegisterDiv<double, DateTimeOffset>(null);
            RegisterDiv<double, Guid>(null);
            RegisterDiv<double, byte[]>(null);

            // Dividing a duration by an integer, char, float or double keeps TimeSpan: one hour
            // divided by 4 is typed TimeSpan.
            RegisterDiv<TimeSpan, object>(null);
            RegisterDiv<TimeSpan, string>(null);
            RegisterDiv<TimeSpan, bool>(null);
            RegisterDiv<TimeSpan, sbyte>(typeof(TimeSpan));
            RegisterDiv<TimeSpan, byte>(typeof(TimeSpan));
            RegisterDiv<TimeSpan, char>(typeof(TimeSpan));
            RegisterDiv<TimeSpan, short>(typeof(TimeSpan));
            RegisterDiv<TimeSpan, ushort>(typeof(TimeSpan));
            RegisterDiv<TimeSpan, int>(typeof(TimeSpan));
            RegisterDiv<TimeSpan, uint>(typeof(TimeSpan));
            RegisterDiv<TimeSpan, long>(typeof(TimeSpan));
            RegisterDiv<TimeSpan, ulong>(typeof(TimeSpan));
            // A decimal divisor is refused here, although float and double divisors are accepted.
            RegisterDiv<TimeSpan, decimal>(null);
            RegisterDiv<TimeSpan, float>(typeof(TimeSpan));
            RegisterDiv<TimeSpan, double>(typeof(TimeSpan));
            // A duration over a duration is a ratio typed double: 90 minutes over 30 minutes gives
            // 3.
            RegisterDiv<TimeSpan, TimeSpan>(typeof(double));
            RegisterDiv<TimeSpan, DateTime>(null);
            RegisterDiv<TimeSpan, DateTimeOffset>(null);
            RegisterDiv<TimeSpan, Guid>(null);
            RegisterDiv<TimeSpan, byte[]>(null);

            // Dates cannot be divided in either position. This row and the DateTime column of
            // every other row are null.
            RegisterDiv<DateTime, object>(null);
            RegisterDiv<DateTime, string>(null);
            RegisterDiv<DateTime, bool>(null);
            RegisterDiv<DateTime, sbyte>(null);
            RegisterDiv<DateTime, byte>(null);
            RegisterDiv<DateTime, char>(null);
            RegisterDiv<DateTime, short>(null);
            RegisterDiv<DateTime, ushort>(null);
            RegisterDiv<DateTime, int>(null);
            RegisterDiv<DateTime, uint>(null);
            RegisterDiv<DateTime, long>(null);
            RegisterDiv<DateTime, ulong>(null);
            RegisterDiv<DateTime, decimal>(null);
            RegisterDiv<DateTime, float>(null);
            RegisterDiv<DateTime, double>(null);
            RegisterDiv<DateTime, TimeSpan>(null);
            RegisterDiv<DateTime, DateTime>(null);
            RegisterDiv<DateTime, DateTimeOffset>(null);
            RegisterDiv<DateTime, Guid>(null);
            RegisterDiv<DateTime, byte[]>(null);

            // DateTimeOffset follows DateTime: the whole row is null.
            RegisterDiv<DateTimeOffset, object>(null);
            RegisterDiv<DateTimeOffset, string>(null);
            RegisterDiv<DateTimeOffset, bool>(null);
            RegisterDiv<DateTimeOffset, sbyte>(null);
            RegisterDiv<DateTimeOffset, byte>(null);
            RegisterDiv<DateTimeOffset, char>(null);
            RegisterDiv<DateTimeOffset, short>(null);
            RegisterDiv<DateTimeOffset, ushort>(null);
            RegisterDiv<DateTimeOffset, int>(null);
            RegisterDiv<DateTimeOffset, uint>(null);
            RegisterDiv<DateTimeOffset, long>(null);
            RegisterDiv<DateTimeOffset, ulong>(null);
            RegisterDiv<DateTimeOffset, decimal>(null);
            RegisterDiv<DateTimeOffset, float>(null);
            RegisterDiv<DateTimeOffset, double>(null);
            RegisterDiv<DateTimeOffset, TimeSpan>(null);
            RegisterDiv<DateTimeOffset, DateTime>(null);
            RegisterDiv<DateTimeOffset, DateTimeOffset>(null);
            RegisterDiv<DateTimeOffset, Guid>(null);
            RegisterDiv<DateTimeOffset, byte[]>(null);

            // Guid values take no division; the whole row is null.
            RegisterDiv<Guid, object>(null);
            RegisterDiv<Guid, string>(null);
            RegisterDiv<Guid, bool>(null);
            RegisterDiv<Guid, sbyte>(null);
            RegisterDiv<Guid, byte>(null);
            RegisterDiv<Guid, char>(null);
            RegisterDiv<Guid, short>(null);
            RegisterDiv<Guid, ushort>(null);
            RegisterDiv<Guid, int>(null);
            RegisterDiv<Guid, uint>(null);
            RegisterDiv<Guid, long>(null);
            RegisterDiv<Guid, ulong>(null);
            RegisterDiv<Guid, decimal>(null);
            RegisterDiv<Guid, float>(null);
            RegisterDiv<Guid, double>(null);
            RegisterDiv<Guid, TimeSpan>(null);
            RegisterDiv<Guid, DateTime>(null);
            RegisterDiv<Guid, DateTimeOffset>(null);
            RegisterDiv<Guid, Guid>(null);
            RegisterDiv<Guid, byte[]>(null);

            // This row is null as well. With it, every one of the four hundred pairs has a
            // Div_ResultType written, even if that value is null.
            RegisterDiv<byte[], object>(null);
            RegisterDiv<byte[], string>(null);
            RegisterDiv<byte[], bool>(null);
            RegisterDiv<byte[], sbyte>(null);
            RegisterDiv<byte[], byte>(null);
            RegisterDiv<byte[], char>(null);
            RegisterDiv<byte[], short>(null);
            RegisterDiv<byte[], ushort>(null);
            RegisterDiv<byte[], int>(null);
            RegisterDiv<byte[], uint>(null);
            RegisterDiv<byte[], long>(null);
            RegisterDiv<byte[], ulong>(null);
            RegisterDiv<byte[], decimal>(null);
            RegisterDiv<byte[], float>(null);
            RegisterDiv<byte[], double>(null);
            RegisterDiv<byte[], TimeSpan>(null);
            RegisterDiv<byte[], DateTime>(null);
            RegisterDiv<byte[], DateTimeOffset>(null);
            RegisterDiv<byte[], Guid>(null);
            RegisterDiv<byte[], byte[]>(null);
        }
    }
}
