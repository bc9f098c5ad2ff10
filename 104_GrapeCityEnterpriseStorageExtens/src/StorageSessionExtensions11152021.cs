using GrapeCity.Enterprise.Storage.Facade;
using System.Threading.Tasks;

using static GrapeCity.Enterprise.Storage.Extension.InternalStorageSessionExtensions11152021;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// Silent-update helpers; every overload forwards all optional arguments unchanged, so the
    /// defaults here must stay in step with the interface defaults.
    /// </summary>
    public static class StorageSessionExtensions11152021
    {
        /// <summary>
        /// 静默更新
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="envelope"></param>
        /// <param name="attachmentId"></param>
        /// <param name="updateComment"></param>
        /// <param name="increaseRevisionNo"></param>
        /// <returns></returns>
        public static Envelope<TEntity> SilentUpdate<TEntity>(this IStorageSession session, Envelope<TEntity> envelope, string? attachmentId = null, string? updateComment = null, bool increaseRevisionNo = true) => session.Extend11152021().SilentUpdate<TEntity>(envelope, attachmentId, updateComment, increaseRevisionNo);

        /// <summary>
        /// 静默更新
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <param name="attachmentId"></param>
        /// <param name="updateComment"></param>
        /// <param name="increaseRevisionNo"></param>
        /// <returns></returns>
        public static Envelope<TEntity> SilentUpdate<TEntity>(this IStorageSession session, string id, TEntity model, string? attachmentId = null, string? updateComment = null, bool increaseRevisionNo = true) => session.Extend11152021().SilentUpdate<TEntity>(id, model, attachmentId, updateComment, increaseRevisionNo);
        /// <summary>
        /// 异步静默更新
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="envelope"></param>
        /// <param name="attachmentId"></param>
        /// <param name="updateComment"></param>
        /// <param name="increaseRevisionNo"></param>
        /// <returns></returns>
        public static Task<Envelope<TEntity>> SilentUpdateAsync<TEntity>(this IStorageSession session, Envelope<TEntity> envelope, string? attachmentId = null, string? updateComment = null, bool increaseRevisionNo = true) => session.Extend11152021().SilentUpdateAsync<TEntity>(envelope, attachmentId, updateComment, increaseRevisionNo);

        /// <summary>
        /// 异步静默更新
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <param name="attachmentId"></param>
        /// <param name="updateComment"></param>
        /// <param name="increaseRevisionNo"></param>
        /// <returns></returns>
        public static Task<Envelope<TEntity>> SilentUpdateAsync<TEntity>(this IStorageSession session, string id, TEntity model, string? attachmentId = null, string? updateComment = null, bool increaseRevisionNo = true) => session.Extend11152021().SilentUpdateAsync<TEntity>(id, model, attachmentId, updateComment, increaseRevisionNo);

    }
}
