/*
 * Sets, for each ordered pair of the twenty supported types, the result type of adding a value of
 * the first type to one of the second, or null when addition is refused. Any pair with a string on
 * either side yields string. Integer pairs mirror C# binary numeric promotion: nothing narrower
 * than int survives, and ulong refuses signed partners. Besides string, time values accept only a
 * TimeSpan as the second operand. Only the four pairs mixing decimal with float or double also
 * store an Add_Operation, which converts the decimal side to the floating type first.
 */
using System;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    public partial class DataTypeConverterMatrix
    {
        /// <summary>
        /// Rows follow the order of _fennetixDataTypes, and the cell for a + b sits under row a,
        /// column b. The table is not symmetric: TimeSpan + DateTime is null while DateTime +
        /// TimeSpan gives DateTime.
        /// </summary>
        private static void InitAddResults()
        {
            // The object row admits only string. A type that GetOperationResult maps to object can
            // therefore be concatenated with text but added to nothing else.
            RegisterAdd<object, object>(null);
            RegisterAdd<object, string>(typeof(string));
            RegisterAdd<object, bool>(null);
            RegisterAdd<object, sbyte>(null);
            RegisterAdd<object, byte>(null);
            RegisterAdd<object, char>(null);
            RegisterAdd<object, short>(null);
            RegisterAdd<object, ushort>(null);
            RegisterAdd<object, int>(null);
            RegisterAdd<object, uint>(null);
            RegisterAdd<object, long>(null);
            RegisterAdd<object, ulong>(null);
            RegisterAdd<object, decimal>(null);
            RegisterAdd<object, float>(null);
            RegisterAdd<object, double>(null);
            RegisterAdd<object, TimeSpan>(null);
            RegisterAdd<object, DateTime>(null);
            RegisterAdd<object, DateTimeOffset>(null);
            RegisterAdd<object, Guid>(null);
            RegisterAdd<object, byte[]>(null);

            // Every cell in the string row yields string, including string + byte[] and string +
            // Guid, so the result type never depends on the right-hand side.
            RegisterAdd<string, object>(typeof(string));
            RegisterAdd<string, string>(typeof(string));
            RegisterAdd<string, bool>(typeof(string));
            RegisterAdd<string, sbyte>(typeof(string));
            RegisterAdd<string, byte>(typeof(string));
            RegisterAdd<string, char>(typeof(string));
            RegisterAdd<string, short>(typeof(string));
            RegisterAdd<string, ushort>(typeof(string));
            RegisterAdd<string, int>(typeof(string));
            RegisterAdd<string, uint>(typeof(string));
            RegisterAdd<string, long>(typeof(string));
            RegisterAdd<string, ulong>(typeof(string));
            RegisterAdd<string, decimal>(typeof(string));
            RegisterAdd<string, float>(typeof(string));
            RegisterAdd<string, double>(typeof(string));
            RegisterAdd<string, TimeSpan>(typeof(string));
            RegisterAdd<string, DateTime>(typeof(string));
            RegisterAdd<string, DateTimeOffset>(typeof(string));
            RegisterAdd<string, Guid>(typeof(string));
            RegisterAdd<string, byte[]>(typeof(string));

            // bool takes part only in string concatenation: true + 1 gets a null result type, as
            // does true + true.
            RegisterAdd<bool, object>(null);
            RegisterAdd<bool, string>(typeof(string));
            RegisterAdd<bool, bool>(null);
            RegisterAdd<bool, sbyte>(null);
            RegisterAdd<bool, byte>(null);
            RegisterAdd<bool, char>(null);
            RegisterAdd<bool, short>(null);
            RegisterAdd<bool, ushort>(null);
            RegisterAdd<bool, int>(null);
            RegisterAdd<bool, uint>(null);
            RegisterAdd<bool, long>(null);
            RegisterAdd<bool, ulong>(null);
            RegisterAdd<bool, decimal>(null);
            RegisterAdd<bool, float>(null);
            RegisterAdd<bool, double>(null);
            RegisterAdd<bool, TimeSpan>(null);
            RegisterAdd<bool, DateTime>(null);
            RegisterAdd<bool, DateTimeOffset>(null);
            RegisterAdd<bool, Guid>(null);
            RegisterAdd<bool, byte[]>(null);

            // In the sbyte row, partners narrower than int promote to Int32. sbyte 100 + sbyte 100
            // is typed Int32, where 200 fits although sbyte stops at 127.
            RegisterAdd<sbyte, object>(null);
            RegisterAdd<sbyte, string>(typeof(string));
            RegisterAdd<sbyte, bool>(null);
            RegisterAdd<sbyte, sbyte>(typeof(Int32));
            RegisterAdd<sbyte, byte>(typeof(Int32));
            RegisterAdd<sbyte, char>(typeof(Int32));
            RegisterAdd<sbyte, short>(typeof(Int32));
            RegisterAdd<sbyte, ushort>(typeof(Int32));
            RegisterAdd<sbyte, int>(typeof(Int32));
            // sbyte + uint widens to Int64, because no 32-bit type holds both -128 and 4294967295.
            RegisterAdd<sbyte, uint>(typeof(Int64));
            RegisterAdd<sbyte, long>(typeof(Int64));
            // This cell is null: no integer type spans a negative sbyte and the full ulong range,
            // which matches C#'s refusal of sbyte + ulong.
            RegisterAdd<sbyte, ulong>(null);
            // Mixing an integer with decimal gives Decimal. With float or double, the floating
            // type wins, so sbyte + float is float.
            RegisterAdd<sbyte, decimal>(typeof(Decimal));
            RegisterAdd<sbyte, float>(typeof(float));
            RegisterAdd<sbyte, double>(typeof(double));
            // Numbers cannot be added to TimeSpan, DateTime or DateTimeOffset. Only string
            // concatenation crosses from numbers to these types.
            RegisterAdd<sbyte, TimeSpan>(null);
            RegisterAdd<sbyte, DateTime>(null);
            RegisterAdd<sbyte, DateTimeOffset>(null);
            RegisterAdd<sbyte, Guid>(null);
            RegisterAdd<sbyte, byte[]>(null);

            // Unlike sbyte, byte has no negative values, so it keeps uint as UInt32 and pairs with
            // ulong as UInt64. Against signed partners it still gives Int32 or Int64.
            RegisterAdd<byte, object>(null);
            RegisterAdd<byte, string>(typeof(string));
            RegisterAdd<byte, bool>(null);
            RegisterAdd<byte, sbyte>(typeof(Int32));
            RegisterAdd<byte, byte>(typeof(Int32));
            RegisterAdd<byte, char>(typeof(Int32));
            RegisterAdd<byte, short>(typeof(Int32));
            RegisterAdd<byte, ushort>(typeof(Int32));
            RegisterAdd<byte, int>(typeof(Int32));
            RegisterAdd<byte, uint>(typeof(UInt32));
            RegisterAdd<byte, long>(typeof(Int64));
            RegisterAdd<byte, ulong>(typeof(UInt64));
            RegisterAdd<byte, decimal>(typeof(Decimal));
            RegisterAdd<byte, float>(typeof(float));
            RegisterAdd<byte, double>(typeof(double));
            RegisterAdd<byte, TimeSpan>(null);
            RegisterAdd<byte, DateTime>(null);
            RegisterAdd<byte, DateTimeOffset>(null);
            RegisterAdd<byte, Guid>(null);
            RegisterAdd<byte, byte[]>(null);

            // char promotes exactly like ushort. 'A' + 1 is typed Int32, a number rather than a
            // character.
            RegisterAdd<char, object>(null);
            RegisterAdd<char, string>(typeof(string));
            RegisterAdd<char, bool>(null);
            RegisterAdd<char, sbyte>(typeof(Int32));
            RegisterAdd<char, byte>(typeof(Int32));
            RegisterAdd<char, char>(typeof(Int32));
            RegisterAdd<char, short>(typeof(Int32));
            RegisterAdd<char, ushort>(typeof(Int32));
            RegisterAdd<char, int>(typeof(Int32));
            RegisterAdd<char, uint>(typeof(UInt32));
            RegisterAdd<char, long>(typeof(Int64));
            RegisterAdd<char, ulong>(typeof(UInt64));
            RegisterAdd<char, decimal>(typeof(Decimal));
            RegisterAdd<char, float>(typeof(float));
            RegisterAdd<char, double>(typeof(double));
            RegisterAdd<char, TimeSpan>(null);
            RegisterAdd<char, DateTime>(null);
            RegisterAdd<char, DateTimeOffset>(null);
            RegisterAdd<char, Guid>(null);
            RegisterAdd<char, byte[]>(null);

            // The short row matches the sbyte row because short is signed. uint widens to Int64,
            // and ulong is refused.
            RegisterAdd<short, object>(null);
            RegisterAdd<short, string>(typeof(string));
            RegisterAdd<short, bool>(null);
            RegisterAdd<short, sbyte>(typeof(Int32));
            RegisterAdd<short, byte>(typeof(Int32));
            RegisterAdd<short, char>(typeof(Int32));
            RegisterAdd<short, short>(typeof(Int32));
            RegisterAdd<short, ushort>(typeof(Int32));
            RegisterAdd<short, int>(typeof(Int32));
            RegisterAdd<short, uint>(typeof(Int64));
            RegisterAdd<short, long>(typeof(Int64));
            RegisterAdd<short, ulong>(null);
            RegisterAdd<short, decimal>(typeof(Decimal));
            RegisterAdd<short, float>(typeof(float));
            RegisterAdd<short, double>(typeof(double));
            RegisterAdd<short, TimeSpan>(null);
            RegisterAdd<short, DateTime>(null);
            RegisterAdd<short, DateTimeOffset>(null);
            RegisterAdd<short, Guid>(null);
            RegisterAdd<short, byte[]>(null);

            // The ushort row matches the byte row because ushort is unsigned. uint stays UInt32
            // and ulong stays UInt64.
            RegisterAdd<ushort, object>(null);
            RegisterAdd<ushort, string>(typeof(string));
            RegisterAdd<ushort, bool>(null);
            RegisterAdd<ushort, sbyte>(typeof(Int32));
            RegisterAdd<ushort, byte>(typeof(Int32));
            RegisterAdd<ushort, char>(typeof(Int32));
            RegisterAdd<ushort, short>(typeof(Int32));
            RegisterAdd<ushort, ushort>(typeof(Int32));
            RegisterAdd<ushort, int>(typeof(Int32));
            RegisterAdd<ushort, uint>(typeof(UInt32));
            RegisterAdd<ushort, long>(typeof(Int64));
            RegisterAdd<ushort, ulong>(typeof(UInt64));
            RegisterAdd<ushort, decimal>(typeof(Decimal));
            RegisterAdd<ushort, float>(typeof(float));
            RegisterAdd<ushort, double>(typeof(double));
            RegisterAdd<ushort, TimeSpan>(null);
            RegisterAdd<ushort, DateTime>(null);
            RegisterAdd<ushort, DateTimeOffset>(null);
            RegisterAdd<ushort, Guid>(null);
            RegisterAdd<ushort, byte[]>(null);

            // int + int is typed Int32 even when the sum would exceed it, for example 2000000000 +
            // 2000000000. The table widens only when signedness differs.
            RegisterAdd<int, object>(null);
            RegisterAdd<int, string>(typeof(string));
            RegisterAdd<int, bool>(null);
            RegisterAdd<int, sbyte>(typeof(Int32));
            RegisterAdd<int, byte>(typeof(Int32));
            RegisterAdd<int, char>(typeof(Int32));
            RegisterAdd<int, short>(typeof(Int32));
            RegisterAdd<int, ushort>(typeof(Int32));
            RegisterAdd<int, int>(typeof(Int32));
            // int + uint is Int64: int.MinValue and uint.MaxValue together need more than 32 bits.
            RegisterAdd<int, uint>(typeof(Int64));
            RegisterAdd<int, long>(typeof(Int64));
            RegisterAdd<int, ulong>(null);
            RegisterAdd<int, decimal>(typeof(Decimal));
            RegisterAdd<int, float>(typeof(float));
            RegisterAdd<int, double>(typeof(double));
            RegisterAdd<int, TimeSpan>(null);
            RegisterAdd<int, DateTime>(null);
            RegisterAdd<int, DateTimeOffset>(null);
            RegisterAdd<int, Guid>(null);
            RegisterAdd<int, byte[]>(null);

            // In the uint row, a signed partner narrower than long gives Int64 and an unsigned
            // partner gives UInt32 or UInt64. So uint + short is Int64, while uint + ushort is
            // UInt32.
            RegisterAdd<uint, object>(null);
            RegisterAdd<uint, string>(typeof(string));
            RegisterAdd<uint, bool>(null);
            RegisterAdd<uint, sbyte>(typeof(Int64));
            RegisterAdd<uint, byte>(typeof(UInt32));
            RegisterAdd<uint, char>(typeof(UInt32));
            RegisterAdd<uint, short>(typeof(Int64));
            RegisterAdd<uint, ushort>(typeof(UInt32));
            RegisterAdd<uint, int>(typeof(Int64));
            RegisterAdd<uint, uint>(typeof(UInt32));
            RegisterAdd<uint, long>(typeof(Int64));
            RegisterAdd<uint, ulong>(typeof(UInt64));
            RegisterAdd<uint, decimal>(typeof(Decimal));
            RegisterAdd<uint, float>(typeof(float));
            RegisterAdd<uint, double>(typeof(double));
            RegisterAdd<uint, TimeSpan>(null);
            RegisterAdd<uint, DateTime>(null);
            RegisterAdd<uint, DateTimeOffset>(null);
            RegisterAdd<uint, Guid>(null);
            RegisterAdd<uint, byte[]>(null);

            // Every integer partner except ulong yields Int64, including uint, whose whole range
            // fits in long.
            RegisterAdd<long, object>(null);
            RegisterAdd<long, string>(typeof(string));
            RegisterAdd<long, bool>(null);
            RegisterAdd<long, sbyte>(typeof(Int64));
            RegisterAdd<long, byte>(typeof(Int64));
            RegisterAdd<long, char>(typeof(Int64));
            RegisterAdd<long, short>(typeof(Int64));
            RegisterAdd<long, ushort>(typeof(Int64));
            RegisterAdd<long, int>(typeof(Int64));
            RegisterAdd<long, uint>(typeof(Int64));
            RegisterAdd<long, long>(typeof(Int64));
            RegisterAdd<long, ulong>(null);
            RegisterAdd<long, decimal>(typeof(Decimal));
            RegisterAdd<long, float>(typeof(float));
            RegisterAdd<long, double>(typeof(double));
            RegisterAdd<long, TimeSpan>(null);
            RegisterAdd<long, DateTime>(null);
            RegisterAdd<long, DateTimeOffset>(null);
            RegisterAdd<long, Guid>(null);
            RegisterAdd<long, byte[]>(null);

            // ulong accepts only unsigned partners and char. The sbyte, short, int and long cells
            // are null, because a negative operand has no place in UInt64.
            RegisterAdd<ulong, object>(null);
            RegisterAdd<ulong, string>(typeof(string));
            RegisterAdd<ulong, bool>(null);
            RegisterAdd<ulong, sbyte>(null);
            RegisterAdd<ulong, byte>(typeof(UInt64));
            RegisterAdd<ulong, char>(typeof(UInt64));
            RegisterAdd<ulong, short>(null);
            RegisterAdd<ulong, ushort>(typeof(UInt64));
            RegisterAdd<ulong, int>(null);
            RegisterAdd<ulong, uint>(typeof(UInt64));
            RegisterAdd<ulong, long>(null);
            RegisterAdd<ulong, ulong>(typeof(UInt64));
            RegisterAdd<ulong, decimal>(typeof(Decimal));
            RegisterAdd<ulong, float>(typeof(float));
            RegisterAdd<ulong, double>(typeof(double));
            RegisterAdd<ulong, TimeSpan>(null);
            RegisterAdd<ulong, DateTime>(null);
            RegisterAdd<ulong, DateTimeOffset>(null);
            RegisterAdd<ulong, Guid>(null);
            RegisterAdd<ulong, byte[]>(null);

            // decimal absorbs every integer type, and the result is Decimal. Only float and double
            // get explicit operations, since C# defines no + between decimal and the binary
            // floating types.
            RegisterAdd<decimal, object>(null);
            RegisterAdd<decimal, string>(typeof(string));
            RegisterAdd<decimal, bool>(null);
            RegisterAdd<decimal, sbyte>(typeof(Decimal));
            RegisterAdd<decimal, byte>(typeof(Decimal));
            RegisterAdd<decimal, char>(typeof(Decimal));
            RegisterAdd<decimal, short>(typeof(Decimal));
            RegisterAdd<decimal, ushort>(typeof(Decimal));
            RegisterAdd<decimal, int>(typeof(Decimal));
            RegisterAdd<decimal, uint>(typeof(Decimal));
            RegisterAdd<decimal, long>(typeof(Decimal));
            RegisterAdd<decimal, ulong>(typeof(Decimal));
            RegisterAdd<decimal, decimal>(typeof(Decimal));
            // Converts the decimal to float and then adds, so the result is typed float and
            // carries float precision: 0.1m + 0.2f gives a value close to 0.3f. The wrapper made
            // by RegisterAdd unboxes its operands, so they must arrive as a boxed decimal followed
            // by a boxed float.
            RegisterAdd<decimal, float, float>((dec, flt) => Convert.ToSingle(dec) + flt);
            RegisterAdd<decimal, double, double>((dec, dbl) => Convert.ToDouble(dec) + dbl);
            RegisterAdd<decimal, TimeSpan>(null);
            RegisterAdd<decimal, DateTime>(null);
            RegisterAdd<decimal, DateTimeOffset>(null);
            RegisterAdd<decimal, Guid>(null);
            RegisterAdd<decimal, byte[]>(null);

            // float wins over every integer type, so float + long is typed float even though float
            // keeps only about seven significant digits of a large long.
            RegisterAdd<float, object>(null);
            RegisterAdd<float, string>(typeof(string));
            RegisterAdd<float, bool>(null);
            RegisterAdd<float, sbyte>(typeof(float));
            RegisterAdd<float, byte>(typeof(float));
            RegisterAdd<float, char>(typeof(float));
            RegisterAdd<float, short>(typeof(float));
            RegisterAdd<float, ushort>(typeof(float));
            RegisterAdd<float, int>(typeof(float));
            RegisterAdd<float, uint>(typeof(float));
            RegisterAdd<float, long>(typeof(float));
            RegisterAdd<float, ulong>(typeof(float));
            // This mirrors the decimal + float cell with the float on the left. The result is
            // float, not Decimal, and the operands must be a boxed float followed by a boxed
            // decimal.
            RegisterAdd<float, decimal, float>((flt, dec) => flt + Convert.ToSingle(dec));
            RegisterAdd<float, float>(typeof(float));
            // float + double widens to double, the wider of the two binary floating types.
            RegisterAdd<float, double>(typeof(double));
            RegisterAdd<float, TimeSpan>(null);
            RegisterAdd<float, DateTime>(null);
            RegisterAdd<float, DateTimeOffset>(null);
            RegisterAdd<float, Guid>(null);
            RegisterAdd<float, byte[]>(null);

            // double dominates every numeric partner, float included, so each numeric cell in this
            // row yields double.
            RegisterAdd<double, object>(null);
            RegisterAdd<double, string>(typeof(string));
            RegisterAdd<double, bool>(null);
            RegisterAdd<double, sbyte>(typeof(double));
            RegisterAdd<double, byte>(typeof(double));
            RegisterAdd<double, char>(typeof(double));
            RegisterAdd<double, short>(typeof(double));
            RegisterAdd<double, ushort>(typeof(double));
            RegisterAdd<double, int>(typeof(double));
            RegisterAdd<double, uint>(typeof(double));
            RegisterAdd<double, long>(typeof(double));
            RegisterAdd<double, ulong>(typeof(double));
            // The operands must arrive as a boxed double followed by a boxed decimal. A boxed int
            // in the first slot throws InvalidCastException inside the wrapper, because the cast
            // unboxes rather than converts.
            RegisterAdd<double, decimal, double>((dbl, dec) => dbl + Convert.ToDouble(dec));
            RegisterAdd<double, float>(typeof(double));
            RegisterAdd<double, double>(typeof(double));
            RegisterAdd<double, TimeSpan>(null);
            RegisterAdd<double, DateTime>(null);
            RegisterAdd<double, DateTimeOffset>(null);
            RegisterAdd<double, Guid>(null);
            RegisterAdd<double, byte[]>(null);

            // A TimeSpan adds only to another TimeSpan or concatenates with a string. A duration
            // plus 5 has a null result type.
            RegisterAdd<TimeSpan, object>(null);
            RegisterAdd<TimeSpan, string>(typeof(string));
            RegisterAdd<TimeSpan, bool>(null);
            RegisterAdd<TimeSpan, sbyte>(null);
            RegisterAdd<TimeSpan, byte>(null);
            RegisterAdd<TimeSpan, char>(null);
            RegisterAdd<TimeSpan, short>(null);
            RegisterAdd<TimeSpan, ushort>(null);
            RegisterAdd<TimeSpan, int>(null);
            RegisterAdd<TimeSpan, uint>(null);
            RegisterAdd<TimeSpan, long>(null);
            RegisterAdd<TimeSpan, ulong>(null);
            RegisterAdd<TimeSpan, decimal>(null);
            RegisterAdd<TimeSpan, float>(null);
            RegisterAdd<TimeSpan, double>(null);
            RegisterAdd<TimeSpan, TimeSpan>(typeof(TimeSpan));
            // This cell is null even though DateTime + TimeSpan is allowed. The duration may only
            // appear on the right of a date.
            RegisterAdd<TimeSpan, DateTime>(null);
            RegisterAdd<TimeSpan, DateTimeOffset>(null);
            RegisterAdd<TimeSpan, Guid>(null);
            RegisterAdd<TimeSpan, byte[]>(null);

            RegisterAdd<DateTime, object>(null);
            RegisterAdd<DateTime, string>(typeof(string));
            RegisterAdd<DateTime, bool>(null);
            RegisterAdd<DateTime, sbyte>(null);
            RegisterAdd<DateTime, byte>(null);
            RegisterAdd<DateTime, char>(null);
            RegisterAdd<DateTime, short>(null);
            RegisterAdd<DateTime, ushort>(null);
            RegisterAdd<DateTime, int>(null);
            RegisterAdd<DateTime, uint>(null);
            RegisterAdd<DateTime, long>(null);
            RegisterAdd<DateTime, ulong>(null);
            RegisterAdd<DateTime, decimal>(null);
            RegisterAdd<DateTime, float>(null);
            RegisterAdd<DateTime, double>(null);
            // This is the only non-string cell in the DateTime row: a date plus a duration is a
            // date, such as one day added to DateTime.MinValue.
            RegisterAdd<DateTime, TimeSpan>(typeof(DateTime));
            // Two dates cannot be added. The subtraction table instead gives DateTime - DateTime a
            // TimeSpan.
            RegisterAdd<DateTime, DateTime>(null);
            RegisterAdd<DateTime, DateTimeOffset>(null);
            RegisterAdd<DateTime, Guid>(null);
            RegisterAdd<DateTime, byte[]>(null);

            RegisterAdd<DateTimeOffset, object>(null);
            RegisterAdd<DateTimeOffset, string>(typeof(string));
            RegisterAdd<DateTimeOffset, bool>(null);
            RegisterAdd<DateTimeOffset, sbyte>(null);
            RegisterAdd<DateTimeOffset, byte>(null);
            RegisterAdd<DateTimeOffset, char>(null);
            RegisterAdd<DateTimeOffset, short>(null);
            RegisterAdd<DateTimeOffset, ushort>(null);
            RegisterAdd<DateTimeOffset, int>(null);
            RegisterAdd<DateTimeOffset, uint>(null);
            RegisterAdd<DateTimeOffset, long>(null);
            RegisterAdd<DateTimeOffset, ulong>(null);
            RegisterAdd<DateTimeOffset, decimal>(null);
            RegisterAdd<DateTimeOffset, float>(null);
            RegisterAdd<DateTimeOffset, double>(null);
            // DateTimeOffset + TimeSpan keeps the offset type. DateTimeOffset + DateTime and
            // DateTimeOffset + DateTimeOffset are null, as for DateTime.
            RegisterAdd<DateTimeOffset, TimeSpan>(typeof(DateTimeOffset));
            RegisterAdd<DateTimeOffset, DateTime>(null);
            RegisterAdd<DateTimeOffset, DateTimeOffset>(null);
            RegisterAdd<DateTimeOffset, Guid>(null);
            RegisterAdd<DateTimeOffset, byte[]>(null);

            // Guid takes part only in string concatenation; Guid + Guid is null.
            RegisterAdd<Guid, object>(null);
            RegisterAdd<Guid, string>(typeof(string));
            RegisterAdd<Guid, bool>(null);
            RegisterAdd<Guid, sbyte>(null);
            RegisterAdd<Guid, byte>(null);
            RegisterAdd<Guid, char>(null);
            RegisterAdd<Guid, short>(null);
            RegisterAdd<Guid, ushort>(null);
            RegisterAdd<Guid, int>(null);
            RegisterAdd<Guid, uint>(null);
            RegisterAdd<Guid, long>(null);
            RegisterAdd<Guid, ulong>(null);
            RegisterAdd<Guid, decimal>(null);
            RegisterAdd<Guid, float>(null);
            RegisterAdd<Guid, double>(null);
            RegisterAdd<Guid, TimeSpan>(null);
            RegisterAdd<Guid, DateTime>(null);
            RegisterAdd<Guid, DateTimeOffset>(null);
            RegisterAdd<Guid, Guid>(null);
            RegisterAdd<Guid, byte[]>(null);

            // Arrays are not joined with +: byte[] + byte[] is null, and only a string partner
            // gives a result.
            RegisterAdd<byte[], object>(null);
            RegisterAdd<byte[], string>(typeof(string));
            RegisterAdd<byte[], bool>(null);
            RegisterAdd<byte[], sbyte>(null);
            RegisterAdd<byte[], byte>(null);
            RegisterAdd<byte[], char>(null);
            RegisterAdd<byte[], short>(null);
            RegisterAdd<byte[], ushort>(null);
            RegisterAdd<byte[], int>(null);
            RegisterAdd<byte[], uint>(null);
            RegisterAdd<byte[], long>(null);
            RegisterAdd<byte[], ulong>(null);
            RegisterAdd<byte[], decimal>(null);
            RegisterAdd<byte[], float>(null);
            RegisterAdd<byte[], double>(null);
            RegisterAdd<byte[], TimeSpan>(null);
            RegisterAdd<byte[], DateTime>(null);
            RegisterAdd<byte[], DateTimeOffset>(null);
            RegisterAdd<byte[], Guid>(null);
            // Like every row, this one lists all twenty columns. Once the method returns, each of
            // the four hundred pairs has an entry.
            RegisterAdd<byte[], byte[]>(null);
        }
    }
}
