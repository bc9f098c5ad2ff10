using Akka.Actor;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using ServiceMonitor.Services;
using ServiceMonitor.Utils;
using SharedMessages.Metrics;

namespace ServiceMonitor.Actors.Local
{
    /// <summary>
    /// Takes each sample: the primary stores it (a secondary's sample is first given its node id by
    /// address), a secondary sends it on to the primary's AppMetrics actor.
    /// </summary>
    public class AppMetricsSenderActor : ReceiveActor
    {
        public const string Path = "AppMetrics";

        private readonly IServiceProvider _serviceProvider;

        public AppMetricsSenderActor(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            Receive<MetricsData>(Handle);
        }

        private void Handle(MetricsData data)
        {
            Context.System.EventStream.Publish(data);
            var cluster = ConfigManager.ServicesConfig.Cluster;
            if ("primary".Equals(cluster.Role, StringComparison.OrdinalIgnoreCase))
            {
                var nodeDao = _serviceProvider.GetService<INodeDao>();
                var node = nodeDao?.GetById(data.MetricsId) ?? nodeDao?.GetAll().FirstOrDefault(n => $"{n.Host}:{n.Port}" == data.MetricsId);
                if (node != null) data.MetricsId = node.Id;
                try
                {
                    _serviceProvider.GetService<IMetricsStorageService>()?.UpdateMetrics(data, MetricHistogramType.Min_1);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Store metrics failed.");
                }
            }
            else if (cluster.PrimaryNode != null)
            {
                Context.ActorSelection($"akka.tcp://GrapecityCyravex@{cluster.PrimaryNode.Host}:{cluster.PrimaryNode.Port}/user/{Path}").Tell(data);
            }
        }

        public static Props CreateProps(IServiceProvider serviceProvider) => Props.Create(() => new AppMetricsSenderActor(serviceProvider));
    }
}
