using System;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// An acquired cross-instance lock; disposing it releases the lock.
    /// </summary>
    internal interface IDbLock : IDisposable
    {
    }
}
