// Copy of Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions.AwaitExtensions (013) in the scheduler namespace.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.Extensions
{
    internal static class AwaitExtensions
    {
        /// <inheritdoc cref="TaskSchedulerAwaiter(TaskScheduler)"/>
        public static TaskSchedulerAwaiter GetAwaiter(this TaskScheduler scheduler)
        {
            Requires.NotNull(scheduler, nameof(scheduler));
            return new TaskSchedulerAwaiter(scheduler);
        }

        /// <summary>
        /// <para>About <see cref="TaskScheduler"/> awaited extension methods, which allow you to continue execution on a different TaskScheduler</para>
        /// </summary>
        /// <param name="scheduler">impose this scheduler to the code located below the invocation</param>
        /// <param name="alwaysYield">force offloading the following codes to another thread</param>
        /// <returns>
        /// <para>a TaskScheduler version of <see cref="YieldAwaitable"/></para>
        /// </returns>
        public static TaskSchedulerAwaitable SwitchTo(this TaskScheduler scheduler, bool alwaysYield = false)
        {
            Requires.NotNull(scheduler, nameof(scheduler));
            return new TaskSchedulerAwaitable(scheduler, alwaysYield);
        }

        /// <summary>
        /// <para>a semantic extension adaption for the <seealso cref="Task.ConfigureAwait"/> .</para>
        /// <para>enable <see cref="ThreadPool" /> by await a <see cref="Task.Yield()" />
        /// , its effect is equal to Task[T] associated call <seealso cref="Task.ConfigureAwait(bool)" /></para>
        /// </summary>
        /// <param name="yieldAwaitable">an extension holder for function <seealso cref="Task.Yield()" /></param>
        /// <param name="continueOnCapturedContext">
        /// <para>
        ///     False to schedule the remainder of the method to any thread in ThreadPool; otherwise, true to switch any
        ///     threads in scheduler.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>Returns an awaitable allowing execution to proceed on</para>
        /// </returns>
        public static ConfiguredTaskYieldAwaitable ConfigureAwait(this YieldAwaitable yieldAwaitable,
            bool continueOnCapturedContext)
        {
            // With false, the continuation is queued on the thread pool, ignoring any captured
            // context.
            return new ConfiguredTaskYieldAwaitable(continueOnCapturedContext);
        }
    }
}
