/*
 * Sets the result type of subtracting a value of the second type from one of the first. Numeric
 * pairs follow the result types of addition, while strings, bool, object, Guid and byte[] take no
 * part, so unlike addition there is no string result. The time types hold the notable cells: a
 * TimeSpan taken from a date keeps the date type, and any date or offset taken from another gives
 * a TimeSpan. The four decimal-with-float-or-double pairs also store a Sub_Operation, and for
 * double minus decimal, two registrations meet on one entry.
 */
using System;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    public partial class DataTypeConverterMatrix
    {
        /// <summary>
        /// Rows follow _fennetixDataTypes order. Call order matters only where one pair is
        /// registered twice, as with double - decimal below.
        /// </summary>
        private static void InitSubResults()
        {
            // Types seen as object subtract nothing and are subtracted from nothing.
            RegisterSub<object, object>(null);
            RegisterSub<object, string>(null);
            RegisterSub<object, bool>(null);
            RegisterSub<object, sbyte>(null);
            RegisterSub<object, byte>(null);
            RegisterSub<object, char>(null);
            RegisterSub<object, short>(null);
            RegisterSub<object, ushort>(null);
            RegisterSub<object, int>(null);
            RegisterSub<object, uint>(null);
            RegisterSub<object, long>(null);
            RegisterSub<object, ulong>(null);
            RegisterSub<object, decimal>(null);
            RegisterSub<object, float>(null);
            RegisterSub<object, double>(null);
            RegisterSub<object, TimeSpan>(null);
            RegisterSub<object, DateTime>(null);
            RegisterSub<object, DateTimeOffset>(null);
            RegisterSub<object, Guid>(null);
            RegisterSub<object, byte[]>(null);

            // Strings cannot be subtracted: "abc" - "c" has a null result type.
            RegisterSub<string, object>(null);
            RegisterSub<string, string>(null);
            RegisterSub<string, bool>(null);
            RegisterSub<string, sbyte>(null);
            RegisterSub<string, byte>(null);
            RegisterSub<string, char>(null);
            RegisterSub<string, short>(null);
            RegisterSub<string, ushort>(null);
            RegisterSub<string, int>(null);
            RegisterSub<string, uint>(null);
            RegisterSub<string, long>(null);
            RegisterSub<string, ulong>(null);
            RegisterSub<string, decimal>(null);
            RegisterSub<string, float>(null);
            RegisterSub<string, double>(null);
            RegisterSub<string, TimeSpan>(null);
            RegisterSub<string, DateTime>(null);
            RegisterSub<string, DateTimeOffset>(null);
            RegisterSub<string, Guid>(null);
            RegisterSub<string, byte[]>(null);

            // bool takes part in no subtraction.
            RegisterSub<bool, object>(null);
            RegisterSub<bool, string>(null);
            RegisterSub<bool, bool>(null);
            RegisterSub<bool, sbyte>(null);
            RegisterSub<bool, byte>(null);
            RegisterSub<bool, char>(null);
            RegisterSub<bool, short>(null);
            RegisterSub<bool, ushort>(null);
            RegisterSub<bool, int>(null);
            RegisterSub<bool, uint>(null);
            RegisterSub<bool, long>(null);
            RegisterSub<bool, ulong>(null);
            RegisterSub<bool, decimal>(null);
            RegisterSub<bool, float>(null);
            RegisterSub<bool, double>(null);
            RegisterSub<bool, TimeSpan>(null);
            RegisterSub<bool, DateTime>(null);
            RegisterSub<bool, DateTimeOffset>(null);
            RegisterSub<bool, Guid>(null);
            RegisterSub<bool, byte[]>(null);

            // sbyte - sbyte is typed Int32: -128 - 127 gives -255, which fits in Int32 but not in
            // sbyte.
            RegisterSub<sbyte, object>(null);
            RegisterSub<sbyte, string>(null);
            RegisterSub<sbyte, bool>(null);
            RegisterSub<sbyte, sbyte>(typeof(Int32));
            RegisterSub<sbyte, byte>(typeof(Int32));
            RegisterSub<sbyte, char>(typeof(Int32));
            RegisterSub<sbyte, short>(typeof(Int32));
            RegisterSub<sbyte, ushort>(typeof(Int32));
            RegisterSub<sbyte, int>(typeof(Int32));
            // sbyte - uint is Int64, since 0 - 4294967295 needs a signed 64-bit type.
            RegisterSub<sbyte, uint>(typeof(Int64));
            RegisterSub<sbyte, long>(typeof(Int64));
            // This cell is null: a signed type against ulong has no common integer type.
            RegisterSub<sbyte, ulong>(null);
            // With decimal, float or double, the difference takes that type.
            RegisterSub<sbyte, decimal>(typeof(Decimal));
            RegisterSub<sbyte, float>(typeof(float));
            RegisterSub<sbyte, double>(typeof(double));
            // A duration or date cannot be subtracted from a number.
            RegisterSub<sbyte, TimeSpan>(null);
            RegisterSub<sbyte, DateTime>(null);
            RegisterSub<sbyte, DateTimeOffset>(null);
            RegisterSub<sbyte, Guid>(null);
            RegisterSub<sbyte, byte[]>(null);

            // byte - byte is typed Int32, so 3 - 5 can be -2 even though both operands are
            // unsigned. byte - uint stays UInt32, the C# rule, which leaves no room for a negative
            // difference.
            RegisterSub<byte, object>(null);
            RegisterSub<byte, string>(null);
            RegisterSub<byte, bool>(null);
            RegisterSub<byte, sbyte>(typeof(Int32));
            RegisterSub<byte, byte>(typeof(Int32));
            RegisterSub<byte, char>(typeof(Int32));
            RegisterSub<byte, short>(typeof(Int32));
            RegisterSub<byte, ushort>(typeof(Int32));
            RegisterSub<byte, int>(typeof(Int32));
            RegisterSub<byte, uint>(typeof(UInt32));
            RegisterSub<byte, long>(typeof(Int64));
            RegisterSub<byte, ulong>(typeof(UInt64));
            RegisterSub<byte, decimal>(typeof(Decimal));
            RegisterSub<byte, float>(typeof(float));
            RegisterSub<byte, double>(typeof(double));
            RegisterSub<byte, TimeSpan>(null);
            RegisterSub<byte, DateTime>(null);
            RegisterSub<byte, DateTimeOffset>(null);
            RegisterSub<byte, Guid>(null);
            RegisterSub<byte, byte[]>(null);

            // char subtracts like ushort: 'z' - 'a' is typed Int32 and equals 25.
            RegisterSub<char, object>(null);
            RegisterSub<char, string>(null);
            RegisterSub<char, bool>(null);
            RegisterSub<char, sbyte>(typeof(Int32));
            RegisterSub<char, byte>(typeof(Int32));
            RegisterSub<char, char>(typeof(Int32));
            RegisterSub<char, short>(typeof(Int32));
            RegisterSub<char, ushort>(typeof(Int32));
            RegisterSub<char, int>(typeof(Int32));
            RegisterSub<char, uint>(typeof(UInt32));
            RegisterSub<char, long>(typeof(Int64));
            RegisterSub<char, ulong>(typeof(UInt64));
            RegisterSub<char, decimal>(typeof(Decimal));
            RegisterSub<char, float>(typeof(float));
            RegisterSub<char, double>(typeof(double));
            RegisterSub<char, TimeSpan>(null);
            RegisterSub<char, DateTime>(null);
            RegisterSub<char, DateTimeOffset>(null);
            RegisterSub<char, Guid>(null);
            RegisterSub<char, byte[]>(null);

            // short is signed like sbyte: short - uint is Int64 and short - ulong is null.
            RegisterSub<short, object>(null);
            RegisterSub<short, string>(null);
            RegisterSub<short, bool>(null);
            RegisterSub<short, sbyte>(typeof(Int32));
            RegisterSub<short, byte>(typeof(Int32));
            RegisterSub<short, char>(typeof(Int32));
            RegisterSub<short, short>(typeof(Int32));
            RegisterSub<short, ushort>(typeof(Int32));
            RegisterSub<short, int>(typeof(Int32));
            RegisterSub<short, uint>(typeof(Int64));
            RegisterSub<short, long>(typeof(Int64));
            RegisterSub<short, ulong>(null);
            RegisterSub<short, decimal>(typeof(Decimal));
            RegisterSub<short, float>(typeof(float));
            RegisterSub<short, double>(typeof(double));
            RegisterSub<short, TimeSpan>(null);
            RegisterSub<short, DateTime>(null);
            RegisterSub<short, DateTimeOffset>(null);
            RegisterSub<short, Guid>(null);
            RegisterSub<short, byte[]>(null);

            // ushort is unsigned like byte, so its uint and ulong cells stay unsigned.
            RegisterSub<ushort, object>(null);
            RegisterSub<ushort, string>(null);
            RegisterSub<ushort, bool>(null);
            RegisterSub<ushort, sbyte>(typeof(Int32));
            RegisterSub<ushort, byte>(typeof(Int32));
            RegisterSub<ushort, char>(typeof(Int32));
            RegisterSub<ushort, short>(typeof(Int32));
            RegisterSub<ushort, ushort>(typeof(Int32));
            RegisterSub<ushort, int>(typeof(Int32));
            RegisterSub<ushort, uint>(typeof(UInt32));
            RegisterSub<ushort, long>(typeof(Int64));
            RegisterSub<ushort, ulong>(typeof(UInt64));
            RegisterSub<ushort, decimal>(typeof(Decimal));
            RegisterSub<ushort, float>(typeof(float));
            RegisterSub<ushort, double>(typeof(double));
            RegisterSub<ushort, TimeSpan>(null);
            RegisterSub<ushort, DateTime>(null);
            RegisterSub<ushort, DateTimeOffset>(null);
            RegisterSub<ushort, Guid>(null);
            RegisterSub<ushort, byte[]>(null);

            // int - uint is Int64, and int - ulong is null.
            RegisterSub<int, object>(null);
            RegisterSub<int, string>(null);
            RegisterSub<int, bool>(null);
            RegisterSub<int, sbyte>(typeof(Int32));
            RegisterSub<int, byte>(typeof(Int32));
            RegisterSub<int, char>(typeof(Int32));
            RegisterSub<int, short>(typeof(Int32));
            RegisterSub<int, ushort>(typeof(Int32));
            RegisterSub<int, int>(typeof(Int32));
            RegisterSub<int, uint>(typeof(Int64));
            RegisterSub<int, long>(typeof(Int64));
            RegisterSub<int, ulong>(null);
            RegisterSub<int, decimal>(typeof(Decimal));
            RegisterSub<int, float>(typeof(float));
            RegisterSub<int, double>(typeof(double));
            RegisterSub<int, TimeSpan>(null);
            RegisterSub<int, DateTime>(null);
            RegisterSub<int, DateTimeOffset>(null);
            RegisterSub<int, Guid>(null);
            RegisterSub<int, byte[]>(null);

            // uint minus a signed type narrower than long widens to Int64; minus an unsigned type,
            // it stays UInt32 or UInt64.
            RegisterSub<uint, object>(null);
            RegisterSub<uint, string>(null);
            RegisterSub<uint, bool>(null);
            RegisterSub<uint, sbyte>(typeof(Int64));
            RegisterSub<uint, byte>(typeof(UInt32));
            RegisterSub<uint, char>(typeof(UInt32));
            RegisterSub<uint, short>(typeof(Int64));
            RegisterSub<uint, ushort>(typeof(UInt32));
            RegisterSub<uint, int>(typeof(Int64));
            RegisterSub<uint, uint>(typeof(UInt32));
            RegisterSub<uint, long>(typeof(Int64));
            RegisterSub<uint, ulong>(typeof(UInt64));
            RegisterSub<uint, decimal>(typeof(Decimal));
            RegisterSub<uint, float>(typeof(float));
            RegisterSub<uint, double>(typeof(double));
            RegisterSub<uint, TimeSpan>(null);
            RegisterSub<uint, DateTime>(null);
            RegisterSub<uint, DateTimeOffset>(null);
            RegisterSub<uint, Guid>(null);
            RegisterSub<uint, byte[]>(null);

            // long minus any integer except ulong is Int64.
            RegisterSub<long, object>(null);
            RegisterSub<long, string>(null);
            RegisterSub<long, bool>(null);
            RegisterSub<long, sbyte>(typeof(Int64));
            RegisterSub<long, byte>(typeof(Int64));
            RegisterSub<long, char>(typeof(Int64));
            RegisterSub<long, short>(typeof(Int64));
            RegisterSub<long, ushort>(typeof(Int64));
            RegisterSub<long, int>(typeof(Int64));
            RegisterSub<long, uint>(typeof(Int64));
            RegisterSub<long, long>(typeof(Int64));
            RegisterSub<long, ulong>(null);
            RegisterSub<long, decimal>(typeof(Decimal));
            RegisterSub<long, float>(typeof(float));
            RegisterSub<long, double>(typeof(double));
            RegisterSub<long, TimeSpan>(null);
            RegisterSub<long, DateTime>(null);
            RegisterSub<long, DateTimeOffset>(null);
            RegisterSub<long, Guid>(null);
            RegisterSub<long, byte[]>(null);

            // ulong minus a signed type is null; ulong - byte is UInt64.
            RegisterSub<ulong, object>(null);
            RegisterSub<ulong, string>(null);
            RegisterSub<ulong, bool>(null);
            RegisterSub<ulong, sbyte>(null);
            RegisterSub<ulong, byte>(typeof(UInt64));
            RegisterSub<ulong, char>(typeof(UInt64));
            RegisterSub<ulong, short>(null);
            RegisterSub<ulong, ushort>(typeof(UInt64));
            RegisterSub<ulong, int>(null);
            RegisterSub<ulong, uint>(typeof(UInt64));
            RegisterSub<ulong, long>(null);
            RegisterSub<ulong, ulong>(typeof(UInt64));
            RegisterSub<ulong, decimal>(typeof(Decimal));
            RegisterSub<ulong, float>(typeof(float));
            RegisterSub<ulong, double>(typeof(double));
            RegisterSub<ulong, TimeSpan>(null);
            RegisterSub<ulong, DateTime>(null);
            RegisterSub<ulong, DateTimeOffset>(null);
            RegisterSub<ulong, Guid>(null);
            RegisterSub<ulong, byte[]>(null);

            // decimal minus any integer stays Decimal.
            RegisterSub<decimal, object>(null);
            RegisterSub<decimal, string>(null);
            RegisterSub<decimal, bool>(null);
            RegisterSub<decimal, sbyte>(typeof(Decimal));
            RegisterSub<decimal, byte>(typeof(Decimal));
            RegisterSub<decimal, char>(typeof(Decimal));
            RegisterSub<decimal, short>(typeof(Decimal));
            RegisterSub<decimal, ushort>(typeof(Decimal));
            RegisterSub<decimal, int>(typeof(Decimal));
            RegisterSub<decimal, uint>(typeof(Decimal));
            RegisterSub<decimal, long>(typeof(Decimal));
            RegisterSub<decimal, ulong>(typeof(Decimal));
            RegisterSub<decimal, decimal>(typeof(Decimal));
            // Converts the decimal to float before subtracting: 1m - 0.25f gives 0.75f.
            RegisterSub<decimal, float, float>((dec, flt) => Convert.ToSingle(dec) - flt);
            RegisterSub<decimal, double, double>((dec, dbl) => Convert.ToDouble(dec) - dbl);
            RegisterSub<decimal, TimeSpan>(null);
            RegisterSub<decimal, DateTime>(null);
            RegisterSub<decimal, DateTimeOffset>(null);
            RegisterSub<decimal, Guid>(null);
            RegisterSub<decimal, byte[]>(null);

            // float minus any integer is float, and float - double widens to double.
            RegisterSub<float, object>(null);
            RegisterSub<float, string>(null);
            RegisterSub<float, bool>(null);
            RegisterSub<float, sbyte>(typeof(float));
            RegisterSub<float, byte>(typeof(float));
            RegisterSub<float, char>(typeof(float));
            RegisterSub<float, short>(typeof(float));
            RegisterSub<float, ushort>(typeof(float));
            RegisterSub<float, int>(typeof(float));
            RegisterSub<float, uint>(typeof(float));
            RegisterSub<float, long>(typeof(float));
            RegisterSub<float, ulong>(typeof(float));
            // The operands must be a boxed float followed by a boxed decimal, since the wrapper
            // unboxes them exactly.
            RegisterSub<float, decimal, float>((flt, dec) => flt - Convert.ToSingle(dec));
            RegisterSub<float, float>(typeof(float));
            RegisterSub<float, double>(typeof(double));
            RegisterSub<float, TimeSpan>(null);
            RegisterSub<float, DateTime>(null);
            RegisterSub<float, DateTimeOffset>(null);
            RegisterSub<float, Guid>(null);
            RegisterSub<float, byte[]>(null);

            // double minus any numeric type is double.
            RegisterSub<double, object>(null);
            RegisterSub<double, string>(null);
            RegisterSub<double, bool>(null);
            RegisterSub<double, sbyte>(typeof(double));
            RegisterSub<double, byte>(typeof(double));
            RegisterSub<double, char>(typeof(double));
            RegisterSub<double, short>(typeof(double));
            RegisterSub<double, ushort>(typeof(double));
            RegisterSub<double, int>(typeof(double));
            RegisterSub<double, uint>(typeof(double));
            RegisterSub<double, long>(typeof(double));
            RegisterSub<double, ulong>(typeof(double));
            // This sets the result type to null, but the next call reaches the same entry through
            // GetInfoEntry and overwrites it with double while storing the operation. With the two
            // lines swapped, Sub_ResultType would end up null while Sub_Operation stayed set.
            RegisterSub<double, decimal>(null);
            // The operands must be a boxed double followed by a boxed decimal, and the decimal is
            // converted before the subtraction.
            RegisterSub<double, decimal, double>((dbl, dec) => dbl - Convert.ToDouble(dec));
            RegisterSub<double, float>(typeof(double));
            RegisterSub<double, double>(typeof(double));
            RegisterSub<double, TimeSpan>(null);
            RegisterSub<double, DateTime>(null);
            RegisterSub<double, DateTimeOffset>(null);
            RegisterSub<double, Guid>(null);
            RegisterSub<double, byte[]>(null);

            // A duration can be reduced only by another duration: two hours minus 30 minutes is a
            // TimeSpan. TimeSpan - DateTime is null.
            RegisterSub<TimeSpan, object>(null);
            RegisterSub<TimeSpan, string>(null);
            RegisterSub<TimeSpan, bool>(null);
            RegisterSub<TimeSpan, sbyte>(null);
            RegisterSub<TimeSpan, byte>(null);
            RegisterSub<TimeSpan, char>(null);
            RegisterSub<TimeSpan, short>(null);
            RegisterSub<TimeSpan, ushort>(null);
            RegisterSub<TimeSpan, int>(null);
            RegisterSub<TimeSpan, uint>(null);
            RegisterSub<TimeSpan, long>(null);
            RegisterSub<TimeSpan, ulong>(null);
            RegisterSub<TimeSpan, decimal>(null);
            RegisterSub<TimeSpan, float>(null);
            RegisterSub<TimeSpan, double>(null);
            RegisterSub<TimeSpan, TimeSpan>(typeof(TimeSpan));
            RegisterSub<TimeSpan, DateTime>(null);
            RegisterSub<TimeSpan, DateTimeOffset>(null);
            RegisterSub<TimeSpan, Guid>(null);
            RegisterSub<TimeSpan, byte[]>(null);

            RegisterSub<DateTime, object>(null);
            RegisterSub<DateTime, string>(null);
            RegisterSub<DateTime, bool>(null);
            RegisterSub<DateTime, sbyte>(null);
            RegisterSub<DateTime, byte>(null);
            RegisterSub<DateTime, char>(null);
            RegisterSub<DateTime, short>(null);
            RegisterSub<DateTime, ushort>(null);
            RegisterSub<DateTime, int>(null);
            RegisterSub<DateTime, uint>(null);
            RegisterSub<DateTime, long>(null);
            RegisterSub<DateTime, ulong>(null);
            RegisterSub<DateTime, decimal>(null);
            RegisterSub<DateTime, float>(null);
            RegisterSub<DateTime, double>(null);
            // A date minus a duration is a date.
            RegisterSub<DateTime, TimeSpan>(typeof(DateTime));
            // A date minus a date is the elapsed TimeSpan.
            RegisterSub<DateTime, DateTime>(typeof(TimeSpan));
            // Mixing the two date types also gives a TimeSpan.
            RegisterSub<DateTime, DateTimeOffset>(typeof(TimeSpan));
            RegisterSub<DateTime, Guid>(null);
            RegisterSub<DateTime, byte[]>(null);

            RegisterSub<DateTimeOffset, object>(null);
            RegisterSub<DateTimeOffset, string>(null);
            RegisterSub<DateTimeOffset, bool>(null);
            RegisterSub<DateTimeOffset, sbyte>(null);
            RegisterSub<DateTimeOffset, byte>(null);
            RegisterSub<DateTimeOffset, char>(null);
            RegisterSub<DateTimeOffset, short>(null);
            RegisterSub<DateTimeOffset, ushort>(null);
            RegisterSub<DateTimeOffset, int>(null);
            RegisterSub<DateTimeOffset, uint>(null);
            RegisterSub<DateTimeOffset, long>(null);
            RegisterSub<DateTimeOffset, ulong>(null);
            RegisterSub<DateTimeOffset, decimal>(null);
            RegisterSub<DateTimeOffset, float>(null);
            RegisterSub<DateTimeOffset, double>(null);
            // DateTimeOffset - TimeSpan keeps the DateTimeOffset type.
            RegisterSub<DateTimeOffset, TimeSpan>(typeof(DateTimeOffset));
            // Either kind of date subtracted from an offset gives a TimeSpan, as in this cell and
            // the next.
            RegisterSub<DateTimeOffset, DateTime>(typeof(TimeSpan));
            RegisterSub<DateTimeOffset, DateTimeOffset>(typeof(TimeSpan));
            RegisterSub<DateTimeOffset, Guid>(null);
            RegisterSub<DateTimeOffset, byte[]>(null);

            // Guid takes part in no subtraction.
            RegisterSub<Guid, object>(null);
            RegisterSub<Guid, string>(null);
            RegisterSub<Guid, bool>(null);
            RegisterSub<Guid, sbyte>(null);
            RegisterSub<Guid, byte>(null);
            RegisterSub<Guid, char>(null);
            RegisterSub<Guid, short>(null);
            RegisterSub<Guid, ushort>(null);
            RegisterSub<Guid, int>(null);
            RegisterSub<Guid, uint>(null);
            RegisterSub<Guid, long>(null);
            RegisterSub<Guid, ulong>(null);
            RegisterSub<Guid, decimal>(null);
            RegisterSub<Guid, float>(null);
            RegisterSub<Guid, double>(null);
            RegisterSub<Guid, TimeSpan>(null);
            RegisterSub<Guid, DateTime>(null);
            RegisterSub<Guid, DateTimeOffset>(null);
            RegisterSub<Guid, Guid>(null);
            RegisterSub<Guid, byte[]>(null);

            // This is the final row. After it, all four hundred Sub_ResultType slots have been
            // written.
            RegisterSub<byte[], object>(null);
            RegisterSub<byte[], string>(null);
            RegisterSub<byte[], bool>(null);
            RegisterSub<byte[], sbyte>(null);
            RegisterSub<byte[], byte>(null);
            RegisterSub<byte[], char>(null);
            RegisterSub<byte[], short>(null);
            RegisterSub<byte[], ushort>(null);
            RegisterSub<byte[], int>(null);
            RegisterSub<byte[], uint>(null);
            RegisterSub<byte[], long>(null);
            RegisterSub<byte[], ulong>(null);
            RegisterSub<byte[], decimal>(null);
            RegisterSub<byte[], float>(null);
            RegisterSub<byte[], double>(null);
            RegisterSub<byte[], TimeSpan>(null);
            RegisterSub<byte[], DateTime>(null);
            RegisterSub<byte[], DateTimeOffset>(null);
            RegisterSub<byte[], Guid>(null);
            RegisterSub<byte[], byte[]>(null);
        }
    }
}
