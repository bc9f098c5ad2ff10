/*
 * Writes each boolean as exactly one byte: 1 for true and 0 for false. A null becomes
 * VALUE_NULL_BOOL (2) when default values are on, or VALUE_NULL (128) when they are off.
 */
using System;
using System.IO;

namespace GrapeCity.Enterprise.CotManager.Internal.Writers
{
    internal class BooleanWriter : IColumnWriter
    {
        private const byte VALUE_NULL = 128;
        private const byte VALUE_NULL_BOOL = 2;
        private const byte VALUE_TRUE = 1;
        private const byte VALUE_FALSE = 0;

        private readonly bool _useDefaultValue;
        public BooleanWriter(bool useDefaultValue = true)
        {
            _useDefaultValue = useDefaultValue;
        }

        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == System.DBNull.Value)
            {
                binaryWriter.Write(_useDefaultValue ? VALUE_NULL_BOOL : VALUE_NULL);
            }
            else if (value.Equals(true))
            {
                binaryWriter.Write(VALUE_TRUE);
            }
            else if (value.Equals(false))
            {
                binaryWriter.Write(VALUE_FALSE);
            }
            else
            {
                // Equals(true) and Equals(false) only match a boxed bool, so other types reach
                // Convert.ToBoolean. For example, int 5 converts to true, and BinaryWriter writes
                // a bool as the single byte 1.
                binaryWriter.Write(Convert.ToBoolean(value));
            }
        }
    }
}
