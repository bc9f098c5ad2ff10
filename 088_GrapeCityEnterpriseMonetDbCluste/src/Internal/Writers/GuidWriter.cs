/*
 * Encodes GUID columns as zero-terminated UTF-8 text. A Guid is formatted with "D" (32 hex digits
 * in hyphenated groups, 36 characters), a string is written as given, and any other type throws
 * InvalidCastException. Every value, including null, ends with a 0 byte.
 */
using System;
using System.IO;
using System.Buffers; 
using System.Text;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Writers
{
    internal class GuidWriter : IColumnWriter
    {
        private readonly bool _useDefaultValue;
        public GuidWriter(bool useDefaultValue = true)
        {
            this._useDefaultValue = useDefaultValue;
        }
        public void Write(BinaryWriter binaryWriter, object value)
        {
            if(value == null || value == DBNull.Value)
            {
                // With the flag set, a null writes no text, so with the terminator it reads as an
                // empty string; without the flag, a 0x80 byte comes before the terminator.
                if(_useDefaultValue)
                    // write nothing as default value.
                    {}
                else
                    binaryWriter.Write((byte)0x80);
            }
            else if(value is Guid)            
            {
                Guid v = (Guid)value;
                WriteStringwithoutStrLen(binaryWriter, v.ToString("D" /*See https://docs.microsoft.com/en-us/dotnet/api/system.guid.tostring?view=net-5.0#System_Guid_ToString_System_String_*/));                
            }
            else if(value is string)
            {
                WriteStringwithoutStrLen(binaryWriter, (string)value);
            }
            else
            {
                // InputFileGenerator catches this cast error and reports it with its row and
                // column.
                throw new InvalidCastException();
            }
            binaryWriter.Write((byte)0x00);
        }

        /// <summary>
        /// Writes raw UTF-8 bytes with no length prefix, unlike BinaryWriter.Write(string). The
        /// pooled buffer can be larger than needed, so only byteCount bytes are written, and the
        /// buffer is returned even if the write throws.
        /// </summary>
        private static void WriteStringwithoutStrLen(BinaryWriter binaryWriter, string s)
        {
            byte[] tmpBuf = ArrayPool<byte>.Shared.Rent(Encoding.UTF8.GetMaxByteCount(s.Length));
            try
            {                
                int byteCount = Encoding.UTF8.GetBytes(s, 0, s.Length, tmpBuf, 0);
                binaryWriter.Write(tmpBuf, 0, byteCount);
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(tmpBuf);
            }            
        }
    }
}
