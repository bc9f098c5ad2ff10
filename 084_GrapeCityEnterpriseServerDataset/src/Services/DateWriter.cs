/*
 * Writes date column values as four bytes: day, month, then the year as an int16, which
 * BinaryWriter stores little-endian. Null or DBNull is written as four 0x80 bytes instead, so
 * every value, null or not, takes the same width.
 */
using System;
using System.IO;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal class DateWriter : IColumnWriter
    {
        public void Write(BinaryWriter binaryWriter, object value)
        {
            DateTime dt;
            if (value == null || value == DBNull.Value)
            {
                //null data: four bytes, each with the first bit set
                WriteNullDate128(binaryWriter);
            }
            else
            {
                switch(value)
                {
                    case DateTime d:
                        dt = d;
                        break;
                    // An offset value is first converted to the server's local time, so its day
                    // can differ from the day in the original offset.
                    case DateTimeOffset dto:
                        dt = dto.LocalDateTime;
                        break;
                    default:
                        // Other values go through Convert.ToDateTime, so a date string is parsed
                        // and an unconvertible value throws.
                        dt = Convert.ToDateTime(value);
                        break;
                }
                Write32Bits(binaryWriter, dt);
            }
        }

        private static void WriteNullDate(BinaryWriter writer)
        {
            writer.Write((byte)1); //Day of the Month
            writer.Write((byte)1); //Month
            writer.Write((short)(-1));
        }
        private static void Write32Bits(BinaryWriter writer, DateTime dt)
        {
            // Day 15 of month 3 writes the bytes 15 and 3, followed by the two year bytes; the
            // time of day is dropped.
            writer.Write((byte)dt.Day); //Day of the Month
            writer.Write((byte)dt.Month); //Month
            writer.Write((short)dt.Year); //year
        }
        private static void WriteNullDate128(BinaryWriter writer)
        {
            var nulldata = new byte[4].Select(x => (byte)(0x80)).ToArray();
            writer.Write(nulldata);
        }

    }
}
