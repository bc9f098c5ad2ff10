/*
 * Keeps one process-wide list of processor registrations and refuses duplicates. Add checks
 * Identity first, then Type.UniqueType, and throws ArgumentException before touching the list, so
 * a rejected registration leaves it unchanged. Cache returns the same list as a read-only view, so
 * later additions show through it.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;

    /// <summary>
    /// 任务处理器注册信息缓存
    /// </summary>
    internal static class TaskProcessorRegistryCache
    {
        static List<TaskProcessorRegistry> _cache = new List<TaskProcessorRegistry>();

        /// <summary>
        /// 添加任务处理器
        /// </summary>
        /// <param name="registry">任务处理器注册信息</param>
        /// <exception cref="ArgumentException">已存在标识或任务类型</exception>
        public static void Add(TaskProcessorRegistry registry)
        {
            if (_cache.Any(p => p.Identity == registry.Identity))
            {
                throw new ArgumentException($"Identity: {registry.Identity} duplicate registration");
            }

            // Example: a new Identity whose task type's UniqueType is already taken fails here
            // with the TaskType message.
            if (_cache.Any(p => p.Type.UniqueType == registry.Type.UniqueType))
            {
                throw new ArgumentException($"TaskType: {registry.Type.UniqueType} duplicate registration");
            }

            _cache.Add(registry);
        }

        /// <summary>
        /// 任务处理器列表
        /// </summary>
        public static IReadOnlyList<TaskProcessorRegistry> Cache => _cache;
    }
}
