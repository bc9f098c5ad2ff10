/*
 * One sample for a named service at a point in time, with CPU and memory usage as doubles; the
 * constructor sets the public fields, which stay writable.
 */
using System;

namespace SharedMessages.Metrics;

public class ServiceMetrics
{
    public string ServiceName;
    public DateTime DateTime;
    public Double CpuUsage;
    public Double MemUsage;


    public ServiceMetrics(string serviceName, DateTime dateTime, Double cpuUsage, Double memUsage)
    {
        ServiceName = serviceName;
        DateTime = dateTime;
        CpuUsage = cpuUsage;
        MemUsage = memUsage;
    }
}
