using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;
using System.Threading.Tasks;

using static GrapeCity.Enterprise.Storage.Extension.InternalStorageSessionExtensions01062022;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// 为存储Session扩展接口1.
    /// </summary>
    public static class StorageSessionExtensions01062022
    {
        /// <summary>
        /// 删除最新修订（Revision）.
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="entityId">存储Id.</param>
        /// <param name="version">将被删除的数据版本.此项为空时意味着存储应该使用<see cref="Envelope{TEntity}.Version"/>，否则意味着将要删除特定版本，当版本审核报告失败时会报给报告；当目标版本为最新版本时，会抛出异常<see cref="CannotDeleteLatestRevisionException{TEntity}"/>.</param>
        /// <returns>报告.</returns>
        public static IReadOnlyList<IRevisionDeletionReport> DeleteRevision<TEntity>(this IStorageSession session, string entityId, int? version = default) =>
            session.Extend01062022().DeleteRevision<TEntity>(entityId, version);

        /// <summary>
        /// 删除最新修订（Revision）.
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="entityId">存储Id.</param>
        /// <param name="version">将被删除的数据版本.此项为空时意味着存储应该使用<see cref="Envelope{TEntity}.Version"/>，否则意味着将要删除特定版本，当版本审核报告失败时会报给报告；当目标版本为最新版本时，会抛出异常<see cref="CannotDeleteLatestRevisionException{TEntity}"/>.</param>
        /// <returns>所有被删除的Revision.</returns>
        public static async Task<IReadOnlyList<IRevisionDeletionReport>> DeleteRevisionAsync<TEntity>(this IStorageSession session, string entityId, int? version = default) =>
            await session.Extend01062022().DeleteRevisionAsync<TEntity>(entityId, version);

        /// <summary>
        /// 删除多个修订（Revision）.
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="entityId">目标存储Id.</param>
        /// <param name="versions">将要删除的版本.</param>
        /// <param name="ignoreWrongVersions">忽略不存在的版本或最新版本.为真时意味着将不报告错误信息.</param>
        /// <returns>批量删除报告.</returns>
        public static IReadOnlyList<IRevisionDeletionReport> DeleteRevisions<TEntity>(this IStorageSession session, string entityId, IEnumerable<int> versions, bool ignoreWrongVersions = true) =>
            session.Extend01062022().DeleteRevisions<TEntity>(entityId, versions, ignoreWrongVersions);

        /// <summary>
        /// 删除多个修订（Revision）.
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="session">当前上下文.</param>
        /// <param name="entityId">目标存储Id.</param>
        /// <param name="versions">将要删除的版本.</param>
        /// <param name="ignoreWrongVersions">忽略不存在的版本或最新版本.为真时意味着将不报告错误信息.</param>
        /// <returns>批量删除报告.</returns>
        public static async Task<IReadOnlyList<IRevisionDeletionReport>> DeleteRevisionsAsync<TEntity>(this IStorageSession session, string entityId, IEnumerable<int> versions, bool ignoreWrongVersions = true) =>
            await session.Extend01062022().DeleteRevisionsAsync<TEntity>(entityId, versions, ignoreWrongVersions);
    }
}
