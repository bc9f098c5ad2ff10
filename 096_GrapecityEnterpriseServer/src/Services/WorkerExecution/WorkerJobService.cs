/*
 * Runs jobs on remote workers over HTTP and tracks each job from start through result streaming,
 * verification and cleanup. StartAndAwaitResultOnWorker waits for a worker from the registry,
 * posts the job, keeps it in an expiring dictionary under a new GUID and returns a reference to
 * it. ReadResultFromWorker then hands the worker's response to a caller's callback, and
 * VerifyResult asks the worker to confirm the result before the job is removed. RunOnWorker chains
 * these calls, skipping verification when asked. Each stage reports progress, completion, failure
 * or cancellation to the queue monitor, and the registry's per-worker task count is raised when a
 * worker is assigned and lowered once through a job-to-worker map.
 */
using Belrovan.Server.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.LongRunningTask;
using Grapecity.Enterprise.Server;
using IdentityModel.Client;

namespace Grapecity.Enterprise.Server.Services.WorkerExecution
{
    internal class WorkerJobService : IWorkerJobService
    {
        /// <summary>
        /// Each period below is applied with SetExpiration as the job moves to a new stage: waiting
        /// for the worker's result, waiting for the client to fetch it, streaming it, waiting for
        /// the verification request, and verifying. Timeout.InfiniteTimeSpan is the framework's -1
        /// ms value.
        /// </summary>
        private readonly TimeSpan AwaitingResultFromWorkerExpirationPeriod = Timeout.InfiniteTimeSpan;
        /// <summary>
        /// Applied after the worker answers, so a client has one minute to start reading the result
        /// before the expiry callback registered in StartAndAwaitResultOnWorker runs.
        /// </summary>
        private readonly TimeSpan AwaitingClientRequestForResultExpirationPeriod = TimeSpan.FromMinutes(1);
        private readonly TimeSpan ResultStreamingExpirationPeriod = Timeout.InfiniteTimeSpan;
        /// <summary>
        /// Applied after the result has been read, giving the client 60 seconds to request
        /// verification.
        /// </summary>
        private readonly TimeSpan AwaitingClientRequestForVerificationExpirationPeriod = TimeSpan.FromSeconds(60);
        private readonly TimeSpan VerificationExpirationPeriod = Timeout.InfiniteTimeSpan;

        /// <summary>
        /// Live jobs keyed by WorkerJob.Id, which is also the ResultId the caller gets back; every
        /// public stage looks the job up here and throws "Job not found" once it has been removed
        /// or has expired.
        /// </summary>
        private ExpirationDictionary<string, WorkerJob> _jobs;
        private IWorkerRegistry _workerRegistry;
        private IQueueMonitorService _jobMonitor;
        private IServiceProvider _serviceProvider;
        private IHttpClientFactory _httpClientFactory;
        private IHttpLoopback _httpLoopback;
        private ILogger _logger;
        private IConfiguration _settings;
        /// <summary>
        /// Maps a job id to the worker whose task count was raised for it. DecreaseWorkerTaskCount
        /// removes the entry with TryRemove, so the count is lowered at most once per job even when
        /// both a finally block and JobCleanup try to lower it.
        /// </summary>
        private ConcurrentDictionary<string, WorkerInfo> jobInWorkerCache = new ConcurrentDictionary<string, WorkerInfo>();
        public WorkerJobService(
            IWorkerRegistry workerRegistry,
            IQueueMonitorService jobMonitor,
            IServiceProvider serviceProvider,
            IHttpClientFactory httpClientFactory,
            IHttpLoopback httpLoopback,
            IConfiguration settings,
            ILogger<WorkerJobService> logger)
        {
            _workerRegistry = workerRegistry;
            _jobs = new ExpirationDictionary<string, WorkerJob>();
            _jobMonitor = jobMonitor;
            _serviceProvider = serviceProvider;
            _httpClientFactory = httpClientFactory;
            _httpLoopback = httpLoopback;
            _logger = logger;
            _settings = settings;
        }

        /// <summary>
        /// Returns null when no IHttpContextAccessor is registered or there is no current request,
        /// for example when a job runs outside an HTTP call; callers use ?. on the result.
        /// </summary>
        private HttpContext TryAccessHttpContext() {
            var accessor = (IHttpContextAccessor)_serviceProvider.GetService(typeof(IHttpContextAccessor));
            if (accessor == null) { return null; }
            return accessor.HttpContext;
        }

