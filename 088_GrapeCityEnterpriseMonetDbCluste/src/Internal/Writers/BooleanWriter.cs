/*
 * Encodes boolean columns as one byte per row: 1 for true, 0 for false, and for null either byte 2
 * or 0x80, depending on the flag.
 */
using System;
using System.IO;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Writers
{
    internal class BooleanWriter : IColumnWriter
    {
        private bool _useDefaultValue;
        public BooleanWriter(bool useDefaultValue = true)
        {
            this._useDefaultValue = useDefaultValue;
        }

        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == DBNull.Value)
            {
                if (_useDefaultValue)
                    binaryWriter.Write((byte)2);
                else
                    // null
                    binaryWriter.Write((byte)0x80);
            }
            else if (value.Equals(true))
            {
                // true
                binaryWriter.Write((byte)1);
            }
            else if (value.Equals(false))
            {
                // false
                binaryWriter.Write((byte)0);
            }
            else
            {
                // Try conver
                var boolVal = Convert.ToBoolean(value);
                // Convert.ToBoolean accepts strings such as "true" and treats nonzero numbers as
                // true. BinaryWriter writes a bool as the single byte 1 or 0, matching the
                // branches above, and an unparsable string throws FormatException, which
                // InputFileGenerator reports with its row and column.
                binaryWriter.Write(boolVal);
            }
        }
    }
}
