/*
 * Builds envelope cache providers. Each method creates a default option object, lets the caller's
 * optional delegate adjust it, and passes it to either the in-memory or the Redis provider
 * constructor.
 */
using System;
using GrapeCity.Enterprise.Storage.Servicing;

namespace GrapeCity.Enterprise.Storage
{
    /// <summary>
    /// 缓存区管理器的预设集合，分为以下几种
    /// InMemory - 使用内存缓存
    /// InRedis - 使用外部Redis缓存
    /// </summary>
    public static class PresetEnvelopeCacheProviders
    {

        /// <summary>
        /// 创建使用内存缓存的EnvelopeCacheProvider
        /// </summary>
        /// <param name="options">设置</param>
        public static IEnvelopeCacheProvider CreateInMemoryEnvelopeCacheProvider(Action<IInMemoryEnvelopeCacheOption> options)
        {
            var config = new InMemoryEnvelopeCacheOption();

            // A null delegate is allowed, and the provider then gets the option object as
            // constructed.
            options?.Invoke(config);

            return new EnvelopeCacheProviderInMemory(config);
        }

        /// <summary>
        /// 创建使用外部Redis缓存的EnvelopeCacheProvider
        /// </summary>
        /// <param name="options">设置</param>
        public static IEnvelopeCacheProvider CreateInRedisEnvelopeCacheProvider(Action<IInRedisEnvelopeCacheOption> options)
        {
            var config = new InRedisEnvelopeCacheOption();

            // The delegate only sees the IInRedisEnvelopeCacheOption interface, but the concrete
            // option object is what reaches the provider.
            options?.Invoke(config);

            return new EnvelopeCacheProviderInRedis(config);
        }
    }
}
