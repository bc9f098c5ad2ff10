/*
 * Runs jobs on a worker over HTTP, with callers supplying callbacks that receive an
 * HttpResponseMessage and the cancellation token. Starting a job and reading its result can also
 * be split: StartAndAwaitResultOnWorker yields a result reference, which ReadResultFromWorker,
 * VerifyResult, GetResultUri, GetVerificationUri and FinishWorkerJob then take. Every asynchronous
 * call accepts an optional override for the authorization header.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services;

public interface IWorkerJobService
{
    #region v1.6版本在Limbo中启动WorkerJob的方法

    /// <summary>
    /// 移除了API路由中现有的在WorkerJob中运行的提醒功能引用的方法
    /// </summary>
    /// <param name="jobDescription"></param>
    /// <param name="processResultFromWorker"></param>
    /// <param name="cancellationToken"></param>
    /// <param name="overrideAuthHeader"></param>
    /// <returns></returns>
    Task RunOnWorker(WorkerJobDescription jobDescription,
        Func<HttpResponseMessage, CancellationToken, Task> processResultFromWorker,
        CancellationToken cancellationToken, string overrideAuthHeader = null);

    /// <summary>
    /// Returns a reference instead of the response, so the result can be read or verified in a
    /// later call.
    /// </summary>
    Task<WorkerJobResultRef> StartAndAwaitResultOnWorker(WorkerJobDescription jobDescription,
        CancellationToken cancellationToken, string overrideAuthHeader = null);

    Task ReadResultFromWorker(WorkerJobResultRef resultRef, Func<HttpResponseMessage, CancellationToken, Task> processResultFromWorker,
        CancellationToken cancellationToken, string overrideAuthHeader = null);

    Task VerifyResult(WorkerJobResultRef resultRef,
        Func<HttpResponseMessage, CancellationToken, Task> processValidationErrorFromWorker,
        CancellationToken cancellationToken, string overrideAuthHeader = null);

    /// <summary>
    ///  获得任务结果的Uri。一般用于注入到获取结果的rs:GetResourceToken参数里。
    /// </summary>
    /// <param name="resultRef"></param>
    /// <returns></returns>
    Uri GetResultUri(WorkerJobResultRef resultRef);

    /// <summary>
    /// Counterpart of GetResultUri for the verification step.
    /// </summary>
    Uri GetVerificationUri(WorkerJobResultRef resultRef);
    #endregion

    /// <summary>
    /// Adds a flag that chooses whether the result is also validated.
    /// </summary>
    Task RunOnWorker(WorkerJobDescription jobDescription,
        Func<HttpResponseMessage, CancellationToken, Task> processResultFromWorker,
        bool doResultValidation, CancellationToken cancellationToken, string overrideAuthHeader = null);

    /// <summary>
    /// 结束任务。
    /// Limbo中的业务服务应该继续运行并处理这个需求。
    /// </summary>
    /// <param name="resultRef">要结束的任务的结果说明</param>
    /// <param name="message">结束原因</param>
    /// <returns></returns>
    bool FinishWorkerJob(WorkerJobResultRef resultRef, string message);
}
