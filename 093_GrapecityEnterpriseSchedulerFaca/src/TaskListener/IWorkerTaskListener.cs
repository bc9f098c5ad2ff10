/*
 * Interceptor hooks for worker-group tasks, mirroring the IWorkerTaskProcessor stages but adding
 * an execution context and a next delegate to each. Every default body hands its arguments
 * unchanged to next, so an implementer overrides only the stages it needs and chooses whether and
 * when to call next. Each hook has a nested delegate type whose parameters equal the hook's
 * without next.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Scheduler.Facade.Context;

namespace Grapecity.Enterprise.Scheduler.Facade.TaskListener
{
    public interface IWorkerTaskListener : IListener
    {
        /// <summary>
        /// To substitute the InitializeResult, await next and return a different value; returning
        /// without calling next skips the rest of the chain for this stage.
        /// </summary>
        Task<InitializeResult> Initialize(IExecutionContext context,
            [NotNull] TaskRequestMessage task, CancellationToken token,
            Action<string> progress, Listener_InitializeDelegate next)
            => next(context, task, token, progress);

        /// <summary>
        /// The delegate parameters match the hook's, so a listener may pass a changed task or
        /// progress callback on to next.
        /// </summary>
        public delegate Task<InitializeResult> Listener_InitializeDelegate(IExecutionContext context,
            [NotNull] TaskRequestMessage task, CancellationToken token, Action<string> progress);

        /// <summary>
        /// Whatever task argument is passed to next is what the remainder of the chain sees, so a
        /// listener can rewrite the request here.
        /// </summary>
        Task<TaskResponseMessage> AfterCreated(IExecutionContext context,
            [NotNull] TaskRequestMessage task, CancellationToken token,
            Action<string> progress, Listener_AfterCreatedDelegate next)
            => next(context, task, token, progress);

        public delegate Task<TaskResponseMessage> Listener_AfterCreatedDelegate(IExecutionContext context,
            [NotNull] TaskRequestMessage task,
            CancellationToken token,
            Action<string> progress);

        /// <summary>
        /// Same forwarding pattern as AfterCreated; a listener may wrap the progress callback
        /// before passing it on, for example to add a prefix.
        /// </summary>
        Task<TaskResponseMessage> AfterScheduled(IExecutionContext context,
            [NotNull] TaskRequestMessage task, CancellationToken token,
            Action<string> progress,
            Listener_AfterScheduledDelegate next) => next(context, task, token, progress);

        public delegate Task<TaskResponseMessage> Listener_AfterScheduledDelegate(IExecutionContext context,
            [NotNull] TaskRequestMessage task,
            CancellationToken token,
            Action<string> progress);

        /// <summary>
        /// The stream goes to next as is, so a listener that reads from it first advances its
        /// position and leaves later stages only the rest, unless it rewinds a seekable stream.
        /// </summary>
        Task<IReadResultDirective> ReadResultFromStream(IExecutionContext context,
            [NotNull] TaskResponseMessage result, [NotNull] Stream stream, CancellationToken token,
            Action<string> progress, Listener_ReadResultFromStreamDelegate next) =>
            next(context, result, stream, token, progress);

        public delegate Task<IReadResultDirective> Listener_ReadResultFromStreamDelegate(IExecutionContext context,
            [NotNull] TaskResponseMessage result,
            [NotNull] Stream stream,
            CancellationToken token,
            Action<string> progress);

        /// <summary>
        /// A listener can await next and override the returned VerificationResult, for instance to
        /// turn a passing result into a failing one.
        /// </summary>
        Task<VerificationResult> VerifyResult(IExecutionContext context, [NotNull] TaskResponseMessage result,
            CancellationToken token, Action<string> progress,
            Listener_VerifyResultDelegate next) => next(context, result, token, progress);

        public delegate Task<VerificationResult> Listener_VerifyResultDelegate(IExecutionContext context,
            [NotNull] TaskResponseMessage result,
            CancellationToken token, Action<string> progress);

        /// <summary>
        /// 获取<see cref="LocalScheduleProcessor.DoWorkFromMessage"/>运行时的参数
        /// </summary>
        /// <param name="task"></param>
        /// <param name="progress"></param>
        /// <param name="next"></param>
        /// <returns></returns>
        [return: NotNull]
        Dictionary<string, object> GetPayload(IExecutionContext context, [NotNull] TaskRequestMessage task,
            Action<string> progress, Listener_GetPayloadDelegate next) => next(context, task, progress);

        /// <summary>
        /// Unlike the other hooks, this delegate is synchronous and takes no token, so listeners on
        /// the payload stage cannot await or be cancelled.
        /// </summary>
        public delegate Dictionary<string, object> Listener_GetPayloadDelegate(IExecutionContext context,
            [NotNull] TaskRequestMessage task,
            Action<string> progress);

        /// <summary>
        /// 处理Succeed结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        Task HandleSucceed(IExecutionContext context, [NotNull] TaskResponseMessage result,
            Action<string> progress, Listener_HandleSucceedDelegate next) => next(context, result, progress);

        /// <summary>
        /// The completion hooks return a plain Task with no value, so forwarding to next matters
        /// only for the side effects of later listeners.
        /// </summary>
        public delegate Task Listener_HandleSucceedDelegate(IExecutionContext context,
            [NotNull] TaskResponseMessage result,
            Action<string> progress);

        /// <summary>
        /// 处理Cancelled结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        Task HandleCancelled(IExecutionContext context, [NotNull] TaskResponseMessage result,
            Action<string> progress, Listener_HandleCancelledDelegate next) => next(context, result, progress);

        /// <summary>
        /// Same shape as the succeeded and faulted delegates; the stage is known only from which
        /// hook is called, not from the arguments.
        /// </summary>
        public delegate Task Listener_HandleCancelledDelegate(IExecutionContext context,
            [NotNull] TaskResponseMessage result,
            Action<string> progress);

        /// <summary>
        /// 处理Faulted结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        Task HandleFaulted(IExecutionContext context, [NotNull] TaskResponseMessage result,
            Action<string> progress, Listener_HandleFaultedDelegate next) => next(context, result, progress);

        /// <summary>
        /// A faulted listener that throws instead of awaiting next prevents the later listeners in
        /// the chain from running.
        /// </summary>
        public delegate Task Listener_HandleFaultedDelegate(IExecutionContext context,
            [NotNull] TaskResponseMessage result,
            Action<string> progress);
    }
}
