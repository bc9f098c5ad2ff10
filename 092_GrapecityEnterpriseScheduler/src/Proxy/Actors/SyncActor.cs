/*
 * Tracks the schedule-role cluster nodes other than this one, resolves each node's schedule actor
 * and registers it. On registration it sends the task processor registries, the worker-count and
 * exec-time limits and a Quartz store snapshot, and records each in a per-actor ScheduleAcks.
 * Acknowledgements mark those records complete, and a 10-second timer resends anything
 * unacknowledged for more than 10 seconds. A 5-second timer rereads configuration and broadcasts
 * changed limits. The actor also answers lookups for a schedule actor and its metrics child, and
 * runs coordinated shutdown when this node is downed or a schedule node exits or is removed.
 */
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using Akka.Actor;
using Akka.Cluster;
using Akka.Event;
using Grapecity.Enterprise.Scheduler.Common;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;
using Grapecity.Enterprise.Scheduler.Common.Streaming;
using Grapecity.Enterprise.Scheduler.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;
using Microsoft.Extensions.Configuration;
using Grapecity.Enterprise.Scheduler.Proxy.Messages.Internals;

namespace Grapecity.Enterprise.Scheduler.Proxy.Actors;

/// <summary>
/// The three dictionaries are changed only inside message handlers. AddMember and the streaming
/// retry continuation report back through Self.Tell, while SyncQuartzTasks adds to a ScheduleAcks
/// instance after an await, which is why that class locks.
/// </summary>
internal class SyncActor : Akka.Actor.ReceiveActor
{
    private readonly Cluster _cluster;
    private readonly IConfiguration _config;
    private readonly ILoggingAdapter _logger;
    /// <summary>
    /// One schedule actor per node address; RemoveMember and RemoveScheduleMessage look entries up
    /// by address.
    /// </summary>
    private readonly Dictionary<Address, IActorRef> _scheduleActors;
    /// <summary>
    /// Cache from a schedule actor to its resolved metrics actor, filled only through
    /// AddScheduleMetricsMessage.
    /// </summary>
    private readonly Dictionary<IActorRef, IActorRef> _scheduleMetrics;
    /// <summary>
    /// Pending acknowledgements per schedule actor; ack handlers look up Sender here, so replies
    /// from actors without an entry are ignored.
    /// </summary>
    private readonly Dictionary<IActorRef, ScheduleAcks> _scheduleAck;
    /// <summary>
    /// Timer handles kept so PostStop can cancel the repeating ticks.
    /// </summary>
    private ICancelable? _checkTaskCountConfigTask;
    private ICancelable? _checkAckTask;

    /// <summary>
    /// Matches the fallback used in CheckConfigurations, so with no maxWorkerTasks setting the
    /// first check finds no change and broadcasts nothing.
    /// </summary>
    private int MaxTasksPerWorkers { get; set; } = 5; // Default settings

    /// <summary>
    /// Same rule as above for the maxExecLimit fallback of 3600.
    /// </summary>
    private int TaskMaxExecTime { get; set; } = 3600; // Default settings

    /// <summary>
    /// Configuration section read for maxWorkerTasks and maxExecLimit.
    /// </summary>
    public const string ConfigPath = "server:queue";
    /// <summary>
    /// Used both as the cluster role to match and as the actor name under /user on remote nodes.
    /// </summary>
    private const string ServiceRole = "schedule";
    /// <summary>
    /// Child name appended to a schedule actor's path to find its metrics actor.
    /// </summary>
    private const string MetricsPath = "metrics";

    public SyncActor(IConfiguration config)
    {
        _cluster = Cluster.Get(Context.System);
        _config = config;
        _logger = Context.GetLogger();
        _scheduleActors = new Dictionary<Address, IActorRef>();
        _scheduleMetrics = new Dictionary<IActorRef, IActorRef>();
        _scheduleAck = new Dictionary<IActorRef, ScheduleAcks>();
        Receives();
    }

