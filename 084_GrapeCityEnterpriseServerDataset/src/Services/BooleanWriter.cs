/*
 * Writes one byte per boolean column value: 0x80 for null or DBNull, 1 for true, 0 for false, and
 * any other value through Convert.ToBoolean.
 */
using System;
using System.IO;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal class BooleanWriter : IColumnWriter
    {
        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == DBNull.Value)
            {
                binaryWriter.Write((byte)(0x80));
            }
            else if (value.Equals(true))
            {
                binaryWriter.Write((byte)1);
            }
            else if (value.Equals(false))
            {
                binaryWriter.Write((byte)0);
            }
            else
            {
                // Values that are not boxed bools land here, for example the string "True" or the
                // int 5, which both convert to true and are written as the single byte 1.
                binaryWriter.Write(Convert.ToBoolean(value));
            }
        }
    }
}
