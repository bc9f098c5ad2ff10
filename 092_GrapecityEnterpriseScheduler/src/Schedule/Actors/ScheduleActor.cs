/*
 * Routes task requests to the child actor that handles each task type, tracks every accepted task
 * until it completes, and passes the result back to the original requester. The constructor reads
 * the service mode and registers all handlers. PreStart creates the metrics and quartz children.
 * It then creates either a proxy dispatcher (out-of-process) or a one-off store sync timer
 * (in-process), builds the handler children from the registries and subscribes to cluster member
 * events. In out-of-process mode, registries and limits can change at runtime. Limits are stored
 * so that children created later receive them too. Quartz messages are relayed asynchronously to
 * the quartz child, and the acks are piped back to the caller, streamed when the caller is on
 * another node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Cluster;
using Akka.DependencyInjection;
using Akka.Event;
using Akka.Streams;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;
using Grapecity.Enterprise.Scheduler.Common.Streaming;
using Grapecity.Enterprise.Scheduler.Configuration;
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Quartz.Tools;
using Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Grapecity.Enterprise.Scheduler.Quartz;
using Grapecity.Enterprise.Scheduler.Quartz.QuartzActor;
using static Akka.Cluster.ClusterEvent;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors
{
    internal class ScheduleActor : ReceiveActor
    {
        private readonly IConfiguration _configuration;
        private readonly Akka.Cluster.Cluster _cluster;
        private readonly ILoggingAdapter _logger;
        /// <summary>
        /// Maps each task type to its handler child, compared with TaskTypeEqualityComparer. Many
        /// types share one handler: every local registry routes to "local" and every non-local
        /// registry routes to "api".
        /// </summary>
        private readonly Dictionary<TaskType, IActorRef> _routerMap;
        /// <summary>
        /// Keyed by the request's task ID. It holds the handler, so cancels can be routed to it,
        /// and the original sender, so the result can be delivered. An entry is added when a
        /// request is accepted and removed when its completion arrives.
        /// </summary>
        private readonly Dictionary<TaskID, (IActorRef handler, IActorRef sender)> _activeTasks;
        private readonly ServiceMode _serviceMode;
        private IActorRef _metricsActor;
        
        private IActorRef _proxyDispatcherActor;
        private IActorRef _quartzActor;

        private List<TaskProcessorRegistry> _registries;
        private ICancelable _syncQuartzTask;

        /// <summary>
        /// Last values received from change messages. A newly created child is sent a change
        /// message only when the stored value differs from these initial values (5 and 3600).
        /// </summary>
        private int storeMaxWorkerTasks = 5;
        private int storeMaxExecLimit = 3600;

        public ScheduleActor(TaskProcessorRegistry[] registries, IConfiguration configuration)
        {
            _activeTasks = new Dictionary<TaskID, (IActorRef handler, IActorRef sender)>();
            _configuration = configuration;
            _cluster = Akka.Cluster.Cluster.Get(Context.System);
            _routerMap = new Dictionary<TaskType, IActorRef>(new TaskTypeEqualityComparer());
            _registries = new List<TaskProcessorRegistry>(registries);
            // If ScheduleConfig options are not registered, the cast yields null and the next line
            // throws a NullReferenceException in the constructor.
            var optionSchedule = ServiceProvider.For(Context.System).Provider.GetService(typeof(IOptions<ScheduleConfig>)) as IOptions<ScheduleConfig>;
            _serviceMode = optionSchedule!.Value.Mode;
            _logger = Context.GetLogger();
            // Handlers are registered here, in the constructor, so they exist before the first
            // message is processed.
            Ready();
        }
        internal bool IsOutProcess => _serviceMode == ServiceMode.OutProcess;

        protected override void PreStart()
        {
            // GetOrAddActorRef reuses a child that already exists under the name. That matters
            // after a restart, because PreRestart below does not stop the children.
            _metricsActor = GetOrAddActorRef("metrics", MetricsActor.Props(), out _);
            _quartzActor = GetOrAddActorRef("quartz", QuartzActor.Props(), out _);
            if (IsOutProcess)
            {
                _proxyDispatcherActor = GetOrAddActorRef("proxy-dispatcher", ProxyDispatchActor.Props(_configuration), out _);
            }
            else
            {
                // SyncStoreMessage is a QuartzScheduleMessage with no ToBeScheduled list, so the
                // Quartz handler loads the tasks from the store itself. Because it is sent with
                // NoSender, no ack is returned.
                _syncQuartzTask = Context.System.Scheduler.ScheduleTellOnceCancelable(TimeSpan.FromSeconds(1), Self, new SyncStoreMessage(), ActorRefs.NoSender);
            }

            InitTaskActors(_registries);

            // Needed so that MemberDowned events reach the IMemberEvent handler.
            _cluster.Subscribe(Self, typeof(IMemberEvent));
        }

        protected override void PostStop()
        {
            // The sync timer is null in out-of-process mode. Cancelling it here prevents a pending
            // sync from firing after the actor has stopped.
            _syncQuartzTask?.Cancel();
            _cluster.Unsubscribe(Self);
        }

        /// <summary>
        /// Splits the registries into local and remote. Each remote registry gets its own
        /// "&lt;identity&gt;-dispatcher" child, and all remote registries are then served by one
        /// "api" child. For example, remote A and B plus local L give A-dispatcher and
        /// B-dispatcher. "api" receives [(A-dispatcher, A), (B-dispatcher, B)] and "local" receives
        /// [L]. The router then sends A and B to "api" and L to "local". With incremental set,
        /// handlers that already existed are told about the new registries by message.
        /// </summary>
        private void InitTaskActors(List<TaskProcessorRegistry> registries, bool incremental = false)
        {
            var workerRegistries = new List<(IActorRef handler, TaskProcessorRegistry registry)>();
            var localRegistries = new List<TaskProcessorRegistry>();
            foreach (var registry in registries)
            {
                if (registry.IsLocal)
                {
                    localRegistries.Add(registry);
                    continue;
                }

                IActorRef actorRef;
                var name = registry.Identity + "-dispatcher";
                // The "-dispatcher" suffix is relied on by SupervisorStrategy and by the
                // MaxWorkerCountChangeMessage handler, which look children up by this name.
                actorRef = GetOrAddActorRef(name, DispatchActor.Props(_configuration, registry.Identity, !IsOutProcess), out var createNew);

                // A dispatcher created after a worker-count change never saw that message, so the
                // stored value is replayed to it.
                if (createNew && storeMaxWorkerTasks != 5)
                {
                    actorRef.Tell(new MaxWorkerCountChangeMessage { Current = storeMaxWorkerTasks });
                }

                workerRegistries.Add((actorRef, registry));
            }

            if (localRegistries.Any())
            {
                var localActorRef = GetOrAddActorRef("local", LocalTaskActor.Props(localRegistries), out var createNew);
                // A new "local" child already received these registries through its Props. Only a
                // child that existed before needs the increase message.
                if (incremental && !createNew)
                {
                    localActorRef.Tell(new IncreateTaskProcessorRegistryMessage { Registries = localRegistries.ToArray() });
                }
                foreach (var registry in localRegistries)
                {
                    _routerMap[registry.Type] = localActorRef;
                }
            }

            if (workerRegistries.Any())
            {
                var workerActorRef = GetOrAddActorRef("api", WorkerTaskActor.Props(workerRegistries, _configuration), out var createNew);
                List<TaskProcessorRegistry> registriesForNotify = new();
                List<IActorRef> actorRefsForNotify = new();
                // Notification is needed only when the "api" child already existed. A new one
                // receives the registries and dispatcher refs through its Props.
                var notify = incremental && !createNew;
                foreach (var (actorRef, registry) in workerRegistries)
                {
                    _routerMap[registry.Type] = workerActorRef;

                    if (notify)
                    {
                        registriesForNotify.Add(registry);
                        actorRefsForNotify.Add(actorRef);
                    }
                }

                if (notify)
                {
                    workerActorRef.Tell(new IncreateTaskProcessorRegistryMessage { Registries = registriesForNotify.ToArray(), Dispatches = actorRefsForNotify.ToArray() });
                }

                // Replays a stored exec-time limit to a newly created "api" child, for the same
                // reason as the worker count.
                if (createNew && storeMaxExecLimit != 3600)
                {
                    workerActorRef.Tell(new TaskMaxExecTimeChangeMessage { Current = storeMaxExecLimit });
                }
            }
        }

        /// <summary>
        /// Does not call the base method, so children are not stopped on restart. The new
        /// instance's PreStart finds them by name and subscribes again. _activeTasks and the stored
        /// limits start fresh in the new instance.
        /// </summary>
        protected override void PreRestart(Exception reason, object message)
        {
            PostStop();
        }

        /// <summary>
        /// A failing dispatcher is resumed: resume keeps the actor's state, so the stash and task
        /// counts survive a failure. Sender is the failing child here; other children keep the
        /// default handling.
        /// </summary>
        protected override SupervisorStrategy SupervisorStrategy() => new OneForOneStrategy(ex =>
        {
            // Matches the dispatcher naming used in InitTaskActors. Children with other names fall
            // back to the default decider.
            if (!Sender.Path.Name.EndsWith("-dispatcher"))
            {
                return Akka.Actor.SupervisorStrategy.DefaultDecider.Decide(ex);
            }
            _logger.Warning(ex, "DispatchActor stopped unexpectedly, will be resumed");
            return Directive.Resume;
        });

        private IActorRef GetOrAddActorRef(string name, Props props, out bool createNew)
        {
            // Context.Child returns Nobody when no child has that name, which marks the need to
            // create it.
            createNew = Context.Child(name).Equals(ActorRefs.Nobody);
            if (!createNew)
            {
                return Context.Child(name);
            }
            return Context.ActorOf(props, name);
        }

        private void Ready()
        {
            Receive<TaskRequestMessage>(task =>
            {
                // If the task ID is already in _activeTasks, Add throws, and the message fails
                // before it reaches the handler.
                if (_routerMap.TryGetValue(task.Type, out var handler))
                {
                    _logger.Debug("begin a {type} task <{taskId}> under document {docName} <{docId}>", task.Type, task.ID, task.DocumentName, task.DocumentId);
                    _activeTasks.Add(task.ID, (handler, Sender));
                    handler.Tell(task);
                    return;
                }
                
                // With no handler for the type, nothing is recorded. The task context is dropped
                // and the requester gets a failure response straight away.
                ClearResources(task.ID);
                Sender.Tell(task.CreateFailResponse(new TaskError { Message = $"No processing service was found for {task.Type} task" }));
            });
            Receive<CancelTaskMessage>(cancel =>
            {
                // A cancel for a child task ID is looked up under its parent's ID. The
                // confirmation still carries the ID that was received.
                var taskId = cancel.TaskID.Parent != null ? cancel.TaskID.Parent : cancel.TaskID;
                if (_activeTasks.TryGetValue(taskId, out var task))
                {
                    _logger.Debug("begin to cancel the task <{taskId}>", cancel.TaskID);
                    task.handler.Tell(cancel);
                    // Confirmed only means the cancel was forwarded to the handler, not that the
                    // task has already stopped.
                    Sender.Tell(new ConfirmCancelTaskMessage { TaskID = cancel.TaskID, Confirmed = true });
                    return;
                }

                _logger.Debug("the task <{taskId}> is not found, the CancelTaskMessage will be ignored", cancel.TaskID);
                Sender.Tell(new ConfirmCancelTaskMessage { TaskID = cancel.TaskID, Confirmed = false });
            });
            Receive<CompleteTaskMessage>(complete =>
            {
                // Completions for unknown or already removed IDs are ignored and produce no reply.
                if (_activeTasks.Remove(complete.Result.TaskID, out var task))
                {
                    _logger.Debug("The task <{taskId}> has completed with status: {status}", complete.Result.TaskID, complete.Result.Succeeded ? "succeed" : complete.Result.Cancelled ? "cancelled" : "failed");

                    if (!complete.Result.Succeeded && !complete.Result.Cancelled)
                    {
                        // The logged reason prefers the first error's exception text over its
                        // message, and becomes "Unknown error" when the result has no errors.
                        var error = complete.Result.Errors?.FirstOrDefault();
                        var reason = "Unknown error";
                        if (error is not null)
                        {
                            reason = error.Exception ?? error.Message;
                        }
                        _logger.Error("The task <{taskId}> fails reason: {reason}, errorKey: {errorKey}, errorCode: {errorCode}, raw errors: {@errors}", complete.Result.TaskID, reason, error?.ErrorKey, error?.ErrorCode, complete.Result.Errors);
                    }

                    task.sender.Tell(complete.Result);
                    ClearResources(complete.Result.TaskID);
                }
            });
            Receive<MetricsActor.IQueryMetricsMessage>(query => _metricsActor.Forward(query));

            // These locals are captured by the handler closure below. They live as long as this
            // actor instance and are shared across all senders.
            int registriesUnChangedTimes = 0;
            int confirmTimes = 3;

            // Handled only in out-of-process mode with a non-empty array; otherwise the message is
            // unhandled. An entry is skipped when its identity or its task type is already
            // registered. The ack is sent only after confirmTimes consecutive messages bring
            // nothing new. For example, if one batch adds entries and the same batch then arrives
            // again three times, the counter reaches 1, 2 and 3, and the third repeat is acked.
            Receive<AddTaskProcessorRegistriesMessage>(p => IsOutProcess && p.Registries?.Length > 0, p =>
            {
                var neededRegistries = new List<TaskProcessorRegistry>();
                foreach (var r in p.Registries)
                {
                    if (_registries.Any(i => i.Identity == r.Identity))
                    {
                        _logger.Warning("Identity: {identity} duplicate registration from {path}", r.Identity, Sender.Path);
                        continue;
                    }

                    if (_registries.Any(l => l.Type.UniqueType == r.Type.UniqueType))
                    {
                        _logger.Warning("TaskType: {type} duplicate registration from {path}", r.Type.UniqueType, Sender.Path);
                        continue;
                    }

                    neededRegistries.Add(r);
                }

                if (neededRegistries.Count > 0)
                {
                    registriesUnChangedTimes = 0;
                    InitTaskActors(neededRegistries, incremental: true);
                    // _registries grows only after the loop, so the duplicate checks compare each
                    // entry against earlier messages, not against other entries in the same batch.
                    _registries.AddRange(neededRegistries);
                }
                else
                {
                    if (++registriesUnChangedTimes >= confirmTimes)
                    {
                        Sender.Tell(new AddTaskProcessorRegistriesAckMessage { ID = p.ID });
                    }
                }
                // The full received list, including skipped duplicates, goes to the proxy
                // dispatcher together with the sender's node address, whether or not anything was
                // added.
                _proxyDispatcherActor.Tell(new ProxyDispatchActor.AddDispatchRegistriesMessage { Address = Sender.Path.Root.Address, Registries = p.Registries });
            });
            Receive<MaxWorkerCountChangeMessage>(c => IsOutProcess, p =>
            {
                // The value is stored before fan-out, so dispatchers created later still receive
                // it through InitTaskActors.
                storeMaxWorkerTasks = p.Current;
                foreach (var registry in _registries.Where(i => !i.IsLocal))
                {
                    var child = Context.Child(registry.Identity + "-dispatcher");
                    if (!child.IsNobody())
                    {
                        child.Tell(p);
                        _logger.Debug("send {message} to {path}", p, child.Path);
                    }
                }
                Sender.Tell(new MaxWorkerCountChangeAckMessage { ID = p.ID });
            });
            Receive<TaskMaxExecTimeChangeMessage>(c => IsOutProcess, p =>
            {
                storeMaxExecLimit = p.Current;
                // Only the "api" child receives the limit. If it does not exist yet, it gets the
                // stored value when InitTaskActors creates it.
                var child = Context.Child("api");
                if (!child.IsNobody())
                {
                    child.Tell(p);
                }
                Sender.Tell(new TaskMaxExecTimeChangeAckMessage { ID = p.ID });
            });
            Receive<GetAvailableProxyMessage>(c => IsOutProcess, p => _proxyDispatcherActor.Forward(p));
            Receive<ProxyDispatchActor.InvalidRegistriesMessage>(c => IsOutProcess, p =>
            {
                _registries.RemoveAll(r => p.Registries.Any(reg => reg.Identity == r.Identity));
                // The HashSet sends each handler one message, because many task types share the
                // same handler.
                var handlers = _routerMap.Values.ToHashSet();
                foreach (var handler in handlers)
                {
                    handler.Tell(new DecreaseTaskProcessorRegistryMessage { Registries = p.Registries });
                }
                foreach (var registry in p.Registries)
                {
                    // After removal, requests for these types take the "no processing service"
                    // path in the TaskRequestMessage handler.
                    _routerMap.Remove(registry.Type);
                }
            });

            Receive<ProxyDispatchActor.ReturnProxyMessage>(c => IsOutProcess, p => _proxyDispatcherActor.Forward(p));
            Receive<RemotingSyncQuartzMessage>(c => IsOutProcess, p =>
            {
                // Sender and Self are captured because the continuation runs outside the actor's
                // message processing.
                var taskedSender = Sender;
                var taskedSelf = Self;
                // Asking Self routes the list through the QuartzScheduleMessage handler. Because
                // ToBeScheduled is set, the store fetch is skipped there. The remote caller is
                // acked only when the sync succeeds; otherwise it gets no reply.
                _ = Self.Ask<SyncStoreAckMessage>(new SyncStoreMessage { ToBeScheduled = p.ToBeScheduled })
                    .ContinueWith(t =>
                {
                    if (t.IsCompletedSuccessfully && t.Result.Succeed)
                    {
                        taskedSender.Tell(new RemotingSyncQuartzAckMessage { ID = p.ID }, taskedSelf);
                    }
                });
            });
            Receive<IMemberEvent>(c =>
            {
                // Only the downing of this node itself triggers a coordinated shutdown. Events
                // about other members are ignored.
                if (c is MemberDowned && _cluster.SelfUniqueAddress.Equals(c.Member.UniqueAddress))
                {
                    _logger.Warning($"detect self node downed, will restart system...");
                    CoordinatedShutdown.Get(Context.System).Run(CoordinatedShutdown.ClusterLeavingReason.Instance);
                }
            });
            Receive<QuartzScheduleMessage>(quartzMsg =>
            {
                // Sender, Self and Context are read here, on the actor's thread, because the async
                // method and its continuation run later on other threads.
                var sender = Sender;
                var self = Self;
                var context = Context;

                async Task<QuartzScheduleAckMessage> ScheduleAsync()
                {
                    // Without a supplied list, tasks are loaded from the store. If loading throws,
                    // an empty list is used, so the quartz actor still receives a sync.
                    if (quartzMsg is SyncStoreMessage sync && sync.ToBeScheduled is null)
                    {
                        List<ExecutableTaskDTO> taskDTOs;
                        try
                        {
                            taskDTOs = await QuartzEvent.Instance.OnSynchronizeStore().ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            this._logger.Error(ex, "Synchronize Task Store failed");
                            taskDTOs = new List<ExecutableTaskDTO>();
                        }
                        sync.ToBeScheduled = taskDTOs;
                        return await _quartzActor.Ask<SyncStoreAckMessage>(sync).ConfigureAwait(false);
                    }
                    else
                    {
                        return await _quartzActor.Ask<QuartzScheduleAckMessage>(quartzMsg).ConfigureAwait(false);
                    }
                }

                // Runs synchronously on whichever thread completes the task. Callers that sent
                // with NoSender, such as the startup sync timer, get no reply.
                _ = ScheduleAsync().ContinueWith(t =>
                {
                    if (sender.IsNobody())
                    {
                        return;
                    }

                    if (t.IsCanceled || t.IsFaulted)
                    {
                        // A cancelled task has no Exception, so a TaskCanceledException is built
                        // to give the fail ack some text.
                        Exception exp = (Exception)t.Exception ?? new TaskCanceledException(t);
                        sender.Tell(quartzMsg.CreateFailAck(exp.ToString()), self);
                    }
                    else if (t.IsCompleted)
                    {
                        var quartzAckMessage = t.Result;

                        // Streaming is used only for a successful ack that asks for it and whose
                        // sender is on another node address. Every other ack is sent with a plain
                        // Tell.
                        if (quartzAckMessage.Succeed && quartzAckMessage.UseStreaming && !sender.Path.Root.Address.Equals(self.Path.Root.Address))
                        {
                            context.PushTo(sender, quartzAckMessage, CancellationToken.None, self);
                        }
                        else
                        {
                            sender.Tell(quartzAckMessage, self);
                        }
                    }
                }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            });
        }

        /// <summary>
        /// Exceptions from ContextManager.Remove are swallowed, so that a completion still reaches
        /// its requester and a failure response is still sent.
        /// </summary>
        private void ClearResources(TaskID taskId)
        {
            try
            {
                ContextManager.Remove(taskId);
            }
            catch 
            {

            }
        }

        /// <summary>
        /// Props factory; the registries and configuration are captured by the closure and used for
        /// each actor instance created from these Props.
        /// </summary>
        public static Props Props(TaskProcessorRegistry[] registries, IConfiguration configuration)
        {
            return Akka.Actor.Props.Create(() => new ScheduleActor(registries, configuration));
        }
    }
}
