/*
 * Writes a string column value as its UTF-8 bytes followed by a terminator char, using a pooled
 * buffer sized for the worst case. Null or DBNull writes a 0x80 byte before the terminator, and an
 * empty string writes the terminator alone.
 */
using System;
using System.IO;
using System.Buffers;
using System.Text;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal class TextWriter : IColumnWriter
    {
        public void Write(BinaryWriter binaryWriter, object value)
        {
            if (value == null || value == DBNull.Value)
            {
                binaryWriter.Write((byte)(0x80));
            }
            else
            {
                // The cast throws for any value that is not a string.
                var str = (string)value;
                if (str.Length > 0)
                {
                    var maxByteCount = Encoding.UTF8.GetMaxByteCount(str.Length);
                    var rentedBuffer = ArrayPool<byte>.Shared.Rent(maxByteCount);
                    try
                    {
                        var byteCount = Encoding.UTF8.GetBytes(str, 0, str.Length, rentedBuffer, 0);
                        // post process of '\n'
                        for (var i = 0; i < rentedBuffer.Length; i++)
                        {
                            // In UTF-8, newline and NUL bytes occur only as themselves and never
                            // inside a multi-byte character, so replacing them with spaces cannot
                            // corrupt other characters and keeps a NUL from ending the value
                            // early.
                            if (rentedBuffer[i] == '\n' || rentedBuffer[i] == '\0')
                            {
                                rentedBuffer[i] = (byte)' ';
                            }
                        }
                        // Only the byteCount bytes encoded from this string are written, not the
                        // rest of the rented buffer.
                        binaryWriter.Write(rentedBuffer, 0, byteCount);
                    }
                    finally
                    {
                        ArrayPool<byte>.Shared.Return(rentedBuffer);
                    }
                }
            }

            // terminator
            binaryWriter.Write('\0');
        }
    }
}
