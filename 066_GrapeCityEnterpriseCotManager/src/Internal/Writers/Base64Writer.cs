/*
 * Writes a text value as UTF-8 bytes followed by a zero byte, so each value ends with a terminator
 * rather than a length prefix.
 */
using System.Buffers;
using System.IO;
using System.Text;

namespace GrapeCity.Enterprise.CotManager.Internal.Writers
{
    internal class Base64Writer : IColumnWriter
    {
        private const byte VALUE_NULL = 128;
        private const byte PADDING_ZERO = 0;

        private readonly bool _useDefaultValue;

        public Base64Writer(bool useDefaultValue = true)
        {
            _useDefaultValue = useDefaultValue;
        }

        public void Write(BinaryWriter binaryWriter, object value)
        {
            // With default values on, a null writes only the terminator, which is an empty string;
            // otherwise VALUE_NULL comes before it.
            if (value == null || value == System.DBNull.Value)
            {
                if (_useDefaultValue == false)
                    binaryWriter.Write(VALUE_NULL);
            }
            else
            {
                // This cast throws InvalidCastException for any value that is not a string.
                var str = ((string)value);
                // The rented array may be longer than requested, so only byteCount bytes are
                // written. The finally returns it to the pool even if writing fails.
                var monetDbCLOB = ArrayPool<byte>.Shared.Rent(Encoding.UTF8.GetMaxByteCount(str.Length));
                
                try
                {
                    var byteCount = Encoding.UTF8.GetBytes(str, 0, str.Length, monetDbCLOB, 0);
                    binaryWriter.Write(monetDbCLOB, 0, byteCount);
                }
                finally
                {
                    ArrayPool<byte>.Shared.Return(monetDbCLOB, false);
                }
            }

            binaryWriter.Write(PADDING_ZERO);
        }

    }
}
