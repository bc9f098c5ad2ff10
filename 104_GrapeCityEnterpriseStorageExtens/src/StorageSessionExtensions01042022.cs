using GrapeCity.Enterprise.Storage.Facade;
using System.Linq;
using System.Threading.Tasks;

using static GrapeCity.Enterprise.Storage.Extension.InternalStorageSessionExtensions01042022;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// 为存储Session扩展接口1.
    /// </summary>
    public static class StorageSessionExtensions01042022
    {
        /// <summary>
        /// 硬性删除（当软删除功能关闭时，硬删除指向普通删除。）.
        /// 硬删除将无法存在后悔环节，并会无视<see cref="OptimisticConcurrencyException"/>。
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="id">数据Id.</param>
        /// <returns>被删除的存储信封.</returns>
        public static Envelope<TEntity> HardDelete<TEntity>(this IStorageSession session, string id) =>
            session.Extend01042022().HardDelete<TEntity>(id);

        /// <summary>
        /// 硬性删除（当软删除功能关闭时，硬删除指向普通删除。）.
        /// 硬删除将无法存在后悔环节，并会无视<see cref="OptimisticConcurrencyException"/>。
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="id">数据Id.</param>
        /// <returns>被删除的存储信封.</returns>
        public static Task<Envelope<TEntity>> HardDeleteAsync<TEntity>(this IStorageSession session, string id) =>
            session.Extend01042022().HardDeleteAsync<TEntity>(id);

        /// <summary>
        /// 硬性删除（当软删除功能关闭时，硬删除指向普通删除。）.
        /// 硬删除将无法存在后悔环节，并会无视<see cref="OptimisticConcurrencyException"/>。
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="envelope">存储信封.</param>
        /// <returns>被删除的存储信封.</returns>
        public static Envelope<TEntity> HardDelete<TEntity>(this IStorageSession session, Envelope<TEntity> envelope)
            => session.Extend01042022().HardDelete<TEntity>(envelope);

        /// <summary>
        /// 硬性删除（当软删除功能关闭时，硬删除指向普通删除。）.
        /// 硬删除将无法存在后悔环节，并会无视<see cref="OptimisticConcurrencyException"/>。
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="envelope">存储信封.</param>
        /// <returns>被删除的存储信封.</returns>
        public static Task<Envelope<TEntity>> HardDeleteAsync<TEntity>(this IStorageSession session, Envelope<TEntity> envelope) =>
            session.Extend01042022().HardDeleteAsync<TEntity>(envelope);

        /// <summary>
        /// 仅查询给定类型的软删除数据.
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <returns>所有符合的软删除数据.</returns>
        public static IQueryable<Envelope<TEntity>> QuerySoftDeleted<TEntity>(this IStorageSession session) =>
            session.Extend01042022().QuerySoftDeleted<TEntity>();

        /// <summary>
        /// 恢复软删除数据.
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="id">数据Id.</param>
        /// <returns>如存在，返回被恢复的存储数据信封.</returns>
        public static Envelope<TEntity> RestoreSoftDeleted<TEntity>(this IStorageSession session, string id) =>
            session.Extend01042022().RestoreSoftDeleted<TEntity>(id);

        /// <summary>
        /// 恢复软删除数据.
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="id">数据Id.</param>
        /// <returns>如存在，返回被恢复的存储数据信封.</returns>
        public static Task<Envelope<TEntity>> RestoreSoftDeletedAsync<TEntity>(this IStorageSession session, string id) =>
            session.Extend01042022().RestoreSoftDeletedAsync<TEntity>(id);

        /// <summary>
        /// 给定一个已删除的存储信封来恢复软删除.
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="envelope">软删除过的存储信封.</param>
        /// <returns>被恢复的存储数据信封.</returns>
        public static Envelope<TEntity> RestoreSoftDeleted<TEntity>(this IStorageSession session, Envelope<TEntity> envelope)
            => session.Extend01042022().RestoreSoftDeleted<TEntity>(envelope);

        /// <summary>
        /// 给定一个已删除的存储信封来恢复软删除.
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="envelope">软删除过的存储信封.</param>
        /// <returns>被恢复的存储数据信封.</returns>
        public static Task<Envelope<TEntity>> RestoreSoftDeletedAsync<TEntity>(this IStorageSession session, Envelope<TEntity> envelope)
            => session.Extend01042022().RestoreSoftDeletedAsync<TEntity>(envelope);
    }
}
