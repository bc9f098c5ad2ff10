/*
 * Writes a string column as UTF-8 bytes followed by a '\0' terminator. Newline and NUL bytes
 * inside the value are replaced by spaces, so the only NUL written is the terminator.
 */
using System;
using System.Buffers;
using System.IO;
using System.Text;

namespace GrapeCity.Enterprise.CotManager.Internal.Writers
{
	//
	// Summary:
	//     must: include last endcoding \0
	internal class TextWriter : IColumnWriter
	{
		private readonly bool _useDefaultValue;

		public TextWriter(bool useDefaultValue = true)
		{
			_useDefaultValue = useDefaultValue;
		}

		public void Write(BinaryWriter binaryWriter, object value)
		{
			if (value == null || value == DBNull.Value)
			{
				// A null is written as a marker byte, 0x0C when the flag is true or 0x80
				// otherwise, followed by the terminator.
				binaryWriter.Write((byte)(_useDefaultValue ? 0x0C : 0x80));
				binaryWriter.Write('\0');
				return;
			}

			string textValue = (string)value;
			if (textValue.Length > 0)
			{
				var byteBufferSize = Encoding.UTF8.GetMaxByteCount(textValue.Length);
				// The pooled array can be longer than requested, so only the first size bytes are
				// written. The array is returned in finally even if writing throws.
				var byteBuffer = ArrayPool<byte>.Shared.Rent(byteBufferSize);
				try
				{
					var size = Encoding.UTF8.GetBytes(textValue, 0, textValue.Length, byteBuffer, 0);
					for (int i = 0; i < byteBuffer.Length; i++)
					{
						//if byte is \n or \0, just 32 be alternative
						if (byteBuffer[i] == 10 || byteBuffer[i] == 0)
						{
							byteBuffer[i] = 32;//space;
						}
					}
					binaryWriter.Write(byteBuffer, 0, size);
				}
				finally	{ ArrayPool<byte>.Shared.Return(byteBuffer); }
			}

			// An empty string skips the block above and writes only this terminator.
			binaryWriter.Write('\0');
		}
	}
}
