/*
 * Tracks the worker actors on cluster nodes that carry the configured role, and hands each
 * dispatch request to one of them while capping the number of in-flight tasks per worker. Cluster
 * events feed AddMember and RemoveMember, which keep _allActors, the worker ids, the per-worker
 * counts and the metrics actor in step. While total load is at the cap, a DispatchTaskMessage is
 * stashed. Otherwise a runner is chosen, the request actor is watched and counted against that
 * runner, and the reply names the runner. When a request actor terminates, it releases its
 * runner's slot, and added workers or raised limits replay the stash.
 */
using Akka.Actor;
using Akka.Cluster;
using Akka.Dispatch;
using Akka.Event;
using Grapecity.Enterprise.Scheduler.Common;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Microsoft.Extensions.Configuration;
using System.Collections.Immutable;
using static Akka.Cluster.ClusterEvent;
using ClusterMember = Akka.Cluster.Member;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors;

internal class DispatchActor : ReceiveActor, IWithUnboundedStash
{
    /// <summary>
    /// Request to pick a worker. Predicate narrows the candidate workers, and null means every
    /// known worker. RequestActor is the actor whose termination later frees the slot.
    /// </summary>
    public class DispatchTaskMessage
    {
        public TaskID TaskID { get; set; }

        public IActorRef RequestActor { get; set; }

        public Func<IActorRef, bool> Predicate { get; set; }
    }

    /// <summary>
    /// Reply to the sender of a DispatchTaskMessage. Runner is null when no worker matched, and
    /// WorkerID is the id registered with the metrics actor.
    /// </summary>
    public class DispatchResultMessage
    {
        public TaskID TaskID { get; set; }

        public IActorRef Runner { get; set; }

        public string WorkerID { get; set; }
    }

    /// <summary>
    /// Sent to each request actor whose rented runner lived on a node that left the cluster.
    /// </summary>
    public class WorkerDownMessage
    {
        public IActorRef Runner { get; set; }
    }

    /// <summary>
    /// Self-sent every five seconds when checkConfig is set, to re-read maxWorkerTasks from
    /// configuration.
    /// </summary>
    private class CheckMaxWorkerCount { }

    public const string ConfigPath = "server:queue";

    protected readonly ILoggingAdapter _logger = Logging.GetLogger(Context);

    private readonly IConfiguration _config;

    private readonly string _useRole;

    private readonly Akka.Cluster.Cluster _cluster;

    /// <summary>
    /// One token source per task waiting in the stash. A CancelTaskMessage cancels it, so UnStash
    /// skips that task.
    /// </summary>
    private readonly Dictionary<TaskID, CancellationTokenSource> _taskSignals;
    /// <summary>
    /// In-flight task count per runner. A missing key means zero, because DecreaseTaskCount removes
    /// the entry instead of storing zero.
    /// </summary>
    private readonly Dictionary<IActorRef, int> _tasksPerWorker;
    /// <summary>
    /// Maps a request actor to the runner it rented. A Terminated for the request actor uses this
    /// map to find which count to lower.
    /// </summary>
    private readonly Dictionary<IActorRef, IActorRef> _taskRouteeMap;
    /// <summary>
    /// Runner to the GUID id reported to the metrics actor.
    /// </summary>
    private readonly Dictionary<IActorRef, string> _workerIdMap;
    private readonly bool _checkConfig;
    /// <summary>
    /// Replaced with a new array on every change rather than mutated.
    /// </summary>
    private IActorRef[] _allActors = Array.Empty<IActorRef>();
    /// <summary>
    /// Round-robin cursor used only when MaxTasksPerWorkers is below 1.
    /// </summary>
    private int _next;
    private IActorRef _metricsActor;

    private ICancelable _checkTaskCountConfigTask;

    public IStash Stash { get; set; }

    /// <summary>
    /// A value below 1 disables the cap: IsFull stays false and runners are picked round-robin.
    /// </summary>
    protected virtual int MaxTasksPerWorkers { get; set; } = 5;

    /// <summary>
    /// decide whether need watch and wait response.
    /// </summary>
    protected virtual bool NeedWatchRequestActor { get; } = true;

    public DispatchActor(IConfiguration config, string useRole, bool checkConfig)
    {
        _config = config;
        _useRole = useRole;
        _taskSignals = new();
        _tasksPerWorker = new();
        _taskRouteeMap = new();
        _workerIdMap = new();
        _cluster = Akka.Cluster.Cluster.Get(Context.System);
        _checkConfig = checkConfig;
        Receives();
    }

