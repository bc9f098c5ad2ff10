using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Tools.Client;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using ServiceMonitor.Services;
using static Akka.Cluster.ClusterEvent;

namespace ServiceMonitor.Actors.Local
{
    /// <summary>
    /// Follows the cluster's members and marks the known nodes Up or Down by their address.
    /// </summary>
    public class MemberStateListener : ReceiveActor
    {
        private readonly INodeDao _nodeDao;
        private readonly Cluster _cluster = Cluster.Get(Context.System);

        public MemberStateListener(IServiceProvider serviceProvider)
        {
            _nodeDao = serviceProvider.GetService<INodeDao>();
            Receive<MemberUp>(e => Mark(e.Member.Address, "Up"));
            Receive<MemberRemoved>(e => Mark(e.Member.Address, "Down"));
            Receive<UnreachableMember>(e => Mark(e.Member.Address, "Unreachable"));
            Receive<ReachableMember>(e => Mark(e.Member.Address, "Up"));
            Receive<IMemberEvent>(e => Log.Debug($"Cluster member {e.Member.Address} is {e.Member.Status}."));
        }

        protected override void PreStart()
        {
            _cluster.Subscribe(Self, SubscriptionInitialStateMode.InitialStateAsEvents, typeof(IMemberEvent), typeof(UnreachableMember), typeof(ReachableMember));
        }

        protected override void PostStop()
        {
            _cluster.Unsubscribe(Self);
        }

        private void Mark(Address address, string status)
        {
            Log.Information($"Cluster member {address} is {status}.");
            var node = _nodeDao?.GetAll().FirstOrDefault(n => n.Host == address.Host && n.Port == address.Port?.ToString());
            if (node == null || node.Status == status) return;
            node.Status = status;
            _nodeDao.Update(node);
        }

        public static Props CreateProps(IServiceProvider serviceProvider) => Props.Create(() => new MemberStateListener(serviceProvider));
    }

    /// <summary>
    /// Logs the samples handed to the actor system, at debug level.
    /// </summary>
    public class MetricListener : ReceiveActor
    {
        public MetricListener()
        {
            Receive<SharedMessages.Metrics.MetricsData>(m => Log.Debug($"Metrics of node {m.MetricsId}: {string.Join(", ", m.ServicesMetricses.Select(s => $"{s.ServiceName} cpu {s.CpuUsage:F1}% mem {s.MemUsage:F1}%"))}"));
        }

        protected override void PreStart() => Context.System.EventStream.Subscribe(Self, typeof(SharedMessages.Metrics.MetricsData));

        protected override void PostStop() => Context.System.EventStream.Unsubscribe(Self);

        public static Props CreateProps() => Props.Create(() => new MetricListener());
    }

    /// <summary>
    /// Keeps the primary informed of the server clients that come and go through the receptionist.
    /// </summary>
    public class ReceptionistListener : ReceiveActor
    {
        private readonly IActorRef _receptionist;

        public ReceptionistListener(IActorRef receptionist)
        {
            _receptionist = receptionist;
            Receive<ClusterClients>(c => Log.Information($"Cluster clients: {string.Join(", ", c.ClusterClientsList.Select(a => a.Path.ToString()))}"));
            Receive<ClusterClientUp>(c => Log.Information($"Cluster client {c.ClusterClient.Path} is up."));
            Receive<ClusterClientUnreachable>(c => Log.Warning($"Cluster client {c.ClusterClient.Path} is unreachable."));
        }

        protected override void PreStart() => _receptionist.Tell(SubscribeClusterClients.Instance);

        protected override void PostStop() => _receptionist.Tell(UnsubscribeClusterClients.Instance);
    }
}
