/*
 * Writes a Guid column value as UTF-8 text followed by a zero byte. A Guid is formatted with "D",
 * 36 characters of hex digits and hyphens, which fits the varchar(36) column. A string is written
 * as given, without checking that it holds a Guid, and any other type throws InvalidCastException.
 * A null writes only the terminator when default values are on, or VALUE_NULL and then the
 * terminator when they are off.
 */
using System;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace GrapeCity.Enterprise.CotManager.Internal.Writers
{
    internal class GuidWriter : IColumnWriter
    {
        private const byte VALUE_NULL = 128;
        private const byte PADDING_ZERO = 0;

        private readonly bool _useDefaultValue;

        public GuidWriter(bool useDefaultValue = true)
        {
            _useDefaultValue = useDefaultValue;
        }

        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == System.DBNull.Value)
            {
                if (_useDefaultValue == false)
                    binaryWriter.Write(VALUE_NULL);
            }
            else
            {
                Guid g;
                
                if (value is Guid v)
                {
                    g = v;
                    WriteStringwithoutStrLen(binaryWriter, g.ToString("D"));
                }
                else if (value is string s)
                {
                    WriteStringwithoutStrLen(binaryWriter, s);
                }
                else
                {
                    throw new InvalidCastException();
                }
            }

            binaryWriter.Write(PADDING_ZERO);
        }
        
        private static void WriteStringwithoutStrLen(BinaryWriter binaryWriter, string s)
        {
            // Only byteCount bytes are written because the rented array may be longer. The finally
            // returns it to the pool even if the write throws.
            var monetDbCLOB = ArrayPool<byte>.Shared.Rent(Encoding.UTF8.GetMaxByteCount(s.Length));

            try
            {
                var byteCount = Encoding.UTF8.GetBytes(s, 0, s.Length, monetDbCLOB, 0);

                binaryWriter.Write(monetDbCLOB, 0, byteCount);
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(monetDbCLOB, false);
            }
        }
    }
}
