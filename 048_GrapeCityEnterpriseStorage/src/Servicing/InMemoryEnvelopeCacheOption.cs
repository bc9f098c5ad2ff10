/*
 * Configures the in-memory cache: size limit, sliding expiry, logger, a replicator per entity type
 * and key registrations. The setters return this for chaining and keep the previous value when the
 * input is null or out of range. The provider reads the size limit at construction; each cache
 * reads the expiry, replicators and registrations.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// 基于内存的卡片缓存选项。
    /// </summary>
    internal class InMemoryEnvelopeCacheOption
        : IInMemoryEnvelopeCacheOption
    {
        /// <summary>
        /// 默认的最大内存占用 100 MB。
        /// </summary>
        private const int DEFAULT_MAX_MEMORY_USAGE_MB = 100;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public InMemoryEnvelopeCacheOption()
        {
        }

        /// <summary>
        /// Typed replicators are wrapped as object-to-object functions, so the cache can look them
        /// up by Type and call them.
        /// </summary>
        private readonly Dictionary<Type, Func<object, object>> _replicators =
            new Dictionary<Type, Func<object, object>>();
        /// <summary>
        /// 卡片复制器。
        /// </summary>
        public IReadOnlyDictionary<Type, Func<object, object>> EntityReplicators => _replicators;

        private readonly Dictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>> _registrations =
            new Dictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>>();
        /// <summary>
        /// 注册实体类型后的卡片类型集合。
        /// </summary>
        public IReadOnlyDictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>> Registrations => _registrations;

        /// <summary>
        /// 日志记录器。
        /// </summary>
        public ILogger Logger { get; private set; } = NullLogger.Instance;

        /// <summary>
        /// 允许基于内存的缓存使用的最大值（单位字节）。
        /// </summary>
        public long MaxMemoryUsageInBytes { get; private set; } = DEFAULT_MAX_MEMORY_USAGE_MB * 1024 * 1024;

        /// <summary>
        /// 设置滑动过期时限。
        /// </summary>
        public TimeSpan SlidingExpiryTimeout { get; private set; } = TimeSpan.FromMinutes(3);

        /// <summary>
        /// 为日志注册记录器。
        /// </summary>
        public IInMemoryEnvelopeCacheOption SetLogger(ILogger logger)
        {
            // A null logger keeps the current one.
            if (logger != null)
                Logger = logger;
            return this;
        }

        /// <summary>
        /// 配置最大可使用的内存大小。
        /// </summary>
        public IInMemoryEnvelopeCacheOption SetMaxMemoryUsage(ushort sizeInMB)
        {
            // Values below 10 MB are ignored, for example 5 leaves the limit unchanged, while 50
            // gives 52428800 bytes. The long factors keep the product from overflowing int at the
            // ushort maximum of 65535 MB.
            if (sizeInMB >= 10)
                MaxMemoryUsageInBytes = sizeInMB * 1024L * 1024L;
            return this;
        }

        /// <summary>
        /// 设置滑动过期的超时时间，默认 3 分钟。
        /// </summary>
        public IInMemoryEnvelopeCacheOption SetSlidingExpiryTimeout(TimeSpan timespan)
        {
            // Timeouts shorter than one minute are ignored and the current value is kept.
            if (timespan >= TimeSpan.FromMinutes(1))
                SlidingExpiryTimeout = timespan;
            return this;
        }

        /// <summary>
        /// 注册指定类型的卡片键名构造器。
        /// </summary>
        public IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator)
        {
            // A null replicator leaves any earlier one for the type in place; a non-null one
            // replaces it.
            if (valueReplicator != null)
            {
                _replicators[typeof(TEntity)] = (object source) =>
                {
                    // Null passes through without calling the typed replicator.
                    return source == null ? null : valueReplicator((TEntity)source);
                };
            }
            return new EnvelopeCacheRegister<TEntity>(_registrations);
        }

        /// <summary>
        /// 注册指定类型的卡片键名构造器。
        /// </summary>
        public IEnvelopeCacheRegister<TEntity> For<TEntity>() where TEntity : ICloneable
        {
            // Clone is used as the copy, and it overwrites any replicator already registered for
            // the type.
            _replicators[typeof(TEntity)] = (object source) =>
            {
                return source == null ? null : ((TEntity)source).Clone();
            };

            return new EnvelopeCacheRegister<TEntity>(_registrations);
        }
    }
}
