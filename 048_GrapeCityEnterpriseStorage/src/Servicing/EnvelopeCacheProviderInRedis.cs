/*
 * Creates the Redis client used by the envelope cache from the option and hands out caches, one
 * per scope, that all share it. The constructor connects with or without a user name depending on
 * whether one was configured, sets a retry count and a default expiry, and logs the expiry in
 * whole minutes. The For overloads pass entity registration on to the option, which stores the
 * serializers and custom keys that the caches read.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NewLife.Caching;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal sealed class EnvelopeCacheProviderInRedis : IEnvelopeCacheProvider, IConfigurableCacheProvider
    {
        private readonly InRedisEnvelopeCacheOption _option;
        private readonly NewLife.Caching.Redis _redis;

        public EnvelopeCacheProviderInRedis(InRedisEnvelopeCacheOption option)
        {
            _option = option;
            // An empty or null user selects the client constructor without a user name.
            if (string.IsNullOrEmpty(_option.User))
            {
                _redis = new NewLife.Caching.Redis(_option.Server, _option.Password, _option.DatabaseNumber);
            }
            else
            {
                _redis = new NewLife.Caching.Redis(_option.Server, _option.User, _option.Password, _option.DatabaseNumber);
            }

            _redis.MaxMessageSize = 64 * 1024 * 1024;  // 默认设置 64MB，业务对象缓存可能会大一些
            _redis.Retry = 2;
            // Default expiry for the client; it is the same value the cache passes to each Set.
            _redis.Expire = _option.SlidingExpiryTimeoutInSeconds;
            // Integer division: the default 180 seconds logs as 3, and 90 seconds would log as 1.
            _option.Logger.LogInformation("Redis envelope cache is {@enabled} with sliding-expiry-timeout set to {@timeout} minutes.", "enabled", _option.SlidingExpiryTimeoutInSeconds / 60);
        }

        public IEnvelopeCache CreateCache(IEnvelopeCacheScope scope)
        {
            // Every cache gets the same client and option; only the scope differs.
            return new EnvelopeCacheInRedis(_option, scope, _redis);
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator)
        {
            // Registers TEntity with the option's default serializer pair.
            return _option.For<TEntity>();
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator, Func<Envelope<TEntity>, string> serializer, Func<string, Envelope<TEntity>> deserializer)
        {
            // Passes the custom serializer pair on; the option ignores the pair when either
            // function is null.
            return _option.For<TEntity>(serializer, deserializer);
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>() where TEntity : ICloneable
        {
            return _option.For<TEntity>();
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<Envelope<TEntity>, string> serializer, Func<string, Envelope<TEntity>> deserializer) where TEntity : ICloneable
        {
            return _option.For<TEntity>(serializer, deserializer);
        }
    }
}
