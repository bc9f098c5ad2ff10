/*
 * Reads tables one after another from a stream laid out as TableStreamWriter writes it. Each table
 * is a TableStart byte, the table name as a length-prefixed string, a HeaderEnd byte, and then row
 * data that a DataRowStreamReader reads from the same stream. ReadTable moves to the next table,
 * and it returns false once the stream ends at a table boundary and on every call after that.
 */
using GrapeCity.Enterprise.Data.Streaming;
using System;
using System.IO;
using System.Text;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public sealed class TableStreamReader : IDisposable
    {
        public string CurrentTableName { get; private set; } = null;
        public DataRowStreamReader CurrentDataRowStreamReader { get; private set; } = null;

        private BinaryReader _reader = null;

        private Stream _baseStream = null;

        private readonly Encoding _encoding;

        private bool _endReached = false;

        /// <summary>
        /// Holds the last byte read at a table boundary; it is an int so that the -1 end-of-stream
        /// value fits.
        /// </summary>
        private int _c = 0;

        public TableStreamReader(Stream stream, Encoding encoding, bool closeBaseStream = false)
        {
            if (!stream.CanRead)
            {
                throw new System.InvalidOperationException("Stream can not be read.");
            }
            _baseStream = stream;
            _encoding = encoding;

            _reader = new BinaryReader(stream, encoding, closeBaseStream);
        }

        public bool ReadTable()
        {
            if (_endReached)
            {
                return false;
            }

            // Refuses to move on while the current row reader still reports a further result
            // through NextResult.
            if (CurrentDataRowStreamReader != null && CurrentDataRowStreamReader.NextResult())
            {
                throw new System.InvalidOperationException("Can not read next table before current table is consumed.");
            }

            // ReadByte returns -1 only at a clean end of stream, which ends the table sequence; any
            // other byte must be TableStart.
            _c = _reader.BaseStream.ReadByte();
            if (_c == -1)
            {
                _endReached = true;
                return false;
            }
            CheckControlByte(TableStreamWriter.TableStart, (byte)_c);

            CurrentTableName = _reader.ReadString();

            CheckControlByte(TableStreamWriter.HeaderEnd, _reader.ReadByte());

            // The previous row reader is closed only after the new table's header has been read
            // and checked.
            CurrentDataRowStreamReader?.Close();
            CurrentDataRowStreamReader = new DataRowStreamReader(_baseStream, _encoding);
            return true;
        }

        public void Dispose()
        {
            CurrentDataRowStreamReader?.Close();
            CurrentDataRowStreamReader = null;

            _baseStream = null;
            _reader.Close();
            _reader = null;
        }

        private static void CheckControlByte(byte control, byte byteToCheck)
        {
            if (byteToCheck != control)
            {
                // X4 prints the expected byte as four hex digits; for example, TableStart gives
                // 001D.
                throw new System.InvalidOperationException("Expecting control byte " + control.ToString("X4"));
            }
        }
    }
}
