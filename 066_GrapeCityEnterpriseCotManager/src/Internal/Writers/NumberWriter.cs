using System;
using System.IO;

namespace GrapeCity.Enterprise.CotManager.Internal.Writers
{
    /// <summary>
    /// Writes every value as an 8-byte double.
    /// </summary>
    internal class NumberWriter : IColumnWriter
    {
        private const double VALUE_NULL_NUMBER = double.MinValue;
        private const double VALUE_NULL_NUMN = double.NaN;

        private readonly bool _useDefaultValue;
        public NumberWriter(bool useDefaultValue = true)
        {
            _useDefaultValue = useDefaultValue;
        }

        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == System.DBNull.Value)
            {
                // With defaults on, null is written as double.MinValue, the same value as the
                // number null marker text; without defaults it is NaN.
                binaryWriter.Write(_useDefaultValue ? VALUE_NULL_NUMBER : VALUE_NULL_NUMN);
            }
            else if (value is double dn)
            {
                binaryWriter.Write(dn);
            }
            else
            {
                binaryWriter.Write(Convert.ToDouble(value));
            }
        }
    }
}
