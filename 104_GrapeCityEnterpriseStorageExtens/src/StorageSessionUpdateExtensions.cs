using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// Update with the parameter names the server uses: comment and increaseVersion are the
    /// session's updateComment and increaseRevisionNo.
    /// </summary>
    public static class StorageSessionUpdateExtensions
    {
        /// <summary>
        /// With ignoreMissing set, an entity that no longer exists is skipped and null is returned
        /// instead of the session's not-found exception.
        /// </summary>
        public static Envelope<TEntity> Update<TEntity>(this IStorageSession session, Envelope<TEntity> envelope, string comment = null, bool increaseVersion = true, bool ignoreMissing = false)
        {
            if (ignoreMissing && !session.Exists<TEntity>(envelope.Id))
            {
                return null;
            }
            return session.Update(envelope, updateComment: comment, increaseRevisionNo: increaseVersion);
        }

        public static Task<Envelope<TEntity>> UpdateAsync<TEntity>(this IStorageSession session, Envelope<TEntity> envelope, string updateComment = null, bool increaseVersion = true)
        {
            return session.UpdateAsync(envelope, updateComment: updateComment, increaseRevisionNo: increaseVersion);
        }
    }
}
