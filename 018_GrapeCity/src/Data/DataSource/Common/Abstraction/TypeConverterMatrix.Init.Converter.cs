/*
 * Fills the Convert delegate of each matrix entry, one row per origin type, with a function from
 * that type to the target type. Numeric and bool conversions mostly go through System.Convert,
 * strings go through the target type's Parse, and a few pairs use unboxing casts, ticks, UTF-8 or
 * Guid bytes. Register wraps every delegate so that null and DBNull input come out as
 * DBNull.Value. No row here starts with TimeSpan, so entries from TimeSpan to other types keep a
 * null Convert, and GetConverter returns null for them unless the target is object or TimeSpan.
 */
using System;
using System.Text;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    public partial class DataTypeConverterMatrix
    {
        /// <summary>
        /// Runs first in the static constructor. The other Init methods fill different fields of
        /// the same entries, so its position among them does not change the resulting matrix.
        /// </summary>
        private static void InitConverters()
        {
            Register<object, object>(null);
            // The parameter is object, so Register's cast cannot fail here. System.Convert does
            // the work and uses the value's own formatting when the value is not IConvertible.
            Register<object, string>((o) => System.Convert.ToString(o));
            Register<object, bool>((o) => System.Convert.ToBoolean(o));
            // Range is checked: a boxed int 200 throws OverflowException, since sbyte stops at
            // 127. A value that is not IConvertible, such as a boxed Guid, throws
            // InvalidCastException.
            Register<object, sbyte>((o) => System.Convert.ToSByte(o));
            Register<object, byte>((o) => System.Convert.ToByte(o));
            Register<object, char>((o) => System.Convert.ToChar(o));
            Register<object, short>((o) => System.Convert.ToInt16(o));
            Register<object, ushort>((o) => System.Convert.ToUInt16(o));
            Register<object, int>((o) => System.Convert.ToInt32(o));
            Register<object, uint>((o) => System.Convert.ToUInt32(o));
            Register<object, long>((o) => System.Convert.ToInt64(o));
            Register<object, ulong>((o) => System.Convert.ToUInt64(o));
            Register<object, decimal>((o) => System.Convert.ToDecimal(o));
            Register<object, float>((o) => System.Convert.ToSingle(o));
            Register<object, double>((o) => System.Convert.ToDouble(o));
            // Convert.ToDateTime parses a string input and returns a boxed DateTime as is. A boxed
            // number throws InvalidCastException.
            Register<object, DateTime>(o => System.Convert.ToDateTime(o));
            // These are unbox casts, not conversions, here and in the next three rows. The input
            // must already be a boxed TimeSpan, DateTimeOffset, Guid or byte[], or
            // InvalidCastException is thrown. A string such as "01:00:00" is not parsed on this
            // path.
            Register<object, TimeSpan>(o => (TimeSpan) o);
            Register<object, DateTimeOffset>(o => (DateTimeOffset) o);
            Register<object, Guid>(o => (Guid) o);
            Register<object, byte[]>(o => (byte[]) o);

            Register<string, object>(o => o);
            Register<string, string>(null);
            // bool.Parse accepts "True" or "false" in any letter case, with surrounding white
            // space, so the "True" written by the bool-to-string row reads back. Text such as "1"
            // or "yes" throws FormatException.
            Register<string, bool>((o) => bool.Parse(o));
            Register<string, sbyte>((o) => sbyte.Parse(o));
            Register<string, byte>((o) => byte.Parse(o));
            // char.Parse needs a string of exactly one character: "A" gives 'A', and "AB" or ""
            // throw FormatException.
            Register<string, char>((o) => char.Parse(o));
            Register<string, short>((o) => short.Parse(o));
            Register<string, ushort>((o) => ushort.Parse(o));
            // These Parse overloads use the current culture and throw FormatException for
            // non-numeric text or OverflowException for out-of-range values. For example,
            // int.Parse("3000000000") overflows.
            Register<string, int>((o) => int.Parse(o));
            Register<string, uint>((o) => uint.Parse(o));
            Register<string, long>((o) => long.Parse(o));
            Register<string, ulong>((o) => ulong.Parse(o));
            // Because the separators come from the current culture, "1,5" parses as 1.5 where the
            // comma is the decimal separator and as 15 where it groups thousands.
            Register<string, decimal>((o) => decimal.Parse(o));
            Register<string, float>((o) => float.Parse(o));
            Register<string, double>((o) => double.Parse(o));
            // DateTime.Parse reads day and month order from the current culture, so the same text
            // can give different dates on different machines.
            Register<string, DateTime>(o => DateTime.Parse(o));
            Register<string, TimeSpan>(o => TimeSpan.Parse(o));
            Register<string, DateTimeOffset>(o => DateTimeOffset.Parse(o));
            // new Guid(string) accepts the standard hexadecimal layouts, with or without hyphens
            // and braces. Any other text throws FormatException.
            Register<string, Guid>(o => new Guid(o));
            // UTF-8 encodes "A" as one byte and "é" as two. Because the byte[] row decodes with
            // UTF-8 as well, a string survives the round trip.
            Register<string, byte[]>(o => Encoding.UTF8.GetBytes(o));

            Register<bool, object>(o => o);
            // Convert.ToString(bool) writes "True" or "False", which the string-to-bool row parses
            // back.
            Register<bool, string>((o) => System.Convert.ToString(o));
            Register<bool, bool>((o) => System.Convert.ToBoolean(o));
            Register<bool, sbyte>((o) => System.Convert.ToSByte(o));
            Register<bool, byte>((o) => System.Convert.ToByte(o));
            // The value is encoded as the letters 'T' and 'F', exactly the two characters the
            // char-to-bool row accepts, so the pair round-trips.
            Register<bool, char>(o => o ? 'T' : 'F');
            Register<bool, short>((o) => System.Convert.ToInt16(o));
            Register<bool, ushort>((o) => System.Convert.ToUInt16(o));
            // System.Convert maps true to 1 and false to 0 in each numeric column of this row.
            Register<bool, int>((o) => System.Convert.ToInt32(o));
            Register<bool, uint>((o) => System.Convert.ToUInt32(o));
            Register<bool, long>((o) => System.Convert.ToInt64(o));
            Register<bool, ulong>((o) => System.Convert.ToUInt64(o));
            Register<bool, decimal>((o) => System.Convert.ToDecimal(o));
            Register<bool, float>((o) => System.Convert.ToSingle(o));
            Register<bool, double>((o) => System.Convert.ToDouble(o));
            // Register wraps even a null converter, so this entry's Convert is a delegate that
            // returns DBNull.Value for null or DBNull input.
            Register<bool, DateTime>(null);
            Register<bool, TimeSpan>(null);
            Register<bool, DateTimeOffset>(null);
            Register<bool, Guid>(null);
            Register<bool, byte[]>(null);

            Register<sbyte, object>(o => o);
            Register<sbyte, string>((o) => System.Convert.ToString(o));
            Register<sbyte, bool>((o) => System.Convert.ToBoolean(o));
            Register<sbyte, sbyte>((o) => System.Convert.ToSByte(o));
            // Narrowing throws instead of wrapping: sbyte -1 to byte raises OverflowException
            // rather than giving 255.
            Register<sbyte, byte>((o) => System.Convert.ToByte(o));
            // Convert.ToChar(sbyte) rejects negatives with OverflowException; 65 gives 'A'.
            Register<sbyte, char>((o) => System.Convert.ToChar(o));
            Register<sbyte, short>((o) => System.Convert.ToInt16(o));
            Register<sbyte, ushort>((o) => System.Convert.ToUInt16(o));
            Register<sbyte, int>((o) => System.Convert.ToInt32(o));
            Register<sbyte, uint>((o) => System.Convert.ToUInt32(o));
            Register<sbyte, long>((o) => System.Convert.ToInt64(o));
            Register<sbyte, ulong>((o) => System.Convert.ToUInt64(o));
            Register<sbyte, decimal>((o) => System.Convert.ToDecimal(o));
            Register<sbyte, float>((o) => System.Convert.ToSingle(o));
            Register<sbyte, double>((o) => System.Convert.ToDouble(o));
            Register<sbyte, DateTime>(null);
            Register<sbyte, TimeSpan>(null);
            Register<sbyte, DateTimeOffset>(null);
            Register<sbyte, Guid>(null);
            Register<sbyte, byte[]>(null);

            Register<byte, object>(o => o);
            Register<byte, string>((o) => System.Convert.ToString(o));
            // Convert.ToBoolean maps any nonzero value to true, so byte 2 becomes true and
            // converts back to 1, not 2.
            Register<byte, bool>((o) => System.Convert.ToBoolean(o));
            Register<byte, sbyte>((o) => System.Convert.ToSByte(o));
            Register<byte, byte>((o) => System.Convert.ToByte(o));
            Register<byte, char>((o) => System.Convert.ToChar(o));
            Register<byte, short>((o) => System.Convert.ToInt16(o));
            Register<byte, ushort>((o) => System.Convert.ToUInt16(o));
            Register<byte, int>((o) => System.Convert.ToInt32(o));
            Register<byte, uint>((o) => System.Convert.ToUInt32(o));
            Register<byte, long>((o) => System.Convert.ToInt64(o));
            Register<byte, ulong>((o) => System.Convert.ToUInt64(o));
            Register<byte, decimal>((o) => System.Convert.ToDecimal(o));
            Register<byte, float>((o) => System.Convert.ToSingle(o));
            Register<byte, double>((o) => System.Convert.ToDouble(o));
            Register<byte, DateTime>(null);
            Register<byte, TimeSpan>(null);
            Register<byte, DateTimeOffset>(null);
            Register<byte, Guid>(null);
            Register<byte, byte[]> (null);

            Register<char, object>(o => o);
            Register<char, string>((o) => System.Convert.ToString(o));
            // Only the uppercase letters 'T' and 'F' are recognised. 't', '1' or 'Y' fall through
            // to the throw below.
            Register<char, bool>(o =>
            {
                if (o == 'T')
                {
                    return true;
                }
                else if (o == 'F')
                {
                    return false;
                }

                // This throws the plain Exception type, unlike the FormatException,
                // InvalidCastException and OverflowException raised by the other rows, so a catch
                // must be broad enough to include it.
                throw new Exception("Can not convert character to boolean value.");
            });
            // Char rows convert by code point: 'A' gives 65. ToSByte and ToByte throw
            // OverflowException above 127 and 255 respectively.
            Register<char, sbyte>((o) => System.Convert.ToSByte(o));
            Register<char, byte>((o) => System.Convert.ToByte(o));
            Register<char, char>((o) => System.Convert.ToChar(o));
            Register<char, short>((o) => System.Convert.ToInt16(o));
            Register<char, ushort>((o) => System.Convert.ToUInt16(o));
            Register<char, int>((o) => System.Convert.ToInt32(o));
            Register<char, uint>((o) => System.Convert.ToUInt32(o));
            Register<char, long>((o) => System.Convert.ToInt64(o));
            Register<char, ulong>((o) => System.Convert.ToUInt64(o));
            // These three cells get null converters, as does the char column of the decimal, float
            // and double rows. System.Convert.ToDecimal(char) would itself throw
            // InvalidCastException.
            Register<char, decimal>(null);
            Register<char, float>(null);
            Register<char, double>(null);
            Register<char, DateTime>(null);
            Register<char, TimeSpan>(null);
            Register<char, DateTimeOffset>(null);
            Register<char, Guid>(null);
            Register<char, byte[]>(null);

            Register<short, object>(o => o);
            Register<short, string>((o) => System.Convert.ToString(o));
            Register<short, bool>((o) => System.Convert.ToBoolean(o));
            Register<short, sbyte>((o) => System.Convert.ToSByte(o));
            Register<short, byte>((o) => System.Convert.ToByte(o));
            // A negative short throws OverflowException on the way to char; 97 gives 'a'.
            Register<short, char>((o) => System.Convert.ToChar(o));
            Register<short, short>((o) => System.Convert.ToInt16(o));
            Register<short, ushort>((o) => System.Convert.ToUInt16(o));
            Register<short, int>((o) => System.Convert.ToInt32(o));
            Register<short, uint>((o) => System.Convert.ToUInt32(o));
            Register<short, long>((o) => System.Convert.ToInt64(o));
            Register<short, ulong>((o) => System.Convert.ToUInt64(o));
            Register<short, decimal>((o) => System.Convert.ToDecimal(o));
            Register<short, float>((o) => System.Convert.ToSingle(o));
            Register<short, double>((o) => System.Convert.ToDouble(o));
            Register<short, DateTime>(null);
            Register<short, TimeSpan>(null);
            Register<short, DateTimeOffset>(null);
            Register<short, Guid>(null);
            Register<short, byte[]>(null);

            Register<ushort, object>(o => o);
            Register<ushort, string>((o) => System.Convert.ToString(o));
            Register<ushort, bool>((o) => System.Convert.ToBoolean(o));
            // ushort 200 exceeds sbyte's range and throws OverflowException.
            Register<ushort, sbyte>((o) => System.Convert.ToSByte(o));
            Register<ushort, byte>((o) => System.Convert.ToByte(o));
            Register<ushort, char>((o) => System.Convert.ToChar(o));
            Register<ushort, short>((o) => System.Convert.ToInt16(o));
            Register<ushort, ushort>((o) => System.Convert.ToUInt16(o));
            Register<ushort, int>((o) => System.Convert.ToInt32(o));
            Register<ushort, uint>((o) => System.Convert.ToUInt32(o));
            Register<ushort, long>((o) => System.Convert.ToInt64(o));
            Register<ushort, ulong>((o) => System.Convert.ToUInt64(o));
            Register<ushort, decimal>((o) => System.Convert.ToDecimal(o));
            Register<ushort, float>((o) => System.Convert.ToSingle(o));
            Register<ushort, double>((o) => System.Convert.ToDouble(o));
            Register<ushort, DateTime>(null);
            Register<ushort, TimeSpan>(null);
            Register<ushort, DateTimeOffset>(null);
            Register<ushort, Guid>(null);
            Register<ushort, byte[]>(null);

            Register<int, object>(o => o);
            Register<int, string>((o) => System.Convert.ToString(o));
            Register<int, bool>((o) => System.Convert.ToBoolean(o));
            Register<int, sbyte>((o) => System.Convert.ToSByte(o));
            // int 256 throws OverflowException rather than wrapping to 0, as an unchecked cast
            // would.
            Register<int, byte>((o) => System.Convert.ToByte(o));
            Register<int, char>((o) => System.Convert.ToChar(o));
            Register<int, short>((o) => System.Convert.ToInt16(o));
            Register<int, ushort>((o) => System.Convert.ToUInt16(o));
            Register<int, int>((o) => System.Convert.ToInt32(o));
            // Negative values throw: int -1 to uint raises OverflowException.
            Register<int, uint>((o) => System.Convert.ToUInt32(o));
            Register<int, long>((o) => System.Convert.ToInt64(o));
            Register<int, ulong>((o) => System.Convert.ToUInt64(o));
            Register<int, decimal>((o) => System.Convert.ToDecimal(o));
            Register<int, float>((o) => System.Convert.ToSingle(o));
            Register<int, double>((o) => System.Convert.ToDouble(o));
            Register<int, DateTime>(null);
            Register<int, TimeSpan>(null);
            Register<int, DateTimeOffset>(null);
            Register<int, Guid>(null);
            Register<int, byte[]>(null);

            Register<uint, object>(o => o);
            Register<uint, string>((o) => System.Convert.ToString(o));
            Register<uint, bool>((o) => System.Convert.ToBoolean(o));
            Register<uint, sbyte>((o) => System.Convert.ToSByte(o));
            Register<uint, byte>((o) => System.Convert.ToByte(o));
            Register<uint, char>((o) => System.Convert.ToChar(o));
            Register<uint, short>((o) => System.Convert.ToInt16(o));
            Register<uint, ushort>((o) => System.Convert.ToUInt16(o));
            // uint values above 2147483647 throw OverflowException when converted to int.
            Register<uint, int>((o) => System.Convert.ToInt32(o));
            Register<uint, uint>((o) => System.Convert.ToUInt32(o));
            Register<uint, long>((o) => System.Convert.ToInt64(o));
            Register<uint, ulong>((o) => System.Convert.ToUInt64(o));
            Register<uint, decimal>((o) => System.Convert.ToDecimal(o));
            Register<uint, float>((o) => System.Convert.ToSingle(o));
            Register<uint, double>((o) => System.Convert.ToDouble(o));
            Register<uint, DateTime>(null);
            Register<uint, TimeSpan>(null);
            Register<uint, DateTimeOffset>(null);
            Register<uint, Guid>(null);
            Register<uint, byte[]>(null);

            Register<long, object>(o => o);
            Register<long, string>((o) => System.Convert.ToString(o));
            Register<long, bool>((o) => System.Convert.ToBoolean(o));
            Register<long, sbyte>((o) => System.Convert.ToSByte(o));
            Register<long, byte>((o) => System.Convert.ToByte(o));
            Register<long, char>((o) => System.Convert.ToChar(o));
            Register<long, short>((o) => System.Convert.ToInt16(o));
            Register<long, ushort>((o) => System.Convert.ToUInt16(o));
            // long 3000000000 throws OverflowException when converted to int.
            Register<long, int>((o) => System.Convert.ToInt32(o));
            Register<long, uint>((o) => System.Convert.ToUInt32(o));
            Register<long, long>((o) => System.Convert.ToInt64(o));
            Register<long, ulong>((o) => System.Convert.ToUInt64(o));
            Register<long, decimal>((o) => System.Convert.ToDecimal(o));
            Register<long, float>((o) => System.Convert.ToSingle(o));
            Register<long, double>((o) => System.Convert.ToDouble(o));
            Register<long, DateTime>(null);
            Register<long, TimeSpan>(null);
            Register<long, DateTimeOffset>(null);
            Register<long, Guid>(null);
            Register<long, byte[]>(null);

            Register<ulong, object>(o => o);
            Register<ulong, string>((o) => System.Convert.ToString(o));
            Register<ulong, bool>((o) => System.Convert.ToBoolean(o));
            Register<ulong, sbyte>((o) => System.Convert.ToSByte(o));
            Register<ulong, byte>((o) => System.Convert.ToByte(o));
            Register<ulong, char>((o) => System.Convert.ToChar(o));
            Register<ulong, short>((o) => System.Convert.ToInt16(o));
            Register<ulong, ushort>((o) => System.Convert.ToUInt16(o));
            Register<ulong, int>((o) => System.Convert.ToInt32(o));
            Register<ulong, uint>((o) => System.Convert.ToUInt32(o));
            // A ulong above long.MaxValue throws OverflowException.
            Register<ulong, long>((o) => System.Convert.ToInt64(o));
            Register<ulong, ulong>((o) => System.Convert.ToUInt64(o));
            Register<ulong, decimal>((o) => System.Convert.ToDecimal(o));
            Register<ulong, float>((o) => System.Convert.ToSingle(o));
            Register<ulong, double>((o) => System.Convert.ToDouble(o));
            Register<ulong, DateTime>(null);
            Register<ulong, TimeSpan>(null);
            Register<ulong, DateTimeOffset>(null);
            Register<ulong, Guid>(null);
            Register<ulong, byte[]>(null);

            Register<decimal, object>(o => o);
            Register<decimal, string>((o) => System.Convert.ToString(o));
            Register<decimal, bool>((o) => System.Convert.ToBoolean(o));
            Register<decimal, sbyte>((o) => System.Convert.ToSByte(o));
            Register<decimal, byte>((o) => System.Convert.ToByte(o));
            Register<decimal, char>(null);
            Register<decimal, short>((o) => System.Convert.ToInt16(o));
            Register<decimal, ushort>((o) => System.Convert.ToUInt16(o));
            // Fractions round half to even: 2.5m gives 2 and 3.5m gives 4. Values outside int's
            // range throw OverflowException.
            Register<decimal, int>((o) => System.Convert.ToInt32(o));
            Register<decimal, uint>((o) => System.Convert.ToUInt32(o));
            Register<decimal, long>((o) => System.Convert.ToInt64(o));
            Register<decimal, ulong>((o) => System.Convert.ToUInt64(o));
            Register<decimal, decimal>((o) => System.Convert.ToDecimal(o));
            // Converting to float or double can lose digits. A decimal with more significant
            // digits than float keeps, about seven, comes out rounded.
            Register<decimal, float>((o) => System.Convert.ToSingle(o));
            Register<decimal, double>((o) => System.Convert.ToDouble(o));
            Register<decimal, DateTime>(null);
            Register<decimal, TimeSpan>(null);
            Register<decimal, DateTimeOffset>(null);
            Register<decimal, Guid>(null);
            Register<decimal, byte[]>(null);

            Register<float, object>(o => o);
            Register<float, string>((o) => System.Convert.ToString(o));
            Register<float, bool>((o) => System.Convert.ToBoolean(o));
            Register<float, sbyte>((o) => System.Convert.ToSByte(o));
            Register<float, byte>((o) => System.Convert.ToByte(o));
            Register<float, char>(null);
            Register<float, short>((o) => System.Convert.ToInt16(o));
            Register<float, ushort>((o) => System.Convert.ToUInt16(o));
            // Rounds half to even as the decimal row does: 2.5f gives 2. NaN, infinities and
            // out-of-range values throw OverflowException.
            Register<float, int>((o) => System.Convert.ToInt32(o));
            Register<float, uint>((o) => System.Convert.ToUInt32(o));
            Register<float, long>((o) => System.Convert.ToInt64(o));
            Register<float, ulong>((o) => System.Convert.ToUInt64(o));
            // Convert.ToDecimal(float) keeps at most seven significant digits, so 1.23456789f
            // becomes 1.234568m.
            Register<float, decimal>((o) => System.Convert.ToDecimal(o));
            Register<float, float>((o) => System.Convert.ToSingle(o));
            Register<float, double>((o) => System.Convert.ToDouble(o));
            Register<float, DateTime>(null);
            Register<float, TimeSpan>(null);
            Register<float, DateTimeOffset>(null);
            Register<float, Guid>(null);
            Register<float, byte[]>(null);

            Register<double, object>(o => o);
            Register<double, string>((o) => System.Convert.ToString(o));
            Register<double, bool>((o) => System.Convert.ToBoolean(o));
            Register<double, sbyte>((o) => System.Convert.ToSByte(o));
            Register<double, byte>((o) => System.Convert.ToByte(o));
            Register<double, char>(null);
            Register<double, short>((o) => System.Convert.ToInt16(o));
            Register<double, ushort>((o) => System.Convert.ToUInt16(o));
            Register<double, int>((o) => System.Convert.ToInt32(o));
            Register<double, uint>((o) => System.Convert.ToUInt32(o));
            Register<double, long>((o) => System.Convert.ToInt64(o));
            Register<double, ulong>((o) => System.Convert.ToUInt64(o));
            // Convert.ToDecimal(double) throws OverflowException for NaN, infinities and
            // magnitudes beyond decimal's range, such as 1e30.
            Register<double, decimal>((o) => System.Convert.ToDecimal(o));
            Register<double, float>((o) => System.Convert.ToSingle(o));
            Register<double, double>((o) => System.Convert.ToDouble(o));
            Register<double, DateTime>(null);
            Register<double, TimeSpan>(null);
            Register<double, DateTimeOffset>(null);
            Register<double, Guid>(null);
            Register<double, byte[]>(null);

            Register<DateTime, object>(o => o);
            // Convert.ToString formats with the current culture's date pattern, so the text varies
            // between machines.
            Register<DateTime, string>((o) => System.Convert.ToString(o));
            Register<DateTime, bool>(null);
            Register<DateTime, sbyte>(null);
            Register<DateTime, byte>(null);
            Register<DateTime, char>(null);
            Register<DateTime, short>(null);
            Register<DateTime, ushort>(null);
            Register<DateTime, int>(null);
            Register<DateTime, uint>(null);
            Register<DateTime, long>(null);
            Register<DateTime, ulong>(null);
            Register<DateTime, decimal>(null);
            Register<DateTime, float>(null);
            Register<DateTime, double>(null);
            Register<DateTime, DateTime>(o => o);
            // Reads the ticks counted from year one as a duration: DateTime.MinValue gives
            // TimeSpan.Zero, and a value one day later gives one day.
            Register<DateTime, TimeSpan>(o => new TimeSpan(o.Ticks));
            // new DateTimeOffset(DateTime) takes the offset from Kind: zero for Utc, and the local
            // zone's offset for Local and Unspecified.
            Register<DateTime, DateTimeOffset>(o => new DateTimeOffset(o));
            Register<DateTime, Guid>(null);
            Register<DateTime, byte[]>(null);

            Register<DateTimeOffset, object>(o => o);
            Register<DateTimeOffset, string>((o) => System.Convert.ToString(o));
            Register<DateTimeOffset, bool>(null);
            Register<DateTimeOffset, sbyte>(null);
            Register<DateTimeOffset, byte>(null);
            Register<DateTimeOffset, char>(null);
            Register<DateTimeOffset, short>(null);
            Register<DateTimeOffset, ushort>(null);
            Register<DateTimeOffset, int>(null);
            Register<DateTimeOffset, uint>(null);
            Register<DateTimeOffset, long>(null);
            Register<DateTimeOffset, ulong>(null);
            Register<DateTimeOffset, decimal>(null);
            Register<DateTimeOffset, float>(null);
            Register<DateTimeOffset, double>(null);
            // .DateTime keeps the clock time, drops the offset and returns Kind Unspecified.
            Register<DateTimeOffset, DateTime>(o => o.DateTime);
            // Uses the clock-time Ticks, not UtcTicks. Two values naming the same instant under
            // different offsets therefore give different durations.
            Register<DateTimeOffset, TimeSpan>(o => new TimeSpan(o.Ticks));
            Register<DateTimeOffset, DateTimeOffset>(o => o);
            Register<DateTimeOffset, Guid>(null);
            Register<DateTimeOffset, byte[]>(null);

            Register<Guid, object>(o => o);
            // Guid.ToString() with no format writes 32 hex digits in hyphenated groups, which new
            // Guid(string) in the string row reads back.
            Register<Guid, string>(o => o.ToString());
            Register<Guid, bool>(null);
            Register<Guid, sbyte>(null);
            Register<Guid, byte>(null);
            Register<Guid, char>(null);
            Register<Guid, short>(null);
            Register<Guid, ushort>(null);
            Register<Guid, int>(null);
            Register<Guid, uint>(null);
            Register<Guid, long>(null);
            Register<Guid, ulong>(null);
            Register<Guid, decimal>(null);
            Register<Guid, float>(null);
            Register<Guid, double>(null);
            Register<Guid, DateTime>(null);
            Register<Guid, TimeSpan>(null);
            Register<Guid, DateTimeOffset>(null);
            Register<Guid, Guid>(o => o);
            // ToByteArray yields 16 bytes with the first three fields little-endian, and new
            // Guid(byte[]) in the byte[] row reverses this exactly.
            Register<Guid, byte[]>(o => o.ToByteArray());

            Register<byte[], object>(o => o);
            // Decodes as UTF-8; invalid byte sequences become U+FFFD instead of throwing.
            Register<byte[], string>(o => Encoding.UTF8.GetString(o));
            Register<byte[], bool>(null);
            Register<byte[], sbyte>(null);
            Register<byte[], byte>(null);
            Register<byte[], char>(null);
            Register<byte[], short>(null);
            Register<byte[], ushort>(null);
            Register<byte[], int>(null);
            Register<byte[], uint>(null);
            Register<byte[], long>(null);
            Register<byte[], ulong>(null);
            Register<byte[], decimal>(null);
            Register<byte[], float>(null);
            Register<byte[], double>(null);
            Register<byte[], DateTime>(null);
            Register<byte[], TimeSpan>(null);
            Register<byte[], DateTimeOffset>(null);
            // new Guid(byte[]) requires exactly 16 bytes; any other length throws
            // ArgumentException.
            Register<byte[], Guid>(o => new Guid(o));
            // Returns the same array instance, so changes made through the result are visible
            // through the input.
            Register<byte[], byte[]>(o => o);
        }
    }
}
