/*
 * Writes a date as a fixed 4-byte record: day, month, then a 2-byte little-endian year, with any
 * time of day dropped. A null becomes day 1, month 1, year -1 when default values are on, or four
 * STRING_NULL_MARKER bytes when they are off. Every value, null or not, takes the same four bytes.
 */
using System;
using System.IO;
using System.Linq;

namespace GrapeCity.Enterprise.CotManager.Internal.Writers
{
    internal class DateWriter : IColumnWriter
    {
        private const byte NULL_MARKER_DAY = 1;
        private const byte NULL_MARKER_MONTH = 1;
        private const short NULL_MARKER_YEAR = -1;
        private const byte STRING_NULL_MARKER = 128;

        private readonly bool _useDefaultValue;

        public DateWriter(bool useDefaultValue = true)
        {
            _useDefaultValue = useDefaultValue;
        }

        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == System.DBNull.Value)
            {
                if (_useDefaultValue)
                {
                    WriteNullDate(binaryWriter);
                }
                else
                {
                    WriteNullDate128(binaryWriter);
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
                    // The value's own clock date is kept; its date in the server's time zone
                    // could be a neighbouring day near midnight.
                    var clockDateTime = dtOffset.DateTime;
                    dt = clockDateTime;
                }
                else
                {
                    // Other types go through Convert.ToDateTime, which parses strings under the
                    // current culture and throws when a value cannot be converted; any time part
                    // is then discarded.
                    var v = Convert.ToDateTime(value);
                    dt = v;
                }

                Write32Bits(binaryWriter, dt);
            }
        }

        private static void WriteNullDate(BinaryWriter writer)
        {
            writer.Write(NULL_MARKER_DAY);
            writer.Write(NULL_MARKER_MONTH);

            // No DateTime can produce year -1, since DateTime years start at 1;
            // LogicalDataTypeExtensions renders this marker as timestamp '-1-1-1'.
            writer.Write(NULL_MARKER_YEAR);
        }

        private static void Write32Bits(BinaryWriter writer, DateTime dt)
        {
            // For day 9 of month 3, the record starts 09 03, followed by the year's low byte and
            // then its high byte.
            writer.Write((byte)dt.Day);
            writer.Write((byte)dt.Month);

            writer.Write((short)dt.Year);
        }
        
        private static void WriteNullDate128(BinaryWriter writer)
        {
            // Four marker bytes, the same width as a Write32Bits record.
            var monetdbNullDateTime128 = Enumerable.Range(0, 4).Select(x => STRING_NULL_MARKER).ToArray();
            writer.Write(monetdbNullDateTime128);
        }
    }
}