    public static Props Props(IConfiguration configuration, string useRole, bool checkConfig)
        => Akka.Actor.Props.Create(() => new DispatchActor(configuration, useRole, checkConfig));

    protected override void PreStart()
    {
        if (_checkConfig)
        {
            // Fires immediately and then every five seconds until PostStop cancels it.
            _checkTaskCountConfigTask = Context.System.Scheduler.ScheduleTellRepeatedlyCancelable(
                TimeSpan.FromSeconds(0),
                TimeSpan.FromSeconds(5),
                Self,
                new CheckMaxWorkerCount(),
                ActorRefs.NoSender);
        }
        _cluster.Subscribe(Self, typeof(IMemberEvent), typeof(IReachabilityEvent));
        // 缓存 metrics 引用。
        _metricsActor = Context.ActorSelection("/user/schedule/metrics").ResolveOne(Timeout.InfiniteTimeSpan).GetAwaiter().GetResult();
    }

    protected override void PostStop()
    {
        foreach (var item in _taskSignals.Values)
        {
            item?.Dispose();
        }
        _taskSignals.Clear();
        _checkTaskCountConfigTask?.Cancel();
        _cluster.Unsubscribe(Self);
    }

    private void Receives()
    {
        // Applies a full membership snapshot. Available members are added. Role-matching members
        // that are not Up or WeaklyUp, or that are this node, are removed.
        Receive<CurrentClusterState>(state =>
        {
            foreach (var member in state.Members)
            {
                if (IsAvailable(member))
                {
                    AddMember(member);
                }
                else if (SatisfiesRole(member.Roles))
                {
                    RemoveMember(member);
                }
            }
        });

        Receive<UnreachableMember>(p => SatisfiesRole(p.Member.Roles), c => RemoveMember(c.Member));

        Receive<ReachableMember>(p => IsAvailable(p.Member), c => AddMember(c.Member));

        Receive<IMemberEvent>(c =>
        {
            var member = c.Member;
            if (IsAvailable(member))
            {
                AddMember(member);
            }
            else if (SatisfiesRole(member.Roles))
            {
                RemoveMember(member);
            }
        });

        Receive<DispatchTaskMessage>(task =>
        {
            if (IsFull())
            {
                // A task that was already cancelled is neither stashed nor answered. Otherwise any
                // earlier token source is replaced by a fresh one, so a repeated arrival starts
                // uncancelled.
                if (!_taskSignals.TryGetValue(task.TaskID, out var value)
                    || !value.IsCancellationRequested)
                {
                    value?.Dispose();
                    _taskSignals.Remove(task.TaskID);
                    _taskSignals.TryAdd(task.TaskID, new CancellationTokenSource());
                    PostStash();
                }
            }
            else
            {
                // The task is leaving the wait, so its token source is no longer needed.
                if (_taskSignals.Remove(task.TaskID, out var s))
                {
                    s.Dispose();
                }
                var runner = GetAvailableRunner(task.Predicate);
                // This is also the path when no workers are known at all, because IsFull returns
                // false in that case.
                if (runner == ActorRefs.Nobody)
                {
                    _logger.Warning("there is no worker available for the task<{ID}>", task.TaskID);
                    Sender.Tell(new DispatchResultMessage { TaskID = task.TaskID, Runner = null });
                    return;
                }
                _logger.Debug("task<{ID}> get a available worker: {runner}", task.TaskID, runner);
                RecordRent( /* request: */task.RequestActor, /* rent: */ runner);
                if (NeedWatchRequestActor)
                {
                    // The Terminated that this watch produces is the only place in this class
                    // where a task count goes down.
                    Context.Watch(task.RequestActor);
                }
                IncreaseTaskCount(runner);
                Sender.Tell(new DispatchResultMessage
                {
                    TaskID = task.TaskID,
                    Runner = runner,
                    WorkerID = _workerIdMap.TryGetValue(runner, out var worker) ? worker : null
                });
            }
        });

        Receive<CancelTaskMessage>(c =>
        {
            if (_taskSignals.TryGetValue(c.TaskID, out var value))
            {
                value.Cancel();
            }
        });

        // Counts for a worker whose node was removed are already gone, so ContainsKey prevents
        // lowering a count that no longer exists.
        Receive<Terminated>(t =>
        {
            Context.Unwatch(t.ActorRef);
            if (Return(t.ActorRef, out var runner) && _tasksPerWorker.ContainsKey(runner))
            {
                DecreaseTaskCount(runner);
                UnStash();
            }
        });

        Receive<CheckMaxWorkerCount>(_ =>
        {
            // A missing setting falls back to 5.
            int current = _config.GetSection(ConfigPath).GetValue<int?>("maxWorkerTasks") ?? 5;
            if (current != MaxTasksPerWorkers)
            {
                _logger.Info("detected the maxWorkerTasks has changed by self repeated schedule. current: {current}, next: {next}",
                    MaxTasksPerWorkers, current);
                // Only a higher limit, or a switch to unlimited, adds capacity, so only those
                // cases replay the stash. Lowering the limit leaves stashed tasks waiting.
                if (current > MaxTasksPerWorkers || current < 1)
                {
                    UnStash();
                }
                MaxTasksPerWorkers = current;
            }
        });

        Receive<MaxWorkerCountChangeMessage>(change =>
        {
            // Same rule as the config check, but the new value arrives by message.
            int current = change.Current;
            if (current != MaxTasksPerWorkers)
            {
                _logger.Info("detected the maxWorkerTasks has changed by proxy message. current: {current}, next: {next}",
                    MaxTasksPerWorkers, current);
                if (current > MaxTasksPerWorkers || current < 1)
                {
                    UnStash();
                }
                MaxTasksPerWorkers = current;
            }
        });
    }

