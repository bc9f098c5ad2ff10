/*
 * Builds a process-wide map from TaskType.UniqueType to a TaskType instance. It scans every loaded
 * assembly for TaskType subclasses that have a public static Instance property and calls that
 * property's getter. Later calls return the same cached map.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Extensions
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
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
            // The scan runs at most once. The flag is set before scanning and is reset only when
            // the scan fails, so a scan that finds nothing is not repeated.
            if (_map.IsEmpty)
            {
                lock (_map)
                {
                    if (Interlocked.CompareExchange(ref _state, 1, 0) == 0)
                    {
                        try
                        {
                            // FlattenHierarchy lets an Instance declared on a base class count.
                            // The getter is bound to Func<TaskType> and invoked directly. Only
                            // assemblies already loaded when this runs are searched.
                            var types = from domainAssembly in AppDomain.CurrentDomain.GetAssemblies()
                                        from assemblyType in GetLoadableTypes(domainAssembly)
                                        where typeof(TaskType).IsAssignableFrom(assemblyType)
                                        select (tp: assemblyType, pi: assemblyType.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)) into a
                                        where a.pi != default
                                        select a.tp.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetGetMethod()?.CreateDelegate(typeof(Func<TaskType>)) as Func<TaskType>;

                            foreach (var type in types)
                            {
                                TaskType taskType;
                                try
                                {
                                    // A getter that throws is logged and skipped, so the other
                                    // types still register.
                                    taskType = type!();
                                }
                                catch (Exception ex)
                                {
                                    Trace.TraceError(ex.ToString());
                                    continue;
                                }

                                // When two types report the same UniqueType, the first one
                                // enumerated wins and the other is dropped without notice.
                                _map.TryAdd(taskType.UniqueType, taskType);
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError(ex.ToString());
                            // The reset lets a later call scan again, but only while the map is
                            // still empty; entries added before the failure keep the outer check
                            // from passing.
                            Interlocked.Exchange(ref _state, 0);
                        }
                    }
                }
            }

            return _map;
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types that failed to load appear as null in ex.Types; OfType drops them and
                // keeps the ones that loaded.
                return ex.Types.OfType<Type>();
            }
        }
    }
}
