using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSession 扩展2
    /// </summary>
    public interface IExtendedStorageSession01062022
    {
        /// <summary>
        /// 删除最近一次修订（Revision）.
        /// </summary>
        /// <typeparam name="TEntity">实体类型.</typeparam>
        /// <param name="entityId">存储Id.</param>
        /// <param name="version">将被删除的数据版本.此项为空时意味着存储应该使用<see cref="Envelope{T}.Version"/>，否则意味着将要删除特定版本，当版本审核报告失败时会报给报告；当目标版本为最新版本时，会抛出异常<see cref="StorageErrors.InvalidVersion"/>.</param>
        /// <returns>报告.</returns>
        public IReadOnlyList<IRevisionDeletionReport> DeleteRevision<TEntity>(string entityId, int? version = default);

        /// <summary>
        /// 批量删除多个修订（Revision）.
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="entityId">目标存储Id.</param>
        /// <param name="versions">将要删除的版本.</param>
        /// <param name="ignoreWrongVersions">忽略不存在的版本或最新版本.为真时意味着将不报告错误信息，无论<see cref="StorageErrors.InvalidVersion"/>或<see cref="StorageErrors.NonExistVersion"/>.</param>
        /// <returns>批量删除报告.</returns>
        public IReadOnlyList<IRevisionDeletionReport> DeleteRevisions<TEntity>(string entityId, IEnumerable<int> versions, bool ignoreWrongVersions = true);

        /// <summary>
        /// 异步删除最近一次修订（Revision）.
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="entityId">存储Id.</param>
        /// <param name="version">将被删除的数据版本.此项为空时意味着存储应该使用<see cref="Envelope{T}.Version"/>，否则意味着将要删除特定版本，当版本审核报告失败时会报给报告；当目标版本为最新版本时，会抛出异常<see cref="StorageErrors.InvalidVersion"/>.</param>
        /// <returns>报告.</returns>
        public Task<IReadOnlyList<IRevisionDeletionReport>> DeleteRevisionAsync<TEntity>(string entityId, int? version = default);

        /// <summary>
        /// 异步批量删除多个修订（Revision）.
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="entityId">目标存储Id.</param>
        /// <param name="versions">将要删除的版本.</param>
        /// <param name="ignoreWrongVersions">忽略不存在的版本或最新版本.为真时意味着将不报告错误信息(<see cref="StorageErrors.InvalidVersion"/>或<see cref="StorageErrors.NonExistVersion"/>).</param>
        /// <returns>批量删除报告.</returns>
        public Task<IReadOnlyList<IRevisionDeletionReport>> DeleteRevisionsAsync<TEntity>(string entityId, IEnumerable<int> versions, bool ignoreWrongVersions = true);
    }
}
