/*
 * Encodes date-time values as fixed 12-byte records for a binary column file. Write accepts null,
 * DateTime, DateTimeOffset or anything Convert.ToDateTime can handle. It always emits 12 bytes,
 * either from the value or from one of the two null patterns the flag chooses, so every row keeps
 * the same width.
 */
using System;
using System.IO;
using System.Linq;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Writers
{
    internal class DateTimeWriter : IColumnWriter
    {
        private bool _useDefaultValue;
        public DateTimeWriter(bool useDefaultValue = true)
        {
            this._useDefaultValue = useDefaultValue;
        }
        public void Write(BinaryWriter binaryWriter, object value)
        {
            if(value == null || value == DBNull.Value)
            {
                if(_useDefaultValue)
                    WriteNullDateTime(binaryWriter);
                else
                    WriteNullDateTime128(binaryWriter);
                    
                return;
            }
            // Now we should expected a value with valid datetime type
            DateTime dt;            
            // A DateTimeOffset is shifted to the host's local time before its fields are taken, so
            // the stored wall-clock time depends on the host time zone. Types that
            // Convert.ToDateTime rejects throw, and InputFileGenerator reports them with their row
            // and column.
            switch(value)
            {
                case DateTime:
                    dt = (DateTime)value; 
                    break;
                case DateTimeOffset:
                    dt = ((DateTimeOffset)value).LocalDateTime;
                    break;
                default:
                    dt = Convert.ToDateTime(value);
                    break;
            }
                        
            Write96Bits(binaryWriter, dt);
        }

        /// <summary>
        /// Uses the same 12-byte layout as Write96Bits with fixed field values: zero milliseconds
        /// and time, day 1, month 1, year -1.
        /// </summary>
        private static void WriteNullDateTime(BinaryWriter writer)
        {
            writer.Write((UInt32)0);
            writer.Write((Byte)0);
            writer.Write((Byte)0);
            writer.Write((Byte)0);
            writer.Write((Byte)0);
            writer.Write((Byte)1);
            writer.Write((Byte)1);
            writer.Write((Int16)(-1));
        }

        /// <summary>
        /// BinaryWriter writes little-endian, so 14:07:09.250 starts FA 00 00 00, 09, 07, 0E, 00,
        /// followed by day, month and the year as two bytes (2000 becomes D0 07). Anything finer
        /// than a millisecond is dropped.
        /// </summary>
        private static void Write96Bits(BinaryWriter writer, DateTime dt)
        {
            writer.Write((uint)dt.Millisecond);
            writer.Write((byte)dt.Second);
            writer.Write((byte)dt.Minute);
            writer.Write((byte)dt.Hour);
            writer.Write((byte)0); // reserved
            writer.Write((byte)dt.Day);
            writer.Write((byte)dt.Month);
            writer.Write((short)dt.Year);
        }
        
        /// <summary>
        /// Writes twelve 0x80 bytes, matching the record width.
        /// </summary>
        private static void WriteNullDateTime128(BinaryWriter writer)
        {
            var wbuf = Enumerable.Range(0, 12).Select(x => (byte)0x80).ToArray();
            writer.Write(wbuf);
        }
    }
}
