/*
 * Options for a Redis envelope cache: server, optional user, password and database number, a
 * sliding expiry in whole seconds, a logger, and per-entity registration with the default or a
 * per-entity string serializer pair. SetDefaultSerializer takes an object-to-string pair whose
 * deserializer also receives the target Type.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using System;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    public interface IInRedisEnvelopeCacheOption
    {
        IInRedisEnvelopeCacheOption UseDatabase(string server, string password, int databaseNumber);
        IInRedisEnvelopeCacheOption UseDatabase(string server, string user, string password, int databaseNumber);
        IInRedisEnvelopeCacheOption SetSlidingExpiryTimeout(int seconds);
        IInRedisEnvelopeCacheOption SetLogger(ILogger logger);

        IEnvelopeCacheRegister<TEntity> For<TEntity>();
        IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<Envelope<TEntity>, string> serializer, Func<string, Envelope<TEntity>> deserializer);
        IInRedisEnvelopeCacheOption SetDefaultSerializer(Func<object, string> serializer, Func<string, Type, object> deserializer);
    }
}
