/*
 * Named lock returned as an IDisposable; one overload adds a timeout.
 */
using System;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IDistributedCacheLock
    {
        IDisposable Acquire(string name);
        IDisposable Acquire(string name, TimeSpan timeoutAfter);
    }
}
