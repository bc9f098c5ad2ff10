/*
 * Tracks which other cluster members with one of the monitored roles are Up or WeaklyUp, resolves
 * the actor at /user/bus on each, and reports joins and leaves to the parent as MemberUpMessage
 * and MemberDownMessage. Member events, reachability events and full state snapshots all funnel
 * into AddMember and RemoveMember. These keep two maps in step: member address to bus actor, and
 * bus actor to NodeInfo. A failed resolve asks for a fresh snapshot two seconds later, which
 * retries every available member. The actor also tells the parent when this node itself is Up, and
 * runs coordinated shutdown when this node is downed or the last bootstrap node exits.
 */
using Akka.Actor;
using Akka.Cluster;
using static Akka.Cluster.ClusterEvent;
using Akka.Event;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using Murmur;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Actors
{
    internal class MonitorClusterStateActor : ReceiveActor
    {
        /// <summary>
        /// 发生错误后2秒后再次检测
        /// </summary>
        private readonly TimeSpan RepeatResolveDelay = TimeSpan.FromSeconds(2);

        private readonly Akka.Cluster.Cluster _cluster;
        private readonly ILoggingAdapter _logger;
        private readonly string[] _monitorRoles;
        /// <summary>
        /// Keyed by the resolved bus actor, this holds the NodeInfo sent in MemberUpMessage so the
        /// same object is sent back on removal.
        /// </summary>
        private readonly Dictionary<IActorRef, NodeInfo> _actorNodeMap;
        /// <summary>
        /// Keyed by member address. An entry here means the member has already been announced up,
        /// which makes AddMember idempotent.
        /// </summary>
        private readonly Dictionary<Address, IActorRef> _monitorActors;
        /// <summary>
        /// Only the most recently scheduled retry is kept, and PostStop cancels it.
        /// </summary>
        private ICancelable _repeatResolveCancelable;

        public MonitorClusterStateActor(string[] monitorRoles)
        {
            _cluster = Akka.Cluster.Cluster.Get(Context.System);
            _logger = Logging.GetLogger(Context);
            _monitorRoles = monitorRoles;
            _actorNodeMap = new Dictionary<IActorRef, NodeInfo>();
            _monitorActors = new Dictionary<Address, IActorRef>();
            Receives();
        }

        protected override void PreStart()
        {
            // With the default initial-state mode, the cluster first sends a CurrentClusterState
            // snapshot, then member and reachability events as they happen.
            _cluster.Subscribe(Self, new[] { typeof(IMemberEvent), typeof(IReachabilityEvent) });
        }

        protected override void PostStop()
        {
            _cluster.Unsubscribe(Self);
            _repeatResolveCancelable?.Cancel();
        }

        public static Props Props(string[] monitorRoles) => Akka.Actor.Props.Create(() => new MonitorClusterStateActor(monitorRoles));

        private void Receives()
        {
            // Handles both the initial snapshot and retry snapshots. Available members are added,
            // and known ones are skipped. Members that have a monitored role but are not available
            // are removed.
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
            Receive<DetectCurrentClusterState>(_ => _cluster.SendCurrentClusterState(Self));
            // Unreachable members with a monitored role are reported down. When they become
            // reachable again and are still Up or WeaklyUp, they are re-added. If a predicate
            // fails, this clause does not handle the message.
            Receive<UnreachableMember>(p => SatisfiesRole(p.Member.Roles), e => RemoveMember(e.Member));
            Receive<ReachableMember>(p => IsAvailable(p.Member), e => AddMember(e.Member));
            Receive<IMemberEvent>(e =>
            {
                // SelfUpMessage is sent before AddMember runs. This node is never added, because
                // IsAvailable excludes its own address.
                if (e is MemberUp memberUp && memberUp.Member.Address == _cluster.SelfAddress)
                {
                    Context.Parent.Tell(new SelfUpMessage());
                }
                var member = e.Member;
                if (IsAvailable(member))
                {
                    AddMember(member);
                }
                else if (SatisfiesRole(member.Roles))
                {
                    RemoveMember(member);
                }

                // Acts only when a bootstrap node other than this one exits and this node has no
                // bootstrap role. In that case, if no Up or WeaklyUp member still has the
                // bootstrap role, this node runs coordinated shutdown.
                if (e is MemberExited)
                {
                    if (member.HasRole("bootstrap"))
                    {
                        if (!_cluster.SelfUniqueAddress.Equals(e.Member.UniqueAddress))
                        {
                            if (!_cluster.SelfRoles.Contains("bootstrap"))
                            {
                                var members = _cluster.State.Members
                                    .Where(m => m.Status == MemberStatus.Up || m.Status == MemberStatus.WeaklyUp)
                                    .SelectMany(p => p.Roles);
                                if (!members.Contains("bootstrap"))
                                {
                                    _logger.Warning("detect all {bootstrap} nodes have exited, will restart system...", "bootstrap");
                                    CoordinatedShutdown.Get(Context.System).Run(CoordinatedShutdown.ClusterLeavingReason.Instance);
                                }
                            }
                        }
                    }
                }
                else if (e is MemberDowned)
                {
                    // Only a downed member that is this node itself triggers shutdown. Other
                    // downed members only go through the removal above.
                    if (_cluster.SelfUniqueAddress.Equals(e.Member.UniqueAddress))
                    {
                        _logger.Warning("detect self node downed, will restart system...");
                        CoordinatedShutdown.Get(Context.System).Run(CoordinatedShutdown.ClusterLeavingReason.Instance);
                    }
                }
            });
        }

        /// <summary>
        /// With no monitored roles configured, no member matches, so nothing is ever added or
        /// removed. Otherwise one shared role is enough: roles {a} against member roles {a, b}
        /// match.
        /// </summary>
        private bool SatisfiesRole(ImmutableHashSet<string> memberRoles)
        {
            if (_monitorRoles == null || _monitorRoles.Length == 0)
            {
                return false;
            }
            return _monitorRoles.Any(role => memberRoles.Contains(role));
        }

        private bool IsAvailable(Member member) 
            => (member.Status == MemberStatus.Up || member.Status == MemberStatus.WeaklyUp) && SatisfiesRole(member.Roles) && member.Address != _cluster.SelfAddress;

        private void RemoveMember(Member member)
        {
            // Only a member that was added earlier is reported, so repeated unreachable or down
            // events for the same address send at most one MemberDownMessage.
            if (_monitorActors.Remove(member.Address, out var actorRef))
            {
                _logger.Debug("{role} node offline detected on {path}", member.Roles.FirstOrDefault(), member.Address);
                _actorNodeMap.Remove(actorRef, out var nodeInfo);
                Context.Parent.Tell(new MemberDownMessage { NodeInfo = nodeInfo, ActorRef = actorRef });
            }
        }

        private void AddMember(Member member)
        {
            if (_monitorActors.ContainsKey(member.Address))
            {
                return;
            }
            IActorRef actor;
            var sql = new RootActorPath(member.Address) / "user" / "bus";
            try
            {
                // Blocks this actor for up to five seconds while the remote actor is resolved, and
                // no other message is processed meanwhile.
                actor = Context.ActorSelection(sql).ResolveOne(TimeSpan.FromSeconds(5)).GetAwaiter().GetResult();
                if (actor.IsNobody())
                {
                    _logger.Error("cannot resolve bus actor on {role} node at {path}, will retry in {s}.", member.Roles.FirstOrDefault(), sql, RepeatResolveDelay);
                    // Retries by asking for a fresh cluster snapshot, so every available member is
                    // checked again, not only this one.
                    _repeatResolveCancelable = Context.System.Scheduler.ScheduleTellOnceCancelable(RepeatResolveDelay, Self, new DetectCurrentClusterState(), Self);
                    return;
                }
            }
            catch(ActorNotFoundException ex)
            {
                _logger.Error(ex, "cannot resolve bus actor on {role} node at {path}, will retry in {s}.", member.Roles.FirstOrDefault(), sql, RepeatResolveDelay);
                _repeatResolveCancelable = Context.System.Scheduler.ScheduleTellOnceCancelable(RepeatResolveDelay, Self, new DetectCurrentClusterState(), Self);
                return;
            }
            _logger.Debug("{role} node online detect on {path}", member.Roles.FirstOrDefault(), member.Address);
            var nodeInfo = new NodeInfo { ID = GenerateId(member), Role = member.Roles.FirstOrDefault(), Address = member.Address };
            _monitorActors.Add(member.Address, actor);
            _actorNodeMap.Add(actor, nodeInfo);
            Context.Parent.Tell(new MemberUpMessage { NodeInfo = nodeInfo, ActorRef = actor });
            return;
        }

        /// <summary>
        /// Derives a stable ID from the member's unique address, which includes the node's uid. The
        /// 128-bit Murmur hash of its UTF-8 bytes fills exactly the 16 bytes a Guid needs. The same
        /// node incarnation always gets the same ID, and a restarted node at the same address gets
        /// a new one.
        /// </summary>
        private static string GenerateId(Member member)
        {
            using var hasher = MurmurHash.Create128();
            var guid = new Guid(hasher.ComputeHash(Encoding.UTF8.GetBytes(member.UniqueAddress.ToString())));
            return guid.ToString();
        }

        public class MemberDownMessage
        {
            public NodeInfo NodeInfo { get; set; }

            public IActorRef ActorRef { get; set; }
        }

        public class MemberUpMessage
        {
            public NodeInfo NodeInfo { get; set; }

            public IActorRef ActorRef { get; set; }
        }

        public class SelfUpMessage
        {

        }

        private class DetectCurrentClusterState
        {
        }
    }
}
