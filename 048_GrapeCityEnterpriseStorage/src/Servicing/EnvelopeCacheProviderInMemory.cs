/*
 * Owns one size-limited MemoryCache and passes it to every EnvelopeCacheInMemory made by
 * CreateCache. All caches therefore share entries, while each one checks transactions against its
 * own scope. The For overloads pass type registrations to the shared option, which the caches read
 * on each call.
 */
using System;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// 基于 MemoryCache 的卡片缓存提供者。
    /// </summary>
    internal sealed class EnvelopeCacheProviderInMemory : IEnvelopeCacheProvider, IConfigurableCacheProvider
    {
        /// <summary>
        /// 控制缓存数据项目的过期清理默认间隔。
        /// </summary>
        private const int EXPIRATION_SCAN_FREQUENCY_IN_SECS = 60;

        /// <summary>
        /// 访问基于内存的缓存选项。
        /// </summary>
        private readonly InMemoryEnvelopeCacheOption _option;

        /// <summary>
        /// 用于缓存卡片以及相关数据的缓存对象。
        /// </summary>
        private readonly MemoryCache _memCache;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public EnvelopeCacheProviderInMemory(InMemoryEnvelopeCacheOption option)
        {
            // The size limit is read once, here, so SetMaxMemoryUsage must be called before
            // construction to take effect. Because a SizeLimit is set, MemoryCache requires every
            // entry to carry a Size, and the cache options supply one.
            _option = option;

            // 创建卡片缓存
            _memCache = new MemoryCache(new MemoryCacheOptions()
            {
                // 检查是否过期的时间间隔
                ExpirationScanFrequency = TimeSpan.FromSeconds(EXPIRATION_SCAN_FREQUENCY_IN_SECS),
                // 卡片缓存尺寸上限
                SizeLimit = _option.MaxMemoryUsageInBytes
            });

            // The MB figure uses integer division: the default 104857600 bytes logs as 100.
            _option.Logger.LogInformation(
                "In-memory envelope cache is {@enabled} with size limited to {@limit} MB, sliding-expiry-timeout set to {@timeout} minutes.",
                "enabled", (int)(_option.MaxMemoryUsageInBytes / 1024 / 1024),
                (int)_option.SlidingExpiryTimeout.TotalMinutes);
        }

        public IEnvelopeCache CreateCache(IEnvelopeCacheScope scope)
        {
            // Each call returns a new cache over the same MemoryCache and option.
            return new EnvelopeCacheInMemory(_option, _memCache, scope);
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator)
        {
            return _option.For<TEntity>(valueReplicator);
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>(
            Func<TEntity, TEntity> valueReplicator,
            Func<Envelope<TEntity>, string> serializer,
            Func<string, Envelope<TEntity>> deserializer)
        {
            // Registers the replicator through the option, the same as the one-argument overload.
            return _option.For<TEntity>(valueReplicator);
        }

        /// <summary>
        /// For ICloneable types the option registers Clone as the replicator.
        /// </summary>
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
