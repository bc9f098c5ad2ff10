using System;
using System.IO;

namespace GrapeCity.Enterprise.CotManager.Internal.Writers
{
    /// <summary>
    /// Writes a row id as an 8-byte long.
    /// </summary>
    internal class RowIdWriter : IColumnWriter
    {
        private const long VALUE_NULL = long.MinValue;

        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == System.DBNull.Value)
            {
                // A null is written as long.MinValue, MonetDB's bigint null, in the same 8 bytes
                // as a normal row id.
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
