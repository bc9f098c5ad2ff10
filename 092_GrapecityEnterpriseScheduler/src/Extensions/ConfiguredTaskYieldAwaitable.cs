// Copy of Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions.ConfiguredTaskYieldAwaitable (013) in the scheduler namespace.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Grapecity.Enterprise.Scheduler.Extensions
{
    /// <summary>
    /// Awaiting this always yields, because IsCompleted is always false.
    /// </summary>
    public readonly struct ConfiguredTaskYieldAwaitable
    {
        private readonly bool continueOnCapturedContext;

        public ConfiguredTaskYieldAwaitable(bool continueOnCapturedContext)
        {
            this.continueOnCapturedContext = continueOnCapturedContext;
        }

        public ConfiguredTaskYieldAwaiter GetAwaiter() => new(this.continueOnCapturedContext);
    }

    public readonly struct ConfiguredTaskYieldAwaiter : ICriticalNotifyCompletion
    {
        private readonly bool continueOnCapturedContext;

        public ConfiguredTaskYieldAwaiter(bool continueOnCapturedContext)
        {
            this.continueOnCapturedContext = continueOnCapturedContext;
        }

        public bool IsCompleted => false;

        public void OnCompleted(Action continuation)
        {
            if (this.continueOnCapturedContext)
            {
                // Task.Yield keeps the current SynchronizationContext or scheduler, if there is
                // one.
                System.Threading.Tasks.Task.Yield().GetAwaiter().OnCompleted(continuation);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => ((System.Action)state!)(), continuation);
            }
        }

        /// <inheritdoc cref="OnCompleted(Action)" />
        public void UnsafeOnCompleted(Action continuation)
        {
            if (this.continueOnCapturedContext)
            {
                System.Threading.Tasks.Task.Yield().GetAwaiter().UnsafeOnCompleted(continuation);
            }
            else
            {
                // The unsafe queue does not flow ExecutionContext, which is left to the await
                // machinery.
                ThreadPool.UnsafeQueueUserWorkItem(state => ((Action)state!)(), continuation);
            }
        }

        public void GetResult()
        {
        }
    }
}