    protected override void PreStart()
    {
        // The first configuration check fires immediately, then every 5 seconds.
        _checkTaskCountConfigTask = Context.System.Scheduler.ScheduleTellRepeatedlyCancelable(
            TimeSpan.FromSeconds(0L), TimeSpan.FromSeconds(5L),
            Self, new CheckConfigurations(), ActorRefs.NoSender
        );

        // Ack checking starts after 10 seconds, so freshly sent messages are not resent at once.
        _checkAckTask = Context.System.Scheduler.ScheduleTellRepeatedlyCancelable(
            TimeSpan.FromSeconds(10L), TimeSpan.FromSeconds(10L),
            Self, new CheckAckMessage(), ActorRefs.NoSender
        );

        // Subscribing delivers a CurrentClusterState snapshot first, which seeds the known
        // schedule nodes before incremental events arrive.
        _cluster.Subscribe(Self,
            typeof(ClusterEvent.IMemberEvent),
            typeof(ClusterEvent.IReachabilityEvent)
        );
    }

    protected override void PostStop()
    {
        _checkTaskCountConfigTask?.Cancel();
        _checkAckTask?.Cancel();
        _cluster.Unsubscribe(Self);
    }

    public static Props Props(IConfiguration configuration)
    {
        return Akka.Actor.Props.Create(() => new SyncActor(configuration));
    }

    private void Receives()
    {
        // The snapshot is handled like individual events: available schedule members are added,
        // other schedule members are removed.
        Receive<ClusterEvent.CurrentClusterState>(state =>
        {
            foreach (var member in state.Members)
            {
                if (IsAvailable(member))
                {
                    // AddMember is async and not awaited; its result comes back later as an
                    // AddScheduleMessage.
                    AddMember(member);
                }
                else if (SatisfiesRole(member.Roles))
                {
                    RemoveMember(member);
                }
            }
        });
        // An unreachable schedule member is dropped whatever its status; it is re-added only if it
        // becomes reachable while Up or WeaklyUp.
        Receive<ClusterEvent.UnreachableMember>(p => SatisfiesRole(p.Member.Roles),
            c => RemoveMember(c.Member)
        );
        Receive<ClusterEvent.ReachableMember>(p => IsAvailable(p.Member), c => AddMember(c.Member));
        Receive<ClusterEvent.IMemberEvent>(c =>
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

            // The shutdown cases run after the membership bookkeeping above has already posted any
            // add or remove.
            switch (c)
            {
                // Any schedule-role node leaving, including this node if it has that role, shuts
                // this system down.
                case ClusterEvent.MemberExited when member.HasRole(ServiceRole):
                    CoordinatedShutdown.Get(Context.System)
                        .Run(CoordinatedShutdown.ClusterLeavingReason.Instance);
                    break;
                case ClusterEvent.MemberDowned when _cluster.SelfUniqueAddress.Equals(c.Member.UniqueAddress):
                    _logger.Warning("detect self node downed, will restart system...");
                    CoordinatedShutdown.Get(Context.System)
                        .Run(CoordinatedShutdown.ClusterLeavingReason.Instance);
                    break;
                case ClusterEvent.MemberRemoved when member.HasRole(ServiceRole):
                    _logger.Warning("detect schedule service node is removed, will restart system...");
                    CoordinatedShutdown.Get(Context.System)
                        .Run(CoordinatedShutdown.ClusterLeavingReason.Instance);
                    break;
            }
        });

        Receive<AddScheduleMessage>(p =>
        {
            // GetValueOrDefault gives null for an unknown address, so a first registration always
            // proceeds.
            var originScheduleActor = _scheduleActors.GetValueOrDefault(p.Address);

            // The same actor at the same address is ignored; a different actor at a known address
            // replaces it and receives the full initial sync.
            if (originScheduleActor is not null && originScheduleActor.Equals(p.ScheduleActor))
            {
                _logger.Info("[AddScheduleMessage] scheduler actor: {actor} repeated registration",
                    p.ScheduleActor.Path
                );

                return;
            }

            var registries = GetRegistries();
            // An existing ack record is reused, so packages still pending for this actor keep
            // being retried.
            if (!_scheduleAck.TryGetValue(p.ScheduleActor, out var ack))
            {
                ack = new ScheduleAcks();
                _scheduleAck.Add(p.ScheduleActor, ack);
            }

            // With an empty registry cache no registry message is sent or tracked.
            if (registries.Length > 0)
            {
                var addMsg = new AddTaskProcessorRegistriesMessage
                {
                    Registries = registries
                };
                ack.Add(addMsg);
                p.ScheduleActor.Tell(addMsg);
            }

            var maxCountMsg = new MaxWorkerCountChangeMessage
            {
                Current = MaxTasksPerWorkers
            };
            var maxExecTimeMsg = new TaskMaxExecTimeChangeMessage
            {
                Current = TaskMaxExecTime
            };

            // Registering both limit messages means CheckAckMessage keeps resending them until the
            // schedule actor acknowledges each one.
            ack.Add(maxCountMsg);
            ack.Add(maxExecTimeMsg);

            p.ScheduleActor.Tell(maxCountMsg);
            p.ScheduleActor.Tell(maxExecTimeMsg);
            // The actor is stored before the Quartz sync starts; SyncQuartzTasks is not awaited
            // and finishes asynchronously.
            _scheduleActors[p.Address] = p.ScheduleActor;
            SyncQuartzTasks(ack, p.ScheduleActor);
        });

