/*
 * Waits for and acquires a database lock, with an optional timeout.
 */
using System;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal interface IDbLockFactory
    {
        Task<IDbLock> WaitAndAcquireLock(TimeSpan? timeout);
    }
}
