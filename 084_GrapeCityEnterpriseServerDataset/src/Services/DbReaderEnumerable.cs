/*
 * Exposes an open data reader and its connection as a one-pass sequence of row arrays, with the
 * object serving as both the enumerable and its own enumerator. The constructor checks the column
 * types once and opens the connection if it is closed. Each MoveNext advances the reader and
 * counts the row, and each read of Current builds a new array for the current row. Dispose closes
 * the reader and the connection together, and after that every member except Dispose throws
 * ObjectDisposedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// GetEnumerator hands back this same instance, so the rows can be enumerated only once, and
    /// the end of a foreach disposes the reader and connection.
    /// </summary>
    class DbReaderEnumerable : IEnumerable<object[]>, IEnumerator<object[]>
    {
        private readonly ILogger _logger;
        private DbDataReader _reader;
        private DbConnection _conn;
        private long _rowCount = 0;
        /// <summary>
        /// Holds the indexes of the columns whose reported field type is byte. GetValues returns
        /// these columns as booleans instead of bytes.
        /// </summary>
        private readonly HashSet<int> _boolColumns;
        private bool _disposed = false;

        public DbReaderEnumerable(DbDataReader reader, DbConnection conn, ILogger logger = null)
        {
            _reader = reader;
            _conn = conn;
            _logger = logger ?? NullLogger<DbReaderEnumerable>.Instance;
            if (_conn.State != ConnectionState.Open)
            {
                _conn.Open();
            }

            _boolColumns = new HashSet<int>();
            for (int i = 0; i < _reader.FieldCount; i++)
            {
                var fieldType = _reader.GetFieldType(i);
                if (fieldType == typeof(byte))
                {
                    _boolColumns.Add(i);
                }
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                if (_reader != null)
                {
                    if (!_reader.IsClosed)
                    {
                        // The reader is disposed only if it is still open. Both references are
                        // then set to null, so a second Dispose does nothing.
                        _reader.Dispose();
                    }
                    _reader = null;
                }

                if (_conn != null)
                {
                    if (_conn.State != ConnectionState.Closed)
                    {
                        _conn.Close();
                    }

                    _conn = null;
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Each access builds a new array from the reader's current row, so reading Current twice
        /// gives two separate arrays with equal contents.
        /// </summary>
        public object[] Current => GetValues();

        object IEnumerator.Current => GetValues();

        public IEnumerator<object[]> GetEnumerator()
        {
            CheckDisposed();
            return this;
        }

        public bool MoveNext()
        {
            CheckDisposed();
            var result = _reader.Read();
            if (result)
            {
                _rowCount++;
            }
            return result;
        }

        public void Reset()
        {
            // The reader is forward-only, so rewinding is not supported.
            throw new NotSupportedException();
        }
 
        IEnumerator IEnumerable.GetEnumerator()
        {
            CheckDisposed();
            return this;
        }

        private object[] GetValues()
        {
            CheckDisposed();

            var res = new object[_reader.FieldCount];
            for (int i = 0; i < _reader.FieldCount; i++)
            {
                if (_boolColumns.Contains(i))
                {
                    var v = _reader.GetValue(i);
                    // Both null and DBNull become DBNull.Value, so callers see only one form of
                    // null.
                    if (v == null || v == DBNull.Value)
                    {
                        res[i] = DBNull.Value;
                    }
                    else
                    {
                        // Only a stored byte of exactly 1 becomes true. For example, 1 gives true,
                        // while 0 and 2 both give false.
                        res[i] = v.Equals((byte)1);
                    }
                }
                else
                {
                    res[i] = _reader.GetValue(i);
                }                
            }
            return res;
        }

        private void CheckDisposed()
        {
            if (_disposed) { throw new ObjectDisposedException("DbReaderEnumerable"); }
        }
    }
}
