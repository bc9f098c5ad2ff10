/*
 * Process-wide access point to one shared context storage. SetStorage must run before any other
 * member, because each member dereferences the field with the null-forgiving operator and throws
 * NullReferenceException while it is null. Contexts hold no data themselves: each call that yields
 * one builds a new ExecutionContextImpl over the same storage, so all wrappers for a task ID see
 * the same entries.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Context
{
    using System.Collections.Concurrent;
    using Grapecity.Enterprise.Scheduler.Facade.Models;
    using Grapecity.Enterprise.Scheduler.Facade.Serialization;

    internal class ContextManager
    {
        static IContextStorage? _contextStorage = default;

        public static IContextStorage? ContextStorage => _contextStorage;

        public static void Add(TaskID taskID)
        {
            _contextStorage!.AddContext(taskID);
        }

        public static void Remove(TaskID taskID)
        {
            _contextStorage!.RemoveContext(taskID);
        }

        public static bool Contains(TaskID taskID)
        {
            return _contextStorage!.ContainContext(taskID);
        }

        /// <summary>
        /// Unlike GetOrCreate, this never registers the ID; it returns false with a null context
        /// when the storage does not contain it.
        /// </summary>
        public static bool TryGet(TaskID taskID, out IExecutionContext? context)
        {
            context = default;

            if (_contextStorage!.ContainContext(taskID))
            {
                context = new ExecutionContextImpl(taskID, _contextStorage);

                return true;
            }

            return false;
        }

        public static IExecutionContext GetOrCreate(TaskID taskID)
        {
            _contextStorage!.AddContext(taskID);

            return new ExecutionContextImpl(taskID, _contextStorage);
        }

        public static void Clear()
        {
            _contextStorage!.Clear();
        }

        public static void SetStorage(IContextStorage storage)
        {
            _contextStorage = storage;
        }
    }
}
