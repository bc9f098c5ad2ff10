using App.Metrics;
using App.Metrics.Histogram;

namespace ServiceMonitor
{
    /// <summary>
    /// The histograms CPU and memory samples are fed into, per node, service and time range.
    /// </summary>
    public static class SystemUsageMetricsRegistry
    {
        public const string ContextName = "servicesMetrics";

        public static class Histograms
        {
            public static readonly HistogramOptions CpuUsage = new HistogramOptions
            {
                Context = ContextName,
                Name = "cpu usage",
                MeasurementUnit = Unit.Percent
            };

            public static readonly HistogramOptions MemUsage = new HistogramOptions
            {
                Context = ContextName,
                Name = "memory usage",
                MeasurementUnit = Unit.Percent
            };
        }

        /// <summary>
        /// Mean CPU and memory usage of one service.
        /// </summary>
        public class ServiceMetricsValue
        {
            public ServiceMetricsValue(double cpuUsage, double memUsage)
            {
                CpuUsage = cpuUsage;
                MemUsage = memUsage;
            }

            public double CpuUsage { get; set; }

            public double MemUsage { get; set; }
        }
    }
}
