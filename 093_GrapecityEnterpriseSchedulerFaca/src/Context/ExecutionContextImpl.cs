/*
 * A per-task view over a shared IContextStorage, with each entry keyed by this task id plus the
 * caller's key. Values are serialized through the storage's service provider on write and rebuilt
 * through it on read.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Context
{
    using Grapecity.Enterprise.Scheduler.Facade.Serialization;

    internal class ExecutionContextImpl : IExecutionContext
    {
        private readonly string _taskId;

        private readonly IContextStorage _storage;

        public ExecutionContextImpl(string taskId, IContextStorage storage)
        {
            _taskId = taskId;

            _storage = storage;
        }

        public bool TryAdd<T>(string key, T value) where T : IContextItemSerializable<IContextItemDeserializable<T>, T>
        {
            // The result of the storage's TryAdd is passed back unchanged.
            return _storage.TryAdd(_taskId, key, value.Serialize(_storage.ServiceProvider));
        }

        public bool TryGetValue<T>(string key, out T value) where T : IContextItemSerializable<IContextItemDeserializable<T?>, T?>
        {
            value = default!;

            // Returns false, with value left at default, both when nothing is stored under the key
            // and when the rebuilt object is not a T.
            if (_storage.TryGetValue<IContextItemDeserializable>(_taskId, key, out var v))
            {
                var dv = v.Deserializable(_storage.ServiceProvider);

                if (dv is T result)
                {
                    value = result;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 任务id
        /// </summary>
        public string TaskId => _taskId;

        /// <summary>
        /// 存储器
        /// </summary>
        internal IContextStorage Storage => _storage;
    }
}
