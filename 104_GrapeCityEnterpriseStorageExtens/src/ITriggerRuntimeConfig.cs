using GrapeCity.Enterprise.Storage.Facade;
using System;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// 触发器配置
    /// </summary>
    public interface ITriggerRuntimeConfig
    {
        /// <summary>
        /// 注册插入前事件通知<see cref="IInsertingEnvelopeEventArg{T}"/>
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="action">回调方法</param>
        /// <returns></returns>
        ITriggerRuntimeConfig OnInserting<TEntity>(Action<IInsertingEnvelopeEventArg<TEntity>> action);

        /// <summary>
        /// 注册插入后事件通知<see cref="IInsertedEnvelopeEventArg{T}"/>
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="action">回调方法</param>
        /// <returns></returns>
        ITriggerRuntimeConfig OnInserted<TEntity>(Action<IInsertedEnvelopeEventArg<TEntity>> action);

        /// <summary>
        /// 注册更新前事件通知<see cref="IUpdatingEnvelopeEventArg{T}"/>
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="action">回调方法</param>
        /// <returns></returns>
        ITriggerRuntimeConfig OnUpdating<TEntity>(Action<IUpdatingEnvelopeEventArg<TEntity>> action);

        /// <summary>
        /// 注册更新后事件通知<see cref="IUpdatedEnvelopeEventArg{T}"/>
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="action">回调方法</param>
        /// <returns></returns>
        ITriggerRuntimeConfig OnUpdated<TEntity>(Action<IUpdatedEnvelopeEventArg<TEntity>> action);

        /// <summary>
        /// 注册删除前事件通知<see cref="IDeletingEnvelopeEventArg{T}"/>
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="action">回调方法</param>
        /// <returns></returns>
        ITriggerRuntimeConfig OnDeleting<TEntity>(Action<IDeletingEnvelopeEventArg<TEntity>> action);

        /// <summary>
        /// 注册删除后事件通知<see cref="IDeletedEnvelopeEventArg{T}"/>
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="action">回调方法</param>
        /// <returns></returns>
        ITriggerRuntimeConfig OnDeleted<TEntity>(Action<IDeletedEnvelopeEventArg<TEntity>> action);
    }
}
