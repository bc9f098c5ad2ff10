using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Event;
using Grapecity.Enterprise.Scheduler.Common;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Common.Streaming;
using Grapecity.Enterprise.Scheduler.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.TaskListener;
using Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals;
using Microsoft.Extensions.DependencyInjection;
using FacadeTaskStatus = Grapecity.Enterprise.Scheduler.Facade.Models.Schedule.TaskStatus;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors
{
    /// <summary>
    /// Runs one worker task on the schedule side: it calls the task's <see cref="IWorkerTaskProcessor"/>
    /// (wrapped by the attached listeners), rents a worker from the dispatcher, hands the payload
    /// to the worker's runner, reads the result stream the runner offers, verifies the result and
    /// reports the outcome to its parent as a <see cref="CompleteTaskMessage"/>.
    /// </summary>
    internal class WorkerExecutorActor : ReceiveActor
    {
        /// <summary>
        /// Set in a runner's response state when the result has a stream to transport.
        /// </summary>
        internal const string HasStreamKey = "$$HasStream";

        private readonly ILoggingAdapter _logger;
        private readonly ActorSystem _system;
        private readonly TaskProcessorRegistry _registry;
        private readonly IActorRef _dispatch;
        private readonly TimeSpan _timeout;
        private readonly IServiceProvider _serviceProvider;
        private readonly ListenerManager _listenerManager;
        private readonly Dictionary<string, List<IWorkerTaskListener>> _listenerMap = new();
        private readonly TaskCompletionSource<Exception> _workerLost = new(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly TaskCompletionSource<IStreamingReceiver> _streamReady = new(TaskCreationOptions.RunContinuationsAsynchronously);
        private CancellationTokenSource _cancellation;
        private IWorkerTaskProcessor _processor;
        private IConsumeResult _consumeResult;
        private TaskRequestMessage _taskRequest;
        private volatile IActorRef _worker;
        private IStreamingReceiver _receiver;
        private TaskInfo _taskInfo;

        public WorkerExecutorActor(WorkerActorParameterWrapper wrapper)
            : this(wrapper.registry, wrapper.dispatch, wrapper.timeout)
        {
        }

        public WorkerExecutorActor(TaskProcessorRegistry registry, IActorRef dispatch, TimeSpan timeout)
        {
            _logger = Context.GetLogger();
            _system = Context.System;
            _registry = registry;
            _dispatch = dispatch;
            _timeout = timeout;
            _cancellation = new CancellationTokenSource();
            _serviceProvider = Akka.DependencyInjection.ServiceProvider.For(Context.System).Provider;
            _processor = registry.Constructor.Generate<IWorkerTaskProcessor>(_serviceProvider);
            _listenerManager = _serviceProvider.GetRequiredService<ListenerManager>();
            Receives();
        }

        public static Props Props(TaskProcessorRegistry registry, IActorRef dispatch, TimeSpan timeout)
            => Akka.Actor.Props.Create(() => new WorkerExecutorActor(registry, dispatch, timeout));

        protected override void PostStop()
        {
            _cancellation?.Cancel();
            _receiver?.Close();
            if (_processor != null)
            {
                var processor = _processor;
                Task.Run(() => processor.Dispose());
            }
            base.PostStop();
        }

        private void Receives()
        {
            Receive<RunTaskMessage>(p => _taskRequest == null, p =>
            {
                _taskRequest = p.Task;
                InjectListener(_taskRequest.ID);
                if (_timeout > TimeSpan.Zero && _timeout != Timeout.InfiniteTimeSpan)
                    _cancellation.CancelAfter(_timeout);
                ReportState(FacadeTaskStatus.WaitingForActivation);
                var self = Self;
                Process(_taskRequest, _cancellation.Token, self).PipeTo(self, null, r => r, e => FailureProcessor.HandleFailure(e, _taskRequest, CancellationToken.None));
            });

            Receive<TaskResponseMessage>(response =>
            {
                ReportEnd(response);
                Context.Parent.Tell(new CompleteTaskMessage { Result = response });
                Self.Tell(PoisonPill.Instance);
            });

            Receive<CancelTaskMessage>(p => _taskRequest != null && (p.TaskID == _taskRequest.ID || p.TaskID.Parent == _taskRequest.ID), cancel =>
            {
                _logger.Debug("[WorkerExecutorActor] receive the cancel request for task <{TaskId}>", cancel.TaskID);
                _cancellation?.Cancel();
                _worker?.Tell(new CancelTaskMessage { TaskID = _taskRequest.ID });
            });

            Receive<DispatchActor.WorkerDownMessage>(down =>
            {
                _workerLost.TrySetResult(new WorkerExecutorException($"The worker {down.Runner?.Path} running the task went down")
                {
                    TaskID = _taskRequest?.ID,
                    Timestamp = DateTime.Now
                });
            });

            // The runner offers the result stream; it is opened on the actor thread because the
            // receiver materializes the stream in this actor's context.
            Receive<PrepareForRequestStreamingMessage>(prepare =>
            {
                var receiver = _serviceProvider.GetRequiredService<IStreamingReceiver>();
                _receiver = receiver;
                receiver.InitReceiver(Context);
                receiver.ParseSourceRef(prepare.SourceRef, _cancellation.Token).ContinueWith(t =>
                {
                    if (t.IsCompletedSuccessfully)
                        _streamReady.TrySetResult(receiver);
                    else
                        _streamReady.TrySetException((Exception)t.Exception ?? new TaskCanceledException(t));
                }, TaskScheduler.Default);
            });
        }

        private async Task<TaskResponseMessage> Process(TaskRequestMessage request, CancellationToken token, IActorRef self)
        {
            TaskResponseMessage response = null;
            try
            {
                token.ThrowIfCancellationRequested();
                await TaskScheduler.Default.SwitchTo(true);
                var init = await Initialize(request, token).ConfigureAwait(false);
                if (init?.Done != null)
                {
                    response = init.Done;
                }
                else
                {
                    response = await AfterCreated(request, token).ConfigureAwait(false)
                               ?? await AfterScheduled(request, token).ConfigureAwait(false)
                               ?? await RunOnWorker(request, token, self).ConfigureAwait(false);
                }

                if (response.Succeeded && _processor.NeedValidation)
                {
                    ReportState(FacadeTaskStatus.Verifying);
                    var verification = await VerifyResult(response, token).ConfigureAwait(false);
                    if (verification?.Correct != true)
                    {
                        response = request.CreateFailResponse(verification?.Error ?? new TaskError
                        {
                            Message = $"The result of task {request.ID} did not pass the verification"
                        });
                    }
                }
            }
            catch (Exception e)
            {
                response = FailureProcessor.HandleFailure(e, request, token);
            }
            finally
            {
                try
                {
                    await HandleComplete(response ?? request.CreateCancelResponse()).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "handle completed function throw an exception for task <{taskID}>", request.ID);
                }
            }
            return response;
        }

        private async Task<TaskResponseMessage> RunOnWorker(TaskRequestMessage request, CancellationToken token, IActorRef self)
        {
            ReportState(FacadeTaskStatus.WaitingToRun);
            var dispatched = await _dispatch.Ask<DispatchActor.DispatchResultMessage>(new DispatchActor.DispatchTaskMessage
            {
                TaskID = request.ID,
                RequestActor = self
            }, token).ConfigureAwait(false);
            if (dispatched.Runner == null || dispatched.Runner.IsNobody())
            {
                return request.CreateFailResponse(new TaskError { Message = $"There is no worker available for {request.Type} task" });
            }

            var worker = dispatched.Runner;
            var ack = await worker.Ask<AckTaskDispatchMessage>(new ConfirmTaskDispatchMessage
            {
                TaskID = request.ID,
                Type = request.Type,
                Caller = self
            }, ScheduleConstants.DefaultTimeout, token).ConfigureAwait(false);
            if (!ack.Succeeded)
            {
                return request.CreateFailResponse(ack.Error ?? new TaskError { Message = $"The worker refused the {request.Type} task" });
            }
            _worker = worker;
            ReportState(FacadeTaskStatus.Started, dispatched.WorkerID, worker.Path.Root.Address.ToString());

            var simple = new TaskSimpleRequestMessage
            {
                ID = request.ID,
                Type = request.Type,
                Payload = GetPayload(request),
                DocumentId = request.DocumentId,
                Token = request.Token,
                Claims = request.Claims,
                Features = request.Features.AsReadOnly()
            };
            var run = worker.Ask<TaskResponseMessage>(simple, token);
            var first = await Task.WhenAny(run, _workerLost.Task).ConfigureAwait(false);
            if (first != run)
                throw await _workerLost.Task.ConfigureAwait(false);
            var response = await run.ConfigureAwait(false);

            if (response.Succeeded && response.State != null && response.State.Remove(HasStreamKey))
            {
                ReportState(FacadeTaskStatus.ReadingResult);
                await ReadResult(request, response, worker, token, self).ConfigureAwait(false);
            }
            return response;
        }

        /// <summary>
        /// Asks the worker to push the result stream to this actor, hands it to the processor and
        /// the result consumer, then tells the worker the transport has ended.
        /// </summary>
        private async Task ReadResult(TaskRequestMessage request, TaskResponseMessage response, IActorRef worker, CancellationToken token, IActorRef self)
        {
            worker.Tell(new BeginToTransportStreamMessage { TaskID = request.ID, DownStreamActor = self }, self);
            try
            {
                using var registration = token.Register(() => _streamReady.TrySetCanceled());
                var receiver = await _streamReady.Task.ConfigureAwait(false);
                var context = request.ID.GetContext();
                await receiver.ConsumeStreamAsync(async stream =>
                {
                    using var directive = await ReadResultFromStream(response, stream, token).ConfigureAwait(false);
                    if (_consumeResult != null && directive != null && _consumeResult.Support(context, response))
                    {
                        _logger.Debug("Listener {name} will be triggered and stream will be redirected to outside for task <{taskID}>", _consumeResult.Name, response.TaskID);
                        await _consumeResult.ReadResult(context, response, directive.GetStream(), token).ConfigureAwait(false);
                    }
                }).ConfigureAwait(false);
                await receiver.ReceiveCompleted().ConfigureAwait(false);
            }
            finally
            {
                worker.Tell(new EndToTransportStreamMessage { TaskID = request.ID, DownStreamActor = self }, self);
            }
        }

        #region processor steps wrapped by listeners

        private Task<InitializeResult> Initialize(TaskRequestMessage task, CancellationToken token)
        {
            IWorkerTaskListener.Listener_InitializeDelegate func = (c, t, k, p) => _processor.Initialize(t, k, p);
            foreach (var l in GetListeners(nameof(IWorkerTaskListener.Initialize)).Reverse())
            {
                var next = func;
                func = (c, t, k, p) => l.Initialize(c, t, k, p, next);
            }
            return func(GetExecutionContext(), task, token, Progress);
        }

        private Task<TaskResponseMessage> AfterCreated(TaskRequestMessage task, CancellationToken token)
        {
            IWorkerTaskListener.Listener_AfterCreatedDelegate func = (c, t, k, p) => _processor.AfterCreated(t, k, p);
            foreach (var l in GetListeners(nameof(IWorkerTaskListener.AfterCreated)).Reverse())
            {
                var next = func;
                func = (c, t, k, p) => l.AfterCreated(c, t, k, p, next);
            }
            return func(GetExecutionContext(), task, token, Progress);
        }

        private Task<TaskResponseMessage> AfterScheduled(TaskRequestMessage task, CancellationToken token)
        {
            IWorkerTaskListener.Listener_AfterScheduledDelegate func = (c, t, k, p) => _processor.AfterScheduled(t, k, p);
            foreach (var l in GetListeners(nameof(IWorkerTaskListener.AfterScheduled)).Reverse())
            {
                var next = func;
                func = (c, t, k, p) => l.AfterScheduled(c, t, k, p, next);
            }
            return func(GetExecutionContext(), task, token, Progress);
        }

        private Dictionary<string, object> GetPayload(TaskRequestMessage task)
        {
            IWorkerTaskListener.Listener_GetPayloadDelegate func = (c, t, p) => _processor.GetPayload(t, p);
            foreach (var l in GetListeners(nameof(IWorkerTaskListener.GetPayload)).Reverse())
            {
                var next = func;
                func = (c, t, p) => l.GetPayload(c, t, p, next);
            }
            return func(GetExecutionContext(), task, Progress);
        }

        private Task<IReadResultDirective> ReadResultFromStream(TaskResponseMessage result, Stream stream, CancellationToken token)
        {
            IWorkerTaskListener.Listener_ReadResultFromStreamDelegate func = (c, r, s, k, p) => _processor.ReadResultFromStream(r, s, k, p);
            foreach (var l in GetListeners(nameof(IWorkerTaskListener.ReadResultFromStream)).Reverse())
            {
                var next = func;
                func = (c, r, s, k, p) => l.ReadResultFromStream(c, r, s, k, p, next);
            }
            return func(GetExecutionContext(), result, stream, token, Progress);
        }

        private Task<VerificationResult> VerifyResult(TaskResponseMessage result, CancellationToken token)
        {
            IWorkerTaskListener.Listener_VerifyResultDelegate func = (c, r, k, p) => _processor.VerifyResult(r, k, p);
            foreach (var l in GetListeners(nameof(IWorkerTaskListener.VerifyResult)).Reverse())
            {
                var next = func;
                func = (c, r, k, p) => l.VerifyResult(c, r, k, p, next);
            }
            return func(GetExecutionContext(), result, token, Progress);
        }

        private Task HandleComplete(TaskResponseMessage result)
        {
            if (result.Succeeded)
            {
                IWorkerTaskListener.Listener_HandleSucceedDelegate func = (c, r, p) => _processor.HandleSucceed(r, p);
                foreach (var l in GetListeners(nameof(IWorkerTaskListener.HandleSucceed)).Reverse())
                {
                    var next = func;
                    func = (c, r, p) => l.HandleSucceed(c, r, p, next);
                }
                return func(GetExecutionContext(), result, Progress);
            }
            if (result.Cancelled)
            {
                IWorkerTaskListener.Listener_HandleCancelledDelegate func = (c, r, p) => _processor.HandleCancelled(r, p);
                foreach (var l in GetListeners(nameof(IWorkerTaskListener.HandleCancelled)).Reverse())
                {
                    var next = func;
                    func = (c, r, p) => l.HandleCancelled(c, r, p, next);
                }
                return func(GetExecutionContext(), result, Progress);
            }
            IWorkerTaskListener.Listener_HandleFaultedDelegate faulted = (c, r, p) => _processor.HandleFaulted(r, p);
            foreach (var l in GetListeners(nameof(IWorkerTaskListener.HandleFaulted)).Reverse())
            {
                var next = faulted;
                faulted = (c, r, p) => l.HandleFaulted(c, r, p, next);
            }
            return faulted(GetExecutionContext(), result, Progress);
        }

        #endregion

        private void InjectListener(TaskID taskID)
        {
            foreach (var (listener, steps) in _listenerManager.GetAvailables(taskID).ToArray())
            {
                if (listener is IConsumeResult consume && _consumeResult == null)
                    _consumeResult = consume;
                if (listener is IWorkerTaskListener workerListener)
                {
                    foreach (var step in steps)
                    {
                        if (!_listenerMap.TryGetValue(step, out var list))
                        {
                            list = new List<IWorkerTaskListener>();
                            _listenerMap.Add(step, list);
                        }
                        list.Add(workerListener);
                    }
                }
            }
        }

        private IEnumerable<IWorkerTaskListener> GetListeners(string step)
            => _listenerMap.TryGetValue(step, out var list) ? list : Enumerable.Empty<IWorkerTaskListener>();

        private IExecutionContext GetExecutionContext() => _taskRequest.ID.GetContext();

        private void Progress(string progress)
        {
            if (_taskInfo != null)
            {
                _taskInfo.Progress = progress;
                SendTaskInfo();
            }
        }

        #region metrics

        private void ReportState(FacadeTaskStatus status, string workerId = null, string workerUrl = null)
        {
            _taskInfo ??= new TaskInfo
            {
                TaskID = _taskRequest.ID,
                Initiator = _taskRequest.Initiator,
                DocumentId = _taskRequest.DocumentId,
                DocumentName = _taskRequest.DocumentName,
                DocumentType = _taskRequest.DocumentType,
                StartTime = DateTime.UtcNow
            };
            _taskInfo.Status = status;
            if (workerId != null)
                _taskInfo.WorkerID = workerId;
            if (workerUrl != null)
                _taskInfo.WorkerUrl = workerUrl;
            SendTaskInfo();
        }

        private void ReportEnd(TaskResponseMessage response)
        {
            ReportState(response.Succeeded ? FacadeTaskStatus.Finished : response.Cancelled ? FacadeTaskStatus.Canceled : FacadeTaskStatus.Failed);
            _taskInfo.EndTime = DateTime.UtcNow;
            _taskInfo.ErrorMessage = response.Errors?.FirstOrDefault()?.Message;
            SendTaskInfo();
        }

        private void SendTaskInfo()
        {
            var info = _taskInfo;
            _system.ActorSelection("/user/schedule/metrics").Tell(new MetricsActor.UpdateTaskMessage
            {
                TaskInfo = new TaskInfo
                {
                    TaskID = info.TaskID,
                    WorkerID = info.WorkerID,
                    WorkerUrl = info.WorkerUrl,
                    Initiator = info.Initiator,
                    DocumentId = info.DocumentId,
                    DocumentName = info.DocumentName,
                    DocumentType = info.DocumentType,
                    StartTime = info.StartTime,
                    EndTime = info.EndTime,
                    Progress = info.Progress,
                    ErrorMessage = info.ErrorMessage,
                    Status = info.Status
                }
            });
        }

        #endregion
    }
}
