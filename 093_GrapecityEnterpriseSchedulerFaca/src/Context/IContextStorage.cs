/*
 * Stores typed values by task id and key; a task's context is added, checked or removed, and
 * TryAdd and TryGetValue report success as bool.
 */
using System;

namespace Grapecity.Enterprise.Scheduler.Facade.Context
{
    public interface IContextStorage
    {
        void AddContext(string taskId);

        void RemoveContext(string taskId);

        bool ContainContext(string taskId);

        bool TryAdd<T>(string taskId, string key, T value);

        bool TryGetValue<T>(string taskId, string key, out T value);

        void Clear();

        IServiceProvider ServiceProvider { get; }
    }
}
