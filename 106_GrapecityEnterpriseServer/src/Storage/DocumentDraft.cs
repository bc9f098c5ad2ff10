/*
 * Draft copy of a Document whose ids carry the "draft-" prefix; the static helpers add, strip and
 * test that prefix.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    [RowAccessControl]
    [Versioning]
    public class DocumentDraft : Document
    {
        private const string _idPrefix = "draft-";

        /// <summary>
        /// Strips the prefix once: "draft-abc" gives "abc", while "abc", null and empty come back
        /// unchanged.
        /// </summary>
        public static string ParseId(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return id;
            }

            if (!id.StartsWith(_idPrefix))
            {
                return id;
            }
            return id.Substring(_idPrefix.Length);
        }

        public static string IdPrefix()
        {
            return _idPrefix;
        }

        /// <summary>
        /// Adds the prefix only if it is missing, so a second call still gives "draft-abc"; null
        /// and empty pass through.
        /// </summary>
        public static string AddPrefix(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return id;
            }

            if (!id.StartsWith(_idPrefix))
            {
                return _idPrefix + id;
            }
            return id;
        }

        /// <summary>
        /// Sets draftId to the unprefixed id even when it returns false; null or empty input
        /// returns false and passes the input through.
        /// </summary>
        public static bool IsDraft(string id, out string draftId)
        {
            draftId = id;
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            var sIsDraft = id.StartsWith(_idPrefix);

            draftId = sIsDraft ? id.Substring(_idPrefix.Length) : id;
            return sIsDraft;
        }
    }
}
