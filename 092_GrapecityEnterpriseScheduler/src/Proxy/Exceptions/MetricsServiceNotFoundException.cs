/*
 * Exception that records the host and port where no metrics service was found; its message adds
 * the fixed path /user/schedule/metrics after them.
 */
using System;

namespace Grapecity.Enterprise.Scheduler.Proxy.Exceptions
{
    class MetricsServiceNotFoundException : Exception
    {
        public MetricsServiceNotFoundException(string host, int port)
            : base($"No available metrics service was found at the address: {host}:{port}/user/schedule/metrics")
        {
            Host = host;
            Port = port;
        }

        public string Host { get;}
        public int Port { get;}
    }
}
