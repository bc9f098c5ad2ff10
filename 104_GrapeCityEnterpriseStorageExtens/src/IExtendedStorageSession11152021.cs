using GrapeCity.Enterprise.Storage.Facade;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// Silent-update contract; the defaults declared here are separate from the ones on the
    /// extension helpers, and because the helpers always pass every argument, only the helpers'
    /// defaults apply through them.
    /// </summary>
    public interface IExtendedStorageSession11152021
    {
        /// <summary>
        /// 静默更新
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="envelope"></param>
        /// <param name="attachmentId"></param>
        /// <param name="updateComment"></param>
        /// <param name="increaseRevisionNo"></param>
        /// <returns></returns>
        public Envelope<TEntity> SilentUpdate<TEntity>(Envelope<TEntity> envelope, string? attachmentId = null, string? updateComment = null, bool increaseRevisionNo = true);

        /// <summary>
        /// 静默更新
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <param name="attachmentId"></param>
        /// <param name="updateComment"></param>
        /// <param name="increaseRevisionNo"></param>
        /// <returns></returns>
        public Envelope<TEntity> SilentUpdate<TEntity>(string id, TEntity model, string? attachmentId = null, string? updateComment = null, bool increaseRevisionNo = true);

        /// <summary>
        /// 异步静默更新
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="envelope"></param>
        /// <param name="attachmentId"></param>
        /// <param name="updateComment"></param>
        /// <param name="increaseRevisionNo"></param>
        /// <returns></returns>
        public Task<Envelope<TEntity>> SilentUpdateAsync<TEntity>(Envelope<TEntity> envelope, string? attachmentId = null, string? updateComment = null, bool increaseRevisionNo = true);

        /// <summary>
        /// 异步静默更新
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <param name="attachmentId"></param>
        /// <param name="updateComment"></param>
        /// <param name="increaseRevisionNo"></param>
        /// <returns></returns>
        public Task<Envelope<TEntity>> SilentUpdateAsync<TEntity>(string id, TEntity model, string? attachmentId = null, string? updateComment = null, bool increaseRevisionNo = true);
    }
}
