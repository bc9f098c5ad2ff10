/*
 * Sets the result type of multiplying a value of the first type by one of the second. Numeric
 * pairs take the same result types as addition. Any integer, char or binary floating value times a
 * TimeSpan, in either order, gives TimeSpan, while decimal or bool times TimeSpan, and TimeSpan
 * times TimeSpan, are refused. Strings, object, Guid, byte[] and both date types take no part. The
 * four decimal-with-float-or-double pairs also store a Mul_Operation computed in the floating
 * type.
 */
using System;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    public partial class DataTypeConverterMatrix
    {
        /// <summary>
        /// Rows follow _fennetixDataTypes order. This is the only table where a number on the left
        /// combines with a TimeSpan on the right.
        /// </summary>
        private static void InitMulResults()
        {
            // Types mapped to object by GetOperationResult multiply with nothing.
            RegisterMul<object, object>(null);
            RegisterMul<object, string>(null);
            RegisterMul<object, bool>(null);
            RegisterMul<object, sbyte>(null);
            RegisterMul<object, byte>(null);
            RegisterMul<object, char>(null);
            RegisterMul<object, short>(null);
            RegisterMul<object, ushort>(null);
            RegisterMul<object, int>(null);
            RegisterMul<object, uint>(null);
            RegisterMul<object, long>(null);
            RegisterMul<object, ulong>(null);
            RegisterMul<object, decimal>(null);
            RegisterMul<object, float>(null);
            RegisterMul<object, double>(null);
            RegisterMul<object, TimeSpan>(null);
            RegisterMul<object, DateTime>(null);
            RegisterMul<object, DateTimeOffset>(null);
            RegisterMul<object, Guid>(null);
            RegisterMul<object, byte[]>(null);

            // There is no string repetition: "ab" * 3 has a null result type.
            RegisterMul<string, object>(null);
            RegisterMul<string, string>(null);
            RegisterMul<string, bool>(null);
            RegisterMul<string, sbyte>(null);
            RegisterMul<string, byte>(null);
            RegisterMul<string, char>(null);
            RegisterMul<string, short>(null);
            RegisterMul<string, ushort>(null);
            RegisterMul<string, int>(null);
            RegisterMul<string, uint>(null);
            RegisterMul<string, long>(null);
            RegisterMul<string, ulong>(null);
            RegisterMul<string, decimal>(null);
            RegisterMul<string, float>(null);
            RegisterMul<string, double>(null);
            RegisterMul<string, TimeSpan>(null);
            RegisterMul<string, DateTime>(null);
            RegisterMul<string, DateTimeOffset>(null);
            RegisterMul<string, Guid>(null);
            RegisterMul<string, byte[]>(null);

            // bool * number is null.
            RegisterMul<bool, object>(null);
            RegisterMul<bool, string>(null);
            RegisterMul<bool, bool>(null);
            RegisterMul<bool, sbyte>(null);
            RegisterMul<bool, byte>(null);
            RegisterMul<bool, char>(null);
            RegisterMul<bool, short>(null);
            RegisterMul<bool, ushort>(null);
            RegisterMul<bool, int>(null);
            RegisterMul<bool, uint>(null);
            RegisterMul<bool, long>(null);
            RegisterMul<bool, ulong>(null);
            RegisterMul<bool, decimal>(null);
            RegisterMul<bool, float>(null);
            RegisterMul<bool, double>(null);
            RegisterMul<bool, TimeSpan>(null);
            RegisterMul<bool, DateTime>(null);
            RegisterMul<bool, DateTimeOffset>(null);
            RegisterMul<bool, Guid>(null);
            RegisterMul<bool, byte[]>(null);

            // The sbyte row promotes as in addition: sbyte 100 * sbyte 100 is typed Int32, where
            // 10000 fits.
            RegisterMul<sbyte, object>(null);
            RegisterMul<sbyte, string>(null);
            RegisterMul<sbyte, bool>(null);
            RegisterMul<sbyte, sbyte>(typeof(Int32));
            RegisterMul<sbyte, byte>(typeof(Int32));
            RegisterMul<sbyte, char>(typeof(Int32));
            RegisterMul<sbyte, short>(typeof(Int32));
            RegisterMul<sbyte, ushort>(typeof(Int32));
            RegisterMul<sbyte, int>(typeof(Int32));
            // sbyte * uint is Int64, the smallest signed type covering both ranges.
            RegisterMul<sbyte, uint>(typeof(Int64));
            RegisterMul<sbyte, long>(typeof(Int64));
            // This cell is null, as for every signed type paired with ulong.
            RegisterMul<sbyte, ulong>(null);
            // With decimal, float or double, the product takes that type.
            RegisterMul<sbyte, decimal>(typeof(Decimal));
            RegisterMul<sbyte, float>(typeof(float));
            RegisterMul<sbyte, double>(typeof(double));
            // A count times a duration is a duration: sbyte 3 * one minute is typed TimeSpan.
            RegisterMul<sbyte, TimeSpan>(typeof(TimeSpan));
            RegisterMul<sbyte, DateTime>(null);
            RegisterMul<sbyte, DateTimeOffset>(null);
            RegisterMul<sbyte, Guid>(null);
            RegisterMul<sbyte, byte[]>(null);

            // Unsigned byte gives byte * uint as UInt32 and byte * ulong as UInt64.
            RegisterMul<byte, object>(null);
            RegisterMul<byte, string>(null);
            RegisterMul<byte, bool>(null);
            RegisterMul<byte, sbyte>(typeof(Int32));
            RegisterMul<byte, byte>(typeof(Int32));
            RegisterMul<byte, char>(typeof(Int32));
            RegisterMul<byte, short>(typeof(Int32));
            RegisterMul<byte, ushort>(typeof(Int32));
            RegisterMul<byte, int>(typeof(Int32));
            RegisterMul<byte, uint>(typeof(UInt32));
            RegisterMul<byte, long>(typeof(Int64));
            RegisterMul<byte, ulong>(typeof(UInt64));
            RegisterMul<byte, decimal>(typeof(Decimal));
            RegisterMul<byte, float>(typeof(float));
            RegisterMul<byte, double>(typeof(double));
            RegisterMul<byte, TimeSpan>(typeof(TimeSpan));
            RegisterMul<byte, DateTime>(null);
            RegisterMul<byte, DateTimeOffset>(null);
            RegisterMul<byte, Guid>(null);
            RegisterMul<byte, byte[]>(null);

            // char multiplies like ushort: 'A' * 2 is typed Int32, and char * TimeSpan is allowed.
            RegisterMul<char, object>(null);
            RegisterMul<char, string>(null);
            RegisterMul<char, bool>(null);
            RegisterMul<char, sbyte>(typeof(Int32));
            RegisterMul<char, byte>(typeof(Int32));
            RegisterMul<char, char>(typeof(Int32));
            RegisterMul<char, short>(typeof(Int32));
            RegisterMul<char, ushort>(typeof(Int32));
            RegisterMul<char, int>(typeof(Int32));
            RegisterMul<char, uint>(typeof(UInt32));
            RegisterMul<char, long>(typeof(Int64));
            RegisterMul<char, ulong>(typeof(UInt64));
            RegisterMul<char, decimal>(typeof(Decimal));
            RegisterMul<char, float>(typeof(float));
            RegisterMul<char, double>(typeof(double));
            RegisterMul<char, TimeSpan>(typeof(TimeSpan));
            RegisterMul<char, DateTime>(null);
            RegisterMul<char, DateTimeOffset>(null);
            RegisterMul<char, Guid>(null);
            RegisterMul<char, byte[]>(null);

            // The short row repeats the sbyte row, TimeSpan column included.
            RegisterMul<short, object>(null);
            RegisterMul<short, string>(null);
            RegisterMul<short, bool>(null);
            RegisterMul<short, sbyte>(typeof(Int32));
            RegisterMul<short, byte>(typeof(Int32));
            RegisterMul<short, char>(typeof(Int32));
            RegisterMul<short, short>(typeof(Int32));
            RegisterMul<short, ushort>(typeof(Int32));
            RegisterMul<short, int>(typeof(Int32));
            RegisterMul<short, uint>(typeof(Int64));
            RegisterMul<short, long>(typeof(Int64));
            RegisterMul<short, ulong>(null);
            RegisterMul<short, decimal>(typeof(Decimal));
            RegisterMul<short, float>(typeof(float));
            RegisterMul<short, double>(typeof(double));
            RegisterMul<short, TimeSpan>(typeof(TimeSpan));
            RegisterMul<short, DateTime>(null);
            RegisterMul<short, DateTimeOffset>(null);
            RegisterMul<short, Guid>(null);
            RegisterMul<short, byte[]>(null);

            // The ushort row repeats the byte row.
            RegisterMul<ushort, object>(null);
            RegisterMul<ushort, string>(null);
            RegisterMul<ushort, bool>(null);
            RegisterMul<ushort, sbyte>(typeof(Int32));
            RegisterMul<ushort, byte>(typeof(Int32));
            RegisterMul<ushort, char>(typeof(Int32));
            RegisterMul<ushort, short>(typeof(Int32));
            RegisterMul<ushort, ushort>(typeof(Int32));
            RegisterMul<ushort, int>(typeof(Int32));
            RegisterMul<ushort, uint>(typeof(UInt32));
            RegisterMul<ushort, long>(typeof(Int64));
            RegisterMul<ushort, ulong>(typeof(UInt64));
            RegisterMul<ushort, decimal>(typeof(Decimal));
            RegisterMul<ushort, float>(typeof(float));
            RegisterMul<ushort, double>(typeof(double));
            RegisterMul<ushort, TimeSpan>(typeof(TimeSpan));
            RegisterMul<ushort, DateTime>(null);
            RegisterMul<ushort, DateTimeOffset>(null);
            RegisterMul<ushort, Guid>(null);
            RegisterMul<ushort, byte[]>(null);

            // int * int stays Int32 even when the product cannot fit, as with 50000 * 50000. The
            // table widens only when signedness differs.
            RegisterMul<int, object>(null);
            RegisterMul<int, string>(null);
            RegisterMul<int, bool>(null);
            RegisterMul<int, sbyte>(typeof(Int32));
            RegisterMul<int, byte>(typeof(Int32));
            RegisterMul<int, char>(typeof(Int32));
            RegisterMul<int, short>(typeof(Int32));
            RegisterMul<int, ushort>(typeof(Int32));
            RegisterMul<int, int>(typeof(Int32));
            // int * uint is Int64.
            RegisterMul<int, uint>(typeof(Int64));
            RegisterMul<int, long>(typeof(Int64));
            RegisterMul<int, ulong>(null);
            RegisterMul<int, decimal>(typeof(Decimal));
            RegisterMul<int, float>(typeof(float));
            RegisterMul<int, double>(typeof(double));
            RegisterMul<int, TimeSpan>(typeof(TimeSpan));
            RegisterMul<int, DateTime>(null);
            RegisterMul<int, DateTimeOffset>(null);
            RegisterMul<int, Guid>(null);
            RegisterMul<int, byte[]>(null);

            // uint times a signed type narrower than long is Int64; times an unsigned type, UInt32
            // or UInt64.
            RegisterMul<uint, object>(null);
            RegisterMul<uint, string>(null);
            RegisterMul<uint, bool>(null);
            RegisterMul<uint, sbyte>(typeof(Int64));
            RegisterMul<uint, byte>(typeof(UInt32));
            RegisterMul<uint, char>(typeof(UInt32));
            RegisterMul<uint, short>(typeof(Int64));
            RegisterMul<uint, ushort>(typeof(UInt32));
            RegisterMul<uint, int>(typeof(Int64));
            RegisterMul<uint, uint>(typeof(UInt32));
            RegisterMul<uint, long>(typeof(Int64));
            RegisterMul<uint, ulong>(typeof(UInt64));
            RegisterMul<uint, decimal>(typeof(Decimal));
            RegisterMul<uint, float>(typeof(float));
            RegisterMul<uint, double>(typeof(double));
            RegisterMul<uint, TimeSpan>(typeof(TimeSpan));
            RegisterMul<uint, DateTime>(null);
            RegisterMul<uint, DateTimeOffset>(null);
            RegisterMul<uint, Guid>(null);
            RegisterMul<uint, byte[]>(null);

            // long times any integer except ulong is Int64.
            RegisterMul<long, object>(null);
            RegisterMul<long, string>(null);
            RegisterMul<long, bool>(null);
            RegisterMul<long, sbyte>(typeof(Int64));
            RegisterMul<long, byte>(typeof(Int64));
            RegisterMul<long, char>(typeof(Int64));
            RegisterMul<long, short>(typeof(Int64));
            RegisterMul<long, ushort>(typeof(Int64));
            RegisterMul<long, int>(typeof(Int64));
            RegisterMul<long, uint>(typeof(Int64));
            RegisterMul<long, long>(typeof(Int64));
            RegisterMul<long, ulong>(null);
            RegisterMul<long, decimal>(typeof(Decimal));
            RegisterMul<long, float>(typeof(float));
            RegisterMul<long, double>(typeof(double));
            RegisterMul<long, TimeSpan>(typeof(TimeSpan));
            RegisterMul<long, DateTime>(null);
            RegisterMul<long, DateTimeOffset>(null);
            RegisterMul<long, Guid>(null);
            RegisterMul<long, byte[]>(null);

            // ulong refuses signed partners, but ulong * TimeSpan is still typed TimeSpan.
            RegisterMul<ulong, object>(null);
            RegisterMul<ulong, string>(null);
            RegisterMul<ulong, bool>(null);
            RegisterMul<ulong, sbyte>(null);
            RegisterMul<ulong, byte>(typeof(UInt64));
            RegisterMul<ulong, char>(typeof(UInt64));
            RegisterMul<ulong, short>(null);
            RegisterMul<ulong, ushort>(typeof(UInt64));
            RegisterMul<ulong, int>(null);
            RegisterMul<ulong, uint>(typeof(UInt64));
            RegisterMul<ulong, long>(null);
            RegisterMul<ulong, ulong>(typeof(UInt64));
            RegisterMul<ulong, decimal>(typeof(Decimal));
            RegisterMul<ulong, float>(typeof(float));
            RegisterMul<ulong, double>(typeof(double));
            RegisterMul<ulong, TimeSpan>(typeof(TimeSpan));
            RegisterMul<ulong, DateTime>(null);
            RegisterMul<ulong, DateTimeOffset>(null);
            RegisterMul<ulong, Guid>(null);
            RegisterMul<ulong, byte[]>(null);

            // decimal times any integer stays Decimal.
            RegisterMul<decimal, object>(null);
            RegisterMul<decimal, string>(null);
            RegisterMul<decimal, bool>(null);
            RegisterMul<decimal, sbyte>(typeof(Decimal));
            RegisterMul<decimal, byte>(typeof(Decimal));
            RegisterMul<decimal, char>(typeof(Decimal));
            RegisterMul<decimal, short>(typeof(Decimal));
            RegisterMul<decimal, ushort>(typeof(Decimal));
            RegisterMul<decimal, int>(typeof(Decimal));
            RegisterMul<decimal, uint>(typeof(Decimal));
            RegisterMul<decimal, long>(typeof(Decimal));
            RegisterMul<decimal, ulong>(typeof(Decimal));
            RegisterMul<decimal, decimal>(typeof(Decimal));
            // Multiplies in float after converting the decimal: 2.5m * 4f gives 10f.
            RegisterMul<decimal, float, float>((dec, flt) => Convert.ToSingle(dec) * flt);
            RegisterMul<decimal, double, double>((dec, dbl) => Convert.ToDouble(dec) * dbl);
            // decimal * TimeSpan is null, unlike every integer and binary floating type.
            RegisterMul<decimal, TimeSpan>(null);
            RegisterMul<decimal, DateTime>(null);
            RegisterMul<decimal, DateTimeOffset>(null);
            RegisterMul<decimal, Guid>(null);
            RegisterMul<decimal, byte[]>(null);

            // float times any integer is float, and float * TimeSpan is TimeSpan.
            RegisterMul<float, object>(null);
            RegisterMul<float, string>(null);
            RegisterMul<float, bool>(null);
            RegisterMul<float, sbyte>(typeof(float));
            RegisterMul<float, byte>(typeof(float));
            RegisterMul<float, char>(typeof(float));
            RegisterMul<float, short>(typeof(float));
            RegisterMul<float, ushort>(typeof(float));
            RegisterMul<float, int>(typeof(float));
            RegisterMul<float, uint>(typeof(float));
            RegisterMul<float, long>(typeof(float));
            RegisterMul<float, ulong>(typeof(float));
            // The operands must be a boxed float followed by a boxed decimal, since the wrapper
            // unboxes without converting.
            RegisterMul<float, decimal, float>((flt, dec) => flt * Convert.ToSingle(dec));
            RegisterMul<float, float>(typeof(float));
            RegisterMul<float, double>(typeof(double));
            RegisterMul<float, TimeSpan>(typeof(TimeSpan));
            RegisterMul<float, DateTime>(null);
            RegisterMul<float, DateTimeOffset>(null);
            RegisterMul<float, Guid>(null);
            RegisterMul<float, byte[]>(null);

            // double times any numeric type is double.
            RegisterMul<double, object>(null);
            RegisterMul<double, string>(null);
            RegisterMul<double, bool>(null);
            RegisterMul<double, sbyte>(typeof(double));
            RegisterMul<double, byte>(typeof(double));
            RegisterMul<double, char>(typeof(double));
            RegisterMul<double, short>(typeof(double));
            RegisterMul<double, ushort>(typeof(double));
            RegisterMul<double, int>(typeof(double));
            RegisterMul<double, uint>(typeof(double));
            RegisterMul<double, long>(typeof(double));
            RegisterMul<double, ulong>(typeof(double));
            // The operands must be a boxed double then a boxed decimal; the decimal is converted
            // before multiplying.
            RegisterMul<double, decimal, double>((dbl, dec) => dbl * Convert.ToDouble(dec));
            RegisterMul<double, float>(typeof(double));
            RegisterMul<double, double>(typeof(double));
            // double * TimeSpan is TimeSpan: 1.5 * one hour is typed TimeSpan.
            RegisterMul<double, TimeSpan>(typeof(TimeSpan));
            RegisterMul<double, DateTime>(null);
            RegisterMul<double, DateTimeOffset>(null);
            RegisterMul<double, Guid>(null);
            RegisterMul<double, byte[]>(null);

            // TimeSpan times an integer, char, float or double is TimeSpan, so for these types the
            // table reads the same in both orders.
            RegisterMul<TimeSpan, object>(null);
            RegisterMul<TimeSpan, string>(null);
            RegisterMul<TimeSpan, bool>(null);
            RegisterMul<TimeSpan, sbyte>(typeof(TimeSpan));
            RegisterMul<TimeSpan, byte>(typeof(TimeSpan));
            RegisterMul<TimeSpan, char>(typeof(TimeSpan));
            RegisterMul<TimeSpan, short>(typeof(TimeSpan));
            RegisterMul<TimeSpan, ushort>(typeof(TimeSpan));
            RegisterMul<TimeSpan, int>(typeof(TimeSpan));
            RegisterMul<TimeSpan, uint>(typeof(TimeSpan));
            RegisterMul<TimeSpan, long>(typeof(TimeSpan));
            RegisterMul<TimeSpan, ulong>(typeof(TimeSpan));
            // TimeSpan * decimal is null, matching decimal * TimeSpan.
            RegisterMul<TimeSpan, decimal>(null);
            RegisterMul<TimeSpan, float>(typeof(TimeSpan));
            RegisterMul<TimeSpan, double>(typeof(TimeSpan));
            // Two durations cannot be multiplied.
            RegisterMul<TimeSpan, TimeSpan>(null);
            RegisterMul<TimeSpan, DateTime>(null);
            RegisterMul<TimeSpan, DateTimeOffset>(null);
            RegisterMul<TimeSpan, Guid>(null);
            RegisterMul<TimeSpan, byte[]>(null);

            // Dates never multiply, in either position.
            RegisterMul<DateTime, object>(null);
            RegisterMul<DateTime, string>(null);
            RegisterMul<DateTime, bool>(null);
            RegisterMul<DateTime, sbyte>(null);
            RegisterMul<DateTime, byte>(null);
            RegisterMul<DateTime, char>(null);
            RegisterMul<DateTime, short>(null);
            RegisterMul<DateTime, ushort>(null);
            RegisterMul<DateTime, int>(null);
            RegisterMul<DateTime, uint>(null);
            RegisterMul<DateTime, long>(null);
            RegisterMul<DateTime, ulong>(null);
            RegisterMul<DateTime, decimal>(null);
            RegisterMul<DateTime, float>(null);
            RegisterMul<DateTime, double>(null);
            RegisterMul<DateTime, TimeSpan>(null);
            RegisterMul<DateTime, DateTime>(null);
            RegisterMul<DateTime, DateTimeOffset>(null);
            RegisterMul<DateTime, Guid>(null);
            RegisterMul<DateTime, byte[]>(null);

            // DateTimeOffset follows DateTime: the whole row is null.
            RegisterMul<DateTimeOffset, object>(null);
            RegisterMul<DateTimeOffset, string>(null);
            RegisterMul<DateTimeOffset, bool>(null);
            RegisterMul<DateTimeOffset, sbyte>(null);
            RegisterMul<DateTimeOffset, byte>(null);
            RegisterMul<DateTimeOffset, char>(null);
            RegisterMul<DateTimeOffset, short>(null);
            RegisterMul<DateTimeOffset, ushort>(null);
            RegisterMul<DateTimeOffset, int>(null);
            RegisterMul<DateTimeOffset, uint>(null);
            RegisterMul<DateTimeOffset, long>(null);
            RegisterMul<DateTimeOffset, ulong>(null);
            RegisterMul<DateTimeOffset, decimal>(null);
            RegisterMul<DateTimeOffset, float>(null);
            RegisterMul<DateTimeOffset, double>(null);
            RegisterMul<DateTimeOffset, TimeSpan>(null);
            RegisterMul<DateTimeOffset, DateTime>(null);
            RegisterMul<DateTimeOffset, DateTimeOffset>(null);
            RegisterMul<DateTimeOffset, Guid>(null);
            RegisterMul<DateTimeOffset, byte[]>(null);

            // Guid takes part in no product.
            RegisterMul<Guid, object>(null);
            RegisterMul<Guid, string>(null);
            RegisterMul<Guid, bool>(null);
            RegisterMul<Guid, sbyte>(null);
            RegisterMul<Guid, byte>(null);
            RegisterMul<Guid, char>(null);
            RegisterMul<Guid, short>(null);
            RegisterMul<Guid, ushort>(null);
            RegisterMul<Guid, int>(null);
            RegisterMul<Guid, uint>(null);
            RegisterMul<Guid, long>(null);
            RegisterMul<Guid, ulong>(null);
            RegisterMul<Guid, decimal>(null);
            RegisterMul<Guid, float>(null);
            RegisterMul<Guid, double>(null);
            RegisterMul<Guid, TimeSpan>(null);
            RegisterMul<Guid, DateTime>(null);
            RegisterMul<Guid, DateTimeOffset>(null);
            RegisterMul<Guid, Guid>(null);
            RegisterMul<Guid, byte[]>(null);

            // This is the final row. After it, every pair holds a Mul_ResultType, even if that
            // value is null.
            RegisterMul<byte[], object>(null);
            RegisterMul<byte[], string>(null);
            RegisterMul<byte[], bool>(null);
            RegisterMul<byte[], sbyte>(null);
            RegisterMul<byte[], byte>(null);
            RegisterMul<byte[], char>(null);
            RegisterMul<byte[], short>(null);
            RegisterMul<byte[], ushort>(null);
            RegisterMul<byte[], int>(null);
            RegisterMul<byte[], uint>(null);
            RegisterMul<byte[], long>(null);
            RegisterMul<byte[], ulong>(null);
            RegisterMul<byte[], decimal>(null);
            RegisterMul<byte[], float>(null);
            RegisterMul<byte[], double>(null);
            RegisterMul<byte[], TimeSpan>(null);
            RegisterMul<byte[], DateTime>(null);
            RegisterMul<byte[], DateTimeOffset>(null);
            RegisterMul<byte[], Guid>(null);
            RegisterMul<byte[], byte[]>(null);
        }
    }
}
