/*
 * Runs one query, or wraps cached data, as a single result part holding column lists and a rough
 * memory size. For a query, the executor runs on the thread pool and a continuation reads its
 * reader through GenerateData, then disposes the reader and connection. Any failure is turned into
 * FaultedAnalysisResultData rather than a faulted task. GenerateData stops at cancellation or at
 * the end of the rows, throws once the row limit is reached, and ComputeApproximateSize then
 * estimates bytes from the field types.
 */
namespace Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;

using System.Data;
using System.Runtime.InteropServices;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Serilog;

internal class AnalysisResultPart
{
    public string ModelMD5 { get; }
    public IAnalysisResultData Data { get; private set; } = null!;
    public long ApproximateSize { get; private set; }
    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }

    /// <summary>
    /// Set only by the query constructor; it stays null for parts built from cached data.
    /// </summary>
    private Task<(IAnalysisResultData data, long approximateSize)> _task;

    public static async Task<AnalysisResultPart> CreateQueryAsync(
        string modelMD5, Func<Task<(IDbConnection, IDataReader)>> executor, CancellationTokenSource cts, long maxDataRow, bool isPivotTable)
    {
        var part = new AnalysisResultPart(modelMD5, executor, cts, maxDataRow, isPivotTable);
        // The continuation catches query errors, so this await also returns for failed queries,
        // and Data then holds the fault.
        _ = await part._task;
        part.EndTime = DateTime.Now;
        part.Data = part._task.Result.Item1;
        part.ApproximateSize = part._task.Result.Item2;
        return part;
    }

    public static async Task<AnalysisResultPart> CreateWithCacheAsync(string modelMD5, IAnalysisResultData data)
    {
        // Yields so that the method completes asynchronously although nothing else is awaited.
        // StartTime, EndTime and ApproximateSize stay at their defaults, so a cached part reports
        // zero time and zero size.
        await Task.Yield();
        return new AnalysisResultPart(modelMD5, data);
    }

    private AnalysisResultPart(string modelMD5, Func<Task<(IDbConnection, IDataReader)>> executor, CancellationTokenSource cts, long maxDataRow, bool isPivotTable)
    {
        StartTime = DateTime.Now;
        ModelMD5 = modelMD5;
        _task = CreateTask(executor, cts, maxDataRow, isPivotTable);
    }

    private AnalysisResultPart(string modelMD5, IAnalysisResultData data)
    {
        ModelMD5 = modelMD5;
        Data = data;
    }

    private static Task<(IAnalysisResultData c, long approximateSize)> CreateTask(Func<Task<(IDbConnection connection, IDataReader reader)>> executor, CancellationTokenSource cts, long maxDataRow, bool isPivotTable)
    {
        // Task.Run unwraps the executor's task. ContinueWith runs whether that task succeeded,
        // faulted or was cancelled; for a cancelled task, reading t.Result throws, and the catch
        // below turns that into fault data.
        var task = Task.Run(executor).ContinueWith(t =>
        {
            try
            {
                if (t.IsFaulted)
                {
                    // Rethrows the first inner exception so the stored fault carries the
                    // executor's own exception instead of the AggregateException wrapper.
                    if (t.Exception != null && t.Exception.InnerExceptions != null && t.Exception.InnerExceptions.Any())
                        throw t.Exception.InnerExceptions.First();
                    throw t.Exception!;
                }
                var (connection, reader) = t.Result;

                if (connection != null)
                {
                    // Declared before the reader and converter, so it is disposed after them when
                    // the block exits.
                    using var _ = connection;
                    using (reader)
                    using (var sdrReader = new ReaderConverter(reader, "MonetDB"))
                        return GenerateData(cts, maxDataRow, sdrReader, isPivotTable);
                }
                else
                {
                    using (reader)
                    using (var sdrReader = new ReaderConverter(reader, "MonetDB"))
                        return GenerateData(cts, maxDataRow, sdrReader, isPivotTable);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Generate AnalysisResultPart error");
                // Every error, including the row-limit exception from GenerateData, becomes data
                // with size zero, so callers detect failure by its type.
                return (data: new FaultedAnalysisResultData(ex), approximateSize: 0L);
            }
        });
        return task;
    }

    /// <summary>
    /// When every column holds exactly one null value, that single all-null row is removed and the
    /// result has zero rows; for example, three columns of [null] all become empty. With zero
    /// columns, All is true and nothing changes.
    /// </summary>
    private static void PatchGEDS6399(List<object>[] columns)
    {
        if (columns.All(col => col.Count == 1 && col[0] is null))
        {
            foreach (var col in columns)
            {
                col.Clear();
            }
        }
    }

    private static (IAnalysisResultData c, long approximateSize) GenerateData(
        CancellationTokenSource cts, long maxDataRow, IDataReader reader, bool isPivotTable)
    {
        //DISCARD Linq Wrapper, use plain for loop for better performance.
        var results = new List<object>[reader.FieldCount];
        for (var c = 0; c < reader.FieldCount; c++)
        {
            results[c] = [];
        }
        var rowCount = 0;
        // Cancellation ends the loop quietly and returns the rows read so far instead of throwing.
        while (!cts.Token.IsCancellationRequested)
        {
            if (!reader.Read())
                break;
            for (var c = 0; c < reader.FieldCount; c++)
            {
                var obj = reader.IsDBNull(c) ? null : reader.GetValue(c);
                results[c].Add(obj);
            }
            rowCount++;

            // The check runs after the row is added. With maxDataRow 1000, reading the 1000th row
            // throws, so at most 999 rows can succeed. A limit of zero or less fails on the first
            // row but still allows an empty result.
            if (rowCount >= maxDataRow)
            {
                var ex = new AnalysisServiceException($"The amount of returned data rows exceeds the MaxQueryDataRows limit ({maxDataRow}).")
                {
                    ErrorCode = 79011
                };
                ex.Data.Add("MaxQueryDataRows", maxDataRow);
                throw ex;
            }
        }

        if (isPivotTable)
        {
            PatchGEDS6399(results);
        }

        var ard = new AnalysisResultData(results, reader.FieldCount);
        //Each row has a check in the while loop, save checking time.
        var approximateSize = ComputeApproximateSize(reader, rowCount);
        return (ard, approximateSize);
    }

    /// <summary>
    /// Each column costs rowCount times a per-row size, plus 16, and 64 is added once. Primitives
    /// use their marshalled size, DateTime and DateTimeOffset use 16 bytes, strings 256 and other
    /// types 128. For 10 rows of an int column and a string column: 40+16 + 2560+16 + 64 = 2696.
    /// </summary>
    private static long ComputeApproximateSize(IDataReader reader, int rowCount)
    {
        long size = 0;
        for (var col = 0; col < reader.FieldCount; col++)
        {
            var type = reader.GetFieldType(col);
            if (type.IsPrimitive) size += (long)rowCount * Marshal.SizeOf(Activator.CreateInstance(type)!);
            else if (type == typeof(DateTime) || type == typeof(DateTimeOffset)) size += (long)rowCount * 8 * 2;
            else if (type == typeof(string)) size += (long)rowCount * 256;
            else size += (long)rowCount * 128;
            size += 16 /* object size */;
        }
        size += 64; /* base size */
        return size;
    }

    internal class AnalysisResultData : IAnalysisResultData
    {
        /// <summary>
        /// Holds the column lists by reference; the array index is the column, and each list
        /// position is a row.
        /// </summary>
        private readonly List<object>[] _dataColumns;

        public int ColumnCount { get; }
        public IReadOnlyList<object> GetColumnData(int columnIndex) => _dataColumns[columnIndex];

        public AnalysisResultData(List<object>[] dataColumns, int columnCount)
        {
            ColumnCount = columnCount;
            _dataColumns = dataColumns;
        }
    }

    /// <summary>
    /// Reading ColumnCount or any column rethrows the stored exception, so callers must test for
    /// this type and read Exception instead.
    /// </summary>
    internal sealed class FaultedAnalysisResultData : IAnalysisResultData
    {
        private readonly Exception _exception;
        public FaultedAnalysisResultData(Exception exception) => _exception = exception;

        public int ColumnCount => throw _exception;
        public IReadOnlyList<object> GetColumnData(int columnIndex) => throw _exception;

        public Exception Exception => _exception;
    }
}
