using SharedMessages.Metrics;

namespace ServiceMonitor.Utils.Metrics
{
    public class AppMetricEventArgs : EventArgs
    {
        public MetricsData MetricsData { get; set; }
    }

    /// <summary>
    /// Hands each collected sample from the collector to the actor system.
    /// </summary>
    public class AppMetricEvent
    {
        private static readonly AppMetricEvent _instance = new AppMetricEvent();

        public static AppMetricEvent GetInstance() => _instance;

        public event EventHandler<AppMetricEventArgs> EventHandler;

        public void Raise(MetricsData metricsData)
        {
            EventHandler?.Invoke(this, new AppMetricEventArgs { MetricsData = metricsData });
        }
    }
}
