/*
 * Three histogram ranges; Min_1 is zero, so it is the default value.
 */
namespace SharedMessages.Metrics;

public enum MetricHistogramType
{
    Min_1,
    Min_15,
    Min_30
}
