/*
 * Turns the current row of a data reader into one hex string that fingerprints the values of
 * chosen columns. The constructor picks one converter per column index from the type the reader
 * reports for that column. Each GetValue call reads the row through those converters, joins their
 * bytes with length prefixes and hashes them with one SHA1 instance held for the object's life.
 * Every converter shares the reader and reads it on each call, so the result follows whichever row
 * the reader is on when GetValue runs.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    internal class CustomValueHasher : CustomValueProvider
    {
        /// <summary>
        /// One converter per requested column, in the order of the indices passed in; that order is
        /// the order the bytes are hashed, so swapping two indices changes the result.
        /// </summary>
        private readonly ToByteArrayConverter[] _converters;
        /// <summary>
        /// Held for the life of the object and reused by every GetValue call.
        /// </summary>
        private readonly SHA1 _hasher = SHA1.Create();

        /// <summary>
        /// Every column type is settled here, so an unsupported type throws NotSupportedException
        /// at construction rather than when a row is read.
        /// </summary>
        public CustomValueHasher(IDataReader reader, int[] indices)
        {
            _converters = new ToByteArrayConverter[indices.Length];
            for (var i = 0; i < indices.Length; i++)
            {
                _converters[i] = CreateConverter(reader, indices[i]);
            }
        }

        private static ToByteArrayConverter CreateConverter(IDataReader reader, int index)
        {
            var type = reader.GetFieldType(index);
            var typeCode = Type.GetTypeCode(type);
            // The converter is chosen from the type the reader reports, and each converter later
            // unboxes with a cast to that exact type, so a value of any other runtime type throws
            // InvalidCastException.
            switch (typeCode)
            {
                case TypeCode.Boolean:
                case TypeCode.Char:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.DateTime:
                    return new SystemBitConverter(reader, index, typeCode);
                case TypeCode.String:
                    return new StringConverter(reader, index);
                case TypeCode.Decimal:
                    return new DecimalConverter(reader, index);
                // Guid, TimeSpan, byte[] and object all report TypeCode.Object, so they are told
                // apart by comparing the type itself.
                default:
                    {
                        if (type == typeof(Guid))
                            return new GuidConverter(reader, index);

                        if (type == typeof(TimeSpan))
                            return new TimeSpanConverter(reader, index);

                        if (type == typeof(byte[]))
                            return new ByteArrayConverter(reader, index);

                        if (type == typeof(object))
                            return new ObjectConverter(reader, index);

                        throw new NotSupportedException();
                    }
            }
        }

        /// <summary>
        /// Reported as string because GetValue yields the hex text of the hash, whatever the source
        /// column types are.
        /// </summary>
        public override Type GetFieldType()
        {
            return typeof(string);
        }

        public override object GetValue()
        {
            // Each value is preceded by its byte count, and a null column adds only a zero count.
            // So null plus "ab" and "a" plus "b" give different bytes.
            var bytes = new List<byte>();
            foreach (var converter in _converters)
            {
                var valueBytes = converter.GetBytes();
                bytes.AddRange(BitConverter.GetBytes(valueBytes.Length));
                bytes.AddRange(valueBytes);
            }
            // Worked example: an Int32 column holding 5 adds a 4-byte count of 4 and then the 4
            // bytes of 5, so that column puts 8 bytes into the hashed buffer.
            return ToString(_hasher.ComputeHash(bytes.ToArray()));
        }

        /// <summary>
        /// Always throws NotSupportedException; a hashed column has no nested reader behind it.
        /// </summary>
        public override IDataReader GetData()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes two characters per byte, high nibble first; for example byte 60 gives 60/16 = 3
        /// and 60%16 = 12, so '3' then 'C'.
        /// </summary>
        private static string ToString(byte[] bytes)
        {
            var chars = new char[bytes.Length * 2];
            var char_idx = 0;
            for (var i = 0; i < bytes.Length * 2; i += 2)
            {
                var b = bytes[char_idx++];
                chars[i    ] = GetHexValue(b / 16);
                chars[i + 1] = GetHexValue(b % 16);
            }
            return new string(chars, 0, chars.Length - 1);
        }

        /// <summary>
        /// Maps 0 to 9 onto the ASCII digits (48 is '0') and 10 to 15 onto uppercase 'A' to 'F' (65
        /// is 'A'); callers pass only nibbles, so nothing above 15 arrives.
        /// </summary>
        private static char GetHexValue(int i)
        {
            return (char)(i < 10
                ? i + 48
                : i - 10 + 65);
        }

        // Converters

        private abstract class ToByteArrayConverter
        {
            private readonly IDataReader _reader;
            private readonly int _index;

            protected ToByteArrayConverter(IDataReader reader, int index)
            {
                _reader = reader;
                _index = index;
            }

            /// <summary>
            /// A DBNull cell yields an empty array, which GetValue records as a zero count; only
            /// non-DBNull values reach ToBytes.
            /// </summary>
            public byte[] GetBytes()
            {
                var value = _reader.GetValue(_index);
                return !DBNull.Value.Equals(value)
                    ? ToBytes(value)
                    : new byte[] { };
            }

            /// <summary>
            /// Receives the boxed cell value and returns its bytes; the length need not be fixed,
            /// since GetValue prefixes each result with its count.
            /// </summary>
            protected abstract byte[] ToBytes(object value);
        }

        private class SystemBitConverter : ToByteArrayConverter
        {
            private readonly TypeCode _typeCode;

            public SystemBitConverter(IDataReader reader, int index, TypeCode typeCode)
                : base(reader, index)
            {
                _typeCode = typeCode;
            }

            protected override byte[] ToBytes(object value)
            {
                switch (_typeCode)
                {
                    // BitConverter has no byte overload, so the single byte is wrapped in an array
                    // directly.
                    case TypeCode.Byte:     return new[] { (byte)value };
                    case TypeCode.Boolean:  return BitConverter.GetBytes((bool)value);
                    case TypeCode.Char:     return BitConverter.GetBytes((char)value);
                    // ToBinary packs both the ticks and the DateTimeKind, so equal clock times
                    // with a different Kind hash differently.
                    case TypeCode.DateTime: return BitConverter.GetBytes(((DateTime)value).ToBinary());
                    case TypeCode.Double:   return BitConverter.GetBytes((double)value);
                    case TypeCode.Int16:    return BitConverter.GetBytes((short)value);
                    case TypeCode.Int32:    return BitConverter.GetBytes((int)value);
                    case TypeCode.Int64:    return BitConverter.GetBytes((long)value);
                    case TypeCode.Single:   return BitConverter.GetBytes((float)value);
                    case TypeCode.UInt16:   return BitConverter.GetBytes((ushort)value);
                    case TypeCode.UInt32:   return BitConverter.GetBytes((uint)value);
                    case TypeCode.UInt64:   return BitConverter.GetBytes((ulong)value);
                    // Reached only by a type code that CreateConverter does not route to this
                    // class.
                    default:                throw new NotImplementedException();
                }
            }
        }

        private class StringConverter : ToByteArrayConverter
        {
            public StringConverter(IDataReader reader, int index)
                : base(reader, index)
            {
            }
            protected override byte[] ToBytes(object value)
            {
                // Bytes come from Encoding.Default, so the hash of a text value follows that
                // encoding.
                return System.Text.Encoding.Default.GetBytes((string)value);
            }
        }

        private class TimeSpanConverter : ToByteArrayConverter
        {
            public TimeSpanConverter(IDataReader reader, int index)
                : base(reader, index)
            {
            }
            protected override byte[] ToBytes(object value)
            {
                // Only the tick count is used, giving eight bytes per value.
                return BitConverter.GetBytes(((TimeSpan)value).Ticks);
            }
        }

        private class GuidConverter : ToByteArrayConverter
        {
            public GuidConverter(IDataReader reader, int index)
                : base(reader, index)
            {
            }

            protected override byte[] ToBytes(object value)
            {
                // Always 16 bytes.
                return ((Guid)value).ToByteArray();
            }
        }

        private class DecimalConverter : ToByteArrayConverter
        {
            public DecimalConverter(IDataReader reader, int index)
                : base(reader, index)
            {
            }

            protected override byte[] ToBytes(object value)
            {
                // GetBits returns four ints, giving 16 bytes, and includes the scale, so 1.0m and
                // 1.00m hash differently although they are numerically equal.
                var bits = Decimal.GetBits((decimal)value);
                var list = new List<byte>();
                foreach (var i in bits)
                {
                    list.AddRange(BitConverter.GetBytes(i));
                }

                return list.ToArray();
            }
        }

        private class ByteArrayConverter : ToByteArrayConverter
        {
            public ByteArrayConverter(IDataReader reader, int index)
                : base(reader, index)
            {
            }

            protected override byte[] ToBytes(object value)
            {
                // The array's own bytes are returned as they are.
                return (byte[])value;
            }
        }

        private class ObjectConverter : ToByteArrayConverter
        {
            public ObjectConverter(IDataReader reader, int index)
                : base(reader, index)
            {
            }

            protected override byte[] ToBytes(object value)
            {
                // Only the value's GetHashCode goes in, as four bytes, so the result is only as
                // distinct as that hash code; a null reference gives four zero bytes, unlike
                // DBNull, which gives an empty array.
                return BitConverter.GetBytes(value != null ? value.GetHashCode() : 0);
            }
        }
    }
}
