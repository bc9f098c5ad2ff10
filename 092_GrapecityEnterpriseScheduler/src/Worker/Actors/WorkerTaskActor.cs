/*
 * Runs scheduler tasks on a worker node as child runner actors and relays their results to the
 * requesting actor. A dispatcher first sends ConfirmTaskDispatchMessage, which picks a runner
 * registry by task type, creates the runner and watches the caller; the later
 * TaskSimpleRequestMessage records who wants the result and starts the run. A task then either
 * completes straight from _activeTasks or moves into _transportTasks for a stream handoff that
 * ends with EndToTransportStreamMessage. Cancellation, runner failure and termination of a watched
 * caller tear tasks down, and some cluster membership events shut down the whole actor system.
 */
using Akka.Actor;
using Akka.Cluster;
using Akka.Event;
using Akka.Util.Internal;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Common.Tools;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker;
using Grapecity.Enterprise.Scheduler.Worker.Messages.Internals;

namespace Grapecity.Enterprise.Scheduler.Worker.Actors
{
    /// <summary>
    /// task actor on the worker node, responsible for running various 
    /// tasks in the system and responding to the results of task execution; 
    /// a task will be handed over to a runner(<see cref="WorkerRunnerActor"/>) for processing
    /// based on its type.
    /// </summary>
    internal class WorkerTaskActor : ReceiveActor
    {
        private Akka.Cluster.Cluster _cluster;
        private readonly ILoggingAdapter _logger;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Registry per task type, compared with TaskTypeEqualityComparer rather than default
        /// equality.
        /// </summary>
        private readonly Dictionary<TaskType, TaskRunnerRegistry> _dispatchMap;
        /// <summary>
        /// Tasks that have a runner but have not yet completed or entered the transport phase.
        /// </summary>
        private readonly Dictionary<TaskID, ActorPair> _activeTasks;
        /// <summary>
        /// Callers whose confirmed task has not yet received its TaskSimpleRequestMessage, keyed by
        /// caller so a Terminated message can be mapped back to its task.
        /// </summary>
        private readonly Dictionary<IActorRef, TaskID> _prepareTasks;
        /// <summary>
        /// Tasks whose result was already returned and whose stream handoff is still in progress.
        /// </summary>
        private readonly Dictionary<TaskID, ActorPair> _transportTasks;
        /// <summary>
        /// Callers currently watched, so each one is unwatched at most once across the cancel,
        /// complete, transport and Terminated paths.
        /// </summary>
        private readonly HashSet<IActorRef> _watchees;

        public WorkerTaskActor(TaskRunnerRegistry[] registries, IServiceProvider serviceProvider)
        {
            _cluster = Akka.Cluster.Cluster.Get(Context.System);
            _logger = Context.GetLogger();
            _activeTasks = new Dictionary<TaskID, ActorPair>();
            _prepareTasks = new Dictionary<IActorRef, TaskID>();
            _transportTasks = new Dictionary<TaskID, ActorPair>();
            _serviceProvider = serviceProvider;
            _dispatchMap = new Dictionary<TaskType, TaskRunnerRegistry>(new TaskTypeEqualityComparer());
            _watchees = new HashSet<IActorRef>();
            foreach (var typedRunnerRegistry in registries)
            {
                // Dictionary.Add throws on a duplicate type, so two registries the comparer
                // considers equal make construction fail.
                _dispatchMap.Add(typedRunnerRegistry.Type, typedRunnerRegistry);
            }
            Receives();
        }


        /// <summary>
        /// Any exception in a child runner stops that child and is redirected to this actor as a
        /// Failure message, where the owning task is found and reported as failed.
        /// </summary>
        protected override SupervisorStrategy SupervisorStrategy()
        {
            return new OneForOneStrategy(ex =>
            {
                // Forward keeps the current sender, and the Failure handler finds the task by
                // comparing that sender with each stored runner.
                Self.Forward(new Failure { Exception = ex, Timestamp = DateTime.Now });
                return Directive.Stop;
            });
        }

        protected override void PreStart()
        {
            // InitialStateAsEvents replays the members already in the cluster as events, so the
            // membership handler also sees the state at startup.
            _cluster.Subscribe(Self, ClusterEvent.InitialStateAsEvents, typeof(ClusterEvent.IMemberEvent));
        }

        protected override void PostStop()
        {
            _cluster.Unsubscribe(Self);
        }

