namespace Grapecity.Enterprise.Scheduler.Facade.Extensions
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using Grapecity.Enterprise.Scheduler.Facade.Models;

    internal static class TaskTypeExtensions
    {
        static ConcurrentDictionary<string, TaskType> _map = new();

        static int _state = 0;

        /// <summary>
        /// 注册TaskType字典
        /// </summary>
        public static IReadOnlyDictionary<string, TaskType> RegisterTaskType()
        {
            // The scan runs at most once. The flag is set before scanning and never reset, so a
            // scan that fails or finds nothing is not repeated.
            if (_map.IsEmpty)
            {
                lock (_map)
                {
                    if (Interlocked.CompareExchange(ref _state, 1, 0) == 0)
                    {
                        try
                        {
                            // Only TaskType types that expose a public static Instance property,
                            // inherited ones included, are taken. That property's getter supplies
                            // the instance.
                            var types = from domainAssembly in AppDomain.CurrentDomain.GetAssemblies()
                                        from assemblyType in domainAssembly.GetTypes()
                                        where typeof(TaskType).IsAssignableFrom(assemblyType)
                                        select (tp: assemblyType, pi: assemblyType.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)) into a
                                        where a.pi != default
                                        select a.tp.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetGetMethod()?.CreateDelegate(typeof(Func<TaskType>)) as Func<TaskType>;

                            foreach (var type in types)
                            {
                                var taskType = type!();

                                // Keyed by UniqueType. A later type with the same key is dropped.
                                _map.TryAdd(taskType.UniqueType, taskType);
                            }
                        }
                        catch { }
                    }
                }
            }

            // Returns the live dictionary rather than a copy.
            return _map;
        }
    }
}