    private IActorRef GetAvailableRunner(Func<IActorRef, bool> predicate)
    {
        var targets = predicate != null ? _allActors.Where(predicate).ToArray() : _allActors;
        if (targets.Length == 0)
        {
            return ActorRefs.Nobody;
        }

        if (MaxTasksPerWorkers < 1)
        {
            // 轮询方式获取 runner
            int length = targets.Length;
            // Masking with int.MaxValue keeps the counter non-negative after it wraps. With three
            // targets, successive calls yield indices 1, 2, 0, 1 and so on.
            var index = (Interlocked.Increment(ref _next) & int.MaxValue) % length;
            return targets[index >= 0 ? index : length + index - 1];
        }

        // Picks the least-loaded target. OrderBy is stable, so ties go to the earliest in
        // _allActors. For example, with counts A=2, B=0 and C=0, B is chosen.
        return targets.OrderBy(p => _tasksPerWorker.TryGetValue(p, out var count) ? count : 0).First();
    }

    private bool IsFull()
    {
        if (_allActors.Length == 0)
        {
            return false;
        }

        if (MaxTasksPerWorkers < 1)
        {
            return false;
        }

        // Full when the summed load reaches the cap times the worker count. For example, 3 workers
        // with a cap of 5 are full at 15 in-flight tasks.
        return _tasksPerWorker.Values.Sum() >= MaxTasksPerWorkers * _allActors.Length;
    }

    private void RemoveMember(ClusterMember member)
    {
        // Workers are matched by node address, so this does nothing for nodes that never had a
        // worker added.
        if (!_allActors.Any(actor => actor.Path.Address == member.Address))
        {
            return;
        }

        _logger.Info("{node}:{roles} removed from cluster", member.Address, member.Roles);

        var actors = new List<IActorRef>();
        IActorRef lostActor = null;
        foreach (var worker in _allActors)
        {
            if (worker.Path.Address != member.Address)
            {
                actors.Add(worker);
            }
            else
            {
                lostActor = worker;
                if (_workerIdMap.Remove(worker, out var workerId))
                {
                    _metricsActor.Tell(new MetricsActor.RemoveWorkerNodeMessage
                    {
                        WorkerInfo = new WorkerInfo { ID = workerId }
                    });
                }
            }
        }
        _allActors = actors.ToArray();

        // Drops the counts for the lost node, so its load no longer counts toward IsFull.
        var taskCallWorkerKeys = _tasksPerWorker.Keys.Where(p => p.Path.Address == member.Address).ToArray();
        foreach (var key in taskCallWorkerKeys)
        {
            _tasksPerWorker.Remove(key);
        }

        ProcessRemoveNode(lostActor);
        // With no workers left, IsFull turns false, so the replayed tasks receive "no worker"
        // replies instead of waiting.
        if (_allActors.Length == 0)
        {
            UnStash();
        }
    }

