/*
 * Wraps one analysis result, taken either from a database query or from the cache, together with
 * the model hash, timing and a rough memory size. The query path starts the executor on the thread
 * pool and reads every row into per-column lists in a continuation. CreateQueryAsync awaits that
 * work before filling Data, EndTime and ApproximateSize. Read errors are stored as a
 * FaultedAnalysisResultData rather than thrown. The cache path only stores the given data, leaving
 * both times at their defaults and the size at zero.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared
{
#nullable enable

    /// <summary>
    /// Represent a query result that from cacheProvider or calculate result of analyzer.send to server only.
    /// </summary>
    internal class AnalysisResultPart
    {
        /// <summary>
        /// Only the query constructor sets this; it stays null for parts built from cached data.
        /// </summary>
        Task<(IAnalysisResultData data, long approximateSize)>? _task;

        public string ModelMD5 { get; }

        public IAnalysisResultData Data { get; private set; }

        public long ApproximateSize { get; private set; }

        public DateTime StartTime { get; private set; }

        public DateTime EndTime { get; private set; }

        public static async Task<AnalysisResultPart> CreateQueryAsync(
            string modelMD5, Func<Task<(IDbConnection connection, IDataReader dataReader)>> executor,
            CancellationTokenSource cts, long maxDataRow, bool isPivotTable)
        {
            var instance = new AnalysisResultPart(modelMD5, executor, cts, maxDataRow, isPivotTable);
            // The continuation catches every exception, so this await completes normally even when
            // the query fails; the failure is carried in Data instead.
            await instance._task!;
            instance.EndTime = DateTime.Now;
            instance.Data = instance._task!.Result.data;
            instance.ApproximateSize = instance._task.Result.approximateSize;
            return instance;
        }

        public static async Task<AnalysisResultPart> CreateWithCacheAsync(
            string modelMD5, IAnalysisResultData data)
        {
            // Task.Yield makes the method return an incomplete task first, so construction runs as
            // a later continuation even though nothing real is awaited.
            await Task.Yield();
            return new AnalysisResultPart(modelMD5, data);
        }

        private AnalysisResultPart(string modelMD5, Func<Task<(IDbConnection connection, IDataReader dataReader)>> executor, CancellationTokenSource cts, long maxDataRow, bool isPivotTable)
        {
            this.StartTime = DateTime.Now;
            this.ModelMD5 = modelMD5;
            _task = CreateTask(executor, cts, maxDataRow, isPivotTable);
        }

        private AnalysisResultPart(string modelMD5, IAnalysisResultData data)
        {
            this.ModelMD5 = modelMD5;
            this.Data = data;
        }

        private static Task<(IAnalysisResultData data, long approximateSize)> CreateTask(Func<Task<(IDbConnection connection, IDataReader dataReader)>> executor, CancellationTokenSource cts, long maxDataRow, bool isPivotTable)
        {
            // Task.Run with an async delegate unwraps the inner task, so t is the executor's own
            // task. ContinueWith runs whether that task succeeded, faulted or was cancelled.
            var task = Task.Run(executor).ContinueWith(t =>
            {
                try
                {
                    if (t.IsFaulted)
                    {
                        if (t.Exception != null)
                        {
                            if (t.Exception.InnerExceptions?.Any() == true)
                            {
                                throw t.Exception.InnerExceptions.First();
                            }
                            else
                            {
                                throw t.Exception;
                            }
                        }
                    }
                    // For a cancelled executor task, reading Result throws, and the catch below
                    // turns that into faulted data too.
                    var (connection, reader) = t.Result;
                    if (connection is not null)
                    {
                        // using declarations dispose in reverse order, so the reader is closed
                        // before its connection once the rows are read.
                        using var _ = connection;
                        using var _1 = reader;
                        return AnalysisResultData(cts, maxDataRow, reader, isPivotTable);
                    }
                    else
                    {
                        using var _ = reader;
                        return AnalysisResultData(cts, maxDataRow, reader, isPivotTable);
                    }
                }
                // Directly throw exception with non-query thread stack may confuse debugger.
                catch (Exception e)
                {
                    return (new FaultedAnalysisResultData(e), 0);
                }

                static (IAnalysisResultData data, long approximateSize) AnalysisResultData(CancellationTokenSource cts, long maxDataRow, IDataReader reader, bool isPivotTable)
                {
                    var columns = new List<object>[reader.FieldCount];
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        columns[i] = new();
                    }
                    // PG 中的 DateTimeOffset 被视为原本的 DateTime，时区偏移信息将被丢弃。
                    // 为保持与其他关系型数据库中行为的一致性，修正返回查询结果。
                    var needReviseColumnArr = new bool[reader.FieldCount];
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        if (reader.GetFieldType(i) == typeof(DateTimeOffset))
                        {
                            needReviseColumnArr[i] = true;
                        }
                    }
                    var dataRowCount = 0;
                    var values = new object[reader.FieldCount];
                    // Cancelling the token stops reading quietly: the rows read so far are
                    // returned as a normal result, not as an error.
                    while (!cts.Token.IsCancellationRequested && reader.Read())
                    {
                        reader.GetValues(values);
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            if (needReviseColumnArr[i] && values[i] is not DBNull && values[i] is not null)
                            {
                                // 转为 DateTime
                                var d = ((DateTimeOffset)values[i]).UtcDateTime;
                                // The value is shifted to UTC and cut to whole seconds; for
                                // example, 10:30:15.500 at +08:00 becomes 02:30:15. The resulting
                                // DateTime has an unspecified Kind.
                                columns[i].Add(new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second));
                            }
                            else
                            {
                                columns[i].Add(values[i]);
                            }
                        }
                        dataRowCount++;
                        // The check runs after the row is stored, so reaching the limit is enough
                        // to fail. With maxDataRow 1000, the thousandth row throws even if no more
                        // rows follow; a limit of zero or less fails on the first row.
                        if (dataRowCount >= maxDataRow)
                        {
                            var exception = new AnalysisServiceException($"The amount of returned data rows exceeds the MaxQueryDataRows limit ({maxDataRow}).")
                            {
                                ErrorCode = AnalysisServiceException.ErrorTable.ans_ReturnedRowsExceedQueryRowsLimit
                            };
                            exception.Data.Add("MaxQueryDataRows", maxDataRow);
                            // The outer handler catches this and turns it into a
                            // FaultedAnalysisResultData with size zero.
                            throw exception;
                        }
                    }
                    if (isPivotTable)
                    {
                        PatchGEDS6399(columns);
                    }
                    var data = new AnalysisResultData(columns, reader.FieldCount);
                    var approximateSize = ComputeApproximateSize(reader, dataRowCount);
                    return (data, approximateSize);
                }
            });
            return task;
        }

        private static void PatchGEDS6399(List<object>[] columns)
        {
            // This matches only when every column holds exactly one value and that value is null;
            // a DBNull value does not match. All columns are then emptied, giving a zero-row
            // result.
            if (columns.All(col => col.Count == 1 && col[0] is null))
            {
                foreach (var col in columns)
                {
                    col.Clear();
                }
            }
        }

        private static long ComputeApproximateSize(IDataReader reader, int rowCount)
        {
            var size = 0;
            for (var i = 0; i < reader.FieldCount; i++)
            {
                var type = reader.GetFieldType(i);
                if (type.IsPrimitive)
                {
                    // Primitive columns count their marshalled size per row, such as 4 for int or
                    // 8 for double. DateTime types count 16 bytes, strings 256 and anything else
                    // 128.
                    size += rowCount * Marshal.SizeOf(Activator.CreateInstance(type)!);
                }
                else if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
                {
                    size += rowCount * 8 * 2;
                }
                else if (type == typeof(string))
                {
                    size += rowCount * 256;
                }
                else
                {
                    size += rowCount * 128;
                }
                // Overhead of the `List`s.
                size += 16;
            }
            // Account for the overhead of the result class.
            size += 64;
            // Example: 1000 rows with an int column and a string column give 4000 + 16 + 256000 +
            // 16 + 64 = 260096.
            return size;
        }

        internal class AnalysisResultData : IAnalysisResultData
        {
            /// <summary>
            /// Holds the reader's lists directly without copying; GetColumnData hands out those
            /// same lists as read-only views.
            /// </summary>
            private List<object>[] _dataColumns;

            public int ColumnCount { get; }

            public IReadOnlyList<object> GetColumnData(int columnIndex) => _dataColumns[columnIndex];

            public AnalysisResultData(List<object>[] dataColumns, int columnCount)
            {
                this.ColumnCount = columnCount;
                this._dataColumns = dataColumns;
            }
        }

        internal sealed class FaultedAnalysisResultData : IAnalysisResultData
        {
            private readonly Exception _exception;

            /// <summary>
            /// Every column access rethrows the stored error, so the failure surfaces when a
            /// consumer first reads the result. The Exception property lets callers check it
            /// without throwing.
            /// </summary>
            public int ColumnCount => throw _exception;

            public IReadOnlyList<object> GetColumnData(int columnIndex) => throw _exception;

            public FaultedAnalysisResultData(Exception exception) => _exception = exception;

            public Exception Exception => _exception;
        }
    }
}
