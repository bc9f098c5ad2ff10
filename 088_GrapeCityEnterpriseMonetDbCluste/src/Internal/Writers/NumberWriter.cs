using System;
using System.IO;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Writers
{
    internal class NumberWriter : IColumnWriter
    {
        private bool _useDefaultValue;
        public NumberWriter(bool useDefaultValue = true)
        {
            this._useDefaultValue = useDefaultValue;
        }
        public void Write(BinaryWriter binaryWriter, object value)
        {
            if(value == null || value == DBNull.Value)
            {
                // A null keeps the 8-byte width: it is written as double.MinValue with the flag
                // set and as NaN without it.
                binaryWriter.Write(_useDefaultValue ? double.MinValue : double.NaN);
            }
            else if (value is double)
            {
                double v = (double)value;
                binaryWriter.Write(v);
            }
            else
            {                
                // Try convert
                var num = Convert.ToDouble(value);
                binaryWriter.Write(num);
            }
        }
    }
}
