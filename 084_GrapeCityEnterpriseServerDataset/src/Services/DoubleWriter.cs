/*
 * Writes each number column value as an 8-byte double, with null or DBNull written as NaN.
 */
using System;
using System.IO;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal class DoubleWriter : IColumnWriter
    {
        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == DBNull.Value)
            {
                // null data is written as NaN
                binaryWriter.Write(double.NaN);
            }
            else
            {
                switch (value)
                {
                    case double d:
                        binaryWriter.Write(d);
                        break;
                    default:
                        binaryWriter.Write(Convert.ToDouble(value));
                        break;
                }
            }
        }
    }
}
