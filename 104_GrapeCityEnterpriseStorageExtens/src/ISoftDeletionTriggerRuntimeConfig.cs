using GrapeCity.Enterprise.Storage.Facade;
using System;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// 软删除触发器配置
    /// </summary>
    public interface ISoftDeletionTriggerRuntimeConfig
    {
        /// <summary>
        /// 注册软删除事件通知<see cref="ISoftDeletingEnvelopeEventArg{T}"/>
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="action">回调方法</param>
        /// <returns></returns>
        public ISoftDeletionTriggerRuntimeConfig OnSoftDeleting<TEntity>(Action<ISoftDeletingEnvelopeEventArg<TEntity>> action);

        /// <summary>
        /// 注册软删除后事件通知<see cref="ISoftDeletedEnvelopeEventArg{T}"/>
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="action">回调方法</param>
        /// <returns></returns>
        public ISoftDeletionTriggerRuntimeConfig OnSoftDeleted<TEntity>(Action<ISoftDeletedEnvelopeEventArg<TEntity>> action);
    }

    /// <summary>
    /// 定义分发软删除事件的参数
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    public interface ISoftDeletingEnvelopeEventArg<T>
    {
        /// <summary>
        /// 存储Session
        /// </summary>
        public IStorageSession Session { get; }
        /// <summary>
        /// 存储封装对象
        /// </summary>
        public Envelope<T> Envelope { get; }
    }

    /// <summary>
    /// 定义分发软删除后事件的参数
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    public interface ISoftDeletedEnvelopeEventArg<T>
    {
        /// <summary>
        /// 存储Session
        /// </summary>
        public IStorageSession Session { get; }
        /// <summary>
        /// 存储封装对象快照
        /// </summary>
        public Envelope<T> EnvelopeSnapshot { get; }
    }
}
