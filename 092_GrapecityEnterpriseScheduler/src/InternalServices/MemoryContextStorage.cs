using System;
using System.Collections.Concurrent;
using Grapecity.Enterprise.Scheduler.Facade.Context;

namespace Grapecity.Enterprise.Scheduler.InternalServices
{
    /// <summary>
    /// In-memory execution context storage: one dictionary of items per task id, kept only as long
    /// as this process.
    /// </summary>
    internal class MemoryContextStorage : IContextStorage
    {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> _contexts = new();

        public MemoryContextStorage(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        public IServiceProvider ServiceProvider { get; }

        public void AddContext(string taskId) => _contexts.TryAdd(taskId, new ConcurrentDictionary<string, object>());

        public void RemoveContext(string taskId) => _contexts.TryRemove(taskId, out _);

        public bool ContainContext(string taskId) => _contexts.ContainsKey(taskId);

        public bool TryAdd<T>(string taskId, string key, T value)
            => _contexts.TryGetValue(taskId, out var items) && items.TryAdd(key, value);

        public bool TryGetValue<T>(string taskId, string key, out T value)
        {
            value = default;
            if (_contexts.TryGetValue(taskId, out var items) && items.TryGetValue(key, out var item) && item is T typed)
            {
                value = typed;
                return true;
            }
            return false;
        }

        public void Clear() => _contexts.Clear();
    }
}
