/*
 * Sets the result type of the remainder of a value of the first type divided by one of the second.
 * Numeric pairs take exactly the result types used for addition and division. Every cell involving
 * string, bool, object, TimeSpan, DateTime, DateTimeOffset, Guid or byte[] stays null, so unlike
 * division, a duration has no remainder here. The four pairs mixing decimal with float or double
 * also store a Mod_Operation, computed in the floating type.
 */
using System;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    public partial class DataTypeConverterMatrix
    {
        /// <summary>
        /// Rows follow _fennetixDataTypes order. Each row lists all twenty columns, so every pair
        /// gets an entry even when its result type is null.
        /// </summary>
        private static void InitModResults()
        {
            // Types outside the supported list arrive here as object and take no remainder with
            // anything.
            RegisterMod<object, object>(null);
            RegisterMod<object, string>(null);
            RegisterMod<object, bool>(null);
            RegisterMod<object, sbyte>(null);
            RegisterMod<object, byte>(null);
            RegisterMod<object, char>(null);
            RegisterMod<object, short>(null);
            RegisterMod<object, ushort>(null);
            RegisterMod<object, int>(null);
            RegisterMod<object, uint>(null);
            RegisterMod<object, long>(null);
            RegisterMod<object, ulong>(null);
            RegisterMod<object, decimal>(null);
            RegisterMod<object, float>(null);
            RegisterMod<object, double>(null);
            RegisterMod<object, TimeSpan>(null);
            RegisterMod<object, DateTime>(null);
            RegisterMod<object, DateTimeOffset>(null);
            RegisterMod<object, Guid>(null);
            RegisterMod<object, byte[]>(null);

            // Strings never take %, even numeric text such as "7".
            RegisterMod<string, object>(null);
            RegisterMod<string, string>(null);
            RegisterMod<string, bool>(null);
            RegisterMod<string, sbyte>(null);
            RegisterMod<string, byte>(null);
            RegisterMod<string, char>(null);
            RegisterMod<string, short>(null);
            RegisterMod<string, ushort>(null);
            RegisterMod<string, int>(null);
            RegisterMod<string, uint>(null);
            RegisterMod<string, long>(null);
            RegisterMod<string, ulong>(null);
            RegisterMod<string, decimal>(null);
            RegisterMod<string, float>(null);
            RegisterMod<string, double>(null);
            RegisterMod<string, TimeSpan>(null);
            RegisterMod<string, DateTime>(null);
            RegisterMod<string, DateTimeOffset>(null);
            RegisterMod<string, Guid>(null);
            RegisterMod<string, byte[]>(null);

            // bool % anything is null, and so is anything % bool.
            RegisterMod<bool, object>(null);
            RegisterMod<bool, string>(null);
            RegisterMod<bool, bool>(null);
            RegisterMod<bool, sbyte>(null);
            RegisterMod<bool, byte>(null);
            RegisterMod<bool, char>(null);
            RegisterMod<bool, short>(null);
            RegisterMod<bool, ushort>(null);
            RegisterMod<bool, int>(null);
            RegisterMod<bool, uint>(null);
            RegisterMod<bool, long>(null);
            RegisterMod<bool, ulong>(null);
            RegisterMod<bool, decimal>(null);
            RegisterMod<bool, float>(null);
            RegisterMod<bool, double>(null);
            RegisterMod<bool, TimeSpan>(null);
            RegisterMod<bool, DateTime>(null);
            RegisterMod<bool, DateTimeOffset>(null);
            RegisterMod<bool, Guid>(null);
            RegisterMod<bool, byte[]>(null);

            // sbyte % sbyte is typed Int32. C# remainders take the dividend's sign, so -7 % 2
            // gives -1, which the wider type holds.
            RegisterMod<sbyte, object>(null);
            RegisterMod<sbyte, string>(null);
            RegisterMod<sbyte, bool>(null);
            RegisterMod<sbyte, sbyte>(typeof(Int32));
            RegisterMod<sbyte, byte>(typeof(Int32));
            RegisterMod<sbyte, char>(typeof(Int32));
            RegisterMod<sbyte, short>(typeof(Int32));
            RegisterMod<sbyte, ushort>(typeof(Int32));
            RegisterMod<sbyte, int>(typeof(Int32));
            // sbyte % uint widens to Int64, matching the addition table.
            RegisterMod<sbyte, uint>(typeof(Int64));
            RegisterMod<sbyte, long>(typeof(Int64));
            // This cell is null: a negative sbyte and the ulong range share no integer type.
            RegisterMod<sbyte, ulong>(null);
            // With decimal, float or double as the divisor, the remainder takes that type.
            RegisterMod<sbyte, decimal>(typeof(Decimal));
            RegisterMod<sbyte, float>(typeof(float));
            RegisterMod<sbyte, double>(typeof(double));
            // Numbers take no remainder by a duration or a date.
            RegisterMod<sbyte, TimeSpan>(null);
            RegisterMod<sbyte, DateTime>(null);
            RegisterMod<sbyte, DateTimeOffset>(null);
            RegisterMod<sbyte, Guid>(null);
            RegisterMod<sbyte, byte[]>(null);

            // Unsigned byte keeps uint results as UInt32 and ulong results as UInt64.
            RegisterMod<byte, object>(null);
            RegisterMod<byte, string>(null);
            RegisterMod<byte, bool>(null);
            RegisterMod<byte, sbyte>(typeof(Int32));
            RegisterMod<byte, byte>(typeof(Int32));
            RegisterMod<byte, char>(typeof(Int32));
            RegisterMod<byte, short>(typeof(Int32));
            RegisterMod<byte, ushort>(typeof(Int32));
            RegisterMod<byte, int>(typeof(Int32));
            RegisterMod<byte, uint>(typeof(UInt32));
            RegisterMod<byte, long>(typeof(Int64));
            RegisterMod<byte, ulong>(typeof(UInt64));
            RegisterMod<byte, decimal>(typeof(Decimal));
            RegisterMod<byte, float>(typeof(float));
            RegisterMod<byte, double>(typeof(double));
            RegisterMod<byte, TimeSpan>(null);
            RegisterMod<byte, DateTime>(null);
            RegisterMod<byte, DateTimeOffset>(null);
            RegisterMod<byte, Guid>(null);
            RegisterMod<byte, byte[]>(null);

            // char behaves as ushort: 'z' % 10 is typed Int32.
            RegisterMod<char, object>(null);
            RegisterMod<char, string>(null);
            RegisterMod<char, bool>(null);
            RegisterMod<char, sbyte>(typeof(Int32));
            RegisterMod<char, byte>(typeof(Int32));
            RegisterMod<char, char>(typeof(Int32));
            RegisterMod<char, short>(typeof(Int32));
            RegisterMod<char, ushort>(typeof(Int32));
            RegisterMod<char, int>(typeof(Int32));
            RegisterMod<char, uint>(typeof(UInt32));
            RegisterMod<char, long>(typeof(Int64));
            RegisterMod<char, ulong>(typeof(UInt64));
            RegisterMod<char, decimal>(typeof(Decimal));
            RegisterMod<char, float>(typeof(float));
            RegisterMod<char, double>(typeof(double));
            RegisterMod<char, TimeSpan>(null);
            RegisterMod<char, DateTime>(null);
            RegisterMod<char, DateTimeOffset>(null);
            RegisterMod<char, Guid>(null);
            RegisterMod<char, byte[]>(null);

            // short is signed like sbyte: short % uint is Int64 and short % ulong is null.
            RegisterMod<short, object>(null);
            RegisterMod<short, string>(null);
            RegisterMod<short, bool>(null);
            RegisterMod<short, sbyte>(typeof(Int32));
            RegisterMod<short, byte>(typeof(Int32));
            RegisterMod<short, char>(typeof(Int32));
            RegisterMod<short, short>(typeof(Int32));
            RegisterMod<short, ushort>(typeof(Int32));
            RegisterMod<short, int>(typeof(Int32));
            RegisterMod<short, uint>(typeof(Int64));
            RegisterMod<short, long>(typeof(Int64));
            RegisterMod<short, ulong>(null);
            RegisterMod<short, decimal>(typeof(Decimal));
            RegisterMod<short, float>(typeof(float));
            RegisterMod<short, double>(typeof(double));
            RegisterMod<short, TimeSpan>(null);
            RegisterMod<short, DateTime>(null);
            RegisterMod<short, DateTimeOffset>(null);
            RegisterMod<short, Guid>(null);
            RegisterMod<short, byte[]>(null);

            // ushort is unsigned like byte, so its uint and ulong cells stay unsigned.
            RegisterMod<ushort, object>(null);
            RegisterMod<ushort, string>(null);
            RegisterMod<ushort, bool>(null);
            RegisterMod<ushort, sbyte>(typeof(Int32));
            RegisterMod<ushort, byte>(typeof(Int32));
            RegisterMod<ushort, char>(typeof(Int32));
            RegisterMod<ushort, short>(typeof(Int32));
            RegisterMod<ushort, ushort>(typeof(Int32));
            RegisterMod<ushort, int>(typeof(Int32));
            RegisterMod<ushort, uint>(typeof(UInt32));
            RegisterMod<ushort, long>(typeof(Int64));
            RegisterMod<ushort, ulong>(typeof(UInt64));
            RegisterMod<ushort, decimal>(typeof(Decimal));
            RegisterMod<ushort, float>(typeof(float));
            RegisterMod<ushort, double>(typeof(double));
            RegisterMod<ushort, TimeSpan>(null);
            RegisterMod<ushort, DateTime>(null);
            RegisterMod<ushort, DateTimeOffset>(null);
            RegisterMod<ushort, Guid>(null);
            RegisterMod<ushort, byte[]>(null);

            // int % uint is Int64, and int % ulong is null.
            RegisterMod<int, object>(null);
            RegisterMod<int, string>(null);
            RegisterMod<int, bool>(null);
            RegisterMod<int, sbyte>(typeof(Int32));
            RegisterMod<int, byte>(typeof(Int32));
            RegisterMod<int, char>(typeof(Int32));
            RegisterMod<int, short>(typeof(Int32));
            RegisterMod<int, ushort>(typeof(Int32));
            RegisterMod<int, int>(typeof(Int32));
            RegisterMod<int, uint>(typeof(Int64));
            RegisterMod<int, long>(typeof(Int64));
            RegisterMod<int, ulong>(null);
            RegisterMod<int, decimal>(typeof(Decimal));
            RegisterMod<int, float>(typeof(float));
            RegisterMod<int, double>(typeof(double));
            RegisterMod<int, TimeSpan>(null);
            RegisterMod<int, DateTime>(null);
            RegisterMod<int, DateTimeOffset>(null);
            RegisterMod<int, Guid>(null);
            RegisterMod<int, byte[]>(null);

            // uint % sbyte, short or int widens to Int64; unsigned partners give UInt32 or UInt64.
            RegisterMod<uint, object>(null);
            RegisterMod<uint, string>(null);
            RegisterMod<uint, bool>(null);
            RegisterMod<uint, sbyte>(typeof(Int64));
            RegisterMod<uint, byte>(typeof(UInt32));
            RegisterMod<uint, char>(typeof(UInt32));
            RegisterMod<uint, short>(typeof(Int64));
            RegisterMod<uint, ushort>(typeof(UInt32));
            RegisterMod<uint, int>(typeof(Int64));
            RegisterMod<uint, uint>(typeof(UInt32));
            RegisterMod<uint, long>(typeof(Int64));
            RegisterMod<uint, ulong>(typeof(UInt64));
            RegisterMod<uint, decimal>(typeof(Decimal));
            RegisterMod<uint, float>(typeof(float));
            RegisterMod<uint, double>(typeof(double));
            RegisterMod<uint, TimeSpan>(null);
            RegisterMod<uint, DateTime>(null);
            RegisterMod<uint, DateTimeOffset>(null);
            RegisterMod<uint, Guid>(null);
            RegisterMod<uint, byte[]>(null);

            // long with any integer except ulong is Int64.
            RegisterMod<long, object>(null);
            RegisterMod<long, string>(null);
            RegisterMod<long, bool>(null);
            RegisterMod<long, sbyte>(typeof(Int64));
            RegisterMod<long, byte>(typeof(Int64));
            RegisterMod<long, char>(typeof(Int64));
            RegisterMod<long, short>(typeof(Int64));
            RegisterMod<long, ushort>(typeof(Int64));
            RegisterMod<long, int>(typeof(Int64));
            RegisterMod<long, uint>(typeof(Int64));
            RegisterMod<long, long>(typeof(Int64));
            RegisterMod<long, ulong>(null);
            RegisterMod<long, decimal>(typeof(Decimal));
            RegisterMod<long, float>(typeof(float));
            RegisterMod<long, double>(typeof(double));
            RegisterMod<long, TimeSpan>(null);
            RegisterMod<long, DateTime>(null);
            RegisterMod<long, DateTimeOffset>(null);
            RegisterMod<long, Guid>(null);
            RegisterMod<long, byte[]>(null);

            // ulong admits only unsigned partners and char; ulong % long is null.
            RegisterMod<ulong, object>(null);
            RegisterMod<ulong, string>(null);
            RegisterMod<ulong, bool>(null);
            RegisterMod<ulong, sbyte>(null);
            RegisterMod<ulong, byte>(typeof(UInt64));
            RegisterMod<ulong, char>(typeof(UInt64));
            RegisterMod<ulong, short>(null);
            RegisterMod<ulong, ushort>(typeof(UInt64));
            RegisterMod<ulong, int>(null);
            RegisterMod<ulong, uint>(typeof(UInt64));
            RegisterMod<ulong, long>(null);
            RegisterMod<ulong, ulong>(typeof(UInt64));
            RegisterMod<ulong, decimal>(typeof(Decimal));
            RegisterMod<ulong, float>(typeof(float));
            RegisterMod<ulong, double>(typeof(double));
            RegisterMod<ulong, TimeSpan>(null);
            RegisterMod<ulong, DateTime>(null);
            RegisterMod<ulong, DateTimeOffset>(null);
            RegisterMod<ulong, Guid>(null);
            RegisterMod<ulong, byte[]>(null);

            // A decimal remainder by any integer stays Decimal.
            RegisterMod<decimal, object>(null);
            RegisterMod<decimal, string>(null);
            RegisterMod<decimal, bool>(null);
            RegisterMod<decimal, sbyte>(typeof(Decimal));
            RegisterMod<decimal, byte>(typeof(Decimal));
            RegisterMod<decimal, char>(typeof(Decimal));
            RegisterMod<decimal, short>(typeof(Decimal));
            RegisterMod<decimal, ushort>(typeof(Decimal));
            RegisterMod<decimal, int>(typeof(Decimal));
            RegisterMod<decimal, uint>(typeof(Decimal));
            RegisterMod<decimal, long>(typeof(Decimal));
            RegisterMod<decimal, ulong>(typeof(Decimal));
            RegisterMod<decimal, decimal>(typeof(Decimal));
            // Converts the decimal to float, then takes a float remainder: 5.5m % 2f gives 1.5f. A
            // zero divisor yields NaN rather than an exception.
            RegisterMod<decimal, float, float>((dec, flt) => Convert.ToSingle(dec) % flt);
            // Double version: 7m % 2.5 gives 2.0.
            RegisterMod<decimal, double, double>((dec, dbl) => Convert.ToDouble(dec) % dbl);
            RegisterMod<decimal, TimeSpan>(null);
            RegisterMod<decimal, DateTime>(null);
            RegisterMod<decimal, DateTimeOffset>(null);
            RegisterMod<decimal, Guid>(null);
            RegisterMod<decimal, byte[]>(null);

            // float % any integer is float.
            RegisterMod<float, object>(null);
            RegisterMod<float, string>(null);
            RegisterMod<float, bool>(null);
            RegisterMod<float, sbyte>(typeof(float));
            RegisterMod<float, byte>(typeof(float));
            RegisterMod<float, char>(typeof(float));
            RegisterMod<float, short>(typeof(float));
            RegisterMod<float, ushort>(typeof(float));
            RegisterMod<float, int>(typeof(float));
            RegisterMod<float, uint>(typeof(float));
            RegisterMod<float, long>(typeof(float));
            RegisterMod<float, ulong>(typeof(float));
            // The decimal divisor is converted to float: 7.5f % 2m gives 1.5f.
            RegisterMod<float, decimal, float>((flt, dec) => flt % Convert.ToSingle(dec));
            RegisterMod<float, float>(typeof(float));
            // float % double widens to double.
            RegisterMod<float, double>(typeof(double));
            RegisterMod<float, TimeSpan>(null);
            RegisterMod<float, DateTime>(null);
            RegisterMod<float, DateTimeOffset>(null);
            RegisterMod<float, Guid>(null);
            RegisterMod<float, byte[]>(null);

            // double % any numeric type is double.
            RegisterMod<double, object>(null);
            RegisterMod<double, string>(null);
            RegisterMod<double, bool>(null);
            RegisterMod<double, sbyte>(typeof(double));
            RegisterMod<double, byte>(typeof(double));
            RegisterMod<double, char>(typeof(double));
            RegisterMod<double, short>(typeof(double));
            RegisterMod<double, ushort>(typeof(double));
            RegisterMod<double, int>(typeof(double));
            RegisterMod<double, uint>(typeof(double));
            RegisterMod<double, long>(typeof(double));
            RegisterMod<double, ulong>(typeof(double));
            // The operands must be a boxed double followed by a boxed decimal; the wrapper unboxes
            // them exactly.
            RegisterMod<double, decimal, double>((dbl, dec) => dbl % Convert.ToDouble(dec));
            RegisterMod<double, float>(typeof(double));
            RegisterMod<double, double>(typeof(double));
            RegisterMod<double, TimeSpan>(null);
            RegisterMod<double, DateTime>(null);
            RegisterMod<double, DateTimeOffset>(null);
            RegisterMod<double, Guid>(null);
            RegisterMod<double, byte[]>(null);

            // TimeSpan has no % here, neither by a number nor by another TimeSpan, even though the
            // division table allows TimeSpan / TimeSpan.
            RegisterMod<TimeSpan, object>(null);
            RegisterMod<TimeSpan, string>(null);
            RegisterMod<TimeSpan, bool>(null);
            RegisterMod<TimeSpan, sbyte>(null);
            RegisterMod<TimeSpan, byte>(null);
            RegisterMod<TimeSpan, char>(null);
            RegisterMod<TimeSpan, short>(null);
            RegisterMod<TimeSpan, ushort>(null);
            RegisterMod<TimeSpan, int>(null);
            RegisterMod<TimeSpan, uint>(null);
            RegisterMod<TimeSpan, long>(null);
            RegisterMod<TimeSpan, ulong>(null);
            RegisterMod<TimeSpan, decimal>(null);
            RegisterMod<TimeSpan, float>(null);
            RegisterMod<TimeSpan, double>(null);
            RegisterMod<TimeSpan, TimeSpan>(null);
            RegisterMod<TimeSpan, DateTime>(null);
            RegisterMod<TimeSpan, DateTimeOffset>(null);
            RegisterMod<TimeSpan, Guid>(null);
            RegisterMod<TimeSpan, byte[]>(null);

            // Dates take no remainder in either position.
            RegisterMod<DateTime, object>(null);
            RegisterMod<DateTime, string>(null);
            RegisterMod<DateTime, bool>(null);
            RegisterMod<DateTime, sbyte>(null);
            RegisterMod<DateTime, byte>(null);
            RegisterMod<DateTime, char>(null);
            RegisterMod<DateTime, short>(null);
            RegisterMod<DateTime, ushort>(null);
            RegisterMod<DateTime, int>(null);
            RegisterMod<DateTime, uint>(null);
            RegisterMod<DateTime, long>(null);
            RegisterMod<DateTime, ulong>(null);
            RegisterMod<DateTime, decimal>(null);
            RegisterMod<DateTime, float>(null);
            RegisterMod<DateTime, double>(null);
            RegisterMod<DateTime, TimeSpan>(null);
            RegisterMod<DateTime, DateTime>(null);
            RegisterMod<DateTime, DateTimeOffset>(null);
            RegisterMod<DateTime, Guid>(null);
            RegisterMod<DateTime, byte[]>(null);

            // DateTimeOffset follows DateTime: the whole row is null.
            RegisterMod<DateTimeOffset, object>(null);
            RegisterMod<DateTimeOffset, string>(null);
            RegisterMod<DateTimeOffset, bool>(null);
            RegisterMod<DateTimeOffset, sbyte>(null);
            RegisterMod<DateTimeOffset, byte>(null);
            RegisterMod<DateTimeOffset, char>(null);
            RegisterMod<DateTimeOffset, short>(null);
            RegisterMod<DateTimeOffset, ushort>(null);
            RegisterMod<DateTimeOffset, int>(null);
            RegisterMod<DateTimeOffset, uint>(null);
            RegisterMod<DateTimeOffset, long>(null);
            RegisterMod<DateTimeOffset, ulong>(null);
            RegisterMod<DateTimeOffset, decimal>(null);
            RegisterMod<DateTimeOffset, float>(null);
            RegisterMod<DateTimeOffset, double>(null);
            RegisterMod<DateTimeOffset, TimeSpan>(null);
            RegisterMod<DateTimeOffset, DateTime>(null);
            RegisterMod<DateTimeOffset, DateTimeOffset>(null);
            RegisterMod<DateTimeOffset, Guid>(null);
            RegisterMod<DateTimeOffset, byte[]>(null);

            // Guid takes no remainder.
            RegisterMod<Guid, object>(null);
            RegisterMod<Guid, string>(null);
            RegisterMod<Guid, bool>(null);
            RegisterMod<Guid, sbyte>(null);
            RegisterMod<Guid, byte>(null);
            RegisterMod<Guid, char>(null);
            RegisterMod<Guid, short>(null);
            RegisterMod<Guid, ushort>(null);
            RegisterMod<Guid, int>(null);
            RegisterMod<Guid, uint>(null);
            RegisterMod<Guid, long>(null);
            RegisterMod<Guid, ulong>(null);
            RegisterMod<Guid, decimal>(null);
            RegisterMod<Guid, float>(null);
            RegisterMod<Guid, double>(null);
            RegisterMod<Guid, TimeSpan>(null);
            RegisterMod<Guid, DateTime>(null);
            RegisterMod<Guid, DateTimeOffset>(null);
            RegisterMod<Guid, Guid>(null);
            RegisterMod<Guid, byte[]>(null);

            // This is the final row. After it, all four hundred Mod_ResultType slots have been
            // written.
            RegisterMod<byte[], object>(null);
            RegisterMod<byte[], string>(null);
            RegisterMod<byte[], bool>(null);
            RegisterMod<byte[], sbyte>(null);
            RegisterMod<byte[], byte>(null);
            RegisterMod<byte[], char>(null);
            RegisterMod<byte[], short>(null);
            RegisterMod<byte[], ushort>(null);
            RegisterMod<byte[], int>(null);
            RegisterMod<byte[], uint>(null);
            RegisterMod<byte[], long>(null);
            RegisterMod<byte[], ulong>(null);
            RegisterMod<byte[], decimal>(null);
            RegisterMod<byte[], float>(null);
            RegisterMod<byte[], double>(null);
            RegisterMod<byte[], TimeSpan>(null);
            RegisterMod<byte[], DateTime>(null);
            RegisterMod<byte[], DateTimeOffset>(null);
            RegisterMod<byte[], Guid>(null);
            RegisterMod<byte[], byte[]>(null);
        }
    }
}
