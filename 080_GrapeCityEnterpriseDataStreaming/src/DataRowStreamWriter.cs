/*
 * Serializes column definitions and row cells into the control-byte framed layout that
 * DataRowStreamReader parses. WriteAsync writes the schema first, building a
 * DataRowStreamReaderFieldCollection as it goes, so that each cell can later be encoded by its
 * column's BinaryDataType. It then writes every row through WriteValue. The generic overload
 * converts its pairs and delegates to the non-generic WriteAsync.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Data.Streaming
{
    /// <summary>
    /// A class that write DataRow into the binary data stream.
    /// </summary>
    public class DataRowStreamWriter : IDisposable
    {
        private BinaryWriter _writer;

        /// <summary>
        /// Create a DataRowStreamWriter to write data to a stream.
        /// </summary>
        /// <param name="stream">The output stream.</param>
        /// <param name="encoding">The character encoding to use.</param>
        /// <exception cref="InvalidOperationException">The output stream is invalid.</exception>
        public DataRowStreamWriter(Stream stream, Encoding encoding)
        {
            if (!stream.CanWrite)
            {
                throw new InvalidOperationException("Stream is not writable.");
            }
            // The last argument keeps the stream open when the BinaryWriter is disposed, so the
            // caller still owns the stream.
            _writer = new BinaryWriter(stream, encoding, true);
        }

        /// <summary>
        /// Write the a set of <see cref="System.Data.DataRow" /> rows to the binary data stream.
        /// </summary>
        /// <param name="columns">A list of columns in the form of <c>[ColName, DataType]</c>.</param>
        /// <param name="dataRows">The sequence of source <see cref="System.Data.DataRow"/> collection.</param>
        /// <returns>A task that represents the asynchronous write operation.</returns>
        public async Task WriteAsync(IReadOnlyList<(string, Type)> columns, IEnumerable<IEnumerable<object>> dataRows)
        {
            //write schema
            _writer.Write((byte)29);
            DataRowStreamReaderFieldCollection fields = new DataRowStreamReaderFieldCollection();

            foreach (var col in columns)
            {
                fields.Add(col.Item1, col.Item2);

                // Each column is written as 30, the type code byte, the name and the
                // assembly-qualified name as length-prefixed strings, then 10. The reader resolves
                // that name to a type only when the code maps to object.
                _writer.Write((byte)30);
                _writer.Write(BinaryDataTypes.GetTypeCode(col.Item2));
                _writer.Write(col.Item1);
                _writer.Write(col.Item2.AssemblyQualifiedName);
                _writer.Write((byte)10);
            }
            // A bare 10 after the last column ends the column list and 29 closes the schema
            // section, so an empty column list still writes 29, 10, 10, 29.
            _writer.Write((byte)10);
            await _writer.BaseStream.FlushAsync();
            _writer.Write((byte)29);

            //write data
            foreach (var row in dataRows)
            {
                // Cells are matched to columns by position, so each row must yield them in column
                // order; each row is framed by 30 before it and 10 after it.
                var colIndex = 0;
                _writer.Write((byte)30);
                foreach (var cell in row)
                {
                    WriteValue(fields[colIndex].DataType, fields[colIndex].BinaryDataType, cell);
                    colIndex++;
                }
                _writer.Write((byte)10);
            }
            // This final 10 follows the last row's 10; with no rows the section is a single 10,
            // which the reader reports as HasRows false.
            _writer.Write((byte)10);
            await _writer.BaseStream.FlushAsync();
        }

        /// <summary>
        /// Write rows whose columns are given as <c>[ColName, DataType]</c> pairs of the caller's own types.
        /// </summary>
        public Task WriteAsync<TName, TType>(IReadOnlyList<(TName, TType)> columns, IEnumerable<IEnumerable<object>> dataRows)
        {
            // Names go through Convert.ToString, and each second item is cast to Type via object,
            // which throws InvalidCastException when the value is not a Type.
            return WriteAsync(columns.Select(c => (Convert.ToString(c.Item1), (Type)(object)c.Item2)).ToList(), dataRows);
        }

        private void WriteValue(Type dataType, BinaryDataType binaryDataType, object cell)
        {
            // 0 marks null or DBNull and carries no payload. 31 precedes a value whose encoding
            // follows the column's BinaryDataType rather than the cell's own type, with
            // Convert.ChangeType coercing the cell.
            if (cell == null || cell == DBNull.Value)
            {
                _writer.Write((byte)0);
            }
            else
            {
                _writer.Write((byte)31);
                switch (binaryDataType)
                {
                    case BinaryDataType.Boolean: _writer.Write((bool)Convert.ChangeType(cell, typeof(bool))); break;
                    case BinaryDataType.Byte: _writer.Write((byte)Convert.ChangeType(cell, typeof(byte))); break;
                    case BinaryDataType.Bytes:
                        {
                            var bytes = (byte[])Convert.ChangeType(cell, typeof(byte[]));
                            _writer.Write(bytes.Length);
                            _writer.Write(bytes);
                            break;
                        }
                    case BinaryDataType.Char: _writer.Write((char)Convert.ChangeType(cell, typeof(char))); break;
                    case BinaryDataType.Chars:
                        {
                            var chars = (char[])Convert.ChangeType(cell, typeof(char[]));
                            _writer.Write(chars.Length);
                            _writer.Write(chars);
                            break;
                        }
                    case BinaryDataType.Decimal: _writer.Write((decimal)Convert.ChangeType(cell, typeof(decimal))); break;
                    case BinaryDataType.Double: _writer.Write((double)Convert.ChangeType(cell, typeof(double))); break;
                    case BinaryDataType.Int16: _writer.Write((short)Convert.ChangeType(cell, typeof(short))); break;
                    case BinaryDataType.Int32: _writer.Write((int)Convert.ChangeType(cell, typeof(int))); break;
                    case BinaryDataType.Int64: _writer.Write((long)Convert.ChangeType(cell, typeof(long))); break;
                    case BinaryDataType.SByte: _writer.Write((sbyte)Convert.ChangeType(cell, typeof(sbyte))); break;
                    case BinaryDataType.Single: _writer.Write((float)Convert.ChangeType(cell, typeof(float))); break;
                    case BinaryDataType.String: _writer.Write((string)Convert.ChangeType(cell, typeof(string))); break;
                    case BinaryDataType.UInt16: _writer.Write((ushort)Convert.ChangeType(cell, typeof(ushort))); break;
                    case BinaryDataType.UInt32: _writer.Write((uint)Convert.ChangeType(cell, typeof(uint))); break;
                    case BinaryDataType.UInt64: _writer.Write((ulong)Convert.ChangeType(cell, typeof(ulong))); break;
                    // Only Ticks is stored, so DateTimeKind is lost and the reader rebuilds the
                    // value as Unspecified.
                    case BinaryDataType.DateTime: _writer.Write(((DateTime)Convert.ChangeType(cell, typeof(DateTime))).Ticks); break;
                    // BitArray cells become a hex string, and the reader declares such columns as
                    // String.
                    case BinaryDataType.BitArray: _writer.Write(BitArrayToHex((BitArray)cell)); break;
                    case BinaryDataType.Object:
                        // Values are stored as JSON text; if serialization throws, the JSON string
                        // literal of the marker text is written instead.
                        try { _writer.Write(JsonConvert.SerializeObject(cell)); }
                        catch { _writer.Write(JsonConvert.SerializeObject("[Unsupported-Type]")); }
                        break;
                    // The Guid's default string form is written, and the reader parses it back
                    // with the Guid string constructor.
                    case BinaryDataType.Guid: _writer.Write(cell.ToString()); break;
                    default:
                        throw new InvalidOperationException($"Type {dataType} not supported.");
                }
            }
        }

        public void Dispose()
        {
            _writer?.Dispose();
        }

        /// <summary>
        /// Left-pads the bits with zeros to a multiple of four, then emits one lowercase hex digit
        /// per group of four, taking the first bit as most significant. For the 6 bits 101101,
        /// paddingOffset is 2 and the padded array is 00101101, which gives the nibbles 0010 and
        /// 1101, so the result is "2d". A length already divisible by four leaves paddingOffset at
        /// 4 and the input unchanged, and an empty array gives an empty string.
        /// </summary>
        private static string BitArrayToHex(BitArray rawbits)
        {
            BitArray bits;
            var paddingOffset = 4 - rawbits.Length % 4;
            if (paddingOffset != 4)
            {
                bits = new BitArray((rawbits.Length + 4) / 4 * 4);
                for (var i = 0; i < rawbits.Length; i++)
                {
                    bits[i + paddingOffset] = rawbits[i];
                }
            }
            else
            {
                bits = rawbits;
            }

            var hexresult = new StringBuilder(bits.Length / 4);
            for (var i = 0; i < bits.Length; i += 4)
            {
                var v = (((i >= bits.Length || !bits[i]) ? 0 : 8) |
                         ((i + 1 >= bits.Length || !bits[i + 1]) ? 0 : 4) |
                         ((i + 2 >= bits.Length || !bits[i + 2]) ? 0 : 2) |
                         ((i + 3 >= bits.Length || !bits[i + 3]) ? 0 : 1));
                hexresult.Append(v.ToString("x1"));
            }

            return hexresult.ToString();
        }
    }
}
