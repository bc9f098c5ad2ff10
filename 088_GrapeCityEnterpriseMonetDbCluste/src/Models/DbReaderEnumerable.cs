/*
 * Exposes an open data reader and its connection as a one-pass sequence of row arrays, and the
 * class serves as its own enumerator. MoveNext advances the reader and counts the rows read, and
 * Current copies the current row into a new array on each access. Dispose closes the reader first
 * and then the connection, and reports the row count and the closed connection to the ambient
 * GetDataContext. A static counter goes up for each instance created and down when Dispose closes
 * a connection, and its value appears only in debug logs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models
{
    internal class DbReaderEnumerable : IEnumerable<object[]>, IEnumerator<object[]>
    {
        private readonly ILogger _logger;
        private DbDataReader? _reader;
        private DbConnection? _conn;
        /// <summary>
        /// Shared by all instances on any thread, which is why every update goes through
        /// Interlocked.
        /// </summary>
        private static int _activeConnCount;
        private IEntity? _entity;
        /// <summary>
        /// Counts the rows read so far; it is reported as the total when the reader is disposed.
        /// </summary>
        private long _rowCount;
        private bool _disposed;

        public DbReaderEnumerable(DbDataReader reader, DbConnection conn, IEntity entity, ILogger? logger=null)
        {
            _reader = reader;
            _conn = conn;
            _entity = entity;
            _logger = logger??NullLogger<DbReaderEnumerable>.Instance;

            // The connection is opened here only when the caller passed it in a state other than
            // Open.
            if (_conn.State != ConnectionState.Open)
                conn.Open();
            _logger.LogDebug("[DbReaderEnumerable] Create a {component}, current active connection is {count}", nameof(DbReaderEnumerable), System.Threading.Interlocked.Increment(ref _activeConnCount));
        }

        /// <summary>
        /// Each access allocates a fresh array, so reading Current twice yields two separate copies
        /// of the same row.
        /// </summary>
        public object[] Current => GetValues();

        object IEnumerator.Current => GetValues();

        public void Dispose()
        {
            if (!_disposed)
            {
                if (_reader != null)
                {
                    if (!_reader.IsClosed)
                    {
                        _reader.Dispose();
                        // The end-of-read entry is logged only if this call closed the reader, so
                        // a reader already closed elsewhere produces no entry.
                        GetDataContext.Current?.LogEndReadData(_entity!, _rowCount);
                    }
                    _reader = null;
                }
                if (_conn != null)
                {
                    if (_conn.State != ConnectionState.Closed)
                    {
                        // The counter is decremented only when the connection is still open here,
                        // so a connection closed elsewhere leaves the count raised.
                        _logger.LogDebug("[DbReaderEnumerable] Dispose a {component}, current active connection is {count}", nameof(DbReaderEnumerable), Interlocked.Decrement(ref _activeConnCount));
                        _conn.Close();
                        GetDataContext.Current?.LogCloseConnection(_entity!);
                    }
                    _conn = null;
                }
                _entity = null;
                _disposed = true;
            }
        }

        /// <summary>
        /// Returns the same object, so a second enumeration continues from the current reader
        /// position rather than restarting.
        /// </summary>
        public IEnumerator<object[]> GetEnumerator()
        {
            CheckDisposed();
            return this;
        }

        public bool MoveNext()
        {
            CheckDisposed();
            var result = _reader!.Read();
            if (result)
            {
                _rowCount++;
            }
            return result;
        }

        public void Reset()
        {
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
            var values = new object[_reader!.FieldCount];
            _reader.GetValues(values);
            return values;
        }

        private void CheckDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(DbReaderEnumerable));
            }
        }
    }
}
