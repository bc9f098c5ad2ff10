/*
 * Runs scheduled tasks on this node, either as local child executors or as executors deployed onto
 * proxy servers, and reports every outcome to the parent as a CompleteTaskMessage. A
 * TaskRequestMessage is matched to a registered processor by task type. In InProcess mode it
 * starts an executor at once. In OutProcess mode it stashes the task, asks the parent for a proxy,
 * and deploys the executor remotely when the GetAvailableProxyAckMessage arrives. Completion,
 * failure and termination paths all go through ReleaseActor, which hands proxies back to the
 * parent. When the last processor registry is removed, a repeating timer stops the actor once no
 * task is active or stashed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Grapecity.Enterprise.Scheduler.Common;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Common.Tools;
using Grapecity.Enterprise.Scheduler.Configuration;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals;
using Microsoft.Extensions.Options;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors
{
    /// <summary>
    /// Keeps all task bookkeeping in the dictionaries below; they are only touched from message
    /// handlers, so the actor's one-message-at-a-time processing keeps them consistent.
    /// </summary>
    internal class LocalTaskActor : ReceiveActor
    {
        private readonly ILoggingAdapter _logger;

        /// <summary>
        /// Registry per task type; compared with TaskTypeEqualityComparer rather than the type's
        /// default equality.
        /// </summary>
        private readonly Dictionary<TaskType, TaskProcessorRegistry> _dispatchMap;

        /// <summary>
        /// Task ID to the executor running it; an entry exists from dispatch until completion,
        /// failure or termination cleanup.
        /// </summary>
        private readonly Dictionary<TaskID, IActorRef> _activeTasks;

        /// <summary>
        /// OutProcess tasks that are waiting for a proxy, keyed by task ID so the ack can find
        /// them.
        /// </summary>
        private readonly Dictionary<TaskID, TaskRequestMessage> _stashTasks;

        /// <summary>
        /// Executor to the proxy it was deployed on, filled only in OutProcess mode so ReleaseActor
        /// can return the proxy.
        /// </summary>
        private readonly Dictionary<IActorRef, IActorRef> _proxyActorMap;

        /// <summary>
        /// Pending delayed TerminateAckMessage per watched executor, cancelled if the executor
        /// completes before the delay runs out.
        /// </summary>
        private readonly Dictionary<IActorRef, ICancelable> _terminateTasks;

        private readonly ServiceMode _serviceMode;

        /// <summary>
        /// Repeating StopSelfMessage timer, set only after every registry has been removed.
        /// </summary>
        private ICancelable? _stopSelfTask;

        public LocalTaskActor(List<TaskProcessorRegistry> registries)
        {
            _activeTasks = new Dictionary<TaskID, IActorRef>();
            _stashTasks = new Dictionary<TaskID, TaskRequestMessage>();
            _dispatchMap = new Dictionary<TaskType, TaskProcessorRegistry>(new TaskTypeEqualityComparer());
            _proxyActorMap = new Dictionary<IActorRef, IActorRef>();
            _terminateTasks = new Dictionary<IActorRef, ICancelable>();
            _logger = Context.GetLogger();

            // The service mode is read once here, so a configuration change needs a new actor to
            // take effect.
            var options = ServiceProvider.For(Context.System).Provider.GetService(typeof(IOptions<ScheduleConfig>)) as IOptions<ScheduleConfig>;
            _serviceMode = options!.Value.Mode;

            foreach (var registry in registries)
            {
                // Dictionary.Add throws on a duplicate type in the initial list, unlike the TryAdd
                // used for later additions.
                _dispatchMap.Add(registry.Type, registry);
            }

            Receives();
        }

        protected override void PostStop()
        {
            // Pending termination timers are cancelled so they do not send messages to this
            // stopped actor.
            if (_terminateTasks.Any())
            {
                foreach (var task in _terminateTasks.Values)
                {
                    task.Cancel();
                }
            }

            _stopSelfTask?.Cancel();
        }

        private void Receives()
        {
            #region [ receive task registry ]

            Receive<IncreateTaskProcessorRegistryMessage>(add =>
            {
                _logger.Debug(
                    "add the processor for type {types} tasks on {self}",
                    string.Join(", ", add.Registries.Select(p => p.Type.UniqueType)),
                    Self.Path);

                foreach (var registry in add.Registries)
                {
                    // TryAdd keeps the registry that is already present for a type; a second
                    // registration for the same type is ignored.
                    _dispatchMap.TryAdd(registry.Type, registry);
                }

                // A new registry means work can arrive again, so the pending self-stop is called
                // off.
                _stopSelfTask?.Cancel(); // cancel the shutdown self task
            });

            Receive<DecreaseTaskProcessorRegistryMessage>(remove =>
            {
                _logger.Debug(
                    "remove the processor for type {types} tasks on {self}",
                    string.Join(", ", remove.Registries.Select(p => p.Type.UniqueType)),
                    Self.Path);

                foreach (var registry in remove.Registries)
                {
                    _dispatchMap.Remove(registry.Type);
                }

                // Example: with one type registered, removing it leaves the count at 0 and starts
                // a StopSelfMessage every DefaultTimeout until the actor is idle or a registry is
                // added.
                if (_dispatchMap.Count == 0)
                {
                    // Any earlier timer is cancelled before it is replaced.
                    _stopSelfTask?.Cancel();
                    _stopSelfTask = Context.System.Scheduler
                        .ScheduleTellRepeatedlyCancelable(ScheduleConstants.DefaultTimeout, ScheduleConstants.DefaultTimeout, Self, new StopSelfMessage(), ActorRefs.NoSender);
                }
            });

            #endregion

            #region [ dispatch task ]

            Receive<TaskRequestMessage>(task =>
            {
                // An unknown task type is answered straight to the sender with a failure and
                // nothing is stashed or started.
                if (_dispatchMap.TryGetValue(task.Type, out var tr))
                {
                    switch (_serviceMode)
                    {
                        case ServiceMode.InProcess:
                        {
                            // The executor is a child, so its exceptions reach SupervisorStrategy
                            // below; the name joins the registry identity and task ID.
                            var actor = Context.ActorOf(LocalExecutorActor.Props(tr), $"{tr.Identity}-{task.ID}");
                            _activeTasks.Add(task.ID, actor);
                            actor.Tell(new RunTaskMessage { Task = task });
                            break;
                        }
                        case ServiceMode.OutProcess:
                        {
                            // The task is stashed until the parent answers with
                            // GetAvailableProxyAckMessage; the ack is matched back to the task by
                            // task ID.
                            // A duplicate task ID while the first request is still waiting for a
                            // proxy is answered with a failure and no proxy is requested.
                            if (!_stashTasks.TryAdd(task.ID, task))
                            {
                                Sender.Tell(task.CreateFailResponse(new TaskError { Message = $"Task {task.ID} is already waiting for a proxy" }));
                                break;
                            }
                            // The parent answers with GetAvailableProxyAckMessage carrying the
                            // same TaskID, handled below.
                            Context.Parent.Tell(new GetAvailableProxyMessage
                            {
                                TaskID = task.ID,
                                Type = task.Type
                            });
                            break;
                        }
                        default:
                        {
                            // Any mode other than the two above gets a failure response instead of
                            // an executor.
                            Sender.Tell(task.CreateFailResponse(new TaskError { Message = $"Unrecognized service mode {_serviceMode}" }));
                            break;
                        }
                    }
                }
                else
                {
                    Sender.Tell(task.CreateFailResponse(new TaskError { Message = $"No processing service was found for {task.Type} task" }));
                }
            });

            // The guard drops acks for tasks no longer stashed, so late or duplicate acks are
            // ignored. If the task type's registry was removed in the meantime, the task is
            // reported to the parent as failed and the proxy is returned.
            Receive<GetAvailableProxyAckMessage>(p => _stashTasks.ContainsKey(p.TaskID), ack =>
            {
                // The registry is looked up again because a DecreaseTaskProcessorRegistryMessage
                // may have removed it while the task waited.
                if (_stashTasks.Remove(ack.TaskID, out var task) && _dispatchMap.TryGetValue(task.Type, out var tr))
                {
                    // Once stashed, the original sender is not kept, so this failure goes to the
                    // parent as a CompleteTaskMessage.
                    if (ack.Proxy.IsNobody())
                    {
                        Context.Parent.Tell(new CompleteTaskMessage
                        {
                            Result = task.CreateFailResponse(new TaskError { Message = $"Could not find any proxy server for {task.Type} task" })
                        });
                    }
                    else
                    {
                        // Only the root address of the proxy is used; the executor is created as
                        // this actor's child but deployed onto that remote system.
                        var deployAddress = ack.Proxy.Path.Root.Address;
                        // The registry is passed through LocalActorParameterWrapper for remote
                        // creation.
                        var actor = Context.ActorOf(Akka.Actor.Props.Create<LocalExecutorActor>(new LocalActorParameterWrapper { registry = tr })
                            .WithDeploy(Deploy.None.WithScope(new RemoteScope(deployAddress))), $"proxy-{tr.Identity}-{task.ID}");
                        // Watching turns a lost proxy into a Terminated message, handled below.
                        Context.Watch(actor);
                        _activeTasks.Add(task.ID, actor);
                        // Recording the proxy lets ReleaseActor return it to the parent when the
                        // task ends.
                        _proxyActorMap.Add(actor, ack.Proxy);
                        actor.Tell(new RunTaskMessage { Task = task });
                    }
                }
                else if (task != null)
                {
                    if (!ack.Proxy.IsNobody())
                    {
                        Context.Parent.Tell(new ProxyDispatchActor.ReturnProxyMessage
                        {
                            Proxy = ack.Proxy
                        });
                    }

                    Context.Parent.Tell(new CompleteTaskMessage
                    {
                        Result = task.CreateFailResponse(new TaskError { Message = $"No processing service was found for {task.Type} task" })
                    });
                }
            });

            Receive<TerminateAckMessage>(ack =>
            {
                // Proxy here holds the executor reference taken from Terminated, so tasks are
                // found by matching their executor.
                var tasks = _activeTasks.Where(p => p.Value.Equals(ack.Proxy)).ToList();
                if (tasks.Any())
                {
                    foreach (var (key, value) in tasks)
                    {
                        // ReleaseActor also removes this executor's entry from _terminateTasks and
                        // cancels the timer that already fired.
                        if (_activeTasks.Remove(key, out _))
                        {
                            ReleaseActor(value);
                        }

                        // The failure is reported even if the entry was already gone, so the
                        // parent always gets an outcome for the listed tasks.
                        Context.Parent.Tell(new CompleteTaskMessage
                        {
                            Result = new TaskResponseMessage
                            {
                                Succeeded = false,
                                TaskID = key,
                                Errors = new[]
                                {
                                    new TaskError { Message = $"The actor {value} on the proxy server terminated unexpectedly due to {ack.Reason}" }
                                }
                            }
                        });
                    }
                }
            });

            Receive<Terminated>(t =>
            {
                // Unwatching stops any further Terminated message for this executor.
                Context.Unwatch(t.ActorRef);

                // Executors already released were unwatched in ReleaseActor, so only executors
                // still holding a task get here.
                if (_activeTasks.Values.Contains(t.ActorRef))
                {
                    _logger.Warning(
                        "proxy server {proxy} has terminated unexpectedly due to {cause}, " +
                        "it is possible that [CompleteTaskMessage] is ranked behind [Terminated], " +
                        "and the cleanup operation will be delayed by {timeout} seconds",
                        t.ActorRef, TerminatedInterpreter.Explanation(t), ScheduleConstants.TerminateDelay);

                    // The cleanup is delayed by TerminateDelay so a CompleteTaskMessage still on
                    // its way can arrive first. If it does, ReleaseActor cancels this timer and
                    // the task is finished normally.
                    var task = Context.System.Scheduler.ScheduleTellOnceCancelable(ScheduleConstants.TerminateDelay, Self, new TerminateAckMessage { Proxy = t.ActorRef, Reason = TerminatedInterpreter.Explanation(t) }, Self);
                    _terminateTasks.Add(t.ActorRef, task);
                }
            });

            Receive<CancelTaskMessage>(c =>
            {
                if (_activeTasks.TryGetValue(c.TaskID, out var executor))
                {
                    _logger.Debug("[LocalTaskActor] receive the cancel request for task <{TaskId}>, will send it to active executor.", c.TaskID);
                    // The executor handles the cancel itself; this actor only routes it.
                    executor.Tell(c);
                }
                else
                {
                    // A cancel for a stashed task has no executor yet, so it is dropped here as
                    // well.
                    _logger.Debug("[LocalTaskActor] cannot find the task <{TaskId}>, the cancel request will be ignored.", c.TaskID);
                }
            });

            #endregion

            #region [ complete task ]

            Receive<CompleteTaskMessage>(t =>
            {
                // Removing first means a completion for an unknown or already finished task is
                // dropped and not passed on.
                if (_activeTasks.Remove(t.Result.TaskID, out var executor))
                {
                    ReleaseActor(executor);

                    // The original message is forwarded unchanged to the parent.
                    Context.Parent.Tell(t);
                }
            });

            Receive<Failure>(failure =>
            {
                // The failed executor is looked up by Sender; with no match the default pair has a
                // null key and the else branch logs a warning.
                var (key, value) = _activeTasks.FirstOrDefault(p => p.Value.Equals(Sender));
                if (key != null)
                {
                    _logger.Error("local task <{taskId}> doesn't end normally, execute actor: {actor}", key, value);
                    if (_activeTasks.Remove(key, out var executor))
                    {
                        ReleaseActor(executor);
                    }

                    Context.Parent.Tell(new CompleteTaskMessage
                    {
                        Result = new TaskResponseMessage
                        {
                            Succeeded = false,
                            TaskID = key,
                            Errors = new[]
                            {
                                new TaskError
                                {
                                    // A Failure without an exception gives null Exception and
                                    // Message, but the context entries are still filled.
                                    Exception = failure.Exception?.ToString(),
                                    Message = failure.Exception?.Message,
                                    Context = new Dictionary<string, object>
                                    {
                                        ["Timestamp"] = failure.Timestamp,
                                        ["Path"] = value.Path.ToString(),
                                        ["IsLocal"] = true
                                    }
                                }
                            }
                        }
                    });
                }
                else
                {
                    _logger.Warning(failure.Exception, "Receive a failure from {sender} but the assigned activity local task could not be found", Sender.Path);
                }
            });
            #endregion

            Receive<StopSelfMessage>(_ =>
            {
                // Example: a tick with one active task does nothing; the first tick after it
                // completes sends PoisonPill.
                if (_activeTasks.Count == 0 && _stashTasks.Count == 0)
                {
                    // PoisonPill is queued behind messages already in the mailbox, so those are
                    // handled before the stop.
                    Self.Tell(PoisonPill.Instance);
                }
            });
        }

        private void ReleaseActor(IActorRef actor)
        {
            // In InProcess mode there is no proxy or watch to undo, so nothing is done.
            if (_serviceMode == ServiceMode.OutProcess)
            {
                Context.Unwatch(actor);
                if (_proxyActorMap.Remove(actor, out var proxy))
                {
                    Context.Parent.Tell(new ProxyDispatchActor.ReturnProxyMessage
                    {
                        Proxy = proxy
                    });
                }

                // An entry here means Terminated arrived before completion; cancelling the timer
                // keeps a stale TerminateAckMessage from failing the task.
                if (_terminateTasks.Remove(actor, out var task))
                {
                    task.Cancel();
                    _logger.Info(
                        "The proxy server {actor} [CompleteTaskMessage] is ranked behind [Terminated], " +
                        "and the terminate operation will be cancelled", actor);
                }
            }
        }

        #region [ message ]

        /// <summary>
        /// Sent by the repeating timer; it carries no data.
        /// </summary>
        private class StopSelfMessage
        {
        }

        /// <summary>
        /// Sent to self after TerminateDelay to fail the tasks of an executor whose proxy went
        /// away.
        /// </summary>
        private class TerminateAckMessage
        {
            public IActorRef Proxy { get; set; }

            public string Reason { get; set; }
        }

        #endregion
        
        /// <summary>
        /// Any child exception stops that child and becomes a Failure message to this actor, so the
        /// task is reported and released by the Failure handler instead of the child restarting.
        /// </summary>
        protected override SupervisorStrategy SupervisorStrategy() =>
            new OneForOneStrategy(ex => {
                // Forward keeps the current sender, which the Failure handler then looks up among
                // the active executors.
                Self.Forward(new Failure { Exception = ex, Timestamp = DateTime.Now });
                return Directive.Stop;
            });

        /// <summary>
        /// The registries list is captured by the creation lambda and used to fill the dispatch map
        /// when the actor starts.
        /// </summary>
        public static Props Props(List<TaskProcessorRegistry> registries) => Akka.Actor.Props.Create<LocalTaskActor>(() => new LocalTaskActor(registries));
    }
}
