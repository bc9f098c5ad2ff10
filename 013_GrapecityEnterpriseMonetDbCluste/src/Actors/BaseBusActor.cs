/*
 * Spawns, on start, a cluster membership monitor and a quarantine watcher as children, and turns
 * the monitor's member-up, member-down and self-up notifications into overridable hooks. The
 * monitor reports to its parent, so these messages arrive here. Subclasses override OnMemberUp,
 * OnMemberDown and OnSelfUp, which are empty by default.
 */
using Akka.Actor;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using static Grapecity.Enterprise.MonetDb.Cluster.Common.Actors.MonitorClusterStateActor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Actors
{
    internal class BaseBusActor : ReceiveActor
    {
        protected IActorRef _monitorClusterStateActor;
        protected IActorRef _quarantinedMontior;
        protected string[] _monitorRoles;

        public BaseBusActor(string[] monitorRoles)
        {
            _monitorRoles = monitorRoles;
            // A ReceiveActor must register its handlers during construction, so this runs in the
            // constructor rather than in PreStart.
            BaseReceives();
        }

        protected override void PreStart()
        {
            // Child names are fixed, so only one of each can exist under this actor at a time.
            _monitorClusterStateActor = Context.ActorOf(MonitorClusterStateActor.Props(_monitorRoles), "cluster-monitor");
            _quarantinedMontior = Context.ActorOf(Akka.Actor.Props.Create(() => new QuarantinedMonitor()), "quarantined-monitor");
        }

        private void BaseReceives()
        {
            Receive<MemberUpMessage>(up => OnMemberUp(up.NodeInfo, up.ActorRef));
            Receive<MemberDownMessage>(down => OnMemberDown(down.NodeInfo, down.ActorRef));
            Receive<SelfUpMessage>(_ => OnSelfUp());
        }

        protected virtual void OnMemberDown(NodeInfo nodeInfo, IActorRef actorRef)
        {
        }

        protected virtual void OnMemberUp(NodeInfo nodeInfo, IActorRef actorRef)
        {
        }

        protected virtual void OnSelfUp()
        { }
    }
}
