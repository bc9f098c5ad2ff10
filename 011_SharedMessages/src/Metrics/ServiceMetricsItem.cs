/*
 * Holds the same sample as ServiceMetrics minus the service name, using properties instead of
 * fields; no parameterless constructor is declared.
 */
using System;

namespace SharedMessages.Metrics;

public class ServiceMetricsItem
{
    public DateTime DateTime { get; set; }
    public Double CpuUsage { get; set; }
    public Double MemUsage { get; set; }


    public ServiceMetricsItem(DateTime dateTime, Double cpuUsage, Double memUsage)
    {
        DateTime = dateTime;
        CpuUsage = cpuUsage;
        MemUsage = memUsage;
    }
}
