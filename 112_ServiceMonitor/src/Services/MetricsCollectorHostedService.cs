using System.Diagnostics;
using Hardware.Info;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using ServiceMonitor.Utils;
using ServiceMonitor.Utils.Metrics;
using SharedMessages.Metrics;

namespace ServiceMonitor.Services
{
    /// <summary>
    /// Every second, on the second, samples the CPU and memory share of each running service, of the
    /// monitor itself and of the whole machine ("Total"), and hands the sample on. The storage keeps
    /// these as one-minute data and averages them into 15- and 30-minute rows every 5 and 10 seconds.
    /// </summary>
    public class MetricsCollectorHostedService : BackgroundService
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IHardwareInfo _hardwareInfo = new HardwareInfo();
        private readonly Dictionary<int, (TimeSpan cpu, DateTime at)> _lastCpu = new Dictionary<int, (TimeSpan, DateTime)>();

        public MetricsCollectorHostedService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                var now = DateTime.Now;
                var wait = 1000 - now.Millisecond;
                await Task.Delay(wait, stoppingToken);
                try
                {
                    AppMetricEvent.GetInstance().Raise(Collect(DateTime.Now));
                }
                catch (Exception e)
                {
                    Log.Error(e, "Collect metrics failed.");
                }
            }
        }

        public MetricsData Collect(DateTime at)
        {
            at = at.AddTicks(-(at.Ticks % TimeSpan.TicksPerSecond));
            _hardwareInfo.RefreshMemoryStatus();
            _hardwareInfo.RefreshCPUList(true, 200);
            double totalMemory = _hardwareInfo.MemoryStatus.TotalPhysical;

            var samples = new List<ServiceMetrics>();
            var processes = Monitor.Services.Values
                .Where(s => s.Process != null && s.Status == ServiceStatus.Start)
                .Select(s => (s.Config.Name, s.Process))
                .Append(("Monitor", Process.GetCurrentProcess()));
            foreach (var (name, process) in processes)
            {
                try
                {
                    process.Refresh();
                    if (process.HasExited) continue;
                    samples.Add(new ServiceMetrics(name, at, CpuShare(process), totalMemory == 0 ? 0 : 100.0 * process.WorkingSet64 / totalMemory));
                }
                catch (InvalidOperationException)
                {
                    // The process ended while it was sampled.
                }
            }

            var cpu = _hardwareInfo.CpuList.Count == 0 ? 0 : _hardwareInfo.CpuList.Average(c => (double)c.PercentProcessorTime);
            var usedMemory = totalMemory == 0 ? 0 : 100.0 * (totalMemory - _hardwareInfo.MemoryStatus.AvailablePhysical) / totalMemory;
            samples.Add(new ServiceMetrics("Total", at, cpu, usedMemory));

            return new MetricsData(LocalNodeId(), samples);
        }

        private double CpuShare(Process process)
        {
            var cpu = process.TotalProcessorTime;
            var now = DateTime.UtcNow;
            double share = 0;
            if (_lastCpu.TryGetValue(process.Id, out var last) && now > last.at)
            {
                share = 100.0 * (cpu - last.cpu).TotalMilliseconds / (now - last.at).TotalMilliseconds / Environment.ProcessorCount;
            }
            _lastCpu[process.Id] = (cpu, now);
            return Math.Max(0, Math.Min(100, share));
        }

        /// <summary>
        /// The primary knows its own node id; a secondary names itself by address and the primary
        /// maps that to the node's id.
        /// </summary>
        private string LocalNodeId()
        {
            var cluster = ConfigManager.ServicesConfig.Cluster;
            var node = _serviceProvider.GetService<INodeDao>()?.GetAll().FirstOrDefault(n => n.Role == cluster.Role && n.Host == cluster.Host && n.Port == cluster.Port);
            return node?.Id ?? $"{cluster.Host}:{cluster.Port}";
        }
    }
}
