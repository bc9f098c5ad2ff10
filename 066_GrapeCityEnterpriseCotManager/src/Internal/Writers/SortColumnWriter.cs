/*
 * Turns a string into a fixed-width sort key ending in NUL. The first 16 characters are encoded as
 * GB2312 and padded to 32 bytes, and each byte is then written again as one UTF-8 character. Null
 * and empty values get short markers instead.
 */
using System;
using System.Buffers;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace GrapeCity.Enterprise.CotManager.Internal.Writers
{
	//
	// Summary:
	//     must: include last endcoding \0
	internal class SortColumnWriter : IColumnWriter
	{
		public const int MAX_SORT_COLUMN_CHAR = 16;
		
		private readonly char[] _charBuffer =
			new char[_BUFFER_SIZE + 1];
		private readonly byte[] _byteBuffer =
			new byte[_BUFFER_SIZE + 1];

		private const int _MAX_SORT_COLUMN_BYTE = MAX_SORT_COLUMN_CHAR * 2;
		/// <summary>
		/// 64 bytes covers the worst case of 32 bytes each widened to two UTF-8 bytes, and the
		/// extra slot holds the terminator.
		/// </summary>
		private const int _BUFFER_SIZE = MAX_SORT_COLUMN_CHAR * 4;

		private static readonly byte[] _null = 
			new byte[] { 128, 0 };
		private static readonly byte[] _empty = 
			new byte[1];
		private static Encoding _cnEncoding = 
			CodePagesEncodingProvider.Instance.GetEncoding("GB2312");


		public void Write(BinaryWriter binaryWriter, object value)
		{
			if (value == null || value == DBNull.Value)
			{
				binaryWriter.Write(_null);
				return;
			}

			string textValue = (string)value;
			if (textValue.Length == 0)
			{
				binaryWriter.Write(_empty);
				return;
			}

			Span<byte> byteBuffer = _byteBuffer.AsSpan();
			byteBuffer.Clear();
			_cnEncoding.GetBytes(textValue.AsSpan(0, Math.Min(textValue.Length, MAX_SORT_COLUMN_CHAR)), byteBuffer);
			// This scans the whole cleared buffer, so the unused tail also becomes 32 (a space),
			// which pads every key to 32 bytes.
			for (int i = 0; i < byteBuffer.Length; i++)
			{
				//if byte is \n or \0, replace it with 32
				if (byteBuffer[i] == 10 || byteBuffer[i] == 0)
				{
					byteBuffer[i] = _MAX_SORT_COLUMN_BYTE;
				}
			}

			Span<char> charBuffer = _charBuffer.AsSpan();
			charBuffer.Clear();
			for (int i = 0; i < _MAX_SORT_COLUMN_BYTE; i++)
			{ 
				// Each byte becomes a char with the same code, so bytes of 128 and above encode as
				// two UTF-8 bytes.
				charBuffer[i] = (char)byteBuffer[i];
			}

			byteBuffer.Clear();
			int size = Encoding.UTF8.GetBytes(charBuffer.Slice(0, _MAX_SORT_COLUMN_BYTE), byteBuffer);
			// For example, "ab" yields 'a', 'b', 30 spaces and then 0, which is 33 bytes.
			byteBuffer[size++] = 0;//suffix
			binaryWriter.Write(byteBuffer.Slice(0, size));
		}
	}
}
