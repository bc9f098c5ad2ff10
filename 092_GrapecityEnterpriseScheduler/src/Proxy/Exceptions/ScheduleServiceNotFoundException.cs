/*
 * Exception that records the host and port at which no schedule service was found, and exposes
 * both as read-only properties next to the message.
 */
using System;

namespace Grapecity.Enterprise.Scheduler.Proxy.Exceptions
{
    public class ScheduleServiceNotFoundException : Exception
    {
        public ScheduleServiceNotFoundException(string host, int port)
            : base($"No available schedule service was found at the address: {host}:{port}")
        {
            Host = host;
            Port = port;
        }

        public string Host { get; }
        public int Port { get; }
    }
}
