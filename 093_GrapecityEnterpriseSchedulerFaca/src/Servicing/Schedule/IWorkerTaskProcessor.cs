/*
 * Callback contract for a worker-group task processor, invoked at stages of a task's life:
 * initialization, after creation, after scheduling, reading a result from a stream, verification,
 * and handling of succeeded, cancelled or faulted results. Only ReadResultFromStream and
 * NeedValidation have no default body and must be implemented. Every default async hook that takes
 * a token checks it first and then returns an already completed task. GetPayload falls back from
 * the request's Payload to its Options when Payload is null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;

namespace Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule
{
    /// <summary>
    /// 工作组的任务回调处理器<see cref="Modules.Worker.WorkerManager"/>
    /// </summary>
    public interface IWorkerTaskProcessor : IDisposable
    {
        #region 执行处理
        

        /// <summary>
        /// workerTask流程之一:解析result中stream内容
        /// </summary>
        /// <param name="result"></param>
        /// <param name="stream"></param>
        /// <param name="progress"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        Task<IReadResultDirective> ReadResultFromStream([NotNull] TaskResponseMessage result, [NotNull] Stream stream,
            CancellationToken token, Action<string> progress);
        #endregion

        /// <summary>
        /// 初始化任务
        /// </summary>
        Task<InitializeResult> Initialize([NotNull] TaskRequestMessage task, CancellationToken token,
            Action<string> process)
        {
            // Throws OperationCanceledException if cancellation was already requested; no further
            // work is observed after this check.
            token.ThrowIfCancellationRequested();
            // The null-forgiving operator only silences nullable warnings, so the default result
            // really is null and callers must tolerate a null InitializeResult.
            return Task.FromResult<InitializeResult>(null!);
        }
        Task<TaskResponseMessage> AfterCreated([NotNull] TaskRequestMessage task, CancellationToken token,
            Action<string> process)
        {
            token.ThrowIfCancellationRequested();
            // The default after-creation hook yields a null TaskResponseMessage, so a processor
            // that doesn't override it supplies no response at this stage.
            return Task.FromResult<TaskResponseMessage>(null!);
        }
        /// <summary>
        /// 在zookeeper上创建了任务节点进行回调
        /// <see cref="Modules.Worker.WorkerManager.OnScheduleTaskCreated"/>
        /// </summary>
        /// <param name="task"></param>
        /// <param name="process"></param>
        /// <returns></returns>
        Task<TaskResponseMessage> AfterScheduled([NotNull] TaskRequestMessage task, CancellationToken token,
            Action<string> process)
        {
            token.ThrowIfCancellationRequested();
            // As with AfterCreated, the default after-scheduled hook completes with a null
            // response once the cancellation check passes.
            return Task.FromResult<TaskResponseMessage>(null!);
        }

        /// <summary>
        /// 校验result
        /// 
        /// <see cref="Modules.Worker.WorkerManager.OnScheduleTaskSucceed"/>
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        Task<VerificationResult> VerifyResult([NotNull] TaskResponseMessage result, CancellationToken token,
            Action<string> progress)
        {
            // A cancelled token throws here before any verification result is produced.
            token.ThrowIfCancellationRequested();
            // Without an override, every result passes verification, because Correct is always set
            // to true.
            return Task.FromResult<VerificationResult>(new VerificationResult
            {
                Correct = true
            });
        }

        /// <summary>
        /// 获取<see cref="Modules.Worker.WorkerManager.ExecuteJob"/>运行时的参数
        /// <see cref="LocalScheduleProcessor.DoWorkFromMessage"/>运行时的参数
        /// </summary>
        /// <param name="task"></param>
        /// <param name="process"></param>
        /// <returns></returns>
        [return: NotNull]
        Dictionary<string, object>
            GetPayload([NotNull] TaskRequestMessage task, Action<string> process) =>
            task.Payload ?? (Dictionary<string, object>)task.Options;

        /// <summary>
        /// 是否需要校验
        /// </summary>
        /// <returns></returns>
        bool NeedValidation { get; }

        /// <summary>
        /// 处理Succeed结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        Task HandleSucceed([NotNull] TaskResponseMessage result, Action<string> process) => Task.CompletedTask;

        /// <summary>
        /// 处理Cancelled结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        Task HandleCancelled([NotNull] TaskResponseMessage result, Action<string> process) => Task.CompletedTask;

        /// <summary>
        /// 处理Faulted结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        Task HandleFaulted([NotNull] TaskResponseMessage result, Action<string> process) => Task.CompletedTask;
    }
}
