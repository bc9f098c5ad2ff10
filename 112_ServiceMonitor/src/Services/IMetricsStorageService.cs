using SharedMessages.Metrics;

namespace ServiceMonitor.Services
{
    /// <summary>
    /// Keeps CPU and memory samples per node and service for the three time ranges.
    /// </summary>
    public interface IMetricsStorageService
    {
        void UpdateMetrics(MetricsData metricsData, MetricHistogramType metricsIntevalType);

        Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>> GetMetricsByNodeId(MetricHistogramType metricsType, string nodeId);

        Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>> GetAllMetrics(MetricHistogramType metricsType);

        void StopClearData();
    }
}