        /// <summary>
        /// Strips the exact, case-sensitive "Bearer " prefix: "Bearer abc" gives "abc", while "abc"
        /// or "bearer abc" is returned unchanged. Callers only pass non-null values.
        /// </summary>
        private string TrimBearerToken(string token) {
            if (!token.StartsWith("Bearer ")) {
                return token;
            }
            return token.Substring("Bearer ".Length);
        }
        
        /// <summary>
        /// Runs from the cancellation-token registration. A job that has already reached Finished
        /// is left alone; otherwise the job is reported cancelled, dropped from the dictionary and
        /// disposed, which also cancels any VerifyResult waiting on it.
        /// </summary>
        private void OnCancellationTokenRequested(WorkerJob job, string cancelUri, WorkerInfo workerInfo, string authHeader)
        {
            if (job.State == WorkerJobState.Finished)
            {
                _logger.LogDebug("Skipping task cancel. " + JsonConvert.SerializeObject(new { Uri = job.Description.Uri, Id = job.Id }));
                return;
            }
            _logger.LogWarning("Task was canceled. " + JsonConvert.SerializeObject(new { Uri = job.Description.Uri, Id = job.Id }));
            _jobMonitor.JobCancelled(job.Id);

            _jobs.Remove(job.Id);
            job.Dispose();
            // No DELETE is sent when cancellation happens before a worker was picked, since
            // workerInfo is still null then, or when the payload carried no CancelUri.
            if (workerInfo == null || string.IsNullOrEmpty(cancelUri)) { return; }

            // Attempt to notify a worker that the request has been cancelled.
            var jobDesc = job.Description;
            var uriWithCulture = QueryHelpers.AddQueryString(cancelUri, "culture", jobDesc.Culture?.ToString());
            if (!Uri.TryCreate(uriWithCulture, UriKind.RelativeOrAbsolute, out var uri))
            {
                throw new ArgumentException("Expected task with absolute or relative URL.");
            }
            var taskUri = new Uri(workerInfo.Url, uri);
            var client = _httpClientFactory.CreateClient("worker");
            if (authHeader != null) {
                client.SetBearerToken(TrimBearerToken(authHeader));
            }
            var request = new HttpRequestMessage(HttpMethod.Delete, taskUri);
            LRTClientImpl.GetLRTResponse(client, request, null, CancellationToken.None);
        }

        /// <summary>
        /// Starts a job and returns once the worker has produced a response. A non-success HTTP
        /// status from the worker does not throw: the ref carries Success false and the status
        /// code, the failure is recorded through TryParseResponse, and the job stays in the
        /// dictionary so the caller can still read the error body. Thrown exceptions are mapped to
        /// an error code, the job is removed, and the exception is rethrown.
        /// </summary>
        public async Task<WorkerJobResultRef> StartAndAwaitResultOnWorker(WorkerJobDescription jobDescriptionDto, CancellationToken cancellationToken, string overrideAuthHeader = null)
        {
        var httpContext = TryAccessHttpContext();
            // The culture must be filled in on the DTO before the job is built, because
            // WorkerJobDescriptionImmutable reads dto.Culture once in its constructor; without a
            // request, the culture stays null and no culture parameter is added later.
            if (jobDescriptionDto.Culture == null) {
                jobDescriptionDto.Culture = httpContext?.Features.Get<IRequestCultureFeature>().RequestCulture.Culture.ToString();
            }
            // The payload is parsed only to pick up the optional JobStoreId and CancelUri
            // properties; the raw payload string is what gets posted to the worker.
            var deserializedJobRequest = JsonConvert.DeserializeObject<Dictionary<string, object>>(jobDescriptionDto.Payload);
            object jobStoreId = null;
            object cancelUri = null;
            if (deserializedJobRequest != null) {
                deserializedJobRequest.TryGetValue("JobStoreId", out jobStoreId);
                deserializedJobRequest.TryGetValue("CancelUri", out cancelUri);
            }

            // Start a worker job
            var job = new WorkerJob(new WorkerJobDescriptionImmutable(jobDescriptionDto));
            // The removal callback ignores Manual removals and handles the other removal reasons,
            // such as expiry: a job still running, holding a result or streaming it is reported
            // cancelled, then JobCleanup lowers the task count if needed and disposes the job.
            _jobs.Add(job.Id, job, (key, value, reason) =>
            {
                if (reason == ExpirationDictionaryRemovalReason.Manual) { return; }
                if (new[] { WorkerJobState.Running, WorkerJobState.ResultReady, WorkerJobState.StreamingResult }.Contains(job.State))
                {
                    _jobMonitor.JobCancelled(job.Id);
                }

                JobCleanup(job);
            },
            AwaitingResultFromWorkerExpirationPeriod);

            // The monitor's external id prefers the DTO's JobId, then the payload's JobStoreId,
            // then an empty string.
            _jobMonitor.JobStarting(job.Id, job.Description.Dto,
                !string.IsNullOrEmpty(jobDescriptionDto.JobId) ?
                    jobDescriptionDto.JobId :
                    jobStoreId?.ToString() ?? String.Empty);

            // Declared before the cancellation registration so the callback's closure captures
            // this variable; the assignment made once a worker is picked is therefore visible to
            // the callback. If the token is already cancelled, Register runs the callback at once
            // while this is still null.
            WorkerInfo workerInfo = null;
            // An explicit override wins; otherwise only an Authorization header starting with
            // "Bearer " is forwarded, and other schemes are ignored.
            var authHeader = overrideAuthHeader ??
                httpContext?.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));

