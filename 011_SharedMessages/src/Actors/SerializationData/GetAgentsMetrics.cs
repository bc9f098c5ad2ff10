/*
 * Metrics query over three MetricHistogramType values; unset, it defaults to Min_1.
 */
using Metric = SharedMessages.Metrics;

namespace SharedMessages.Actors.SerializationData;

public sealed class GetAgentsMetrics : BaseMessage
{
    public Metric.MetricHistogramType TimeRange;
}
