using System;
using System.IO;
using System.Buffers;
using System.Text;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Writers
{
    /// <summary>
    /// Writes text as UTF-8 followed by a zero terminator.
    /// </summary>
    internal class TextWriter : IColumnWriter
    {

        private readonly bool _useDefaultValue;
        public TextWriter(bool useDefaultValue = true)
        {
            this._useDefaultValue = useDefaultValue;
        }
        public void Write(BinaryWriter binaryWriter, object value)
        {
            if(value == null || value == DBNull.Value)
            {
                // With defaults on, null is written as byte 12 before the terminator. With
                // defaults off, it is written as 0x80 before the terminator.
                if (_useDefaultValue)
                {
                    // MonetDb little endian is: 0000 1100(dec 12)
                    binaryWriter.Write((byte)12);
                }
                else
                {
                    // MonetDb little endian is: 1000000 0 (dec 128, and a trailing 0)
                    binaryWriter.Write((byte)0x80);
                }
            } 
            else
            {
                string str = (string)value;
                // An empty string writes only the terminator.
                if(str.Length != 0)
                {
                    byte[] tmpBuf = ArrayPool<byte>.Shared.Rent(Encoding.UTF8.GetMaxByteCount(str.Length));
                    try
                    {
                        int byteCount = Encoding.UTF8.GetBytes(str, 0, str.Length, tmpBuf, 0);

                        // now replace all '\n' and '\0' with ' ' because CSV use '\n' to separate rows.
                        for(int i = 0; i!= tmpBuf.Length; i++)
                        {
                            // The replacement scans the whole rented buffer, but only the first
                            // byteCount bytes are written.
                            if(tmpBuf[i] == '\n' || tmpBuf[i] == '\0') 
                            {
                                tmpBuf[i] = (byte)' ';
                            }
                        }
                        
                        // The written bytes contain no newline or zero byte, so the trailing
                        // terminator is the only delimiter.
                        binaryWriter.Write(tmpBuf, 0, byteCount);
                    }
                    finally
                    {
                        ArrayPool<byte>.Shared.Return(tmpBuf);
                    }
                }
            }
            // string-valued BATs contain newline characters and a (hex) zero byte, which must also be included as exception data.
            binaryWriter.Write('\0');
        }
    }
}
