/*
 * Groups per-service metrics under one id; the constructor stores the given list reference as is,
 * with no copy and no null check.
 */
using System.Collections.Generic;

namespace SharedMessages.Metrics;

public class MetricsData
{
    public string MetricsId;
    public IList<ServiceMetrics> ServicesMetricses;
        
        

    public MetricsData(string metricsId, IList<ServiceMetrics> servicesMetrics)
    {
        MetricsId = metricsId;
        ServicesMetricses = servicesMetrics;
    }
}
