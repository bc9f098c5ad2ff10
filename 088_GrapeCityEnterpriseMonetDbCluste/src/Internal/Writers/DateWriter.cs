/*
 * Encodes dates as fixed 4-byte records: day, month and a two-byte year. Write accepts the same
 * input types as DateTimeWriter and drops any time of day. A null becomes one of two 4-byte
 * patterns chosen by the flag, so each row keeps the width.
 */
using System;
using System.IO;
using System.Linq;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Writers
{
    internal class DateWriter : IColumnWriter
    {
        private readonly bool _useDefaultValue;
        public DateWriter(bool useDefaultValue = true)
        {
            _useDefaultValue = useDefaultValue;
        }

        public void Write(BinaryWriter binaryWriter, object value)
        {
            if(value == null || value == DBNull.Value)
            {
                if(_useDefaultValue)
                    WriteNullDate(binaryWriter);
                else
                    WriteNullDate128(binaryWriter);
                return;
            }
            
            // Now we should expected a value with valid datetime type
            DateTime dt;
            // A DateTimeOffset is converted to local time first, so near midnight the stored date
            // can differ from the offset's own date.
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

            Write32Bits(binaryWriter, dt);
        }
        
        /// <summary>
        /// Writes day 1, month 1, year -1 in the same 4-byte layout.
        /// </summary>
        private static void WriteNullDate(BinaryWriter writer)
        {
            writer.Write((Byte)1);
            writer.Write((Byte)1);
            writer.Write((Int16)(-1));
        }
        
        /// <summary>
        /// Day 5, month 3, year 2000 writes 05 03 D0 07 in little-endian order, and DateTime years
        /// (1 to 9999) fit in the two-byte field.
        /// </summary>
        private static void Write32Bits(BinaryWriter writer, DateTime dt)
        {
            writer.Write((byte)dt.Day);
            writer.Write((byte)dt.Month);
            writer.Write((short)dt.Year);
        }
        private static void WriteNullDate128(BinaryWriter writer)
        {
            var wbuf = Enumerable.Range(0, 4).Select(x => (byte)0x80).ToArray();
            writer.Write(wbuf);
        }
        
    }
}
