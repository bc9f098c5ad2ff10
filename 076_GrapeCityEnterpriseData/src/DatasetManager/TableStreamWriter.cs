/*
 * Writes tables one after another to a stream in the layout that TableStreamReader checks:
 * TableStart, the table name as a length-prefixed string, HeaderEnd, and then the columns and rows
 * through a DataRowStreamWriter on the same stream.
 */
using GrapeCity.Enterprise.Data.Streaming;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public sealed class TableStreamWriter : IDisposable
    {
        private BinaryWriter _writer = null;

        private Stream _stream = null;

        private Encoding _encoding = null;

        public TableStreamWriter(Stream stream, Encoding encoding)
        {
            if (!stream.CanWrite)
            {
                throw new System.InvalidOperationException("Stream is not writable.");
            }
            _stream = stream;
            _encoding = encoding;
            // leaveOpen is true, so disposing this writer disposes the BinaryWriter but leaves the
            // caller's stream open.
            _writer = new BinaryWriter(stream, encoding, true);
        }

        /// <summary>
        /// The header is written in the exact order ReadTable checks it, and the row writer is
        /// disposed before this call finishes.
        /// </summary>
        public async Task WriteTableAsync(string tableName, List<(string name, Type type)> columns, IEnumerable<IEnumerable<object>> dataRows)
        {
            _writer.Write(TableStart);
            _writer.Write(tableName);
            _writer.Write(HeaderEnd);
            using (DataRowStreamWriter dataRowStreamWriter = new DataRowStreamWriter(_stream, _encoding))
            {
                await dataRowStreamWriter.WriteAsync(columns, dataRows);
            }
        }

        public void Dispose()
        {
            _writer?.Dispose();
            _writer = null;
            _stream = null;
        }

        #region Stream Sign
        /// <summary>
        /// ReadTable compares the bytes it reads against these two values.
        /// </summary>
        public const byte TableStart = (byte)'\x001D';
        public const byte HeaderEnd = (byte)'\x000A';
        #endregion
    }
}
