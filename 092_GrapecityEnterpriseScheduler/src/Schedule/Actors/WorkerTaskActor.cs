/*
 * Runs scheduled tasks for the task types it has registered dispatchers for, either as local child
 * executors or as executors deployed on a remote proxy node. A TaskRequestMessage is looked up by
 * type; in-process it starts an executor right away, while out-of-process it stashes the task,
 * asks the parent for a proxy and starts the remote executor when the GetAvailableProxyAckMessage
 * arrives. Completion, failure or termination of an executor removes it from the active set,
 * returns any proxy to the parent and reports a CompleteTaskMessage upward. When no task types
 * remain, a repeating timer lets the actor stop itself once nothing is active or stashed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Grapecity.Enterprise.Scheduler.Common;
using Grapecity.Enterprise.Scheduler.Configuration;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;
using Grapecity.Enterprise.Scheduler.Common.Tools;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors;

/// <summary>
/// 任务实际的执行者
/// </summary>
internal class WorkerTaskActor: ReceiveActor
{
    private readonly IConfiguration _config;
    private readonly ILoggingAdapter _logger;
    /// <summary>
    /// Keyed by task type through TaskTypeEqualityComparer; each entry pairs the dispatcher with
    /// the registry handed to new executors.
    /// </summary>
    private readonly Dictionary<TaskType, (IActorRef dispatch, TaskProcessorRegistry registry)> _dispatchMap;
    /// <summary>
    /// Maps a running task's ID to its executor actor; an ID is removed before its result or
    /// failure is reported, so each task is reported at most once.
    /// </summary>
    private readonly Dictionary<TaskID, IActorRef> _activeTasks;
    private readonly Dictionary<TaskID, TaskRequestMessage> _stashTasks;
    /// <summary>
    /// Remote executor to the proxy it runs on, so ReleaseActor can hand that proxy back to the
    /// parent's pool.
    /// </summary>
    private readonly Dictionary<IActorRef,IActorRef> _proxyActorMap;
    /// <summary>
    /// Pending delayed TerminateAckMessage per executor, kept so a late completion can cancel it.
    /// </summary>
    private readonly Dictionary<IActorRef,ICancelable> _terminateTasks;
    private readonly ServiceMode _serviceMode;
    private ICancelable _stopSelfTask;
    /// <summary>
    /// Null until the first TaskMaxExecTimeChangeMessage; until then ExecuteLimit falls back to
    /// configuration.
    /// </summary>
    private int? _executeLimit;

    private class StopSelfMessage
    {
    }

    private class TerminateAckMessage
    {
        public IActorRef Proxy { get; set; }
        public string Reason { get; set; }
    }

    protected override SupervisorStrategy SupervisorStrategy()
    {
        // Child failures are turned into a Failure message to this actor and the child is stopped,
        // so the Failure handler does the cleanup and reporting. That handler finds the task by
        // Sender, so the forwarded sender has to be the failing executor.
        return new OneForOneStrategy(exception =>
        {
            Self.Forward(new Failure { Exception = exception, Timestamp = DateTime.Now });
            return Directive.Stop;
        });
    }

    protected override void PostStop()
    {
        // Cancels delayed terminate acks and the stop-self timer so no scheduled message targets
        // this stopped actor.
        if (_terminateTasks.Any())
        {
            foreach (var task in _terminateTasks.Values)
            {
                task.Cancel();
            }
        }

        _stopSelfTask?.Cancel();
    }

    public WorkerTaskActor(List<(IActorRef dispatch, TaskProcessorRegistry registry)> pairs, IConfiguration configuration)
    {
        _config=configuration;
        _activeTasks = new Dictionary<TaskID, IActorRef>();
        _stashTasks = new Dictionary<TaskID, TaskRequestMessage>();

        _dispatchMap= new Dictionary<TaskType, (IActorRef dispatch, TaskProcessorRegistry registry)>(new TaskTypeEqualityComparer());
        _proxyActorMap=new Dictionary<IActorRef, IActorRef>();
        _terminateTasks=new Dictionary<IActorRef, ICancelable>();

        foreach (var pair in pairs)
        {
            // Add throws if two pairs share a task type under the comparer, so the initial list
            // must have distinct types.
            _dispatchMap.Add(pair.registry.Type,pair);
        }

        _logger = Context.GetLogger();
        // The service mode is read once from the DI-registered ScheduleConfig and fixes how every
        // task of this actor is run.
        var s = ServiceProvider
            .For(Context.System)
            .Provider
            .GetService(typeof(IOptions<ScheduleConfig>))as IOptions<ScheduleConfig>;
        _serviceMode = s.Value.Mode;
        // ReceiveActor handlers have to be registered during construction, so this call stays in
        // the constructor.
        Receives();
    }

    private void Receives()
    {
        //新增任务调度器的支持
        Receive<IncreateTaskProcessorRegistryMessage>(p=>p.Registries!=null && p.Dispatches!=null && p.Registries.Length==p.Dispatches.Length, add =>
        {
            _logger.Debug("add the processor for type {types} tasks on {self}",string.Join(", ",add.Registries.Select(p=>p.Type.UniqueType)),Self.Path);

            foreach (var (dispatch, registry) in add.Dispatches.Zip(add.Registries))
            {
                // TryAdd keeps an existing registration when a type is already known.
                _dispatchMap.TryAdd(registry.Type,(dispatch,registry));
            }

            // New task types mean the actor is needed again, so any pending self-stop timer is
            // cancelled.
            _stopSelfTask?.Cancel();
        });

        //移除任务调度器的支持
        Receive<DecreaseTaskProcessorRegistryMessage>(remove =>
        {
            _logger.Debug("remove the processor for type {types} tasks on {self}",string.Join(", ",remove.Registries.Select(p=>p.Type.UniqueType)),Self.Path);
            foreach (var registry in remove.Registries)
            {
                _dispatchMap.Remove(registry.Type);
            }

            if (_dispatchMap.Count == 0)
            {
                _stopSelfTask?.Cancel();
                // The timer repeats every DefaultTimeout because StopSelfMessage only stops the
                // actor once no task is active or stashed; it keeps retrying until that holds or a
                // new registration cancels it.
                _stopSelfTask = Context.System.Scheduler
                    .ScheduleTellRepeatedlyCancelable(ScheduleConstants.DefaultTimeout, ScheduleConstants.DefaultTimeout, Self, new StopSelfMessage(), ActorRefs.NoSender);
            }
        });

        //执行任务
        Receive<TaskRequestMessage>(task =>
        {
            if (_dispatchMap.TryGetValue(task.Type, out var pair))
            {
                switch (_serviceMode)
                {
                    //进程内执行
                    case ServiceMode.InProcess:
                        // The child name joins the registry identity and task ID, so each running
                        // task gets its own executor.
                        var executor = Context.ActorOf(WorkerExecutorActor.Props(pair.registry,pair.dispatch,ExecuteLimit), $"{pair.registry.Identity}-{task.ID}");
                        _activeTasks.Add(task.ID, executor);
                        executor.Tell(new RunTaskMessage()
                        {
                            Task = task,
                        });
                        break;
                    //进程外执行
                    case ServiceMode.OutProcess:
                        //Sender = Schedule/task/worker-task
                        //Parent = Schedule/task/
                        // The task waits here until the parent answers with a proxy. It is also
                        // counted as busy, so the actor does not stop itself while a proxy lookup
                        // is pending. A duplicate task ID is answered with a failure and no proxy
                        // is requested.
                        if (!_stashTasks.TryAdd(task.ID, task))
                        {
                            Sender.Tell(task.CreateFailResponse(new TaskError()
                            {
                                Message = $"Task {task.ID} is already waiting for a proxy"
                            }));
                            break;
                        }
                        Context.Parent.Tell(new GetAvailableProxyMessage { TaskID = task.ID, Type =task.Type });
                        break;
                    default:
                        Sender.Tell(task.CreateFailResponse(new TaskError()
                        {
                            Message = $"Unrecognized service mode {_serviceMode}"
                        }));
                        break;
                }
            }
            else
            {
                Sender.Tell(task.CreateFailResponse(new TaskError()
                {
                    Message = $"No processing service was found for {task.Type} task"
                }));
            }
        });

        // Acks for unknown task IDs go unhandled. If the task's type was removed in the meantime,
        // the stashed task is reported to the parent as failed and the proxy is returned.
        Receive<GetAvailableProxyAckMessage>(p=>_stashTasks.ContainsKey(p.TaskID), ack =>
        {
            if (_stashTasks.Remove(ack.TaskID, out var task))
            {
                if (_dispatchMap.TryGetValue(task.Type, out var pair))
                {
                    if (ack.Proxy.IsNobody())
                    {
                        Context.Parent.Tell(new CompleteTaskMessage()
                        {
                            Result = task.CreateFailResponse(new TaskError()
                            {
                                Message = $"Could not find any proxy server for {task.Type} task"
                            })
                        });
                    }
                    else
                    {
                        // The executor is deployed through RemoteScope on the address of the
                        // proxy's actor system, so the task runs in that process.
                        var remoteAddress = ack.Proxy.Path.Root.Address;

                        var props = Akka.Actor.Props.Create<WorkerExecutorActor>(new WorkerActorParameterWrapper()
                        {
                            registry = pair.registry,
                            dispatch = pair.dispatch,
                            timeout = ExecuteLimit
                        }).WithDeploy(
                            Deploy.None.WithScope(new RemoteScope(remoteAddress))
                            );

                        var executor = Context.ActorOf(props,$"proxy-{pair.registry.Identity}-{task.ID}");
                        // Watching the remote executor makes a lost node or crashed executor
                        // arrive as Terminated.
                        Context.Watch(executor);
                        _activeTasks.Add(task.ID, executor);
                        // Recording the proxy lets ReleaseActor return it once the task ends by
                        // any path.
                        _proxyActorMap.Add(executor,ack.Proxy);

                        executor.Tell(new RunTaskMessage()
                        {
                            Task = task,
                        });
                    }
                }
                else
                {
                    if (!ack.Proxy.IsNobody())
                    {
                        Context.Parent.Tell(new ProxyDispatchActor.ReturnProxyMessage(){Proxy = ack.Proxy});
                    }

                    Context.Parent.Tell(new CompleteTaskMessage()
                    {
                        Result = task.CreateFailResponse(new TaskError()
                        {
                            Message = $"No processing service was found for {task.Type} task"
                        })
                    });
                }
            }
        });

        //当一个执行中的代理器关闭时，中断正在执行的任务
        Receive<TerminateAckMessage>(ack =>
        {
            // ToList copies the matches first, since the loop removes entries from _activeTasks
            // and cannot enumerate it at the same time.
            var tasks = _activeTasks.Where(p=>p.Value.Equals(ack.Proxy)).ToList();
            if (tasks.Any())
            {
                foreach (var task in tasks)
                {
                    if (_activeTasks.Remove(task.Key, out var actor))
                        ReleaseActor(actor);

                    //让进程池里的Task结构重试
                    Context.Parent.Tell(new CompleteTaskMessage()
                    {
                        Result = new TaskResponseMessage()
                        {
                            Succeeded = false,
                            TaskID = task.Key,
                            Errors = new[] {new TaskError()
                            {
                                Message = $"The actor {task.Value} on the proxy server terminated unexpectedly due to {ack.Reason}"
                            }}
                        }
                    });

                    // Sent through Self; if this type implements IModifyMetricsMessage, the
                    // handler below forwards it to the metrics actor.
                    Self.Tell(new MetricsActor.TaskDisconnectedMessage
                    {
                        TaskID = task.Key,
                        DisconnectedTime = DateTime.Now,
                    });
                }
            }
        });

        //监听进程外执行服务的Actor是否关闭
        Receive<Terminated>(t =>
        {
            Context.Unwatch(t.ActorRef);

            // Only executors still in the active set matter; one already completed was unwatched
            // in ReleaseActor.
            if (_activeTasks.Values.Contains(t.ActorRef))
            {
                _logger.Warning("proxy server {proxy} has terminated unexpectedly due to {cause}, it is possible that [CompleteTaskMessage] is ranked behind [Terminated], and the cleanup operation will be delayed by {timeout} seconds",
                    t.ActorRef,
                    TerminatedInterpreter.Explanation(t),
                    ScheduleConstants.TerminateDelay
                    );

                //避免服务端的[CompleteTaskMessage]消息滞后收到
                var ack = Context.System.Scheduler.ScheduleTellOnceCancelable(
                    ScheduleConstants.TerminateDelay,
                    Self,
                    new TerminateAckMessage() { Proxy = t.ActorRef, Reason = TerminatedInterpreter.Explanation(t) },
                    Self);

                // If the executor's CompleteTaskMessage arrives within TerminateDelay,
                // ReleaseActor cancels this ack and the task ends normally instead of as a
                // failure.
                _terminateTasks.Add(t.ActorRef,ack);
            }
        });

        // ExecuteLimit is read when an executor is created, so a new value affects only tasks
        // started afterwards.
        Receive<TaskMaxExecTimeChangeMessage>(p =>
        {
            if (_executeLimit == null)
            {
                _logger.Info("initialize the maxExecLimit value: {value}",p.Current);
                _executeLimit = p.Current;
            }
            else if(_executeLimit != p.Current)
            {
                _logger.Info("detected the maxExecLimit has changed by proxy message. current: {current}, next: {next}",_executeLimit.Value,p.Current);
                _executeLimit = p.Current;
            }
        });

        Receive<CancelTaskMessage>(c =>
        {
            // A cancel for a sub-task goes to the executor of its parent task, because only
            // top-level task IDs are keys in _activeTasks.
            var taskId = c.TaskID.Parent ?? c.TaskID;
            if (_activeTasks.TryGetValue(taskId, out var actor))
            {
                _logger.Debug("[WorkerTaskActor] receive the cancel request for task <{TaskId}>, will send it to active executor.",c.TaskID);
                actor.Tell(c);
            }
            else
            {
                _logger.Debug("[WorkerTaskActor] cannot find the task <{TaskId}>, the cancel request will be ignored.",c.TaskID);
            }
        });

        Receive<CompleteTaskMessage>(t =>
        {
            // A completion for an ID no longer active is dropped, for example after a terminate
            // ack already reported the task as failed, so the parent never gets two results.
            if (_activeTasks.Remove(t.Result.TaskID, out var actor))
            {
                ReleaseActor(actor);

                //返回任务执行结果
                Context.Parent.Tell(t);
            }
        });

        Receive<MetricsActor.IModifyMetricsMessage>(m =>
        {
            // The metrics actor is found by its fixed path under the user guardian.
            Context.ActorSelection("/user/schedule/metrics")
                .Tell(m);
        });

        Receive<Failure>(failure =>
        {
            // FirstOrDefault returns a default pair when no executor matches Sender, which the Key
            // check below catches.
            var task = _activeTasks.FirstOrDefault(p => p.Value.Equals(Sender));
            if (task.Key != null)
            {
                _logger.Error("worker task <{taskId}> doesn't end normally, execute actor: {actor}", task.Key,task.Value.Path);
                //取消进程外的Actor监控
                if (_activeTasks.Remove(task.Key, out var actor))
                    ReleaseActor(actor);

                //给任务执行器返回结果
                Context.Parent.Tell(new CompleteTaskMessage()
                {
                    Result = new TaskResponseMessage()
                    {
                        Succeeded = false,
                        TaskID = task.Key,
                        Errors = new[]
                        {
                            new TaskError()
                            {
                                // Exception may be null, in which case both the text and message
                                // are left null.
                                Exception = failure.Exception?.ToString(),
                                Message = failure.Exception?.Message,
                                Context = new Dictionary<string, object>()
                                {
                                    {"Timestamp",failure.Timestamp},
                                    {"Path",task.Value.Path.ToString()},
                                    {"IsLocal",false}
                                }
                            }
                        }
                    }
                });
                Self.Tell(new MetricsActor.TaskDisconnectedMessage
                {
                    TaskID = task.Key,
                    DisconnectedTime = DateTime.Now,
                });
            }
            else
            {
                _logger.Warning(failure.Exception, "Receive a failure from {sender} but the assigned activity worker task could not be found", Sender.Path);
            }

        });
        
        //空闲的时候，停止自身
        Receive<StopSelfMessage>(_ =>
        {
            // Stashed tasks count as busy too, so a task waiting for a proxy keeps the actor
            // alive.
            if (_activeTasks.Count == 0 && _stashTasks.Count == 0)
            {
                // Sending PoisonPill to Self lets messages already queued be handled before the
                // actor stops.
                Self.Tell(PoisonPill.Instance);
            }
        });
    }

    private TimeSpan ExecuteLimit
    {
        get
        {
            // The value is treated as seconds: with nothing configured, 3600 gives a one-hour
            // limit.
            var milliseconds = _executeLimit ?? _config.GetSection("server:queue").GetValue<int?>("maxExecLimit") ?? 3600;
            // Any negative value means no limit.
            if (milliseconds < 0)
                return Timeout.InfiniteTimeSpan;
            // The cap of 2147481 seconds keeps the span below int.MaxValue milliseconds; for
            // example, 5000000 becomes 2147481 seconds.
            return TimeSpan.FromSeconds(Math.Min(milliseconds,2147481));
        }
    }

    private void ReleaseActor(IActorRef actor)
    {
        // In-process executors have no proxy, watch or terminate ack, so nothing is released for
        // them.
        if (_serviceMode == ServiceMode.OutProcess)
        {
            _logger.Debug("release actor: {actor}",actor.Path);
            Context.Unwatch(actor);
            if (_proxyActorMap.Remove(actor,out var proxy))
            {
                _logger.Debug("find proxy register in {self}, return proxy actor: {actor}",Self.Path, actor.Path);
                Context.Parent.Tell(new ProxyDispatchActor.ReturnProxyMessage(){Proxy = proxy});
            }
            else
            {
                _logger.Debug("not found proxy register in {self}",Self.Path);
            }
            if (_terminateTasks.Remove(actor,out var ack))
            {
                // Cancelling the delayed ack keeps a completed task from being reported a second
                // time as terminated.
                ack.Cancel();
                _logger.Info("The proxy server {actor} [CompleteTaskMessage] is ranked behind [Terminated], and the terminate operation will be cancelled", actor);
            }

        }
    }

    public static Props Props(
        List<(IActorRef dispatch, TaskProcessorRegistry registry)> pair,
        IConfiguration configuration)
    {
        // Builds Props from a factory expression so the list of dispatcher and registry pairs and
        // the configuration reach the constructor.
        return Akka.Actor.Props.Create(() => new WorkerTaskActor(pair,configuration), null);
    }
}
