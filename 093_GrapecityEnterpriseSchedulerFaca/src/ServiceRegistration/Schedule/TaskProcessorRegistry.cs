/*
 * Describes a task processor by identity, task type, a local-or-worker flag, its concrete type and
 * the constructor chosen for it. The two static Register methods build a full entry through the
 * private constructor and add it to TaskProcessorRegistryCache before returning it. The generic
 * constraints tie local entries to ILocalTaskProcessor and worker entries to IWorkerTaskProcessor.
 * The internal constructor, documented for deserialization, sets only identity, type and flag, so
 * ProcessorType and Constructor stay null on entries built that way.
 */
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using System;
using System.Linq;
using System.Reflection;

namespace Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule
{
    /// <summary>
    /// ITaskProcessor的信息<see cref="ILocalTaskProcessor" />
    /// </summary>
    public sealed class TaskProcessorRegistry : IJsonSerializer
    {
        private TaskProcessorRegistry(string identity, TaskType type, bool isLocal, Type processorType)
        {
            Identity = identity;
            Type = type;
            IsLocal = isLocal;
            ProcessorType = processorType;
            // The properties are assigned before this check, but a null type still aborts
            // construction, so no entry without a type leaves this constructor.
            if (processorType == null)
            {
                throw new ArgumentNullException(nameof(processorType));
            }

            // GetConstructors returns public instance constructors only. Ordering by parameter
            // count picks the widest one: given (ILogger) and (ILogger, IOptions), the
            // two-parameter constructor wins. On a tie, the first one in reflection order is kept.
            var constructorInfo = processorType.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            // This is null only when the type has no public constructor, for example when all its
            // constructors are private or internal.
            if (constructorInfo == null)
            {
                throw new ArgumentException($"the type {processorType} cannot find a valid constructor");
            }
            Constructor = constructorInfo;
        }
        /// <summary>
        /// 用于反序列化
        /// </summary>
        /// <param name="identity"></param>
        /// <param name="type"></param>
        /// <param name="isLocal"></param>
        internal TaskProcessorRegistry(string identity, TaskType type, bool isLocal)
        {
            Identity = identity;
            Type = type;
            IsLocal = isLocal;
        }
        /// <summary>
        /// TaskProcessor的Constructor
        /// </summary>
        public ConstructorInfo Constructor { get; }
        /// <summary>
        /// TaskProcessor是否时本地还是工作组
        /// </summary>
        public bool IsLocal { get; }
        /// <summary>
        /// TaskProcessor的id
        /// </summary>
        public string Identity { get; }
        /// <summary>
        /// TaskProcessor的类型
        /// 如果<see cref="IsLocal"/>为false，则删除使用ILocal方式
        /// </summary>
        public Type ProcessorType { get; }
        /// <summary>
        /// TaskProcessor定义的任务类型
        /// </summary>
        public TaskType Type { get; }

        /// <summary>
        /// 注册本地TaskProcessor的信息
        /// </summary>
        /// <param name="identity">TaskProcessor的唯一标识</param>
        /// <param name="type">TaskProcessor定义的任务类型</param>
        public static TaskProcessorRegistry RegisterLocalProcessor<T>(string identity, TaskType type) where T : class, ILocalTaskProcessor
        {
            var registry = new TaskProcessorRegistry(identity, type, true, typeof(T));
            // The entry is placed in the shared cache at registration time, independently of
            // whether the caller also adds it to a service collection.
            TaskProcessorRegistryCache.Add(registry);
            return registry;
        }

        /// <summary>
        /// 注册工作组TaskProcessor的信息
        /// </summary>
        /// <param name="identity">TaskProcessor的唯一标识</param>
        /// <param name="type">TaskProcessor定义的任务类型</param>
        public static TaskProcessorRegistry RegisterWorkerProcessor<T>(string identity, TaskType type) where T : class, IWorkerTaskProcessor
        {
            // Same path as the local case, except that IsLocal is false, which marks the entry as
            // a worker-group processor.
            var registry = new TaskProcessorRegistry(identity, type, false, typeof(T));
            TaskProcessorRegistryCache.Add(registry);
            return registry;
        }

    }
}
