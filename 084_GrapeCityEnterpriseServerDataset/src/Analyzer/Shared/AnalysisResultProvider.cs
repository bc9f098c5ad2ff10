/*
 * Collects query results for a batch of output models and runs each distinct model hash only once.
 * AddModelData and AddCachedData record the output id under its hash, and only the first call for
 * a hash registers a task. WaitAllTasks must complete before GetResult, GetApproximateSize or
 * DebugLog, since these read each task's Result and would otherwise block. GetResult then gives
 * every id registered under a hash that hash's data.
 */
namespace Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;

using System.Collections.Concurrent;
using System.Data;
using System.Text;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;

internal class AnalysisResultProvider
{
    public AnalysisResultProvider(long maxDataRow) => _maxDataRow = maxDataRow;

    /// <summary>
    /// A later call with a known hash only adds the id, and its executor and onSuccess are never
    /// used.
    /// </summary>
    public void AddModelData(string modelMD5, string outputModelId, Func<Task<(IDbConnection, IDataReader)>> executor, Action<IAnalysisResultData, long> onSuccess, bool isPivotTable)
    {
        if (!_md5ToModelId.TryGetValue(modelMD5, out var queryModelIdList))
        {
            queryModelIdList = [];
            _md5ToModelId[modelMD5] = queryModelIdList;
        }
        queryModelIdList.Add(outputModelId);

        if (!_taskDict.ContainsKey(modelMD5))
        {
            var task = AnalysisResultPart.CreateQueryAsync(modelMD5, executor, _cts, _maxDataRow, isPivotTable);
            task = task
                .ContinueWith(t =>
                {
                    // onSuccess receives only data that did not fault, together with its size
                    // estimate.
                    if (t.Result.Data is not AnalysisResultPart.FaultedAnalysisResultData)
                        onSuccess?.Invoke(t.Result.Data, t.Result.ApproximateSize);
                    return t.Result;
                });
            _taskDict.TryAdd(modelMD5, task);
        }
        // Added even when the hash already had a task, and DebugLog uses this set to label the
        // source REMOTE.
        _notCachedEntries.Add(modelMD5);
    }

    public void AddCachedData(string modelMD5, string outputModelId, IAnalysisResultData data)
    {
        if (!_md5ToModelId.TryGetValue(modelMD5, out var queryModelIdList))
        {
            queryModelIdList = [];
            _md5ToModelId[modelMD5] = queryModelIdList;
        }
        queryModelIdList.Add(outputModelId);

        if (!_taskDict.ContainsKey(modelMD5))
        {
            var task = AnalysisResultPart.CreateWithCacheAsync(modelMD5, data);
            _taskDict.TryAdd(modelMD5, task);
        }
    }

    public async Task WaitAllTasks()
    {
        await Task.WhenAll(_taskDict.Values);
    }

    public IAnalysisResult GetResult()
    {
        // Each output id maps to the data of its hash, so ids sharing a hash share one data
        // object. An id registered twice makes ToDictionary throw.
        var kvlist = _taskDict.SelectMany(pair => _md5ToModelId[pair.Key].Select(modelId => new KeyValuePair<string, IAnalysisResultData>(modelId, pair.Value.Result.Data))).ToDictionary(pair => pair.Key, pair => pair.Value);
        return new AnalysisResult(kvlist);
    }

    public long GetApproximateSize(string modelMD5)
    {
        // Throws KeyNotFoundException for a hash that was never added; parts built from cache
        // return zero.
        return _taskDict[modelMD5].Result.ApproximateSize;
    }

    public void DebugLog(ILogger logger, string analysisType)
    {
        if (logger == null || !logger.IsEnabled(LogLevel.Debug)) return;

        var sb = new StringBuilder();
        foreach (var pair in _taskDict)
        {
            var modelHash = pair.Key;
            var source = _notCachedEntries.Contains(modelHash) ? "REMOTE" : "CACHE";
            var part = pair.Value.Result;
            if (part.Data is AnalysisResultPart.FaultedAnalysisResultData fault)
            {
                foreach (var modelId in _md5ToModelId[modelHash])
                    sb.AppendLine($"{analysisType} analysis: QueryModelId={modelId}, QuerySource={source}, Status=Faulted, Reason={fault.Exception.Message}");
            }
            else
            {
                foreach (var modelId in _md5ToModelId[modelHash])
                    sb.AppendLine($"{analysisType} analysis: QueryModelId={modelId}, QuerySource={source}, Status=OK, ColumnCount={part.Data.ColumnCount}, RowCount={part.Data.GetColumnData(0).Count}, TimeCost={(int)(part.EndTime - part.StartTime).TotalMilliseconds} ms");
            }
        }
        logger.LogDebug(sb.ToString());
    }

    private long _maxDataRow;
    private Dictionary<string, List<string>> _md5ToModelId = [];
    /// <summary>
    /// One task per model hash, including parts built from cached data.
    /// </summary>
    private ConcurrentDictionary<string, Task<AnalysisResultPart>> _taskDict = new();
    private HashSet<string> _notCachedEntries = [];
    private CancellationTokenSource _cts = new();

    private class AnalysisResult : IAnalysisResult
    {
        private readonly IReadOnlyDictionary<string, IAnalysisResultData> _dataDict;

        public AnalysisResult(IReadOnlyDictionary<string, IAnalysisResultData> dataDict)
        {
            _dataDict = dataDict;
        }

        /// <summary>
        /// 获取结果集的个数
        /// </summary>
        /// <returns>结果集的个数</returns>
        public IReadOnlyList<string> GetModelIdList()
        {
            // The keys are output model ids, not hashes.
            return _dataDict.Keys.ToList();
        }

        public IAnalysisResultData GetResultData(string modelMD5)
        {
            return _dataDict[modelMD5];
        }

        public int GetRowCount(string modelMD5)
        {
            // The row count is the length of column 0.
            return _dataDict[modelMD5].GetColumnData(0).Count;
        }
    }
}
