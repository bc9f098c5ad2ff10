/*
 * Turns an array of remote queries into a lazy sequence of RowBasedData, one for each query that
 * opens successfully, with each item backed by a live DbReaderEnumerable. Before opening the next
 * query, MoveNext disposes the previous query's reader and connection, so the stack never holds
 * more than one. A query that fails to open is recorded as a failure on GetDataContext.Current and
 * skipped. Consumers must finish reading an item's Rows before calling MoveNext again, because
 * those rows stream from the reader that MoveNext then disposes. Dispose releases whatever reader
 * is still held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Features;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process;
using GrapeCity.Enterprise.MonetDb.Cluster.FunctionalitiesExtensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models
{
    internal class MultipleDataSourceEnumerable : IEnumerable<RowBasedData>, IEnumerator<RowBasedData>
    {
        private readonly SingleQuery[] _queries;
        /// <summary>
        /// Holds the reader behind the current item, and ClearPrevResource or Dispose pops and
        /// disposes it.
        /// </summary>
        private readonly Stack<DbReaderEnumerable> _rowBasedDataStack;
        private readonly Func<string, string, DbConnection> _connGen;
        private readonly CancellationToken _cancellationToken;
        private readonly ILogger _logger;
        private RowBasedData? _current;
        private bool _disposed;
        /// <summary>
        /// Index of the last query tried, or -1 before the first MoveNext.
        /// </summary>
        private int _index = -1;

        public MultipleDataSourceEnumerable(SingleQuery[] queries, Func<string, string, DbConnection> connGen, CancellationToken cancellationToken, ILoggerFactory? loggerFactory=null)
        {
            _queries = queries;
            _rowBasedDataStack = new Stack<DbReaderEnumerable>();
            _connGen = connGen;
            _cancellationToken = cancellationToken;
            _logger = loggerFactory?.CreateLogger<MultipleDataSourceEnumerable>() ?? NullLogger<MultipleDataSourceEnumerable>.Instance;
        }

        public RowBasedData Current => _current!;

        object IEnumerator.Current => _current!;

        public void Dispose()
        {
            if (!_disposed)
            {
                while (_rowBasedDataStack.TryPop(out var reader))
                {
                    reader.Dispose();
                }
                _disposed = true;
            }
        }

        public IEnumerator<RowBasedData> GetEnumerator()
        {
            CheckDisposed();
            return this;
        }

        public bool MoveNext()
        {
            CheckDisposed();
            ClearPrevResource();

            if (_index < _queries.Length - 1)
            {
                // The cancellation check runs only when the last index tried is a multiple of 100.
                // Because -1 % 100 is -1, the first call skips the check, and the later checks
                // come at 0, 100, 200 and so on. Indices skipped past by failed queries in the
                // inner loop can pass over a checkpoint.
                if (_index % 100 == 0)
                {
                    _cancellationToken.ThrowIfCancellationRequested();
                }

                // Tries queries in order until one opens, and returns false only when no query is
                // left.
                while (++_index < _queries.Length)
                {
                    var singleQuery = _queries[_index];
                    try
                    {
                        CreateNewRowBasedData(singleQuery);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // The error is recorded against the query's entity with ReadRemoteData as
                        // the stage, and that query yields no item.
                        GetDataContext.Current.AddFailResult(singleQuery.Entity, ex, typeof(ReadRemoteData));
                    }
                }
            }
            return false;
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

        /// <summary>
        /// Opens a connection, runs the query, builds the column metadata, and wraps the rows in a
        /// deferred projection. If anything throws, the reader and connection are released before
        /// the exception is rethrown.
        /// </summary>
        private void CreateNewRowBasedData(SingleQuery singleQuery)
        {
            GetDataContext.Current?.LogOpenConnection(singleQuery.Entity, singleQuery.Query, singleQuery.ProviderName, singleQuery.ConnectionString);
            var conn = _connGen(singleQuery.ProviderName, singleQuery.ConnectionString);
            conn.Open();
            DbReaderEnumerable reader = null;
            IDataStatisticsFeature dataStatisticsFeature = null;
            try
            {
                var cmd = conn.CreateCommand();
                cmd.CommandText = singleQuery.Query;
                _logger.LogDebug("[MultipleDataSourceEnumerable] Execute sql statement: {sql} from remote {datasource} datasource", singleQuery.Query, singleQuery.ProviderName);

                dataStatisticsFeature = GetDataContext.Current?.Features.Get<IDataStatisticsFeature>();

                if (singleQuery.Parameters != null)
                {
                    foreach (var param in singleQuery.Parameters)
                    {
                        var p = cmd.CreateParameter();
                        p.ParameterName = param.Name;
                        p.Value = param.Value;
                        cmd.Parameters.Add(p);
                    }
                }
                var rdr = cmd.ExecuteReader()!;
                var fieldCount = rdr.FieldCount;
                // The reader is wrapped before the columns are mapped, so that a mapping failure
                // is cleaned up by disposing it, which also closes the connection.
                reader = new DbReaderEnumerable(rdr, conn, singleQuery.Entity, _logger);
                var dataTypes = new Type[fieldCount];
                // ToList runs the column loop now, inside the try, so an unsupported column type
                // throws here rather than during row reading. It also fills dataTypes before
                // StartStatistics reads it.
                var columns = Enumerable.Range(0, fieldCount)
                          .Select(p =>
                          {
                              var dataType = rdr.GetFieldType(p)!;
                              var fieldName = rdr.GetName(p);
                              dataTypes[p] = dataType;

                              try
                              {
                                  return (fieldName, dataType, mappedDataType: HelperExtensions.GetDataType(dataType));
                              }
                              catch (Exception ex)
                              {
                                  // The entity, the column name and the provider's type name are
                                  // attached to the error.
                                  throw Exceptions.UnsupportedSqlDataType(ex)
                                    .AddInfo("SqlDataType", dataType.Name)
                                    .AddInfo("Entity", singleQuery.Entity!.Name)
                                    .AddInfo("Attribute", fieldName);
                              }
                          })
                          .ToList();

                dataStatisticsFeature?.StartStatistics(singleQuery.Entity!, dataTypes!);

                var rowBasedData = new RowBasedData
                {
                    Entity = singleQuery.Entity!,
                    Columns = columns,
                    Rows = reader.Select((values, i) =>
                            {
                                dataStatisticsFeature?.WalkThrough(singleQuery.Entity!, values);
                                if (i == 0)
                                {
                                    GetDataContext.Current?.LogBeginReadData(singleQuery.Entity!, columns);
                                }
                                return values;
                            })
                };
                // The reader is pushed only after every step has succeeded, so the next MoveNext
                // or Dispose is what releases it.
                _rowBasedDataStack.Push(reader);
                _current = rowBasedData;
            }
            catch
            {
                if (reader != null)
                {
                    reader.Dispose();
                    reader = null;
                }
                // This branch handles failures that happen before the wrapper exists, because
                // disposing the wrapper already closes the connection.
                if (conn!=null && conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                    conn = null;
                }
                throw;
            }
        }

        private void ClearPrevResource()
        {
            if (_rowBasedDataStack.TryPop(out var enumerable))
            {
                enumerable.Dispose();
            }
        }

        private void CheckDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(MultipleDataSourceEnumerable));
            }
        }
    }
}
