/*
 * Tracks the registered workers and hands them out to jobs that need certain specializations. The
 * worker table lives in the local _workers dictionary or, when multiple servers are enabled, in a
 * shared Redis hash of JSON entries keyed by worker URL. WaitNextWorker puts a waiter into a
 * per-requirements queue in _taskQueue, and Enqueue keeps a short chain of GetWorkerCore passes
 * polling those queues. Picking a worker leaves its task count alone: callers report work through
 * UpdateWorkerTaskCount, while Register, SetWorkerAlive and Leave maintain the table.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using NewLife.Caching;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Services.WorkerExecution
{
    public static class ConcurrentDictionaryExtension
    {
        /// <summary>
        /// Optimistic compare-and-swap: reads the value, builds a replacement with updateFactory
        /// and stores it only if the entry still holds what was read; otherwise it re-reads, so the
        /// factory may run more than once. Returns false only when the key is absent.
        /// </summary>
        public static bool TryUpdate<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dict, TKey key, Func<TValue, TValue> updateFactory)
        {
            TValue tempValue;
            while (dict.TryGetValue(key, out tempValue))
            {
                if (dict.TryUpdate(key, updateFactory(tempValue), tempValue))
                {
                    return true;
                }
            }
            return false;
        }
    }
    public class WorkerRegistry : IWorkerRegistry
    {
        private const string ConfigPath = "server:queue";
        private const int DefaultMaxTasksPerWorker = 5;

        /// <summary>
        /// Tail of the chain of picker passes; it is never reset to null, so after the first
        /// Enqueue every later one takes the continuation branch.
        /// </summary>
        private Task _pickWorkerTask;

        private static readonly object _lock = new object();
        private static readonly object _redisLock = new object();
        /// <summary>
        /// Count of picker passes started or chained but not finished; Enqueue raises it, the end
        /// of GetWorkerCore lowers it.
        /// </summary>
        private volatile int _taskChainLength;
        private readonly IConfiguration _config;
        private readonly ILogger<WorkerRegistry> _logger;
        private readonly bool _multipleServers;
        private readonly ConcurrentDictionary<System.Uri, WorkerInfo> _workers = new ConcurrentDictionary<System.Uri, WorkerInfo>();
        /// <summary>
        /// Waiting jobs grouped by comma-joined requirements; queues are added on demand and never
        /// removed.
        /// </summary>
        private readonly ConcurrentDictionary<string, WorkerMetaQueue> _taskQueue = new ConcurrentDictionary<string, WorkerMetaQueue>();

        #region REDIS
        /// <summary>
        /// 在Redis中所有worker的Key-Value的Key存储；
        /// </summary>
        private const string WorkersDictionaryRedisKey = "WorkerRegistry.Dictionary.Workers";
        /// <summary>
        /// Redis对象；
        /// </summary>
        private FullRedis _fullRedis;
        /// <summary>
        /// Redis缓存保存时间
        /// </summary>
        private const int _RedisExpire = 604800;
        #endregion

        public WorkerRegistry(IConfiguration config, ILogger<WorkerRegistry> logger)
        {
            _config = config;
            _logger = logger;
            //多机部署，需要连接Redis的新系统；

            _multipleServers = bool.TryParse(config[ConfigurationKeys.EnableMultipleServers], out var multipleServers) && multipleServers;
            // A missing or unparsable flag counts as false; when true, the constructor throws
            // unless a non-empty Redis configuration string is set.
            if (_multipleServers)
            {
                var redisConfigStr = config[ConfigurationKeys.DistributedMemoryCache_ConfigString];
                if (string.IsNullOrEmpty(redisConfigStr))
                {
                    throw new System.Exception("Invalid redis config string configuration.");
                }

                _fullRedis = new FullRedis();
                _fullRedis.Init(redisConfigStr);
                _fullRedis.MaxMessageSize = 104857600; //100M
            }
        }

        /// <summary>
        /// Read from configuration on every access, with a default of 5; TryGetNextWorker treats
        /// zero or less as no limit.
        /// </summary>
        public int MaxTasksPerWorkers =>
            _config.GetSection(ConfigPath).GetValue("maxWorkerTasks", DefaultMaxTasksPerWorker);
        /// <summary>
        /// 获取可用的WorkerInfo实例数组
        /// </summary>
        /// <returns>WorkerInfo[] 数组</returns>
        public WorkerInfo[] GetWorkers()
        {
            // In multi-server mode the array is rebuilt from Redis on each call, so it includes
            // workers registered by other servers.
            if (_multipleServers)
            {
                return GetRedisWorkerInfos().Values.ToArray();
            }
            else
            {
                return _workers.Values.ToArray();
            }
        }

        public IWorkerQueue StartWorkerQueue(IEnumerable<string> requirements)
        {
            return new WorkerQueue(this, requirements);
        }

        public void Leave(System.Uri uri)
        {
            if (_multipleServers)
            {
                CacheRemove(uri, out var _);
            }
            else
            {
                _workers.Remove(uri, out var _);
            }
        }

        public void Register(WorkerInfo worker)
        {
            // Used only when the URL is already registered: the stored record, with its task
            // count, is kept and just marked alive and renamed.
            WorkerInfo UpdateValueFactory(System.Uri uri, WorkerInfo workerInfo)
            {
                workerInfo.SetAlive();
                workerInfo.DisplayName = worker.DisplayName;
                return workerInfo;
            }

            if (_multipleServers)
            {
                CacheAddOrUpdate(worker.Url, worker, UpdateValueFactory);
            }
            else
            {
                _workers.AddOrUpdate(worker.Url, worker, UpdateValueFactory);
            }
        }

        public void SetWorkerAlive(WorkerInfo worker)
        {
            WorkerInfo UpdateFactory(WorkerInfo w)
            {
                w.SetAlive();

                return w;
            }

            // A URL that is not registered is ignored in both modes.
            if (_multipleServers)
            {
                CacheTryUpdate(worker.Url, UpdateFactory);
            }
            else
            {
                _workers.TryUpdate(worker.Url, UpdateFactory);
            }
        }

        // delta: +1 -> task +1, -1 -> task -1
        public void UpdateWorkerTaskCount(WorkerInfo worker, int delta)
        {
            WorkerInfo UpdateFactory(WorkerInfo w)
            {
                w.UpdateTasks(delta);

                return w;
            }


            if (_multipleServers)
            {
                CacheTryUpdate(worker.Url, UpdateFactory);
            }
            else
            {
                _workers.TryUpdate(worker.Url, UpdateFactory);
            }
        }

        private class WorkerQueue : IWorkerQueue
        {
            private readonly Queue<WorkerInfo> _tryHistory = new Queue<WorkerInfo>();
            private readonly WorkerRegistry _registry;
            private readonly IEnumerable<string> _requirements;

            public WorkerQueue(WorkerRegistry registry, IEnumerable<string> requirements)
            {
                _registry = registry ?? throw new System.ArgumentNullException(nameof(registry));
                _requirements = requirements ?? throw new System.ArgumentNullException(nameof(requirements));
            }

            /// <summary>
            /// Each call queues a new waiter. On cancellation the task fails with
            /// TaskCanceledException, and the picker then skips the waiter because its task is
            /// already completed.
            /// </summary>
            public Task<WorkerInfo> WaitNextWorker(CancellationToken? cancellationToken, System.Action<string> progress)
            {
                var tcs = new TaskCompletionSource<WorkerInfo>();

                _registry.Enqueue(tcs, _requirements, progress);

                cancellationToken?.Register(state =>
                {
                    var source = state as TaskCompletionSource<WorkerInfo>;

                    source.TrySetException(new TaskCanceledException());
                }, state: tcs);

                return tcs.Task;
            }
        }


        private void Enqueue(TaskCompletionSource<WorkerInfo> taskSource, IEnumerable<string> requirements, System.Action<string> progress)
        {
            _logger.LogInformation("A job enqueue, requires {@Requirements} worker", requirements);

            // The key depends on requirement order: ["a","b"] and ["b","a"] give "a,b" and "b,a",
            // two separate queues.
            var workerQueue = _taskQueue.GetOrAdd(string.Join<string>(',', requirements), new WorkerMetaQueue());
            workerQueue.Enqueue((taskSource, requirements, progress));

            lock (_lock)
            {
                // With no pass yet, one is started directly; afterwards a continuation is chained
                // only while fewer than three passes are outstanding, otherwise the waiter relies
                // on passes already chained. A continuation runs only if the previous pass
                // completed successfully, and chaining onto a finished task starts it at once.
                if (_pickWorkerTask == null)
                {
                    Interlocked.Increment(ref this._taskChainLength);

                    _pickWorkerTask = Task.Run(GetWorkerCore);
                }
                else if (Interlocked.CompareExchange(ref this._taskChainLength, 0, 0) < 3)
                {
                    Interlocked.Increment(ref this._taskChainLength);

                    _pickWorkerTask = _pickWorkerTask.ContinueWith(async (t) =>
                    {
                        await GetWorkerCore();
                    }, TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap();
                }
            }
        }

        private async Task GetWorkerCore()
        {
            // _taskQueue keeps every queue once created, so this check skips work only before the
            // first Enqueue; the loop condition decides the rest.
            if (!_taskQueue.IsEmpty) // if non-empty, that indicates there are some TryGet tasks going on
            {
                // requirements: enumerator
                var taskMap = new Dictionary<WorkerMetaQueue, IEnumerator<bool>>();

                // Each round gives a queue with waiters a new iterator (it does nothing until the
                // next round) or advances its iterator one step, dropping finished ones, then
                // waits 100 ms. Example: one waiter and no fitting worker means round one creates
                // the iterator, round two dequeues and finds none, and later rounds recheck until
                // a worker fits or the waiter is cancelled.
                while (_taskQueue.Values.Any(p => !p.IsEmpty) || taskMap.Count > 0)
                {
                    foreach (var queue in _taskQueue.Values)
                    {
                        if (!queue.IsEmpty || taskMap.ContainsKey(queue))
                        {
                            if (taskMap.TryGetValue(queue, out var waitor))
                            {
                                if (!waitor.MoveNext())
                                {
                                    taskMap.Remove(queue);
                                }
                            }
                            else
                            {
                                taskMap.Add(queue, GetWorkerForOneRequirement(queue).GetEnumerator());
                            }
                        }
                    }

                    await Task.Delay(TimeSpan.FromMilliseconds(100));
                }

                taskMap.Clear();
                taskMap = null;
            }

            Interlocked.Decrement(ref this._taskChainLength);
        }

        /// <summary>
        /// Serves one queue's waiters in order; only whether MoveNext returns true is read, not the
        /// yielded values. It ends once the queue is empty, so later waiters get a new iterator.
        /// </summary>
        private IEnumerable<bool> GetWorkerForOneRequirement(WorkerMetaQueue queue)
        {
            while (!queue.IsEmpty)
            {
                if (queue.TryDequeue(out var item))
                {
                    var (taskSource, metaRequirements, callback) = item;

                    if (taskSource.Task.IsCompleted)
                    {
                        continue;
                    }

                    WorkerInfo nextWorker;
                    // Checks twice per cycle, pausing one round before each recheck, so the
                    // progress message is sent once per two rounds.
                    while (!TryGetNextWorker(metaRequirements, out nextWorker) && !taskSource.Task.IsCompleted)
                    {
                        callback?.Invoke("Waiting for available worker");
                        yield return false;

                        if (TryGetNextWorker(metaRequirements, out nextWorker) || taskSource.Task.IsCompleted)
                        {
                            break;
                        }

                        yield return false;
                    }

                    // If the waiter was cancelled its task is already completed and TrySetResult
                    // leaves it as it is; the next waiter is served in the same step without
                    // yielding.
                    taskSource.TrySetResult(nextWorker);

                    _logger.LogInformation("The job requires {@Requirements} get a worker {@Worker} successfully", metaRequirements, nextWorker);
                }
            }
        }

        private bool TryGetNextWorker(IEnumerable<string> requirements, out WorkerInfo nextWorker)
        {
            // A worker qualifies when its specializations cover every requirement and, with a
            // positive cap, it has fewer tasks than the cap; the least loaded wins. Example with
            // cap 5: A at 3, B at 5 and C at 1 excludes B and picks C.
            var availableWorkers = GetWorkers()
                .Where(p => p.Specializations.IsSupersetOf(requirements) &&
                            (MaxTasksPerWorkers <= 0 || p.TasksInProgress < MaxTasksPerWorkers))
                .OrderBy(p => p.TasksInProgress);

            nextWorker = availableWorkers.FirstOrDefault();

            if (nextWorker == null)
                return false;

            return true;
        }

        #region 注入Redis的一系列方法，在其中对_workers的操作都在Redis中进行

        /// <summary>
        /// 获取Redis中的Workers字典表；
        /// </summary>
        /// <returns>返回Key为"WorkerRegistry.Dictionary.Workers"的字典表，其值为WorkerInfo的JSON字符串；</returns>
        private System.Collections.Generic.IDictionary<string, string> GetRedisWorkers()
        {
            // The other Redis helpers change the table by assigning into or removing from this
            // dictionary.
            return _fullRedis.GetDictionary<string>(WorkersDictionaryRedisKey);
        }
        /// <summary>
        /// 获取Redis中的WorkerInfo实例数组
        /// </summary>
        /// <returns>IDictionary<string,WorkerInfo> 类型</returns>
        private System.Collections.Generic.IDictionary<string, WorkerInfo> GetRedisWorkerInfos()
        {
            var redisUrls = GetRedisWorkers();
            
            var workerinfos = new System.Collections.Generic.Dictionary<string, WorkerInfo>();
            foreach (var item in redisUrls.Keys)
            {
                // Each JSON value is read as WorkerInfoForJson and converted back to a WorkerInfo,
                // keyed by its URL string.
                var workerinfo = WorkerInfo.Convert(JsonConvert.DeserializeObject<WorkerInfoForJson>(redisUrls[item]));
                workerinfos.Add(item,workerinfo);
            }

            return workerinfos;
        }
       
        /// <summary>
        /// 增加（或更新）指定Key和Value
        /// </summary>
        /// <param name="key">指定Key</param>
        /// <param name="addValue">增加value</param>
        /// <param name="updateValueFactory">更新value工厂方法</param>
        private void CacheAddOrUpdate(System.Uri key, WorkerInfo addValue, System.Func<System.Uri, WorkerInfo, WorkerInfo> updateValueFactory)
        {
            var ks = key.ToString();
            //把Redis中的内容转换为字典表，以便判断是否存在
            var dic = GetRedisWorkers();

            // Like ConcurrentDictionary.AddOrUpdate: an existing entry is read back, passed
            // through updateValueFactory and stored again, falling back to addValue when
            // conversion gives null; a new URL stores addValue as JSON.
            if (dic.Keys.Contains(ks))
            {
                var oldWorkInfo = dic[ks];
                var workerinfo = WorkerInfo.Convert(JsonConvert.DeserializeObject<WorkerInfoForJson>(oldWorkInfo));
                workerinfo = (workerinfo == null) ? addValue : workerinfo;

                dic[ks] =JsonConvert.SerializeObject(updateValueFactory.Invoke(workerinfo.Url, workerinfo));
            }
            else
            {
                dic[ks]=JsonConvert.SerializeObject(addValue);
            }
        }
        /// <summary>
        /// 更新Redis的值
        /// </summary>
        /// <param name="key">存储在Redis中的Key</param>
        /// <param name="updateFactory">更新Value的工厂方法</param>
        private void CacheTryUpdate(System.Uri key, Func<WorkerInfo, WorkerInfo> updateFactory)
        {
            var ks = key.ToString();
            // _redisLock is static, so it orders updates only among registry instances in this
            // process.
            lock (_redisLock)
            {
                var dic = GetRedisWorkers();
                if ( dic.TryGetValue(ks, out string _workerinfo))
                {
                    var workerinfo = WorkerInfo.Convert(JsonConvert.DeserializeObject<WorkerInfoForJson>(_workerinfo));
                    int count = 0;
                    // The write is repeated until it succeeds, with no attempt limit, logging each
                    // failure and sleeping 1 ms; every attempt applies the factory to the record
                    // read once above. An unknown URL leaves Redis untouched.
                    while (true)
                    {
                        try
                        {
                            count++;
                            dic[ks]=(JsonConvert.SerializeObject(updateFactory.Invoke(workerinfo)));
                            break;
                        }
                        catch (System.Exception ex)
                        {
                            _logger.LogError(ex, $"WorkerRegistry.CacheTryUpdate.updateFactory-[Count:{count}]");
                            System.Threading.Thread.Sleep(1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 移除指定的Key
        /// </summary>
        /// <param name="key">指定的key</param>
        /// <param name="workerinfo">被移除的WorkerInfo</param>
        /// <returns>移除成功true，否则false</returns>
        private bool CacheRemove(System.Uri key, out WorkerInfo workerinfo)
        {
            var ks = key.ToString();
            workerinfo = null;
            // True only when an entry was removed and its JSON converted; if conversion throws,
            // the entry is gone yet false is returned.
            if (GetRedisWorkers().Remove(ks, out string _workerinfo))
            {
                try
                {
                    workerinfo = WorkerInfo.Convert(JsonConvert.DeserializeObject<WorkerInfoForJson>(_workerinfo));
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Holds the completion source to resolve, the requirements to match and an optional
        /// progress callback; each instance is also a key in GetWorkerCore's iterator map.
        /// </summary>
        private class WorkerMetaQueue : ConcurrentQueue<(TaskCompletionSource<WorkerInfo> tcs, IEnumerable<string> requirements, System.Action<string>)>
        {
        }
        #endregion
    }
}