    private void AddMember(ClusterMember member)
    {
        // One worker per node address, so repeated Up or Reachable events do not add duplicates.
        if (_allActors.Any(actor => actor.Path.Address == member.Address))
        {
            return;
        }

        var path = GetRootActorPath(member.Address);
        IActorRef worker;
        try
        {
            // Blocks the actor until /user/worker on that node resolves or the default timeout
            // expires. If it is not found, the member is logged and left out.
            worker = Context.ActorSelection(path).ResolveOne(ScheduleConstants.DefaultTimeout).GetAwaiter().GetResult();
        }
        catch (ActorNotFoundException ex)
        {
            _logger.Error(ex, "cannot resolve actor: {path}", path);
            return;
        }

        _logger.Info("{node}:{roles} added to cluster", member.Address, member.Roles);
        var workerInfo = new WorkerInfo
        {
            ID = Guid.NewGuid().ToString(),
            DisplayName = member.Roles.FirstOrDefault(),
            LastSeen = DateTime.Now,
            Specializations = member.Roles.ToArray(),
            TasksInProgress = 0,
            Url = new Uri(member.Address.ToString())
        };
        _metricsActor.Tell(new MetricsActor.AddWorkerNodeMessage { WorkerInfo = workerInfo });
        _workerIdMap[worker] = workerInfo.ID;

        _allActors = _allActors.Concat(new[] { worker }).ToArray();
        // A new worker raises capacity, so stashed tasks are replayed.
        UnStash();

        ProcessAddNode(worker);
    }

    protected virtual void PostStash() => Stash.Stash();

    protected virtual void UnStash()
        => Stash.UnstashAll(p => p.Message is not DispatchTaskMessage task
            || !_taskSignals.TryGetValue(task.TaskID, out var value)
            || !value.IsCancellationRequested);

    protected void IncreaseTaskCount(IActorRef actor)
    {
        var count = _tasksPerWorker.TryGetValue(actor, out var c) ? c : 0;
        _tasksPerWorker[actor] = count + 1;
        // The new count is also pushed to the metrics actor when the worker has an id.
        _logger.Debug("Worker <{actor}> current task count is {count}", actor, count + 1);
        if (_workerIdMap.TryGetValue(actor, out var id))
        {
            _metricsActor.Tell(new MetricsActor.UpdateWorkerTasksMessage { WorkerID = id, TaskCount = count + 1 });
        }
    }

    protected void DecreaseTaskCount(IActorRef actor)
    {
        if (_tasksPerWorker.TryGetValue(actor, out var count))
        {
            // Removing the entry at one keeps the rule that a missing key means zero.
            if (count <= 1)
            {
                _tasksPerWorker.Remove(actor);
            }
            else
            {
                _tasksPerWorker[actor] = count - 1;
            }
            _logger.Debug("Worker <{actor}> current task count is {count}", actor, count - 1);
            if (_workerIdMap.TryGetValue(actor, out var id))
            {
                _metricsActor.Tell(new MetricsActor.UpdateWorkerTasksMessage { WorkerID = id, TaskCount = count - 1 });
            }
        }
    }

    private bool SatisfiesRole(ImmutableHashSet<string> memberRoles)
        => string.IsNullOrEmpty(_useRole) || memberRoles.Contains(_useRole);

    private bool IsAvailable(ClusterMember member)
    {
        // A member qualifies only when it is Up or WeaklyUp, matches the role, and is not this
        // node.
        if ((member.Status == MemberStatus.Up || member.Status == MemberStatus.WeaklyUp)
            && SatisfiesRole(member.Roles))
        {
            return member.Address != _cluster.SelfAddress;
        }
        return false;
    }

    /// <summary>
    /// Each worker is expected at /user/worker under the member's root address.
    /// </summary>
    protected virtual ActorPath GetRootActorPath(Address address)
        => new RootActorPath(address) / "user" / "worker";

    protected virtual void RecordRent(IActorRef request, IActorRef rent)
        => _taskRouteeMap.Add(request, rent);

    protected virtual bool Return(IActorRef request, out IActorRef rent)
        => _taskRouteeMap.Remove(request, out rent);

    /// <summary>
    /// Every request actor whose runner sits on the given node address.
    /// </summary>
    protected virtual IEnumerable<(IActorRef request, IActorRef rent)> MatchRentAddress(Address address)
        => _taskRouteeMap.Where(p => p.Value.Path.Address == address).Select(kv => (kv.Key, kv.Value));

    protected virtual void ProcessRemoveNode(IActorRef actor)
    {
        if (actor == null)
        {
            return;
        }
        var address = actor.Path.Address;
        foreach (var (request, rent) in MatchRentAddress(address))
        {
            request.Tell(new WorkerDownMessage { Runner = rent });
        }
    }

    protected virtual void ProcessAddNode(IActorRef actor)
    {
    }
}
