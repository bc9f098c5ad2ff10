/*
 * Writes a timestamp as a fixed 12-byte record, little-endian as BinaryWriter writes it:
 * milliseconds as a 4-byte unsigned int, then second, minute, hour and a zero byte, then day,
 * month and a 2-byte year. A null becomes either the same layout holding a marker date with year
 * -1, or twelve STRING_NULL_MARKER bytes, depending on useDefaultValue. Every path writes exactly
 * 12 bytes, so every value has the same width.
 */
using System;
using System.IO;
using System.Linq;

namespace GrapeCity.Enterprise.CotManager.Internal.Writers
{
    internal class DateTimeWriter : IColumnWriter
    {
        private const byte NULL_MARKER_CONTENT = 0;
        private const byte NULL_MARKER_DAY = 1;
        private const byte NULL_MARKER_MONTH = 1;
        private const short NULL_MARKER_YEAR = -1;
        private const byte STRING_NULL_MARKER = 128;

        private readonly bool _useDefaultValue;

        public DateTimeWriter(bool useDefaultValue = true)
        {
            _useDefaultValue = useDefaultValue;
        }

        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == System.DBNull.Value)
            {
                if (_useDefaultValue)
                {
                    WriteNullDateTime(binaryWriter);
                }
                else
                {
                    WriteNullDateTime128(binaryWriter);
                }
            }
            else
            {
                DateTime dt;
                
                if (value is DateTime dateTime)
                {
                    dt = dateTime;
                }
                else if (value is DateTimeOffset dtOffset)
                {
                    // A DateTimeOffset becomes the local time of the machine running this code, so
                    // the stored clock time depends on that machine's time zone. DateWriter keeps
                    // the offset's own clock date instead.
                    var localDateTime = dtOffset.LocalDateTime;
                    dt = localDateTime;
                }
                else
                {
                    // Other types go through Convert.ToDateTime, which parses strings under the
                    // current culture and throws for values that cannot be converted.
                    var v = Convert.ToDateTime(value);
                    dt = v;
                }

                Write96Bits(binaryWriter, dt);
            }
        }

        private static void WriteNullDateTime(BinaryWriter writer)
        {
            // 0U writes four zero bytes for the milliseconds, the same width as the uint in
            // Write96Bits.
            writer.Write(0U);
            writer.Write(NULL_MARKER_CONTENT);

            writer.Write(NULL_MARKER_CONTENT);
            writer.Write(NULL_MARKER_CONTENT);
            writer.Write(NULL_MARKER_CONTENT);

            writer.Write(NULL_MARKER_DAY);
            writer.Write(NULL_MARKER_MONTH);

            writer.Write(NULL_MARKER_YEAR);
        }

        private static void Write96Bits(BinaryWriter writer, DateTime dt)
        {
            // ignores NULL values

            writer.Write((uint)dt.Millisecond);

            // For 13:45:07.250 the record starts FA 00 00 00 for the milliseconds, then 07, 2D, 0D
            // and the zero byte.
            writer.Write((byte)dt.Second);
            writer.Write((byte)dt.Minute);
            writer.Write((byte)dt.Hour);

            writer.Write((byte)0);
   
            writer.Write((byte)dt.Day);
            writer.Write((byte)dt.Month);

            // The cast to short keeps two bytes; every DateTime year from 1 to 9999 fits.
            writer.Write((short)dt.Year);
        }
        
        private static void WriteNullDateTime128(BinaryWriter writer)
        {
            // Twelve marker bytes, the same width as a Write96Bits record.
            var monetdbNullDateTime128 = Enumerable.Range(0, 12).Select(x => STRING_NULL_MARKER).ToArray();
            writer.Write(monetdbNullDateTime128);
        }
        
    }
}
