/*
 * Runs one task request through a processor generated from a registry, wrapping each processing
 * step in the listeners registered for that task. A RunTaskMessage stores the request and builds a
 * map from step name to listeners. It then runs Process on the thread pool and pipes the resulting
 * TaskResponseMessage back to the actor. Process calls ProcessAsync, then on success fetches the
 * result and hands its stream to the first consuming listener, and finishes with HandleComplete in
 * a finally block. When the response arrives, the actor disposes its cancellation source and
 * processor, tells its parent CompleteTaskMessage and sends itself a PoisonPill, while a matching
 * CancelTaskMessage cancels the shared token before then.
 */
using Akka.Actor;
using Akka.Cluster;
using Akka.Event;
using Akka.DependencyInjection;
using Grapecity.Enterprise.Scheduler.Common;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.TaskListener;
using Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors
{
    internal class LocalExecutorActor : ReceiveActor
    {
        private readonly Akka.Event.ILoggingAdapter _logger;
        private readonly ListenerManager _listenerManager;
        private readonly ActorPath _selfPath;
        /// <summary>
        /// Token source shared by every step of the run; it is disposed and set to null once the
        /// response is handled, which is why later uses go through ?.
        /// </summary>
        private CancellationTokenSource _cancellation;

        private ILocalTaskProcessor _processor;

        private TaskRequestMessage _taskRequest;

        /// <summary>
        /// Static, so it counts instances across all actors of this type; Interlocked keeps the
        /// count correct when actors start and stop on different threads.
        /// </summary>
        private static int activeCount;
        /// <summary>
        /// Only the first IConsumeResult listener found in InjectListener is kept, so at most one
        /// listener receives the result stream.
        /// </summary>
        private IConsumeResult? _consumeResult;
        /// <summary>
        /// Keyed by the step names "ProcessAsync", "GetResult" and "HandleComplete"; list order
        /// decides nesting, the first listener becoming the outermost wrapper.
        /// </summary>
        private Dictionary<string, List<ILocalTaskListener>> _listenerMap = new Dictionary<string, List<ILocalTaskListener>>();

        public LocalExecutorActor(LocalActorParameterWrapper wrapper)
            : this(wrapper.registry)
        {
        }

        public LocalExecutorActor(TaskProcessorRegistry registry)
        {
            _cancellation = new CancellationTokenSource();
            _logger = Akka.Event.Logging.GetLogger(Context);
            _selfPath = Self.Path;
            // The processor and listener manager come from the actor system's DI container, not
            // from constructor arguments.
            var sp = Akka.DependencyInjection.ServiceProvider.For(Context.System).Provider;
            _processor = registry.Constructor.Generate<ILocalTaskProcessor>(sp);
            _listenerManager = sp.GetRequiredService<ListenerManager>();
            Receives();
        }

        protected override void PreStart()
        {
            _logger.Debug("{self} has been started, the number of currently active actors is {count}", _selfPath, Interlocked.Increment(ref activeCount));
            base.PreStart();
        }

        protected override void PostStop()
        {
            // After a response the handler has already disposed the processor and nulled it, so
            // this branch runs only when the actor stops before a response arrived; disposal is
            // pushed to the thread pool so PostStop does not wait on it.
            if (_processor != null)
            {
                Task.Run(() => _processor?.Dispose());
            }
            _logger.Debug("{self} has stopped, the number of currently active actors is {count}", _selfPath, Interlocked.Decrement(ref activeCount));
            base.PostStop();
        }

        private TaskResponseMessage HandleFailure(Exception ex)
        {
            return FailureProcessor.HandleFailure(ex, _taskRequest, _cancellation.Token);
        }

        private async Task RedirectStreamToOutside(TaskRequestMessage request, TaskResponseMessage response, CancellationToken token)
        {
            // The result directive is fetched and disposed even when no consuming listener exists
            // or supports the response.
            using var result = await GetResult(request, response, token).ConfigureAwait(false);
            var context = GetExecutionContext();
            if (_consumeResult != null)
            {
                if (_consumeResult.Support(context, response))
                {
                    _logger.Debug("Listener {name} will be triggered and stream will be redirected to outside for task <{taskID}>", _consumeResult.Name, response.TaskID);
                    var stream = result.GetStream();
                    await _consumeResult.ReadResult(context, response, stream, token).ConfigureAwait(false);
                }
            }
        }

        private async Task<TaskResponseMessage> Process(TaskRequestMessage request, CancellationToken token)
        {
            TaskResponseMessage response = null;
            try
            {
                token.ThrowIfCancellationRequested();
                // Moves the rest of the work onto the default scheduler so the processor and
                // listeners do not run on the actor's message-processing thread.
                await TaskScheduler.Default.SwitchTo(true);
                response = await ProcessAsync(request, token).ConfigureAwait(false);
                if (response.Succeeded)
                {
                    await RedirectStreamToOutside(request, response, token).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                // Any exception, including the cancellation thrown at the top, becomes a failure
                // response, so HandleComplete and the pipe back to Self still get a
                // TaskResponseMessage.
                response = HandleFailure(e);
            }
            finally
            {
                try
                {
                    // Errors from HandleComplete are only logged; the response from processing is
                    // still returned.
                    await HandleComplete(response);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "handle completed function throw an exception for task <{taskID}>", request.ID);
                }
            }

            return response;
        }

        private void Receives()
        {
            // The predicate accepts only the first RunTaskMessage; once _taskRequest is set,
            // further ones match no handler here.
            Receive<RunTaskMessage>(p => _taskRequest == null,
                p =>
                {
                    _taskRequest = p.Task;
                    InjectListener(_taskRequest.ID);
                    // Success sends the TaskResponseMessage unchanged to Self; the failure mapping
                    // passes the exception object itself.
                    Process(_taskRequest, _cancellation.Token).PipeTo(Self, null, c => c);
                });
            Receive<TaskResponseMessage>(response =>
            {
                // From here on _cancellation is null, so a late CancelTaskMessage becomes a no-op
                // through the ?. below.
                _cancellation.Dispose();
                _cancellation = null;
                try
                {
                    _processor?.Dispose();
                    _processor = null;
                }
                catch (Exception e)
                {
                    _logger.Error(e, "processor dispose failed");

                }

                Context.Parent.Tell(new CompleteTaskMessage
                {
                    Result = response
                });
                // The PoisonPill is queued after this message, so the actor stops only after the
                // parent has been told.
                Self.Tell(PoisonPill.Instance);
            });

            // Cancels only when the message names the task this actor is running.
            Receive<CancelTaskMessage>(p => _taskRequest?.ID == p.TaskID, ct =>
            {
                _logger.Debug("[LocalExecutorActor] receive the cancel request for task <{TaskId}>, try to cancel the operation on [ILocalTaskProcessor].", _taskRequest.ID);
                _cancellation?.Cancel();
            });
        }

        public static Props Props(TaskProcessorRegistry registry)
        {
            return Akka.Actor.Props.Create<LocalExecutorActor>(() => new LocalExecutorActor(registry));
        }

        /// <summary>
        /// A listener may implement both interfaces; it is registered once for each step it lists,
        /// so a step repeated in its steps adds it twice to that step's list.
        /// </summary>
        private void InjectListener(TaskID taskID)
        {
            var listenerInfos = _listenerManager.GetAvailables(taskID).ToArray();
            if (listenerInfos.Any())
            {
                foreach (var info in listenerInfos)
                {
                    var l = info.listener;
                    var steps = info.steps;
                    if (l is IConsumeResult rl && _consumeResult == null)
                    {
                        _consumeResult = rl;
                    }
                    if (l is ILocalTaskListener ll)
                    {
                        foreach (var step in steps)
                        {
                            if (!_listenerMap.TryGetValue(step, out var list))
                            {
                                list = new List<ILocalTaskListener>();
                                _listenerMap.Add(step, list);
                            }
                            list.Add(ll);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a chain of delegates: the innermost calls the processor, and each listener wraps
        /// the previous link, so for listeners [A, B] the call is A(ctx, task, token, B-link) and B
        /// calls the processor link.
        /// </summary>
        private Task<TaskResponseMessage> ProcessAsync(TaskRequestMessage task, CancellationToken token)
        {
            var listeners = GetListeners("ProcessAsync");
            if (listeners.Any())
            {
                ILocalTaskListener.Listener_ProcessAsyncDelegate func = (context, result, progress) =>
                 {
                     // Uses the captured task and token, not the arguments passed down by
                     // listeners, so values a listener substitutes here do not reach the
                     // processor.
                     return _processor.ProcessAsync(task, token);
                 };
                foreach (var l in listeners.Reverse())
                {
                    // Copies the current link before reassigning func, so each wrapper calls the
                    // chain built so far rather than the final one, which would recurse.
                    var tempFunc = func;
                    func = (context, m, n) => l.ProcessAsync(context, m, n, tempFunc);
                }

                var context = GetExecutionContext();
                return func(context, task, token);
            }
            else
            {
                return _processor.ProcessAsync(task, token);
            }
        }

        private Task<IReadResultDirective> GetResult(TaskRequestMessage task, TaskResponseMessage response, CancellationToken token)
        {
            var listeners = GetListeners("GetResult");
            if (listeners.Any())
            {
                ILocalTaskListener.Listener_GetResultDelegate func = (context, m, n, progress) =>
                {
                    // Passes on the request and response given by the listeners, but always the
                    // actor's token rather than the one passed down.
                    return _processor.GetResult(m, n, token);
                };
                foreach (var l in listeners.Reverse())
                {
                    var tempFunc = func;
                    func = (context, p, r, s) => l.GetResult(context, p, r, s, tempFunc);
                }

                var context = GetExecutionContext();
                return func(context, task, response, token);
            }
            else
            {
                return _processor.GetResult(task, response, token);
            }
        }

        private Task HandleComplete(TaskResponseMessage result)
        {
            var listeners = GetListeners("HandleComplete");
            if (listeners.Any())
            {
                ILocalTaskListener.Listener_HandleCompleteDelegate func = (context, m) =>
                {
                    // Unlike the other steps, the innermost link forwards the response handed down
                    // by the listeners.
                    return _processor.HandleComplete(m);
                };
                foreach (var l in listeners.Reverse())
                {
                    var tempFunc = func;
                    func = (context, n) => l.HandleComplete(context, n, tempFunc);
                }

                var context = GetExecutionContext();
                return func(context, result);
            }
            else
            {
                return _processor.HandleComplete(result);
            }
        }

        /// <summary>
        /// Step names are plain strings matched against the listener steps; listener names are
        /// logged only when the step has listeners.
        /// </summary>
        private IEnumerable<ILocalTaskListener> GetListeners(string step)
        {
            if (_listenerMap.TryGetValue(step, out var list))
            {
                LogListeners(step, list.Select(p => p.Name));
                return list;
            }
            else
            {
                return Enumerable.Empty<ILocalTaskListener>();
            }
        }
        private IExecutionContext GetExecutionContext()
        {
            // Depends on _taskRequest having been set by a RunTaskMessage; the context is derived
            // from the task ID alone.
            return _taskRequest.ID.GetContext();
        }

        private void LogListeners(string step, IEnumerable<string> listenerNames)
        {
            _logger.Debug("Listener(s) {names} will be triggered in step {step} for task <{taskID}>", string.Join(", ", listenerNames), step, _taskRequest.ID);
        }
    }
}