            // canceling the source cancellation token does not actually cause the LRT to truly stop, as in stop
            // executing long-running crosstab renders and other things
            // so we need to handle the cancellation token signal differently by sending a DELETE request to the LRT.
            cancellationToken.Register(() => OnCancellationTokenRequested(job, cancelUri?.ToString() ?? String.Empty, workerInfo, authHeader));

            try
            {
                _logger.LogDebug("Waiting for worker " + JsonConvert.SerializeObject(new { Uri = job.Description.Uri, Id = job.Id }));

                // Waiting on the worker queue honours the token, so a cancellation here surfaces
                // as one of the caught exceptions and no worker is ever counted for the job.
                var workerQueue = _workerRegistry.StartWorkerQueue(job.Description.WorkerRequirements);
                var worker = await workerQueue.WaitNextWorker(cancellationToken);
                workerInfo = worker;
                job.SetWorker(workerInfo);
                // The task-count increment and the cache entry are paired; DecreaseWorkerTaskCount
                // relies on the entry to undo exactly this increment.
                _workerRegistry.UpdateWorkerTaskCount(workerInfo, 1);
                jobInWorkerCache.TryAdd(job.Id, workerInfo);
                _jobMonitor.JobStarted(job.Id, workerInfo);

                _logger.LogDebug("Starting worker job  " + JsonConvert.SerializeObject(new { Uri = job.Description.Uri, Id = job.Id }));

                var result = await RunLRTJob(job.Description, workerInfo, cancellationToken, progress => _jobMonitor.JobProgress(job.Id, progress), overrideAuthHeader ?? httpContext?.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer ")));
                job.SetResult(result);
                _jobMonitor.JobProgress(job.Id, "Ready to read result stream");
                // From here the job has one minute before expiry unless ReadResultFromWorker picks
                // it up.
                _jobs.SetExpiration(job.Id, AwaitingClientRequestForResultExpirationPeriod);

                if (!result.Response.IsSuccessStatusCode) {
                    // attempt to set the job status to the worker job error and log details from the worker
                    await TryParseResponse(result.Response, job, cancellationToken.IsCancellationRequested);
                }
                
                return new WorkerJobResultRef(job.Id, result.Response.IsSuccessStatusCode, result.Response.StatusCode);
            }
            catch (LRTJobCancelledException ex)
            {
                // Both LRT cancellation and TaskCanceledException are always recorded as
                // cancelled, whatever the token says; the other cases count as cancelled only if
                // the caller's token was signalled.
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.RTJobCanceled, ex, true);
                throw;
            }
            catch (InvalidOperationException ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.InvalidOperation, ex, cancellationToken.IsCancellationRequested);
                throw;
            }
            catch (ArgumentException ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.ArgumentError, ex, cancellationToken.IsCancellationRequested);
                throw;
            }
            catch (TaskCanceledException ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.TaskCanceled, ex, true);
                throw;
            }
            catch (HttpRequestException ex)
            {
                // A socket error two levels down (HttpRequestException wrapping an exception that
                // wraps a SocketException) is reported as HttpRequestError; any other HTTP failure
                // is reported as CannotFetchDataFromWorker.
                if (ex.InnerException?.InnerException is System.Net.Sockets.SocketException)
                {
                    TryUpdateWorkerJobStatus(job, ErrorCodeConst.HttpRequestError, ex, cancellationToken.IsCancellationRequested);
                }
                else
                {
                    TryUpdateWorkerJobStatus(job, ErrorCodeConst.CannotFetchDataFromWorker, ex, cancellationToken.IsCancellationRequested);
                }
                throw;
            }
            catch (Exception ex)
            {
                TryUpdateWorkerJobStatus(job, null, ex, cancellationToken.IsCancellationRequested);
                throw;
            }
        }
        /// <summary>
        /// Maps a worker exception JSON object with camelCase keys to a dictionary with PascalCase
        /// keys. Key matching is exact, and a missing key yields a null entry. For
        /// {"errorCode":"E1","messageParameters":["a","b"]}, ErrorCode is "E1", MessageParameters
        /// is the string array ["a","b"], and the other three entries are null.
        /// </summary>
        internal static Dictionary<string, object> ConvertWorkerExceptionJson(string content)
        {
            var exceptionObj = JsonConvert.DeserializeObject<Dictionary<string, object>>(content != null ? content.ToString() : null);
            var errorCode = exceptionObj.FirstOrDefault(p => p.Key == "errorCode");
            var innerMessage = exceptionObj.FirstOrDefault(p => p.Key == "innerMessage");
            var message = exceptionObj.FirstOrDefault(p => p.Key == "message");
            var messageParameters = exceptionObj.FirstOrDefault(p => p.Key == "messageParameters");
            var stackTrace = exceptionObj.FirstOrDefault(p => p.Key == "stackTrace");

            var dict = new Dictionary<string, object>();
            dict.Add("ErrorCode", errorCode.Value?.ToString());
            dict.Add("InnerMessage", innerMessage.Value?.ToString());
            dict.Add("Message", message.Value?.ToString());
            // messageParameters comes back as a JSON token, so its text form is deserialized again
            // to get a string array.
            dict.Add("MessageParameters", messageParameters.Value == null ? null : JsonConvert.DeserializeObject<string[]>(messageParameters.Value.ToString()));
            dict.Add("StackTrace", stackTrace.Value?.ToString());
            return dict;
        }

        /// <summary>
        /// Records a failed worker response on the monitor without removing the job
        /// (shouldRemoveJob is false). The checks run in a fixed order and the first match wins:
        /// 401, an empty body, workerException, errorCode/ErrorCode,
        /// message/errorMessage/ErrorMessage, innerMessage, stackTrace, and finally the raw body.
        /// </summary>
        private async Task TryParseResponse(HttpResponseMessage response, WorkerJob job, bool cancelled)
        {
            try
            {
                // A 401 is reported as WorkerUnauthorized before the body is read.
                if (HttpStatusCode.Unauthorized == response.StatusCode)
                {
                    TryUpdateWorkerJobStatus(job, ErrorCodeConst.WorkerUnauthorized, new Exception($"Worker \"{job?.AssignedWorker?.Url}\" is unauthorized."), cancelled, false);
                    _logger.LogError($"Worker \"{job?.AssignedWorker?.Url}\" is unauthorized.");
                    return;
                }
                var encoding = Encoding.UTF8;
                var contentBytes = await response.Content.ReadAsByteArrayAsync();
                var content = encoding.GetString(contentBytes);
                // An empty body records nothing, so the monitor keeps whatever state the job
                // already had.
                if (string.IsNullOrEmpty(content))
                {
                    return;  // cannot parse an empty string
                }

                // JObject.Parse throws a JsonReaderException, which is a JsonException, for a body
                // that is not a JSON object; the catch below only logs it, so such a response
                // leaves the job status unchanged.
                var json = JObject.Parse(content);

                // worker job or service exception
                var tokens = json.SelectToken("$..workerException");
                // "$.." searches at any depth. If several properties match, SelectToken throws a
                // JsonException, which also ends in the logging catch.
                var message = "";
                message = tokens != null ? tokens.Value<string>() : null;
                if (!string.IsNullOrEmpty(message))
                {
                    var exceptionObj = ConvertWorkerExceptionJson(message != null ? message.ToString() : null);
                    TryUpdateWorkerJobStatus(job, null, new Exception(message != null ? message.ToString() : null), cancelled, false);
                    return;
                }

                // reporting services
                tokens = json.SelectToken("$..errorCode") ?? json.SelectToken("$..ErrorCode");
                // The error code doubles as the failure message, and the case-insensitive match on
                // the rendering-cancelled code turns the failure into a cancellation.
                string errorCode = tokens != null ? tokens.Value<string>() : null;
                message = errorCode;

                if (!string.IsNullOrEmpty(errorCode))
                {
                    if (message.Equals("reporting_worker.rendering.cancelled", StringComparison.OrdinalIgnoreCase))
                    {
                        cancelled = true;
                    }

                    TryUpdateWorkerJobStatus(job, message != null ? message.ToString() : null, new Exception(message != null ? message.ToString() : null), cancelled, false);
                    return;
                }

                // reporting .net services
                tokens = json.SelectToken("$..message") ?? json.SelectToken("$..errorMessage") ?? json.SelectToken("$..ErrorMessage");
                // Some workers report only a plain message under one of three spellings, checked
                // in the order message, errorMessage, ErrorMessage.
                var messageValue = tokens != null ? tokens.Value<string>() : null;
                message = messageValue;

                if (!string.IsNullOrEmpty(message))
                {
                    TryUpdateWorkerJobStatus(job, null, new Exception(message != null ? message.ToString() : null), cancelled, false);
                    return;
                }

                // The remaining fallbacks record innerMessage, then stackTrace, as the failure
                // message with no error code.
                tokens = json.SelectToken("$..innerMessage");
                var innnerMessage = tokens != null ? tokens.Value<string>() : null;

                message = innnerMessage;

                if (!string.IsNullOrEmpty(message))
                {
                    TryUpdateWorkerJobStatus(job, null, new Exception(message != null ? message.ToString() : null), cancelled, false);
                    return;
                }

                tokens = json.SelectToken("$..stackTrace");
                string stackTraceValue = tokens != null ? tokens.Value<string>() : null;

                message = stackTraceValue;

                if (!string.IsNullOrEmpty(message))
                {
                    TryUpdateWorkerJobStatus(job, null, new Exception(message != null ? message.ToString() : null), cancelled, false);
                    return;
                }

                // No known property was found, so the whole body is recorded as the message;
                // content is non-empty here because empty bodies returned earlier.
                TryUpdateWorkerJobStatus(job, null, new Exception(!string.IsNullOrEmpty(content) ? content : "Result from worker is invalid"), cancelled, false);
            }
            catch (JsonException e)
            {
                _logger.LogInformation($"Convert exception failed: {e}");
            }
        }

        /// <summary>
        /// Reports the outcome as cancelled or failed, never both. When shouldRemoveJob is true,
        /// the job is also removed and cleaned up, which reports JobFinished and disposes the
        /// result response.
        /// </summary>
        private void TryUpdateWorkerJobStatus(WorkerJob job, string errorCode, Exception ex, bool cancelled, bool shouldRemoveJob = true)
        {
            if (cancelled)
            {
                _jobMonitor.JobCancelled(job.Id);
            }
            else
            {
                _jobMonitor.JobFailed(job.Id, ex, errorCode);
            }
            if (shouldRemoveJob)
            {
                RemoveJob(job);
            }
        }

        /// <summary>
        /// Builds the job URI with the culture parameter (for example "api/render" with "de-DE"
        /// gives "api/render?culture=de-DE"), resolves a relative URI against the worker's base
        /// URL, and posts the payload as UTF-8 with the job's content type. A null job URI fails
        /// TryCreate and surfaces as ArgumentException, which the caller maps to ArgumentError.
        /// </summary>
        private async Task<LRTResult> RunLRTJob(WorkerJobDescriptionImmutable jobDescription, WorkerInfo workerInfo, CancellationToken cancellationToken, Action<string> reportProgress, string authHeader)
        {
            var uriWithCulture = jobDescription.Uri is null
                ? null
                : jobDescription.Culture is null
                    ? jobDescription.Uri
                    : QueryHelpers.AddQueryString(jobDescription.Uri, "culture", jobDescription.Culture.ToString());
            if (!Uri.TryCreate(uriWithCulture, UriKind.RelativeOrAbsolute, out var uri))
            {
                throw new ArgumentException("Expected task with absolute or relative URL.");
            }
            var client = _httpClientFactory.CreateClient("worker");
            if (authHeader != null) {
                client.SetBearerToken(TrimBearerToken(authHeader));
            }
            var taskUri = uri.IsAbsoluteUri ? uri : new Uri(workerInfo.Url, uri);
            var request = new HttpRequestMessage(HttpMethod.Post, taskUri)
            {
                Content = new StringContent(jobDescription.Payload, Encoding.UTF8, jobDescription.ContentType)
            };

            // GetLRTResponse reports progress strings through reportProgress, which the caller
            // forwards to the monitor.
            var result = await LRTClientImpl.GetLRTResponse(client, request, reportProgress, cancellationToken);
            return result;
        }

        /// <summary>
        /// Second stage: passes the stored worker response to the caller's callback. The lookup
        /// happens outside the try, so an unknown or expired id throws without touching the
        /// monitor. A second read of the same job fails in SetResultProcessingInProgress, because
        /// the state is no longer ResultReady, and is reported as WorkerReadResultFailed.
        /// </summary>
        public async Task ReadResultFromWorker(WorkerJobResultRef jobRef, Func<HttpResponseMessage, CancellationToken, Task> processResultFromWorker, CancellationToken cancellationToken, string overrideAuthHeader = null)
        {
            if (!_jobs.TryGetValue(jobRef.ResultId, out var job))
            {
                throw new InvalidOperationException("Job not found");
            }
            _jobs.SetExpiration(job.Id, ResultStreamingExpirationPeriod);
            _jobMonitor.JobProgress(job.Id, "Reading result stream");
            try
            {
                job.SetResultProcessingInProgress();

                await processResultFromWorker(job.Result.Response, cancellationToken);

                // Marking the job Finished also releases any VerifyResult call waiting on
                // AwaitResultProcessingFinish.
                job.SetResultProcessingFinished();
                _jobMonitor.JobProgress(job.Id, "Finished reading result");
                _jobMonitor.JobCompleted(job.Id);

                // After a successful read the client has 60 seconds to request verification.
                _jobs.SetExpiration(job.Id, AwaitingClientRequestForVerificationExpirationPeriod);
            }
            catch (TaskCanceledException ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.TaskCanceled, ex, true);
                throw;
            }
            catch (HttpRequestException ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.HttpRequestError, ex, cancellationToken.IsCancellationRequested);
                throw;
            }
            catch (Exception ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.WorkerReadResultFailed, ex, cancellationToken.IsCancellationRequested);
                throw;
            }
            finally
            {
                // The task count is lowered whether reading succeeded or failed, because the
                // worker's part of the job is over at this point; JobCleanup later sees the cache
                // entry gone and does not lower it again.
                DecreaseWorkerTaskCount(job);
            }
        }

        /// <summary>
        /// Lowers the count only if this job still has a cache entry, so repeated calls for one job
        /// change the count once.
        /// </summary>
        private void DecreaseWorkerTaskCount(WorkerJob job)
        {
            WorkerInfo workerInfo;
            if (jobInWorkerCache.TryRemove(job.Id, out workerInfo))
            {
                _workerRegistry.UpdateWorkerTaskCount(workerInfo, -1);
            }
        }

        /// <summary>
        /// Third stage: waits until the result has been fully read, then asks the worker whether
        /// the result it produced is correct. An incorrect result is passed to the caller's
        /// callback and then recorded through TryParseResponse. The job is removed in the finally
        /// block whatever happens.
        /// </summary>
        public async Task VerifyResult(WorkerJobResultRef jobRef, Func<HttpResponseMessage, CancellationToken, Task> processValidationErrorFromWorker, CancellationToken cancellationToken, string overrideAuthHeader = null)
        {
            if (!_jobs.TryGetValue(jobRef.ResultId, out var job))
            {
                throw new InvalidOperationException("Job not found");
            }

            _jobs.SetExpiration(job.Id, VerificationExpirationPeriod);
            try
            {
                _jobMonitor.JobVerifying(job.Id);
                _jobMonitor.JobProgress(job.Id, "Result verification");

                var client = _httpClientFactory.CreateClient("worker");
                var authHeader = overrideAuthHeader ??
                    TryAccessHttpContext()?.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
                if (authHeader != null) {
                    client.SetBearerToken(TrimBearerToken(authHeader));
                }

                // If the job is disposed before reading finishes, Dispose cancels this task and
                // awaiting it throws TaskCanceledException, which is recorded as a cancellation.
                await job.AwaitResultProcessingFinish();
                var verificationResult = await LRTClientImpl.VerifyResult(client, job.Result, cancellationToken);
                if (!verificationResult.IsCorrect)
                {
                    await processValidationErrorFromWorker(verificationResult.ErrorResponse, cancellationToken);
                    await TryParseResponse(verificationResult.ErrorResponse, job, cancellationToken.IsCancellationRequested);
                }
                else {
                    _jobMonitor.JobVerified(job.Id);
                    _jobMonitor.JobProgress(job.Id, "Result verified");
                }
            }
            catch (LRTNotFoundException ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.LRTNotFound, ex, cancellationToken.IsCancellationRequested);
                throw;
            }
            catch (LRTProtocolException ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.LRTProtocol, ex, cancellationToken.IsCancellationRequested);
                throw;
            }
            catch (TaskCanceledException ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.TaskCanceled, ex, true);
                throw;
            }
            catch (InvalidOperationException ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.InvalidOperation, ex, cancellationToken.IsCancellationRequested);
                throw;
            }
            catch (HttpRequestException ex)
            {
                TryUpdateWorkerJobStatus(job, ErrorCodeConst.HttpRequestError, ex, cancellationToken.IsCancellationRequested);
                throw;
            }
            catch (Exception ex)
            {
                // The catch-all reports failure directly rather than through
                // TryUpdateWorkerJobStatus, because the finally block removes the job anyway.
                _jobMonitor.JobFailed(job.Id, ex, ErrorCodeConst.WorkerVerifyResultFailed);
                throw;
            }
            finally
            {
                RemoveJob(job);
            }
        }

        /// <summary>
        /// Relative route under which a client can fetch this job's result, built from the result
        /// id, for example "api/workerJob/abc".
        /// </summary>
        public Uri GetResultUri(WorkerJobResultRef resultRef)
        {
            return new Uri($"api/workerJob/{resultRef.ResultId}", UriKind.Relative);
        }

        public Uri GetVerificationUri(WorkerJobResultRef resultRef)
        {
            return new Uri($"api/workerJob/{resultRef.ResultId}/verify", UriKind.Relative);
        }

        /// <summary>
        /// The earlier form: the result is read and then verified by the worker.
        /// </summary>
        public Task RunOnWorker(WorkerJobDescription jobDescription, Func<HttpResponseMessage, CancellationToken, Task> processResultFromWorker, CancellationToken cancellationToken, string overrideAuthHeader = null)
            => RunOnWorker(jobDescription, processResultFromWorker, true, cancellationToken, overrideAuthHeader);

        /// <summary>
        /// Runs all stages in order in one call. With validation, a local callback captures the
        /// worker's error status and body, and their presence after VerifyResult turns into a
        /// WorkerResponseValidationException; both values are set together, so statusCode has a
        /// value whenever validationError is set. Without validation, the job is marked completed
        /// and removed right after reading.
        /// </summary>
        public async Task RunOnWorker(WorkerJobDescription jobDescription, Func<HttpResponseMessage, CancellationToken, Task> processResultFromWorker, bool doResultValidation, CancellationToken cancellationToken, string overrideAuthHeader = null)
        {
            var resultId = await StartAndAwaitResultOnWorker(jobDescription, cancellationToken, overrideAuthHeader);
            await ReadResultFromWorker(resultId, processResultFromWorker, cancellationToken, overrideAuthHeader);

            if (doResultValidation)
            {
                HttpStatusCode? statusCode = null;
                string validationError = null;
                async Task dummyWorkerAdapterAppService(HttpResponseMessage response, CancellationToken ct)
                {
                    statusCode = response.StatusCode;
                    validationError = await response.Content.ReadAsStringAsync();
                }
                await VerifyResult(resultId, dummyWorkerAdapterAppService, cancellationToken, overrideAuthHeader);
                if (validationError != null)
                {
                    if (_jobs.TryGetValue(resultId.ResultId, out var job))
                    {
                        TryUpdateWorkerJobStatus(job, ErrorCodeConst.WorkerResponseValidationError, new WorkerResponseValidationException(statusCode.Value, validationError), cancellationToken.IsCancellationRequested);
                    }
                    throw new WorkerResponseValidationException(statusCode.Value, validationError);
                }
            }
            else
            {
                if (!_jobs.TryGetValue(resultId.ResultId, out var job))
                {
                    throw new InvalidOperationException("Job not found");
                }
                _jobMonitor.JobProgress(job.Id, "Finished");
                _jobMonitor.JobCompleted(job.Id);
                RemoveJob(job);
            }
        }

        /// <summary>
        /// Completes a job that a caller drove stage by stage; returns false when the id is no
        /// longer in the dictionary, for example after expiry or an earlier removal.
        /// </summary>
        public bool FinishWorkerJob(WorkerJobResultRef resultRef, string message)
        {
            if (_jobs.TryGetValue(resultRef.ResultId, out var job))
            {
                _jobMonitor.JobProgress(job.Id, message);
                _jobMonitor.JobCompleted(job.Id);
                RemoveJob(job);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removing before cleanup takes the job out of the dictionary before it is disposed.
        /// </summary>
        private void RemoveJob(WorkerJob job)
        {
            _jobs.Remove(job.Id);
            JobCleanup(job);
        }

        /// <summary>
        /// Every state ordered before Finished in WorkerJobState (Running through Canceled) may
        /// still hold a task-count increment, so those states try to lower it.
        /// </summary>
        private void JobCleanup(WorkerJob job) {
            if (job.State < WorkerJobState.Finished) {
                DecreaseWorkerTaskCount(job); // will not decrease if it has been already done
            }
            _jobMonitor.JobFinished(job.Id);
            job.Dispose();
        }

        /// <summary>
        /// One job's mutable state. Transitions go Running, then ResultReady (SetResult), then
        /// StreamingResult, then Finished; the last two throw InvalidOperationException if reached
        /// out of order. State changes take a lock on the instance, and Dispose can run only once.
        /// </summary>
        private class WorkerJob : IDisposable
        {
            private int _disposed = 0;

            /// <summary>
            /// Completed when reading finishes and cancelled by Dispose; VerifyResult awaits it so
            /// verification never starts before the result has been read.
            /// </summary>
            private TaskCompletionSource<bool> _awaitResultProcessingFinish = new TaskCompletionSource<bool>();

            public string Id { get; }

            public WorkerInfo AssignedWorker { get; private set; }

            public WorkerJobDescriptionImmutable Description { get; }

            public WorkerJobState State { get; private set; }

            public LRTResult Result { get; private set; }

            public WorkerJob(WorkerJobDescriptionImmutable jobDescription)
            {
                lock (this)
                {
                    Id = Guid.NewGuid().ToString();
                    Description = jobDescription;
                    State = WorkerJobState.Running;
                }
            }

            public void SetWorker(WorkerInfo workerInfo)
            {
                AssignedWorker = workerInfo;
            }

            public void SetResult(LRTResult result)
            {
                lock (this)
                {
                    State = WorkerJobState.ResultReady;
                    Result = result;
                }
            }

            public void SetResultProcessingInProgress()
            {
                lock (this)
                {
                    if (State != WorkerJobState.ResultReady) { throw new InvalidOperationException(); }
                    State = WorkerJobState.StreamingResult;
                }
            }

            public void SetResultProcessingFinished()
            {
                lock (this)
                {
                    if (State != WorkerJobState.StreamingResult) { throw new InvalidOperationException(); }
                    State = WorkerJobState.Finished;
                    _awaitResultProcessingFinish.SetResult(true);
                }
            }

            public Task AwaitResultProcessingFinish()
            {
                return _awaitResultProcessingFinish.Task;
            }

            public void SetError()
            {
                lock (this)
                {
                    State = WorkerJobState.Failed;
                }
            }

            /// <summary>
            /// CompareExchange lets only the first caller through, so cancellation, expiry and the
            /// normal cleanup paths can all call Dispose without disposing the response twice.
            /// </summary>
            public void Dispose()
            {
                if (Interlocked.CompareExchange(ref _disposed, 1, 0) == 0)
                {
                    _awaitResultProcessingFinish.TrySetCanceled();
                    if (Result != null && Result.Response != null)
                    {
                        Result.Response.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// The declaration order is significant: JobCleanup compares states with "&lt;" against
        /// Finished.
        /// </summary>
        private enum WorkerJobState
        {
            Running,
            ResultReady,
            StreamingResult,
            Failed,
            Canceled,
            Finished,
            Verifying,
            Verified
        }

        /// <summary>
        /// Read-only view over the job DTO, built after the caller's culture has been resolved. The
        /// culture string is parsed into a CultureInfo once, at construction, and new CultureInfo
        /// throws for a name it does not recognise.
        /// </summary>
        private class WorkerJobDescriptionImmutable
        {
            private WorkerJobDescription _dto;
            private CultureInfo _cultureInfo;

            public WorkerJobDescription Dto { get => _dto; }

            public string Uri { get => _dto.Uri; }
            /// <summary>
            /// Splits on ';' on every access: "gpu;pdf" gives ["gpu","pdf"], and a null value gives
            /// an empty array.
            /// </summary>
            public string[] WorkerRequirements { get => _dto.WorkerRequirements?.Split(';') ?? Array.Empty<string>(); }
            public string ContentType { get => _dto.ContentType; }
            public string Payload { get => _dto.Payload; }
            public CultureInfo Culture { get => _cultureInfo; }

            public WorkerJobDescriptionImmutable(WorkerJobDescription dto)
            {
                _dto = dto;
                _cultureInfo = dto.Culture is null ? null : new CultureInfo(dto.Culture);
            }
        }
    }
}
