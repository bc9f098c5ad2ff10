using GrapeCity.Enterprise.Storage.Facade;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSession 扩展
    /// </summary>
    public interface IExtendedStorageSession01042022
    {
        /// <summary>
        ///硬删除（指无论软删除和非软删除都执行删除）
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="id">Id</param>
        /// <returns></returns>
        public Envelope<TEntity> HardDelete<TEntity>(string id);
        /// <summary>
        /// 硬删除
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="id">Id</param>
        /// <returns></returns>
        public Task<Envelope<TEntity>> HardDeleteAsync<TEntity>(string id);
        /// <summary>
        /// 硬删除
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="envelope">存储封装</param>
        /// <returns></returns>
        public Envelope<TEntity> HardDelete<TEntity>(Envelope<TEntity> envelope);
        /// <summary>
        /// 硬删除
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="envelope">存储封装</param>
        /// <returns></returns>
        public Task<Envelope<TEntity>> HardDeleteAsync<TEntity>(Envelope<TEntity> envelope);

        /// <summary>
        /// 查询软删除
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <returns></returns>
        public IQueryable<Envelope<TEntity>> QuerySoftDeleted<TEntity>();
        /// <summary>
        /// 恢复软删除
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="id">Id</param>
        /// <returns></returns>
        public Envelope<TEntity> RestoreSoftDeleted<TEntity>(string id);
        /// <summary>
        /// 恢复软删除
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="id">Id</param>
        /// <returns></returns>
        public Task<Envelope<TEntity>> RestoreSoftDeletedAsync<TEntity>(string id);
        /// <summary>
        /// 恢复软删除
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="envelope">存储封装</param>
        /// <returns></returns>
        public Envelope<TEntity> RestoreSoftDeleted<TEntity>(Envelope<TEntity> envelope);
        /// <summary>
        /// 恢复软删除
        /// </summary>
        /// <typeparam name="TEntity">实体类型</typeparam>
        /// <param name="envelope">存储封装</param>
        /// <returns></returns>
        public Task<Envelope<TEntity>> RestoreSoftDeletedAsync<TEntity>(Envelope<TEntity> envelope);
    }
}
