// Copy of Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions.TaskSchedulerAwaitable (013) in the scheduler namespace.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.Extensions
{
    /// <summary>
    /// Awaiting this runs the rest of the method on the given scheduler.
    /// </summary>
    public readonly struct TaskSchedulerAwaitable
    {
        private readonly TaskScheduler taskScheduler;
        private readonly bool alwaysYield;

        public TaskSchedulerAwaitable(TaskScheduler taskScheduler, bool alwaysYield = false)
        {
            Requires.NotNull(taskScheduler, nameof(taskScheduler));
            this.taskScheduler = taskScheduler;
            this.alwaysYield = alwaysYield;
        }

        public TaskSchedulerAwaiter GetAwaiter() => new TaskSchedulerAwaiter(this.taskScheduler, this.alwaysYield);
    }

    public readonly struct TaskSchedulerAwaiter : ICriticalNotifyCompletion
    {
        private readonly TaskScheduler scheduler;
        private readonly bool alwaysYield;

        public TaskSchedulerAwaiter(TaskScheduler scheduler, bool alwaysYield = false)
        {
            this.scheduler = scheduler;
            this.alwaysYield = alwaysYield;
        }

        /// <summary>
        /// Finishes synchronously only when no yield is forced and the code already runs on the
        /// target: a pool thread for Default, or the current non-default scheduler.
        /// </summary>
        public bool IsCompleted => !this.alwaysYield && (TaskScheduler.Default == this.scheduler && Thread.CurrentThread.IsThreadPoolThread
             || this.scheduler == TaskScheduler.Current && TaskScheduler.Current != TaskScheduler.Default);

        public void OnCompleted(System.Action continuation)
        {
            if (this.scheduler == TaskScheduler.Default)
            {
                // A continuation meant for the default scheduler is queued on the thread pool
                // directly.
                ThreadPool.QueueUserWorkItem(state => ((System.Action)state!)(), continuation);
            }
            else
            {
                // DenyChildAttach stops tasks started by the continuation from attaching to it as
                // children.
                System.Threading.Tasks.Task.Factory.StartNew(continuation, CancellationToken.None, TaskCreationOptions.DenyChildAttach, this.scheduler);
            }
        }

        /// <inheritdoc cref="OnCompleted(Action)" />
        public void UnsafeOnCompleted(System.Action continuation)
        {
            if (this.scheduler == TaskScheduler.Default)
            {
                // Unlike OnCompleted, this does not flow ExecutionContext. The async machinery
                // calls this method when it captures the context itself.
                ThreadPool.UnsafeQueueUserWorkItem(state => ((System.Action)state!)(), continuation);
            }
            else
            {
                System.Threading.Tasks.Task.Factory.StartNew(continuation, CancellationToken.None, TaskCreationOptions.DenyChildAttach, this.scheduler);
            }
        }

        public void GetResult()
        {
        }
    }
}
