/*
 * Describes a worker task runner by identity, task type, concrete type and the constructor chosen
 * for it. RegisterRunner builds an entry through the private constructor, which rejects a null
 * type and picks the public constructor with the most parameters. Unlike the processor registry,
 * the entry is only returned here and not added to any cache. The internal constructor, documented
 * for deserialization, leaves RunnerType and Constructor null.
 */
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Worker;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using System;
using System.Linq;
using System.Reflection;

namespace Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker
{
    /// <summary>
    /// IWorkerTaskRunner的信息<see cref="IWorkerTaskRunner" />
    /// </summary>
    public sealed class TaskRunnerRegistry : IJsonSerializer
    {
        private TaskRunnerRegistry(string identity, TaskType type, Type runnerType)
        {
            Identity = identity;
            Type = type;
            RunnerType = runnerType;
            if (runnerType == null)
            {
                throw new ArgumentNullException(nameof(runnerType));
            }

            // Only public instance constructors are considered, and the one with the most
            // parameters is chosen. For example, (IService) loses to (IService, ILogger); ties
            // keep the first in reflection order.
            var constructorInfo = runnerType.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            if (constructorInfo == null)
            {
                // This is reached when the runner type has no public constructor at all.
                throw new ArgumentException($"the type {runnerType} cannot find a valid constructor");
            }
            Constructor = constructorInfo;
        }

        /// <summary>
        /// 用于反序列化
        /// </summary>
        /// <param name="identity"></param>
        /// <param name="type"></param>
        internal TaskRunnerRegistry(string identity, TaskType type)
        {
            Identity = identity;
            Type = type;
        }
        /// <summary>
        /// WorkerTaskRunner的Constructor
        /// </summary>
        public ConstructorInfo Constructor { get; }
        /// <summary>
        /// WorkerTaskRunner的id
        /// </summary>
        public string Identity { get; }
        /// <summary>
        /// WorkerTaskRunner的类型
        /// </summary>
        public Type RunnerType { get; }
        /// <summary>
        /// WorkerTaskRunner定义的任务类型
        /// </summary>
        public TaskType Type { get; }

        /// <summary>
        /// 注册WorkerTaskRunner的信息
        /// </summary>
        /// <param name="identity">WorkerTaskRunner的唯一标识</param>
        /// <param name="type">WorkerTaskRunner定义的任务类型</param>
        public static TaskRunnerRegistry RegisterRunner<T>(string identity, TaskType type) where T : class, IWorkerTaskRunner
        {
            // The result is not stored anywhere by this method, so the caller must keep it, for
            // example by passing it to RegisterWorkerTaskRunner.
            return new TaskRunnerRegistry(identity, type, typeof(T));
        }
    }
}
