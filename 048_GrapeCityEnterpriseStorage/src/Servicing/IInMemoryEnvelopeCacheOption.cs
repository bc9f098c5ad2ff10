/*
 * Options for an in-memory envelope cache: a memory cap in megabytes as a ushort, so at most
 * 65535, a sliding expiry, a logger, and per-entity registration by replicator or by ICloneable.
 */
using Microsoft.Extensions.Logging;
using System;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    public interface IInMemoryEnvelopeCacheOption
    {
        IInMemoryEnvelopeCacheOption SetMaxMemoryUsage(ushort sizeInMB);
        IInMemoryEnvelopeCacheOption SetSlidingExpiryTimeout(TimeSpan timespan);
        IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator);
        IEnvelopeCacheRegister<TEntity> For<TEntity>() where TEntity : ICloneable;
        IInMemoryEnvelopeCacheOption SetLogger(ILogger logger);
    }
}