        Receive<AddTaskProcessorRegistriesAckMessage>(ack =>
        {
            // Completion is by message ID; unknown IDs are ignored inside Complete.
            if (_scheduleAck.TryGetValue(Sender, out var acks))
            {
                DebugAck(nameof(AddTaskProcessorRegistriesMessage), Sender);
                acks.Complete(ack.ID);
            }
        });

        Receive<RemoveScheduleMessage>(p =>
        {
            // All three maps are cleared for the removed actor, so later acks from it are ignored
            // and the metrics cache is not reused.
            if (_scheduleActors.Remove(p.Address, out var scheduleRef))
            {
                _scheduleMetrics.Remove(scheduleRef);
                _scheduleAck.Remove(scheduleRef);
            }
        });

        Receive<CheckConfigurations>(_ =>
        {
            // A missing key yields null and falls back to 5. For example, if the setting changes
            // from 5 to 8, the value is logged, stored and broadcast to every registered actor,
            // with one ack record per actor.
            var currentTaskCount = _config.GetSection(ConfigPath).GetValue<int?>("maxWorkerTasks") ?? 5;

            if (currentTaskCount != MaxTasksPerWorkers)
            {
                _logger.Info("check the maxWorkerTasks has changed. current: {current}, next: {next}",
                    MaxTasksPerWorkers, currentTaskCount
                );

                MaxTasksPerWorkers = currentTaskCount;
                Broadcast(new MaxWorkerCountChangeMessage
                {
                    Current = MaxTasksPerWorkers
                });
            }

            // Handled the same way as the worker count, with a fallback of 3600.
            var maxExecTime = _config.GetSection(ConfigPath).GetValue<int?>("maxExecLimit") ?? 3600;
            if (maxExecTime != TaskMaxExecTime)
            {
                _logger.Info("check the maxExecLimit has changed. current: {current}, next: {next}",
                    TaskMaxExecTime, maxExecTime
                );

                TaskMaxExecTime = maxExecTime;
                Broadcast(new TaskMaxExecTimeChangeMessage
                {
                    Current = TaskMaxExecTime
                });
            }
        });

        Receive<MaxWorkerCountChangeAckMessage>(ack =>
        {
            if (_scheduleAck.TryGetValue(Sender, out var acks))
            {
                DebugAck(nameof(MaxWorkerCountChangeMessage), Sender);
                acks.Complete(ack.ID);
            }
        });

        Receive<TaskMaxExecTimeChangeAckMessage>(ack =>
        {
            if (_scheduleAck.TryGetValue(Sender, out var acks))
            {
                DebugAck(nameof(TaskMaxExecTimeChangeMessage), Sender);
                acks.Complete(ack.ID);
            }
        });

        Receive<RemotingSyncQuartzAckMessage>(ack =>
        {
            if (_scheduleAck.TryGetValue(Sender, out var acks))
            {
                DebugAck(nameof(RemotingSyncQuartzMessage), Sender);
                acks.Complete(ack.ID);
            }
        });

