/*
 * Dispatches scheduled job runs and store synchronization through one shared instance to whatever
 * handlers subscribe to its two events. OnExecute awaits Execute handlers one after another, while
 * OnSynchronizeStore starts all SynchronizeStore handlers together and merges their task lists.
 * Both throw InvalidOperationException when nothing has subscribed, so handlers must be attached
 * before either method is called.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.Facade
{
    internal class QuartzEvent : IQuartzEvent, IQuartzEventTrigger
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode builds the instance once, even when
        /// several threads first read Instance at the same time, and the private constructor leaves
        /// Instance as the only way to get one.
        /// </summary>
        private static readonly Lazy<QuartzEvent> lazy = new Lazy<QuartzEvent>(() =>
        {
            return new QuartzEvent();
        });
        public static QuartzEvent Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        private QuartzEvent()
        {
        }

        public event JobExecute Execute;

        public async Task OnExecute(string taskId, string taskInfo, string jobId)
        {
            if (this.Execute == null)
            {
                throw new InvalidOperationException("Execute event not registered.");
            }

            var invocations = Execute.GetInvocationList().Cast<JobExecute>().ToArray();

            if (invocations.Length == 1)
            {
                await invocations[0](taskId, taskInfo, jobId).ConfigureAwait(false);
            }
            else
            {
                // Handlers run strictly in subscription order, each awaited before the next
                // starts, so if one throws, the exception propagates and the handlers after it are
                // never invoked.
                foreach (var invocation in invocations)
                {
                    await invocation(taskId, taskInfo, jobId).ConfigureAwait(false);
                }
            }
        }

        public event Func<Task<List<ExecutableTaskDTO>>> SynchronizeStore;

        public async Task<List<ExecutableTaskDTO>> OnSynchronizeStore()
        {
            if (this.SynchronizeStore == null)
            {
                throw new InvalidOperationException("SynchronizeStore event not registered.");
            }

            var invocations = SynchronizeStore.GetInvocationList().Cast<Func<Task<List<ExecutableTaskDTO>>>>().ToArray();

            if (invocations.Length == 1)
            {
                // With a single handler its exception surfaces directly instead of being wrapped
                // in an AggregateException.
                return await invocations[0].Invoke().ConfigureAwait(false);
            }
            else
            {
                //执行并发接口调用。
                var tasks = new List<Task<List<ExecutableTaskDTO>>>();
                foreach (var invocation in invocations)
                {
                    var task = invocation.Invoke();

                    tasks.Add(task);
                }

                var results = new List<ExecutableTaskDTO>();

                //捕获返回值异常。
                var exceptions = new List<Exception>();

                // Tasks are drained in completion order, so results are appended in that order
                // rather than subscription order; for example, with three handlers where one
                // faults, the other two lists are merged, then an AggregateException with one
                // inner exception is thrown and no results are returned.
                while (tasks.Any())
                {
                    var finished = await Task.WhenAny(tasks).ConfigureAwait(false);

                    if (finished.IsCompletedSuccessfully)
                    {
                        results.AddRange(finished.Result);
                    }
                    else if (finished.IsFaulted)
                    {
                        exceptions.Add(finished.Exception?.GetBaseException());
                    }
                    else if (finished.IsCanceled)
                    {
                        exceptions.Add(new TaskCanceledException(finished));
                    }

                    tasks.Remove(finished);
                }

                if (exceptions.Any())
                {
                    throw new AggregateException(exceptions);
                }

                return results;
            }
        }
    }
}
