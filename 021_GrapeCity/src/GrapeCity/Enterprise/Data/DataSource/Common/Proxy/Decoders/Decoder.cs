/*
 * Converts raw values read from an Avro stream into .NET values, with one decoder delegate for
 * each target type. CreateDecoder picks a factory by type, and each factory returns a Func<object,
 * object> that turns null into DBNull.Value; most byte-array decoders do the same for an empty
 * array. Simple types are unboxed directly. Unsigned integers, decimal, DateTimeOffset and
 * BigInteger arrive as big-endian byte arrays, some with header bytes. Those factories test
 * BitConverter.IsLittleEndian once, when the delegate is built, and on little-endian hosts they
 * return a variant that reverses the bytes; several of those variants reverse the caller's array
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Proxy.Decoders
{
	/// <summary>
	/// 泛型解码
	/// </summary>
	public class Decoder
	{
		/// <summary>
		/// Every decoder returns this for null input, and most do so for an empty byte array, so
		/// callers get DBNull.Value rather than null for a missing value.
		/// </summary>
		private static object _null = DBNull.Value;
		/// <summary>
		/// Tick count of the 1970 epoch. The DateTime and DateTimeOffset decoders add it because
		/// their incoming ticks count from that epoch, not from DateTime.MinValue.
		/// </summary>
		private static long _ticks_1970 = new DateTime(1970, 1, 1).Ticks;

		/// <summary>
		/// Types are compared for exact equality, so Nullable&lt;T&gt;, enums and derived types
		/// fall through to the exception. The endianness branch inside a factory is fixed when the
		/// delegate is built.
		/// </summary>
		public static Func<object, object> CreateDecoder(Type type)
		{
			if (type == typeof(bool))
				return CreateBoolDecoder();
			if (type == typeof(byte))
				return CreateByteDecoder();
			if (type == typeof(byte[]))
				return CreateByteArrayDecoder();
			if (type == typeof(sbyte))
				return CreateSByteDecoder();
			if (type == typeof(short))
				return CreateInt16Decoder();
			if (type == typeof(ushort))
				return CreateUInt16Decoder();
			if (type == typeof(int))
				return CreateInt32Decoder();
			if (type == typeof(uint))
				return CreateUInt32Decoder();
			if (type == typeof(long))
				return CreateInt64Decoder();
			if (type == typeof(ulong))
				return CreateUInt64Decoder();
			if (type == typeof(float))
				return CreateSingleDecoder();
			if (type == typeof(double))
				return CreateDoubleDecoder();
			if (type == typeof(decimal))
				return CreateDecimalDecoder();
			if (type == typeof(TimeSpan))
				return CreateTimeSpanDecoder();
			if (type == typeof(DateTime))
				return CreateDateTimeDecoder();
			if (type == typeof(DateTimeOffset))
				return CreateDateTimeOffset();
			if (type == typeof(string))
				return CreateStringDecoder();
			// Guid values arrive as strings and go to Guid's string constructor, which throws
			// FormatException for malformed text.
			if (type == typeof(Guid))
				return (origin) => { return origin == null ? _null : new Guid(((string)origin)); };
			// Values typed as object pass through unchanged, except that null becomes
			// DBNull.Value.
			if (type == typeof(object))
				return (origin) => { return origin == null ? _null : origin; };
			if (type == typeof(PhysicalAddress))
				return CreatePhysicalAddressDecoder();
			if (type == typeof(System.Numerics.BigInteger))
				return CreateBigIntegerDecoder();

			// The message names the type only by its short Name.
			throw new NotSupportedException("Unsupport data type transfered by Avro stream: "+ type.Name);
		}

		private static Func<object, object> CreateStringDecoder()
		{
			return (origin) => { return origin != null ? (string)origin : _null; };
		}

		/// <summary>
		/// Expects exactly 9 bytes. Byte 0 is the offset in whole hours as a signed byte, and bytes
		/// 1–8 are big-endian ticks since 1970. For example, offset byte 0xF8 is -8, which gives an
		/// offset of -08:00. DateTimeOffset rejects offsets beyond ±14 hours.
		/// </summary>
		private static Func<object, object> CreateDateTimeOffset()
		{
			if (BitConverter.IsLittleEndian)
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] bytesOrigin = (byte[])origin;
					if (bytesOrigin.Length == 0) return _null;
					if (bytesOrigin.Length != 9) throw new NotSupportedException("Failed to read Avro data to DateTimeOffset: Bytes length is not 9.");

					var offset = TimeSpan.FromHours((sbyte)bytesOrigin[0]);
					var dtBuf = bytesOrigin.AsSpan().Slice(1, 8);
					// Reversing the span flips the eight tick bytes inside the caller's array, so
					// BitConverter reads them little-endian; the input stays modified.
					dtBuf.Reverse();
					var dt = BitConverter.ToInt64(dtBuf) + _ticks_1970;

					return new DateTimeOffset(dt, offset);
				};
			else
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] bytesOrigin = (byte[])origin;
					if (bytesOrigin.Length == 0) return _null;
					if (bytesOrigin.Length != 9) throw new NotSupportedException("Failed to read Avro data to DateTimeOffset: Bytes length is not 9.");

					var offset = TimeSpan.FromHours((sbyte)bytesOrigin[0]);
					// Big-endian hosts read the tick bytes in the order they arrive.
					var dt = BitConverter.ToInt64(bytesOrigin.AsSpan().Slice(1, 8)) + _ticks_1970;

					return new DateTimeOffset(dt, offset);
				};
		}

		private static Func<object, object> CreateDateTimeDecoder()
		{
			// origin must be a boxed long of ticks since 1970; any other boxed type throws
			// InvalidCastException. The result has DateTimeKind.Unspecified.
			return (origin) => { return origin == null ? _null : new DateTime(_ticks_1970 + (long)origin); };
		}

		private static Func<object, object> CreateTimeSpanDecoder()
		{
			// Ticks map straight to TimeSpan, with no epoch shift.
			return (origin) => { return origin == null ? _null : new TimeSpan((long)origin); };
		}

		/// <summary>
		/// Layout: bytes 0–3 hold the scale as a big-endian int, byte 4 is the sign, and the
		/// remaining bytes are the big-endian magnitude.
		/// </summary>
		private static Func<object, object> CreateDecimalDecoder()
		{
			if (BitConverter.IsLittleEndian)
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] bytesOrigin = (byte[])origin;
					if (bytesOrigin.Length == 0) return _null;
					// Five bytes means a scale and sign with no magnitude bytes, so the value
					// decodes as zero.
					if (bytesOrigin.Length == 5) return 0m;

					var integerDigitsBuffer = bytesOrigin.AsSpan().Slice(0, 4);
					integerDigitsBuffer.Reverse();
					var integerDigits = BitConverter.ToInt32(integerDigitsBuffer);
					// Only 255 marks a negative value; any other sign byte gives a positive
					// result.
					var isNeg = bytesOrigin[4] == 255;
					var decimalDigits = bytesOrigin.AsSpan().Slice(5, bytesOrigin.Length - 5);
					// Reversal puts the least significant bytes first, so digit1, digit2 and
					// digit3 are the low, middle and high words, and only the last twelve
					// magnitude bytes are read. Example: scale 00 00 00 02, sign 00 and magnitude
					// 00 00 30 39 give a low word of 12345 and a result of 123.45.
					decimalDigits.Reverse();
					var digit1 = BitConverter.ToInt32(decimalDigits.Slice(0, 4));
					var digit2 = decimalDigits.Length > 4 ? BitConverter.ToInt32(decimalDigits.Slice(4, 4)) : 0;
					var digit3 = decimalDigits.Length > 8 ? BitConverter.ToInt32(decimalDigits.Slice(8, 4)) : 0;

					// The scale is narrowed to byte, and decimal's constructor throws
					// ArgumentOutOfRangeException for a scale above 28.
					return new decimal(digit1, digit2, digit3, isNeg, (byte)integerDigits);
				};
			else
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] bytesOrigin = (byte[])origin;
					if (bytesOrigin.Length == 0) return _null;
					if (bytesOrigin.Length == 5) return 0m;

					var integerDigits = BitConverter.ToInt32(bytesOrigin.AsSpan().Slice(0, 4));
					var isNeg = bytesOrigin[4] == 255;
					var decimalDigits = bytesOrigin.AsSpan().Slice(5, bytesOrigin.Length - 5);
					var digit1 = BitConverter.ToInt32(decimalDigits.Slice(0, 4));
					var digit2 = decimalDigits.Length > 4 ? BitConverter.ToInt32(decimalDigits.Slice(4, 4)) : 0;
					var digit3 = decimalDigits.Length > 8 ? BitConverter.ToInt32(decimalDigits.Slice(8, 4)) : 0;

					return new decimal(digit1, digit2, digit3, isNeg, (byte)integerDigits);
				};
		}

		private static Func<object, object> CreateDoubleDecoder()
		{
			// origin must already be a boxed double; a boxed float throws InvalidCastException on
			// unboxing.
			return (origin) => { return origin == null ? _null : (double)origin; };
		}

		private static Func<object, object> CreateSingleDecoder()
		{
			return (origin) => { return origin == null ? _null : (float)origin; };
		}

		/// <summary>
		/// Takes a variable-length big-endian array and zero-extends inputs shorter than 8 bytes at
		/// the high-order end.
		/// </summary>
		private static Func<object, object> CreateUInt64Decoder()
		{
			if (BitConverter.IsLittleEndian)
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] dataBytes = (byte[])origin;
					if (dataBytes.Length == 0) return _null;

					// Array.Reverse works on the caller's own array.
					Array.Reverse(dataBytes);
					if (dataBytes.Length < 8)
					{
						// Copying the reversed bytes to the front of a zeroed 8-byte buffer pads
						// the high end. For example, 01 00 becomes 00 01 00 00 00 00 00 00, which
						// reads as 256.
						var tmpbuf = (Span<byte>)new byte[8];
						tmpbuf.Fill(0);
						dataBytes.AsSpan().CopyTo(tmpbuf);
						dataBytes = tmpbuf.ToArray();
					}

					return BitConverter.ToUInt64(dataBytes, 0);
				};
			else
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] dataBytes = (byte[])origin;
					if (dataBytes.Length == 0) return _null;

					if (dataBytes.Length < 8)
					{
						var tmpbuf = (Span<byte>)new byte[8];
						tmpbuf.Fill(0);
						// On big-endian hosts the bytes are right-aligned instead, so the zeros
						// lead.
						for (int i = dataBytes.Length - 1; i >= 0; i--)
							tmpbuf[8 - dataBytes.Length + i] = dataBytes[i];
						dataBytes = tmpbuf.ToArray();
					}

					return BitConverter.ToUInt64(dataBytes, 0);
				};
		}

		private static Func<object, object> CreateInt64Decoder()
		{
			return (origin) =>
			{
				return origin == null ? _null : (long)origin;
			};
		}

		/// <summary>
		/// Skips the first 4 bytes and reads the next 4 as a big-endian value; any other remaining
		/// length throws NotSupportedException. Example: 00 00 00 00 00 00 01 00 gives 256.
		/// </summary>
		private static Func<object, object> CreateUInt32Decoder()
		{
			if (BitConverter.IsLittleEndian)
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] bytesOrigin = (byte[])origin;
					if (bytesOrigin.Length == 0) return _null;

					var dataBytes = bytesOrigin.AsSpan().Slice(4);
					// ToArray copies the bytes, so the reversal leaves the caller's array intact.
					bytesOrigin = dataBytes.ToArray();
					Array.Reverse(bytesOrigin);
					if (bytesOrigin.Length != 4) throw new NotSupportedException($"the bytes length is not equal to 4, bytes: {bytesOrigin}");

					return BitConverter.ToUInt32(bytesOrigin, 0);
				};
			else
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] bytesOrigin = (byte[])origin;
					if (bytesOrigin.Length == 0) return _null;

					var dataBytes = bytesOrigin.AsSpan().Slice(4);
					bytesOrigin = dataBytes.ToArray();
					if (bytesOrigin.Length != 4) throw new NotSupportedException($"the bytes length is not equal to 4, bytes: {bytesOrigin}");

					return BitConverter.ToUInt32(bytesOrigin, 0);
				};
		}

		private static Func<object, object> CreateInt32Decoder()
		{
			return (origin) =>
			{
				return origin == null ? _null : (int)origin;
			};
		}

		/// <summary>
		/// Same scheme as UInt32: it skips 2 header bytes and expects exactly 2 big-endian value
		/// bytes, so 00 00 01 00 gives 256.
		/// </summary>
		private static Func<object, object> CreateUInt16Decoder()
		{
			if (BitConverter.IsLittleEndian)
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] bytesOrigin = (byte[])origin;
					if (bytesOrigin.Length == 0) return _null;

					var dataBytes = bytesOrigin.AsSpan().Slice(2);
					bytesOrigin = dataBytes.ToArray();
					Array.Reverse(bytesOrigin);
					if (bytesOrigin.Length != 2) throw new NotSupportedException($"the bytes length is not equal to 2, bytes: {bytesOrigin}");

					return BitConverter.ToUInt16(bytesOrigin, 0);
				};
			else
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] bytesOrigin = (byte[])origin;
					if (bytesOrigin.Length == 0) return _null;

					var dataBytes = bytesOrigin.AsSpan().Slice(2);
					bytesOrigin = dataBytes.ToArray();
					if (bytesOrigin.Length != 2) throw new NotSupportedException($"the bytes length is not equal to 2, bytes: {bytesOrigin}");

					return BitConverter.ToUInt16(bytesOrigin, 0);
				};
		}

		/// <summary>
		/// Expects exactly 2 big-endian bytes and reverses them in the caller's array; for example,
		/// FF FE gives -2.
		/// </summary>
		private static Func<object, object> CreateInt16Decoder()
		{
			if (BitConverter.IsLittleEndian)
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] bytesOrigin = (byte[])origin;
					if (bytesOrigin.Length == 0) return _null;

					Array.Reverse(bytesOrigin);
					if (bytesOrigin.Length != 2) throw new NotSupportedException($"the bytes length is not equal to 2, bytes: {bytesOrigin}");

					return BitConverter.ToInt16(bytesOrigin, 0);
				};
			else
				return (origin) =>
				{
					if (origin == null) return _null;
					byte[] bytesOrigin = (byte[])origin;
					if (bytesOrigin.Length == 0) return _null;
					if (bytesOrigin.Length != 2) throw new NotSupportedException($"the bytes length is not equal to 2, bytes: {bytesOrigin}");

					return BitConverter.ToInt16(bytesOrigin, 0);
				};
		}

		private static Func<object, object> CreateSByteDecoder()
		{
			return (origin) =>
			{
				// Reads only element 0 and reinterprets it as signed, so 0xFF gives -1.
				return origin != null ? (sbyte)((byte[])origin)[0] : _null;
			};
		}

		/// <summary>
		/// Returns the caller's array itself, not a copy.
		/// </summary>
		private static Func<object, object> CreateByteArrayDecoder()
		{
			return (origin) =>
			{
				if (origin == null) return _null;
				byte[] dataBytes = (byte[])origin;
				if (dataBytes.Length == 0) return _null;

				return dataBytes;
			};
		}

		/// <summary>
		/// Skips byte 0 and returns byte 1, so 00 2A gives 42. A one-byte array leaves nothing
		/// after the slice and yields DBNull.Value.
		/// </summary>
		private static Func<object, object> CreateByteDecoder()
		{
			return (origin) =>
			{
				if (origin == null) return _null;
				byte[] bytesOrigin = (byte[])origin;
				var dataBytes = bytesOrigin.AsSpan().Slice(1);
				bytesOrigin = dataBytes.ToArray();
				if (bytesOrigin.Length == 0) return _null;

				return bytesOrigin[0];
			};
		}

		private static Func<object, object> CreateBoolDecoder()
		{
			return (origin) =>
			{
				// origin must be a boxed bool.
				return origin == null ? _null : (bool)origin;
			};
		}

		private static Func<object, object> CreatePhysicalAddressDecoder()
		{
			return (origin) =>
			{
				if (origin == null) return _null;
				byte[] dataBytes = (byte[])origin;
				if (dataBytes.Length == 0) return _null;

				// The bytes become the address in the order given.
				return new PhysicalAddress(dataBytes);
			};
		}
        /// <summary>
        /// Byte 0 is a sign flag, where 255 means negative, and the rest is an unsigned big-endian
        /// magnitude. For example, FF 01 00 gives -256, and a single byte gives zero.
        /// </summary>
        private static Func<object, object> CreateBigIntegerDecoder()
        {
			return (origin) =>
			{
				if (origin == null) return _null;
				byte[] dataBytes = (byte[])origin;
				if (dataBytes.Length == 0) return _null;
				if (dataBytes.Length == 1) return System.Numerics.BigInteger.Zero;

				var isNeg = dataBytes[0] == 255;
				var dataBuf = dataBytes.AsSpan().Slice(1, dataBytes.Length - 1);

				if (!isNeg)
					return new System.Numerics.BigInteger(dataBuf, true, true);
				else
					return System.Numerics.BigInteger.Negate(new System.Numerics.BigInteger(dataBuf, true, true));
			};
        }
    }
}