        private void Receives()
        {
            // First phase of a task: create the runner and report it back, without running
            // anything yet.
            Receive<ConfirmTaskDispatchMessage>(confirm =>
            {
                if (!_dispatchMap.TryGetValue(confirm.Type, out var registry))
                {
                    // No registry for this task type, so the dispatch is refused and no state is
                    // recorded.
                    Sender.Tell(new AckTaskDispatchMessage
                    {
                        TaskID = confirm.TaskID,
                        Succeeded = false,
                        Error = new TaskError
                        {
                            Message = $"The corresponding {confirm.Type.UniqueType} runner cannot be found on {Self.Path}"
                        }
                    });
                }
                else
                {
                    // The child name joins the registry identity and the task ID with a hyphen, so
                    // it is unique per task among this actor's children.
                    var runner = Context.ActorOf(WorkerRunnerActor.Props(registry, _serviceProvider), $"{registry.Identity}-{confirm.TaskID}");
                    // Add throws if the same TaskID is confirmed twice while still active, and the
                    // _prepareTasks Add below throws if the same caller already has a pending
                    // confirmation.
                    _activeTasks.Add(confirm.TaskID, new ActorPair
                    {
                        Runner = runner,
                        Watchee = confirm.Caller
                    });
                    // Watching the caller lets a Terminated message cancel the runner if the
                    // caller dies before or during the task.
                    Context.Watch(confirm.Caller);
                    _watchees.Add(confirm.Caller);
                    _prepareTasks.Add(confirm.Caller, confirm.TaskID);
                    Sender.Tell(new AckTaskDispatchMessage
                    {
                        TaskID = confirm.TaskID,
                        Succeeded = true,
                        Runner = runner
                    });
                }
            });

            // Second phase: the actual run request, accepted only for a task that was confirmed
            // and is still active.
            Receive<TaskSimpleRequestMessage>(task =>
            {
                if (task.ID != null && _activeTasks.TryGetValue(task.ID, out var pair))
                {
                    // Linear scan by value; when no entry matches, the default pair has a null Key
                    // and nothing is removed.
                    var kvp = _prepareTasks.FirstOrDefault(p => p.Value == task.ID);
                    if (kvp.Key != null)
                    {
                        _prepareTasks.Remove(kvp.Key);
                    }
                    // The requester becomes the recipient of the eventual result or failure
                    // response.
                    pair.Sender = Sender;
                    pair.Runner.Tell(new RunTaskMessage { Task = task });
                }
                else
                {
                    // Unknown, already finished or cancelled task IDs get a failure response
                    // instead of being run.
                    Sender.Tell(task.CreateFailResponse(new TaskError
                    {
                        Message = $"The runner assigned to task {task.ID} cannot be found on {Self.Path}"
                    }));
                }
            });

            // A cancel may arrive in either phase, so both maps are searched; unknown IDs are
            // ignored silently.
            Receive<CancelTaskMessage>(c =>
            {
                if (c.TaskID != null)
                {
                    if (_activeTasks.TryGetValue(c.TaskID, out var pair)
                        || _transportTasks.TryGetValue(c.TaskID, out pair))
                    {
                        _logger.Debug("[WorkerTaskActor] receive the cancel request for task <{TaskId}>, will send it to runner.", c.TaskID);
                        // HashSet.Remove returns false if the caller was already unwatched, which
                        // prevents a second Unwatch.
                        if (_watchees.Remove(pair.Watchee))
                        {
                            Context.Unwatch(pair.Watchee);
                        }
                        pair.Runner?.Tell(c);
                        // Removing from both maps is harmless because the ID is only in one of
                        // them.
                        _activeTasks.Remove(c.TaskID);
                        _transportTasks.Remove(c.TaskID);
                    }
                }
            });

            // Normal end of a task without a stream phase; a result for an ID not in _activeTasks
            // is dropped.
            Receive<CompleteTaskMessage>(t =>
            {
                if (_activeTasks.Remove(t.Result.TaskID, out var pair))
                {
                    if (_watchees.Remove(pair.Watchee))
                    {
                        Context.Unwatch(pair.Watchee);
                    }
                    pair.Sender?.Tell(t.Result);
                }
            });

            // Returns the result to the requester now but keeps the runner alive in
            // _transportTasks for the stream handoff; the caller stays watched until the stream
            // begins.
            Receive<UpstreamTransporting>(t =>
            {
                if (_activeTasks.Remove(t.Result.TaskID, out var pair))
                {
                    pair.Sender?.Tell(t.Result);
                    _transportTasks.Add(t.Result.TaskID, pair);
                }
            });

            Receive<BeginToTransportStreamMessage>(message =>
            {
                if (_transportTasks.TryGetValue(message.TaskID, out var pair))
                {
                    //不再处理子任务的失败状态
                    if (_watchees.Remove(pair.Watchee))
                    {
                        Context.Unwatch(pair.Watchee);
                    }
                    // The task stays in _transportTasks, so a later cancel or
                    // EndToTransportStreamMessage can still reach the runner.
                    pair.Runner.Tell(message);
                }
            });

            Receive<EndToTransportStreamMessage>(message =>
            {
                // Removing the entry here ends all tracking of the task on this actor.
                if (_transportTasks.Remove(message.TaskID, out var pair))
                {
                    pair.Runner.Tell(message);
                    _logger.Debug("{runner} complete upstream & downstream transportation", pair.Runner);
                }
            });

            //这里存在一个时机问题，由于该消息和 UpstreamTransporting 位于不同的线程上下文中
            //因此有可能会出现 UpstreamTransporting 在后面才处理
            //也有可能出现 处理完 UpstreamTransporting 之后，_transportTasks 由于消息:
            //Release 而被清空;但后续仍然会收到该消息，并导致 WorkerProcessorActor 被
            //重新创建。由于目前的情况下，只使用了两阶段的传输过程，所以这种操作并不是想
            //要的，只是造成了资源的浪费。
            Receive<UpstreamTransportComplete>(t =>
            {
                // The string ID is converted with TaskID's explicit cast; this handler only logs
                // and changes no state.
                if (_transportTasks.TryGetValue((TaskID)t.TaskID, out var transport))
                {
                    _logger.Debug("{runner} complete upstream transportation", transport.Runner);
                }
                else
                {
                    _logger.Debug("There is a delay in the end of upstream transportation for task {task}", t.TaskID);
                }
            });

            //实际上 Failure 只能用于监控当前的监管者中存在的子节点
            //WorkerTaskActor 的监管者位于其它 AKKA 系统中（包括另外一个服务器的某个 AKKA 系统）
            //因此 WorkerTaskActor 无法捕捉到 WorkerProcessorActor 的失败
            Receive<Failure>(failure =>
            {
                // Sender is the failed runner, forwarded by the supervisor strategy; the active
                // map is searched first, then the transport map.
                var kv = _activeTasks.FirstOrDefault(p => p.Value.Runner.Equals(Sender));
                if (kv.Key == null)
                {
                    kv = _transportTasks.FirstOrDefault(p => p.Value.Runner.Equals(Sender));
                }
                if (kv.Key != null)
                {
                    _logger.Error("worker task <{taskId}> doesn't end normally, run actor: {actor}, the task sent from actor: {actor}",
                        kv.Key, kv.Value.Runner?.Path, kv.Value.Sender?.Path);
                    // The runner has already been stopped by the supervisor, so the task is only
                    // dropped from tracking here, not cancelled.
                    _activeTasks.Remove(kv.Key);
                    _transportTasks.Remove(kv.Key);
                    var actor = kv.Value.Sender;
                    // The failure is reported with the exception text, timestamp and runner path;
                    // if no request has arrived yet, Sender is null and nobody is told.
                    actor?.Tell(new TaskResponseMessage
                    {
                        Succeeded = false,
                        TaskID = kv.Key,
                        Errors = new[]
                        {
                            new TaskError
                            {
                                Exception = failure.Exception?.ToString(),
                                Message = failure.Exception?.Message,
                                Context = new Dictionary<string, object>
                                {
                                    { "Timestamp", failure.Timestamp },
                                    { "Path", kv.Value.Runner.Path.ToString() },
                                    { "IsLocal",false },
                                }
                            }
                        }
                    });
                }
            });

            // Exit or removal of a node with the schedule role, or this node being downed, leads
            // to a coordinated shutdown of the local actor system.
            Receive<ClusterEvent.IMemberEvent>(memberEvent =>
            {
                if (memberEvent is ClusterEvent.MemberExited exited && exited.Member.HasRole("schedule"))
                {
                    // On exit this actor stops itself before the shutdown, so it handles no
                    // further messages.
                    Self.Tell(PoisonPill.Instance);
                    CoordinatedShutdown.Get(Context.System)
                        .Run(CoordinatedShutdown.ClusterLeavingReason.Instance)
                        .ContinueWith(t =>
                        {
                            // NotOnRanToCompletion means the warning is logged only when the
                            // shutdown task faults or is cancelled.
                            _logger.Warning(t.Exception, "call CoordinatedShutdown failed");
                        }, TaskContinuationOptions.NotOnRanToCompletion);
                }
                else if (memberEvent is ClusterEvent.MemberDowned downed && downed.Member.UniqueAddress.Equals(_cluster.SelfUniqueAddress))
                {
                    _logger.Warning("detect self node downed, will restart system...");
                    CoordinatedShutdown.Get(Context.System)
                        .Run(CoordinatedShutdown.ClusterLeavingReason.Instance)
                        .ContinueWith(t =>
                        {
                            _logger.Warning(t.Exception, "call CoordinatedShutdown failed");
                        }, TaskContinuationOptions.NotOnRanToCompletion);
                }
                else if (memberEvent is ClusterEvent.MemberRemoved removed && removed.Member.HasRole("schedule"))
                {
                    _logger.Warning("detect schedule service node is removed, will restart system...");
                    CoordinatedShutdown.Get(Context.System)
                        .Run(CoordinatedShutdown.ClusterLeavingReason.Instance)
                        .ContinueWith(t =>
                        {
                            _logger.Warning(t.Exception, "call CoordinatedShutdown failed");
                        }, TaskContinuationOptions.NotOnRanToCompletion);
                }
            });

            // Cancels every tracked task in both phases, drops all tracking and all watches, then
            // confirms to the sender.
            Receive<CancelAllTasksMessage>(_ =>
            {
                _logger.Debug("receive [CancelAllTasksMessage] from {sender}", Sender?.Path);
                foreach (var pair in _activeTasks)
                {
                    pair.Value.Runner.Tell(new CancelTaskMessage
                    {
                        TaskID = pair.Key
                    });
                }
                foreach (var pair in _transportTasks)
                {
                    pair.Value.Runner.Tell(new CancelTaskMessage
                    {
                        TaskID = pair.Key
                    });
                }
                _activeTasks.Clear();
                _transportTasks.Clear();
                foreach (var watchee in _watchees)
                {
                    Context.Unwatch(watchee);
                }
                _watchees.Clear();
                // The confirmation is sent after the runners were told to cancel, not after they
                // finished cancelling.
                Sender.Tell(new ConfirmCancelAllTasksMessage());
            });

            // A watched caller died; its task, if any, is removed from tracking and its runner is
            // told to cancel.
            Receive<Terminated>(terminated =>
            {
                _watchees.Remove(terminated.ActorRef);
                Context.Unwatch(terminated.ActorRef);
                var reason = TerminatedInterpreter.Explanation(terminated);

                // The caller died between ConfirmTaskDispatchMessage and its run request, so the
                // lookup by caller is direct.
                if (_prepareTasks.Remove(terminated.ActorRef, out var taskId))
                {
                    if (_activeTasks.Remove(taskId, out var pair))
                    {
                        _logger.Error("task processor actor {processor} has terminated unexpectedly after [ConfirmTaskDispatchMessage] due to {cause}, will stop runner actor {runner} synchronously",
                            terminated.ActorRef.Path, reason, pair.Runner.Path);
                        pair.Runner.Tell(new CancelTaskMessage
                        {
                            TaskID = taskId
                        });
                    }
                }
                else
                {
                    // Otherwise the task is found by scanning both maps for the dead caller as its
                    // Watchee.
                    var kv = _activeTasks.FirstOrDefault(p => p.Value.Watchee.Equals(terminated.ActorRef));
                    if (kv.Key == null)
                    {
                        kv = _transportTasks.FirstOrDefault(p => p.Value.Watchee.Equals(terminated.ActorRef));
                    }
                    if (kv.Key != null)
                    {
                        _logger.Error("task processor actor {processor} has terminated unexpectedly after [UpstreamTransporting] due to {cause}, will stop runner actor {runner} synchronously",
                            terminated.ActorRef.Path, reason, kv.Value.Runner.Path);
                        _activeTasks.Remove(kv.Key);
                        _transportTasks.Remove(kv.Key);
                        kv.Value.Runner.Tell(new CancelTaskMessage
                        {
                            TaskID = kv.Key
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Factory for creating this actor with the registries and the service provider passed to
        /// each runner.
        /// </summary>
        public static Props Props(TaskRunnerRegistry[] registries, IServiceProvider serviceProvider)
        {
            return Akka.Actor.Props.Create(() => new WorkerTaskActor(registries, serviceProvider));
        }



        /// <summary>
        /// Sent by a runner when its result is ready but its stream handoff is still to come.
        /// </summary>
        public class UpstreamTransporting
        {
            public TaskResponseMessage Result { get; set; }
        }

        /// <summary>
        /// Notice that a runner finished the upstream part of a transport; the ID is a string, not
        /// a TaskID.
        /// </summary>
        public class UpstreamTransportComplete
        {
            public string TaskID { get; set; }
        }

        /// <summary>
        /// Actors tied to one task: the child runner, the requester that gets the result, and the
        /// watched caller.
        /// </summary>
        internal class ActorPair
        {
            public IActorRef Runner { get; set; }
            /// <summary>
            /// Null until the TaskSimpleRequestMessage arrives, so replies to it use the
            /// null-conditional call.
            /// </summary>
            public IActorRef Sender { get; set; }
            public IActorRef Watchee { get; set; }
        }
    }
}
