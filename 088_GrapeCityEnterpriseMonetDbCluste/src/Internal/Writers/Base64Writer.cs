using System;
using System.IO;
using System.Buffers;
using System.Text;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Writers
{
    /// <summary>
    /// Writes a string value as UTF-8 bytes followed by a zero terminator. No length prefix is
    /// written.
    /// </summary>
    internal class Base64Writer : IColumnWriter
    {

        private bool _useDefaultValue;
        public Base64Writer(bool useDefaultValue = true)
        {
            this._useDefaultValue = useDefaultValue;
        }
        public void Write(BinaryWriter binaryWriter, object value)
        {
            // Null with defaults on writes only the terminator, which reads as an empty string.
            // With defaults off it writes 0x80 and then the terminator.
            if(value == null || value == DBNull.Value)
            {
                if (_useDefaultValue)
                {
                    // write nothing means write emptry string
                }
                else
                {
                    // MonetDb little endian is: 1000000 0 (dec 128, and a trailing 0)
                    binaryWriter.Write((byte)0x80);
                }
            } 
            else
            {
                // Any non-null value must already be a string. Other types throw
                // InvalidCastException.
                string str = (string)value;
                // The rented buffer can be larger than needed. Only byteCount bytes are written.
                byte[] tmpBuf = ArrayPool<byte>.Shared.Rent(Encoding.UTF8.GetMaxByteCount(str.Length));
                try
                {
                    int byteCount = Encoding.UTF8.GetBytes(str, 0, str.Length, tmpBuf, 0);
                    binaryWriter.Write(tmpBuf, 0, byteCount);
                }
                finally
                {
                    ArrayPool<byte>.Shared.Return(tmpBuf);
                }
            }
            // string-valued BATs contain newline characters and a (hex) zero byte, which must also be included as exception data.
            binaryWriter.Write((byte)0x00);
        }
    }
}
