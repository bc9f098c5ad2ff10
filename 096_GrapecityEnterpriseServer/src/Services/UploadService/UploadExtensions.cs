/*
 * Treats a resolved reference as a database reference unless it was matched by session document
 * type or session name.
 */
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public static class UploadExtensions
    {
        public static bool IsDatabaseRef(this ResolvedResourceRef resourceRef)
        {
            return resourceRef.ResolvePriority != ResolvePriority.SessionDocType
                && resourceRef.ResolvePriority != ResolvePriority.SessionName;
        }
    }
}
