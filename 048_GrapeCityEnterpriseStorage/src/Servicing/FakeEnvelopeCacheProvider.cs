/*
 * Provides caches that store nothing, while still recording key registrations. Each For overload
 * calls the option's parameterless For, so only key definitions are recorded.
 */
using System;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// 空白的卡片缓存提供者，不真正缓存任何东西。
    /// </summary>
    internal sealed class FakeEnvelopeCacheProvider : IEnvelopeCacheProvider, IConfigurableCacheProvider
    {
        /// <summary>
        /// 缓存选项。
        /// </summary>
        private readonly FakeEnvelopeCacheOption _option;

        public FakeEnvelopeCacheProvider(FakeEnvelopeCacheOption option) 
        {
            _option = option;
        }

        /// <summary>
        /// The scope is not used, since the fake cache never checks transactions.
        /// </summary>
        public IEnvelopeCache CreateCache(IEnvelopeCacheScope scope)
        {
            // Each call creates a new cache, and all of them share one option and its
            // registrations.
            return new FakeEnvelopeCache(_option);
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator)
        {
            return _option.For<TEntity>();
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>(
            Func<TEntity, TEntity> valueReplicator,
            Func<Envelope<TEntity>, string> serializer,
            Func<string, Envelope<TEntity>> deserializer)
        {
            return _option.For<TEntity>();
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>() where TEntity : ICloneable
        {
            return _option.For<TEntity>();
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>(
            Func<Envelope<TEntity>, string> serializer, Func<string, Envelope<TEntity>> deserializer) where TEntity : ICloneable
        {
            return _option.For<TEntity>();
        }
    }
}
