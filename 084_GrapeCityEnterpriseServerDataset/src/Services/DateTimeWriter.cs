using System;
using System.IO;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal class DateTimeWriter : IColumnWriter
    {
        public void Write(BinaryWriter binaryWriter, object value)
        {
            DateTime dt;
            // Null is written as twelve 0x80 bytes, the same size as a value, so records keep a
            // fixed width.
            if (value == null || value == DBNull.Value)
            {
                //null data: twelve bytes, each with the first bit set
                WriteNullDateTime128(binaryWriter);
            }
            else
            {
                switch (value)
                {
                    case DateTime d:
                        dt = d;
                        break;
                    case DateTimeOffset dto:
                        // An offset value is converted to the server's local time, not to UTC.
                        dt = dto.LocalDateTime;
                        break;
                    default:
                        dt = Convert.ToDateTime(value);
                        break;
                }

                Write96Bits(binaryWriter, dt);
            }

        }

        // 96bits datetime
        // Milliseconds                                 - uint32
        // Second, Minute, Hour, padding                - byte
        // Day of the Month                             - byte
        // Month - 1 based, not 0 based                 - byte
        // Year - full, not offset from 1900            - int16
        private static void WriteNullDateTime(BinaryWriter writer)
        {
            writer.Write((uint)0);
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((byte)1); //Day of the Month
            writer.Write((byte)1); //Month
            writer.Write((short)(-1)); // set Year to be an invalid value
        }
        /// <summary>
        /// The layout is 12 bytes, little-endian: uint32 milliseconds, then second, minute, hour, a
        /// zero pad, day and month as bytes, then the year as int16.
        /// </summary>
        private static void Write96Bits(BinaryWriter writer, DateTime dt)
        {
            writer.Write((uint)dt.Millisecond);
            writer.Write((byte)dt.Second); //seconds
            writer.Write((byte)dt.Minute); //minutes
            writer.Write((byte)dt.Hour); //hours
            writer.Write((byte)0);
            writer.Write((byte)dt.Day); //Day of the Month
            writer.Write((byte)dt.Month); //Month
            writer.Write((short)dt.Year); //year
        }
        private static void WriteNullDateTime128(BinaryWriter writer)
        {
            var nulldata = new byte[12].Select(x => (byte)(0x80)).ToArray();
            writer.Write(nulldata);
        }

    }
}
