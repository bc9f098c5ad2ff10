using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// Runtime configuration reached through the factory; both members are exposed only by
    /// implementations of this interface.
    /// </summary>
    public interface IExtendedStorageSessionFactory
    {
        /// <summary>
        /// 值封装缓存即时配置
        /// </summary>
        public IEnvelopeCacheRuntimeConfig EnvelopeCacheConfig { get; }
        /// <summary>
        /// 触发器器即时配置
        /// </summary>
        public ITriggerRuntimeConfig TriggerConfig { get; }
    }

    /// <summary>
    /// 值封装缓存即时配置
    /// </summary>
    public interface IEnvelopeCacheRuntimeConfig
    {
        /// <summary>
        /// 为给定数据类型的自定义缓存策略
        /// </summary>
        /// <typeparam name="TEntity">数据类型</typeparam>
        /// <param name="valueReplicator">如何复制数据，此设置用于解决由于引用类型对象在被缓存时可能同时被改变而导致缓存对象意外被改变</param>
        /// <returns></returns>
        IEnvelopeCacheRuntimeRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator);

        /// <summary>
        /// 为给定数据类型的自定义缓存策略
        /// 将针对<see cref="ICloneable"/>的特性进行复制
        /// </summary>
        /// <typeparam name="TEntity">数据类型</typeparam>
        /// <returns></returns>
        IEnvelopeCacheRuntimeRegister<TEntity> For<TEntity>()
            where TEntity : ICloneable;

        /// <summary>
        /// 为给定数据类型的自定义缓存策略
        /// </summary>
        /// <typeparam name="TEntity">数据类型</typeparam>
        /// <param name="valueReplicator">如何复制数据，此设置用于解决由于引用类型对象在被缓存时可能同时被改变而导致缓存对象意外被改变</param>
        /// <param name="serializer">将值封装序列化，当进行缓存或复制成功时，将会调用该方法</param>
        /// <param name="deserializer">将值封装缓存反序列化，当检索缓存时，将会调用该方法释放缓存</param>
        /// <returns></returns>
        IEnvelopeCacheRuntimeRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator, Func<Envelope<TEntity>, string> serializer, Func<string, Envelope<TEntity>> deserializer);

        /// <summary>
        /// 为给定数据类型的自定义缓存策略
        /// 将针对<see cref="ICloneable"/>的特性进行复制
        /// </summary>
        /// <typeparam name="TEntity">数据类型</typeparam>
        /// <param name="serializer">将值封装序列化，当进行缓存或复制成功时，将会调用该方法</param>
        /// <param name="deserializer">将值封装缓存反序列化，当检索缓存时，将会调用该方法释放缓存</param>
        /// <returns></returns>
        IEnvelopeCacheRuntimeRegister<TEntity> For<TEntity>(Func<Envelope<TEntity>, string> serializer, Func<string, Envelope<TEntity>> deserializer)
            where TEntity : ICloneable;
    }
    /// <summary>
    /// 值封装缓存即时配置接口
    /// </summary>
    /// <typeparam name="TEntity">数据类型</typeparam>
    public interface IEnvelopeCacheRuntimeRegister<TEntity>
    {
        /// <summary>
        /// 注册标准缓存策略
        /// 注册标准缓存后可自动缓存ID后由<see cref="StorageSessionExtensions10282021"/>提供相关的缓存方法
        /// 如有多个相同值封装，本方法将被多次调用直到方法抛出异常<see cref="StorageMultipleCandidateException{T}"/>。
        /// </summary>
        /// <returns></returns>
        public IEnvelopeCacheRuntimeRegister<TEntity> RegisterStandardCache();

        /// <summary>
        /// 注册标准缓存策略，同时设定一个自定义的缓存键
        /// 注册此方法后，给定缓存名将可以使用<see cref="StorageSessionExtensions10282021"/>的相关方法进行缓存
        /// </summary>
        /// <param name="cacheKeyName">缓存候选名.通过此候选名，可以使用<see cref="StorageSessionExtensions10282021"/>的相关方法进行缓存</param>
        /// <param name="keyValueCalculator">候选值计算</param>
        /// <returns></returns>
        public IEnvelopeCacheRuntimeRegister<TEntity> RegisterCustomCache(string cacheKeyName, Expression<Func<Envelope<TEntity>, string>> keyValueCalculator);

        /// <summary>
        /// 注册标准缓存策略，同时设定一个自定义的缓存键
        /// 注册此方法后，给定缓存名将可以使用<see cref="StorageSessionExtensions10282021"/>的相关方法进行缓存
        /// </summary>
        /// <param name="cacheKeyName">缓存候选名.通过此候选名，可以使用<see cref="StorageSessionExtensions10282021"/>的相关方法进行缓存</param>
        /// <param name="keyValueCalculators">候选值计算</param>
        /// <returns></returns>
        public IEnvelopeCacheRuntimeRegister<TEntity> RegisterCustomCache(string cacheKeyName, params Expression<Func<Envelope<TEntity>, string>>[] keyValueCalculators);
    }
}
