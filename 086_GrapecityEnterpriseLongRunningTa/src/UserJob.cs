/*
 * Runs one background job. The constructor starts the body with a cancellation token, records the
 * progress messages it reports, and maps its outcome onto Status. Status goes from Running to
 * ResultReady, JobFailed or Cancelled. WriteResultToResponse then moves a ready job through
 * TransmittingResult to ResultTransmitted, ResultTransmissionFailed or Cancelled. The stored job
 * task and the sending task keep the exceptions that WriteErrorToResponse writes out later.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.LongRunningTask {
    internal class UserJob {
        public string Id { get; }
        private Task<object> _task;
        private Task _responseTask;
        private readonly CancellationTokenSource _cts;

        private readonly Func<object, HttpResponse, Task> _respondResult;
        private readonly Func<Exception, HttpResponse, Task> _respondError;

        private static int _taskGenSeq = 3000;

        private string _lastProgressMessage;
        public string LastProgressMessage { get { return _lastProgressMessage; } }

        public LRTSettings Settings { get; }

        public DateTime StartTime { get; }
        public LRTJobStatus Status { get; private set; }

        public static UserJob CreateUserJob<T>(LRTSettings settings, Func<string, CancellationToken, Action<string, bool>, Task<T>> start, Func<T, HttpResponse, Task> makeResult, Func<Exception, HttpResponse, Task> respondError) {
            // Boxes the body's result to object and casts it back before the result writer runs.
            // The async lambdas also turn synchronous throws into faulted tasks.
            return new UserJob(settings, async (jobId, cancellationToken, progress)=>await start(jobId, cancellationToken, progress), async (result, response) => await makeResult((T)result, response), respondError);
        }

        private CancellationTokenSource _cancelResponseWait = new CancellationTokenSource();

        public CancellationToken CancelWaitResponse { get { return _cancelResponseWait.Token; } }

        private UserJob(LRTSettings settings, Func<string, CancellationToken, Action<string, bool>, Task<object>> start, Func<object, HttpResponse, Task> makeResult, Func<Exception, HttpResponse, Task> respondError) {
            Id = newJobId();
            Settings = settings;
            _respondResult = makeResult;
            _respondError = respondError;
            // With MaxExecutionTime set, for example to 180 seconds, the token cancels itself
            // after that time.
            _cts = settings.MaxExecutionTime != null ? new CancellationTokenSource(settings.MaxExecutionTime.Value) : new CancellationTokenSource();

            StartTime = DateTime.Now;

            Status = LRTJobStatus.Running;

            _task = start(Id, _cts.Token, (message, runImmediately) =>
            {
                Interlocked.Exchange(ref _lastProgressMessage, message);
                if(runImmediately) {
                    // Installs a fresh wait token and cancels the old one. This wakes any status
                    // request waiting on the old token, so it answers at once with the new
                    // message.
                    Interlocked.Exchange(ref _cancelResponseWait, new CancellationTokenSource()).Cancel();
                }
            }).ContinueWith(task => {
                // Status is set before the continuation returns or rethrows, so it is already
                // final when waiters on _task resume.
                if(task.IsCanceled) {
                    Status = LRTJobStatus.Cancelled;
                    throw new TaskCanceledException(task);
                } else if(task.IsFaulted) {
                    Status = LRTJobStatus.JobFailed;
                    throw task.Exception.InnerException;
                } else {
                    Status = LRTJobStatus.ResultReady;
                    return task.Result;
                }
            });
        }

        public Task AwaitCurrentJobProcess { get {
                var task = _responseTask ?? _task;
                return task;
            } }

        public async Task WriteResultToResponse(HttpResponse response) {
            if(Status != LRTJobStatus.ResultReady) {
                throw new InvalidOperationException("Invalid job state: " + Status);
            }

            try {
                Status = LRTJobStatus.TransmittingResult;
                // Once Status is ResultReady, _task has already completed, so Result does not
                // block.
                _responseTask = _respondResult(_task.Result, response);
                await _responseTask;
                Status = LRTJobStatus.ResultTransmitted;
            } catch(Exception ex) {
                // A cancellation while sending marks the job Cancelled and is rethrown. Any other
                // failure stays in _responseTask for WriteErrorToResponse.
                if(ex is OperationCanceledException) { //-> cancelled by client = server
                    Status = LRTJobStatus.Cancelled;
                    throw new OperationCanceledException(ex.Message);
                }
                Status = LRTJobStatus.ResultTransmissionFailed;
            }
        }

        public async Task WriteErrorToResponse(HttpResponse response) {
            Exception ex;
            switch(Status) {
                case LRTJobStatus.JobFailed:
                    ex = _task.Exception.InnerException;
                    break;
                case LRTJobStatus.ResultTransmissionFailed:
                    ex = _responseTask.Exception.InnerException;
                    break;
                default:
                    throw new InvalidOperationException("Trying to write error but no error happend");
            }

            if(_respondError != null) {
                await _respondError(ex, response);
            } else {
                // Without a custom error writer, the reply is a plain 400 carrying the exception
                // message.
                response.StatusCode = 400;
                await response.WriteAsync(ex.Message);
            }
        }
        public void CancelIfRunning() {
            // This only signals the body's token. Status becomes Cancelled only if the body then
            // ends cancelled.
            _cts.Cancel();
        }

        private string newJobId() {
            return Guid.NewGuid().ToString();
        }
    }
}
