using System;
using System.IO;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Writers
{
    /// <summary>
    /// Writes 8-byte row ids. A null gets the 8-byte nil value to keep the fixed width.
    /// </summary>
    internal class RowIdWriter : IColumnWriter
    {
        public void Write(BinaryWriter binaryWriter, object value)
        {
            if(value == null || value == DBNull.Value)
            {
                // null is not allowed!
                binaryWriter.Write(long.MinValue);
            }
            else if(value is long)
            {
                long v = (long)value;
                binaryWriter.Write(v);
            }
            else
            {
                // try conver
                var intVal = Convert.ToInt64(value);
                binaryWriter.Write(intVal);
            }
        }
    }
}