        Receive<CheckAckMessage>(_ =>
        {
            // Skips the scan entirely when no actor has ever been tracked.
            if (_scheduleAck.Count == 0)
            {
                return;
            }

            // One timestamp is used both for the age test and as the new Start. For example, with
            // a package added at t=3s, the check at t=10 sees 7s and skips it, and the check at
            // t=20 sees 17s and resends it with Start=20. At t=30 the difference is exactly 10s,
            // which is not greater than 10, so the next resend happens at t=40.
            var now = DateTime.Now;

            // Self is captured because the ContinueWith callback runs outside the actor, where
            // Self cannot be read.
            var self = Self;
            foreach (var kv in _scheduleAck)
            {
                foreach (var package in kv.Value
                             .GetNonCompletes()
                             .Where(p =>
                             {
                                 // A cleared Message means the package was completed, so there is
                                 // nothing left to resend.
                                 if (p.Message is null)
                                 {
                                     return false;
                                 }

                                 var diff = (now - p.Start);
                                 return diff > TimeSpan.FromSeconds(10);
                             }))
                {
                    _logger.Debug("retry send {message} to {path}", package.Message, kv.Key.Path);

                    // Start is reset after either branch whatever the push outcome, so failed
                    // pushes wait another full interval.
                    if (package.Message!.UseStreaming)
                    {
                        var recipient = kv.Key;
                        Context.PushTo<NeedAckMessage, object>(recipient, package.Message, false, CancellationToken.None)
                            .ContinueWith(t =>
                            {
                                if (t.IsCompletedSuccessfully)
                                {
                                    try
                                    {
                                        var result = t.Result;
                                        // The reply is re-sent to Self with the recipient as
                                        // sender, so the matching ack handler finds the
                                        // recipient's ScheduleAcks through Sender.
                                        self.Tell(result, recipient);
                                    }
                                    catch (Exception)
                                    {
                                        // ignored
                                    }
                                }
                                else
                                {
                                    _logger.Error(t.Exception,
                                        "[CheckAck] using streaming to push message to {recipient} failed",
                                        recipient.Path
                                    );
                                }
                            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                    }
                    else
                    {
                        // Non-streaming messages are resent with the same instance, so the ID and
                        // the ack record match.
                        kv.Key.Tell(package.Message);
                    }

                    package.Start = now;
                }
            }
        });

        Receive<GetMetricsMessage>(_ =>
        {
            // Sender, Context and Self are captured because the PipeTo callbacks run after this
            // handler has returned.
            var sender = Sender;
            var context = Context;
            var self = Self;
            // With several registered nodes, the one picked depends on dictionary enumeration
            // order.
            var scheduleActor = _scheduleActors.Values.FirstOrDefault();
            if (scheduleActor is null)
            {
                sender.Tell(new GetMetricsAckMessage
                {
                    Metrics = ActorRefs.Nobody
                });
                return;
            }

            // use cache
            if (_scheduleMetrics.TryGetValue(scheduleActor, out var metricsActor))
            {
                sender.Tell(new GetMetricsAckMessage
                {
                    Metrics = metricsActor
                });

                return;
            }

            // For a schedule actor at …/user/schedule, this gives …/user/schedule/metrics.
            var metricsPath = scheduleActor.Path / MetricsPath;

            // The Identify answer goes straight to the requester. A found actor is also posted to
            // Self, so the cache is filled on the actor's own thread.
            context.ActorSelection(metricsPath)
                .Ask<ActorIdentity>(new Identify(null))
                .PipeTo(sender, success: p =>
                {
                    IActorRef actorRef;
                    if (p.Subject.IsNobody())
                    {
                        actorRef = ActorRefs.Nobody;
                    }
                    else
                    {
                        actorRef = p.Subject;
                        self.Tell(new AddScheduleMetricsMessage
                        {
                            Schedule = scheduleActor,
                            Metrics = actorRef
                        });
                    }

                    return new GetMetricsAckMessage
                    {
                        Metrics = actorRef
                    };
                }, failure: _ =>
                {
                    // A failed or timed-out Ask is reported as Nobody rather than as an exception.
                    return new GetMetricsAckMessage
                    {
                        Metrics = ActorRefs.Nobody
                    };
                });
        });

        Receive<AddScheduleMetricsMessage>(p =>
        {
            if (!p.Schedule.IsNobody()
                && !p.Metrics.IsNobody())
            {
                // TryAdd keeps the first cached metrics actor if two lookups race.
                _scheduleMetrics.TryAdd(p.Schedule, p.Metrics);
            }
        });

        Receive<GetScheduleMessage>(_ =>
        {
            // Replies Nobody when no schedule node is registered, as GetMetricsMessage does.
            var scheduleActor = _scheduleActors.Values.FirstOrDefault();
            if (scheduleActor is null)
            {
                Sender.Tell(new GetScheduleAckMessage
                {
                    Schedule = ActorRefs.Nobody
                });
            }
            else
            {
                Sender.Tell(new GetScheduleAckMessage
                {
                    Schedule = scheduleActor
                });
            }
        });

        Receive<LoadTaskProcessorRegistriesMessage>(p =>
        {
            var registries = GetRegistries();

            // Creating the ack record here also makes ack replies from this actor accepted, even
            // if it was never registered through AddScheduleMessage.
            if (!_scheduleAck.TryGetValue(p.ScheduleActor, out var ack))
            {
                ack = new ScheduleAcks();
                _scheduleAck.Add(p.ScheduleActor, ack);
            }

            if (registries.Length > 0)
            {
                var addMsg = new AddTaskProcessorRegistriesMessage
                {
                    Registries = registries
                };
                ack.Add(addMsg);
                p.ScheduleActor.Tell(addMsg);
            }
        });
    }

    private Facade.ServiceRegistration.Schedule.TaskProcessorRegistry[] GetRegistries()
    {
        // Copies the shared cache into an array so the messages sent hold a fixed list.
        return TaskProcessorRegistryCache.Cache.ToArray();
    }

    /// <summary>
    /// Sends to every registered schedule actor; only NeedAckMessage instances are tracked for
    /// retry. The same instance and ID go into each actor's separate ScheduleAcks, so Add does not
    /// see a duplicate.
    /// </summary>
    private void Broadcast<T>(T message)
    {
        var byAck = false;
        // Cast through object because T has no constraint that allows a direct conversion.
        var needAck = (object?)message as NeedAckMessage;
        if (needAck != null)
        {
            byAck = true;
        }

        foreach (var scheduleActor in _scheduleActors.Values)
        {
            _logger.Debug("send {name} message to {path}", typeof(T).Name, scheduleActor.Path);

            scheduleActor.Tell(message);
            if (byAck)
            {
                if (!_scheduleAck.TryGetValue(scheduleActor, out var acks))
                {
                    acks = new ScheduleAcks();
                    _scheduleAck.Add(scheduleActor, acks);
                }

                acks.Add(needAck!);
            }
        }
    }

    private bool SatisfiesRole(ImmutableHashSet<string> memberRoles)
    {
        return memberRoles.Contains(ServiceRole);
    }

    private bool IsAvailable(Member member)
    {
        // Only Up or WeaklyUp members with the schedule role count, and this node itself never
        // does.
        if (member.Status is MemberStatus.Up or MemberStatus.WeaklyUp)
        {
            if (SatisfiesRole(member.Roles))
            {
                return member.Address != _cluster.SelfAddress;
            }
        }

        return false;
    }

    private void RemoveMember(Member member)
    {
        // Unknown addresses are ignored; removal is posted as a message rather than done directly.
        if (_scheduleActors.ContainsKey(member.Address))
        {
            _logger.Debug("schedule service offline detected on {path}", member.Address);
            Self.Tell(new RemoveScheduleMessage
            {
                Address = member.Address
            });
        }
    }

    private async Task AddMember(Member member)
    {
        // Self and Context are captured before the await, because they cannot be read once the
        // method resumes outside the actor.
        var self = Self;
        var context = Context;

        // The target is the /user/schedule actor on the member's node.
        var rootActorPath = new RootActorPath(member.Address) / "user" / ServiceRole;
        IActorRef scheduleActor;
        try
        {
            scheduleActor = await context.ActorSelection(rootActorPath)
                .ResolveOne(ScheduleConstants.DefaultTimeout);
            if (scheduleActor == ActorRefs.Nobody)
            {
                _logger.Error("cannot resolve schedule actor: {path}", rootActorPath);

                return;
            }
        }
        catch (ActorNotFoundException e)
        {
            // ResolveOne reports an actor that is missing or does not answer within the timeout
            // through this exception; the member is then simply not registered.
            _logger.Error(e, "cannot resolve schedule actor: {path}", rootActorPath);
            return;
        }

        _logger.Debug("schedule service online detected on {path}", member.Address);
        self.Tell(new AddScheduleMessage
        {
            Address = member.Address,
            ScheduleActor = scheduleActor
        });
    }

    private async Task SyncQuartzTasks(ScheduleAcks acks, IActorRef scheduleRef)
    {
        try
        {
            // Captured before the first await for the same reason as in AddMember.
            var context = Context;
            var self = Self;
            await TaskScheduler.Default.SwitchTo(true);
            _logger.Debug("will synchronize quartz tasks to the schedule service");
            List<ExecutableTaskDTO> tasks;
            try
            {
                tasks = await QuartzEvent.Instance.OnSynchronizeStore().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Synchronize Task Store failed");
                // On a store failure an empty list is still sent, so the schedule side receives an
                // empty sync instead of none.
                tasks = new List<ExecutableTaskDTO>();
            }

            var ack = new RemotingSyncQuartzMessage
            {
                ToBeScheduled = tasks,
                UseStreaming = true
            };
            // Registered before pushing, so a failed push is retried by CheckAckMessage through
            // its streaming branch.
            acks.Add(ack);
            await context.PushTo(scheduleRef, ack, CancellationToken.None, self);
            _logger.Debug("quartz tasks have been sent to the schedule service");
        }
        catch (Exception e)
        {
            _logger.Error(e, "sent to the schedule service failed");
        }
    }

    private void DebugAck(string message, IActorRef remote)
    {
        _logger.Debug("receive ack of {meesage} from {remote}", message, remote.Path);
    }

    /// <summary>
    /// Tick messages sent only by the timers set up in PreStart.
    /// </summary>
    private class CheckConfigurations
    {
    }

    private class CheckAckMessage
    {
    }

    private class AddScheduleMessage
    {
        public Address Address { get; set; } = null!;

        public IActorRef ScheduleActor { get; set; } = null!;
    }

    private class RemoveScheduleMessage
    {
        public Address Address { get; set; } = null!;
    }

    private class AddScheduleMetricsMessage
    {
        public IActorRef Schedule { get; set; } = null!;

        public IActorRef Metrics { get; set; } = null!;
    }

    /// <summary>
    /// Start holds the last send time and is reset on each retry; Complete is set once on
    /// acknowledgement, and Message is cleared at the same time.
    /// </summary>
    private class AckPackage
    {
        public string ID { get; set; } = null!;

        public NeedAckMessage? Message { get; set; }

        public DateTime? Start { get; set; }

        public DateTime? Complete { get; set; }
    }

    private class ScheduleAcks
    {
        /// <summary>
        /// The list keeps insertion order for scanning and the map gives lookup by ID. Packages are
        /// never removed, so completed ones remain in both.
        /// </summary>
        private readonly List<AckPackage> _packages;
        private readonly Dictionary<string, AckPackage> _map;

        public ScheduleAcks()
        {
            _packages = new List<AckPackage>();
            _map = new Dictionary<string, AckPackage>();
        }

        public void Add(NeedAckMessage message)
        {
            lock (_map)
            {
                // A second Add with an already used ID throws, even if the first package has
                // completed.
                if (_map.ContainsKey(message.ID))
                {
                    throw new ArgumentException($"ID {message.ID} has been registered");
                }

                var package = new AckPackage
                {
                    ID = message.ID,
                    Message = message,
                    Start = DateTime.Now
                };
                _map[message.ID] = package;
                _packages.Add(package);
            }
        }

        public void Complete(string id)
        {
            // Null or empty IDs and unknown IDs are ignored, and a repeated ack keeps the first
            // completion time.
            if (!string.IsNullOrEmpty(id))
            {
                lock (_map)
                {
                    if (_map.TryGetValue(id, out var package))
                    {
                        if (!package.Complete.HasValue)
                        {
                            package.Complete = DateTime.Now;
                            package.Message = null;
                        }
                    }
                }
            }
        }

        public IEnumerable<AckPackage> GetNonCompletes()
        {
            lock (_map)
            {
                // Returns a copied list, so callers can iterate outside the lock while other
                // threads keep adding.
                return _packages
                    .Where(p => !p.Complete.HasValue)
                    .ToList();
            }
        }
    }
}
