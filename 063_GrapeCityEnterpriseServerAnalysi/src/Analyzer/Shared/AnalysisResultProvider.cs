/*
 * Collects the result parts of one analysis run, keeping one task per query MD5 and fanning each
 * task's result out to every output model id registered under that MD5. Callers register entries
 * with AddModelData (run a query) or AddCachedData (use a cached result) and then await
 * WaitAllTasks. After that they read GetResult, GetApproximateSize or DebugLog, all of which block
 * on task results if the tasks are still running. Output ids that share an MD5 share one result
 * object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared;

internal class AnalysisResultProvider
{
    /// <summary>
    /// Maps each query MD5 to every output model id registered under it, in registration order.
    /// </summary>
    private Dictionary<string, List<string>> _md5ToModelId = new();
    /// <summary>
    /// One task per MD5. The first registration creates it, and later registrations only add their
    /// output id.
    /// </summary>
    private ConcurrentDictionary<string, Task<AnalysisResultPart>> _taskDict = new();
    /// <summary>
    /// Holds the MD5s registered through AddModelData. DebugLog uses it to label entries REMOTE or
    /// CACHE.
    /// </summary>
    private HashSet<string> _notCachedEntries = new();
    /// <summary>
    /// A single token source is passed to every query this provider starts.
    /// </summary>
    private CancellationTokenSource _cts = new();
    private readonly long _maxDataRow;

    public AnalysisResultProvider(long maxDataRow)
    {
        _maxDataRow = maxDataRow;
    }

    public void AddModelData(string modelMD5, string outputModelId,
        Func<Task<(IDbConnection, IDataReader)>> executor,
        Action<IAnalysisResultData, long> onSuccess,
        bool isPivotTable)
    {
        if (!_md5ToModelId.TryGetValue(modelMD5, out var list))
        {
            list = new List<string>();
            _md5ToModelId[modelMD5] = list;
        }

        list.Add(outputModelId);

        // Only the first registration for an MD5 creates a task, so the executor and onSuccess of
        // later calls with the same MD5 are not used.
        if (!_taskDict.ContainsKey(modelMD5))
        {
            var task = AnalysisResultPart.CreateQueryAsync(modelMD5, executor, _cts, _maxDataRow, isPivotTable);
            // The continuation skips onSuccess for faulted data, so the callback only receives
            // successful results together with their approximate size.
            task = task.ContinueWith(t =>
            {
                if (t.Result.Data is not AnalysisResultPart.FaultedAnalysisResultData)
                {
                    onSuccess?.Invoke(t.Result.Data, t.Result.ApproximateSize);
                }
                return t.Result;
            });
            _taskDict.TryAdd(modelMD5, task);
        }

        _notCachedEntries.Add(modelMD5);
    }

    public void AddCachedData(string modelMD5, string outputModelId, IAnalysisResultData data)
    {
        if (!_md5ToModelId.TryGetValue(modelMD5, out var list))
        {
            list = new List<string>();
            _md5ToModelId[modelMD5] = list;
        }

        list.Add(outputModelId);

        if (!_taskDict.ContainsKey(modelMD5))
        {
            // The cached data is wrapped in a task so that GetResult and DebugLog treat cached and
            // queried parts the same way.
            var task = AnalysisResultPart.CreateWithCacheAsync(modelMD5, data);
            _taskDict.TryAdd(modelMD5, task);
        }
    }

    public async Task WaitAllTasks()
    {
        await Task.WhenAll(_taskDict.Values.ToArray());
    }

    public IAnalysisResult GetResult()
    {
        // Turns the MD5-to-ids map into an id-to-data map. For example, MD5 "a" with ids x and y
        // gives x and y the same data. Faulted parts are included as FaultedAnalysisResultData,
        // and ToDictionary throws if an output id was registered more than once.
        var dict = _taskDict.SelectMany(pair => _md5ToModelId[pair.Key]
            .Select(modelId => new { modelId, Data = pair.Value.Result.Data }))
            .ToDictionary(pair => pair.modelId, pair => pair.Data);
        return new AnalysisResult(dict);
    }

    public long GetApproximateSize(string modelMD5) => _taskDict[modelMD5].Result.ApproximateSize;

    public void DebugLog(ILogger? logger, string analysisType)
    {
        if (logger == null || !logger.IsEnabled(LogLevel.Debug))
            return;

        var stringBuilder = new StringBuilder();
        foreach (var pair in _taskDict)
        {
            var modelMD5 = pair.Key;
            // An MD5 is labelled REMOTE if AddModelData registered it; otherwise it is labelled
            // CACHE.
            var querySource = _notCachedEntries.Contains(modelMD5) ? "REMOTE" : "CACHE";
            var result = pair.Value.Result;
            if (result.Data is AnalysisResultPart.FaultedAnalysisResultData errorData)
            {
                foreach (var modelId in _md5ToModelId[modelMD5])
                {
                    stringBuilder.AppendLine($"{analysisType} analysis: QueryModelId={modelId}, " +
                                             $"QuerySource={querySource}, " +
                                             $"Status=Faulted, " +
                                             $"Reason={errorData.Exception.Message}");    
                }
            }
            else
            {
                foreach (var modelId in _md5ToModelId[modelMD5])
                {
                    stringBuilder.AppendLine($"{analysisType} analysis: QueryModelId={modelId}, " +
                                             $"QuerySource={querySource}, " +
                                             "Status=OK, " +
                                             $"ColumnCount={result.Data.ColumnCount}, " +
                                             $"RowCount={result.Data.GetColumnData(0).Count}, " +
                                             $"TimeCost={(int)(result.EndTime - result.StartTime).TotalMilliseconds} " +
                                             $"ms");    
                }
            }
        }
                                       
        logger.LogDebug(stringBuilder.ToString());
                        
    }

    #region AnalysisResult

    class AnalysisResult : IAnalysisResult
    {
        private readonly IReadOnlyDictionary<string, IAnalysisResultData> _dataDict;

        public AnalysisResult(IReadOnlyDictionary<string, IAnalysisResultData> dataDict)
        {
            _dataDict = dataDict;
        }
        public IReadOnlyList<string> GetModelIdList() => _dataDict.Keys.ToList();

        /// <summary>
        /// The keys are the output model ids that GetResult built, whatever the parameter name
        /// says.
        /// </summary>
        public IAnalysisResultData GetResultData(string modelMD5) => _dataDict[modelMD5];

        public int GetRowCount(string modelMD5) => _dataDict[modelMD5].GetColumnData(0).Count;
    }
    #endregion
}
