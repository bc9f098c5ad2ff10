using System;
using System.IO;

namespace GrapeCity.Enterprise.CotManager.Internal.Writers
{
    /// <summary>
    /// Writes a row id as an 8-byte long.
    /// </summary>
    internal class RowIdWriter : IColumnWriter
    {
        private const byte VALUE_NULL = 128;

        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == System.DBNull.Value)
            {
                // A null writes only the single byte 128, not 8 bytes, so it does not take the
                // width of a normal row id.
                binaryWriter.Write(VALUE_NULL);
            }
            else if (value is long xxx)
            {
                binaryWriter.Write(xxx);
            }
            else
            {
                binaryWriter.Write(Convert.ToInt64(value));
            }
        }
    }
}
