/*
 * Merges a newer RequestInfo into an existing one field by field when a stored audit record is
 * updated. A string field that is null or empty in newone is skipped, so it never clears a value
 * already in origin; any other value overwrites. The fields this method does not check keep
 * origin's values. Origin itself is changed and returned, not copied.
 */
using Grapecity.Enterprise.Server.Services.AuditLogService;

namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    internal static class RequestInfoExtensions
    {
        public static RequestInfo MergeWith(this RequestInfo origin, RequestInfo newone)
        {
            if (!string.IsNullOrEmpty(newone.ActionType))
            {
                origin.ActionType = newone.ActionType;
            }
            if (!string.IsNullOrEmpty(newone.ClientIP))
            {
                origin.ClientIP = newone.ClientIP;
            }
            if (!string.IsNullOrEmpty(newone.DatasetQuery))
            {
                origin.DatasetQuery = newone.DatasetQuery;
            }
            if (!string.IsNullOrEmpty(newone.Description))
            {
                origin.Description = newone.Description;
            }
            if (!string.IsNullOrEmpty(newone.DocumentId))
            {
                origin.DocumentId = newone.DocumentId;
            }
            if (!string.IsNullOrEmpty(newone.DocumentName))
            {
                origin.DocumentName = newone.DocumentName;
            }
            if (!string.IsNullOrEmpty(newone.DocumentType))
            {
                origin.DocumentType = newone.DocumentType;
            }
            if (!string.IsNullOrEmpty(newone.DocumentVersion))
            {
                origin.DocumentVersion = newone.DocumentVersion;
            }
            if (!string.IsNullOrEmpty(newone.Link))
            {
                origin.Link = newone.Link;
            }
            if (!string.IsNullOrEmpty(newone.Parameters))
            {
                origin.Parameters = newone.Parameters;
            }
            if (!string.IsNullOrEmpty(newone.RequestDevice))
            {
                origin.RequestDevice = newone.RequestDevice;
            }
            // In UpdateRequestLog the row was found by this same RequestID, so the copy there
            // leaves it unchanged or is skipped.
            if (!string.IsNullOrEmpty(newone.RequestID))
            {
                origin.RequestID = newone.RequestID;
            }
            if (!string.IsNullOrEmpty(newone.RequestSource))
            {
                origin.RequestSource = newone.RequestSource;
            }
            if (!string.IsNullOrEmpty(newone.SemanticModelName))
            {
                origin.SemanticModelName = newone.SemanticModelName;
            }
            if (!string.IsNullOrEmpty(newone.SemanticModelVersion))
            {
                origin.SemanticModelVersion = newone.SemanticModelVersion;
            }
            if (!string.IsNullOrEmpty(newone.ServerIP))
            {
                origin.ServerIP = newone.ServerIP;
            }
            return origin;
        }
    }
}
