/*
 * Starts cache registration for an entity type and returns a register for its keys. The entity
 * value is copied by a given replicator, while ICloneable entities need no replicator. Optional
 * string serializer and deserializer pairs convert whole envelopes.
 */
using System;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal interface IConfigurableCacheProvider
    {
        IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator);
        IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator, Func<Facade.Envelope<TEntity>, string> serializer, Func<string, Facade.Envelope<TEntity>> deserializer);
        IEnvelopeCacheRegister<TEntity> For<TEntity>() where TEntity : ICloneable;
        IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<Facade.Envelope<TEntity>, string> serializer, Func<string, Facade.Envelope<TEntity>> deserializer) where TEntity : ICloneable;
    }
}
