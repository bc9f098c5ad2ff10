/*
 * Builds an audit record for an action on a document and hands it to the audit log service to be
 * stored in the background. The three overloads form a chain. The first gets the audit service,
 * HTTP context and correlation ID from the service provider. The second reads client IP, device
 * and source from request headers and takes the server IP from the connection. The third fills a
 * RequestInfo and, when given a storage session, adds the titles and versions of the documents of
 * resource type "smdsc" that the given document version references. Each overload returns without
 * logging when its key input is null.
 */
using System.Linq;
using CorrelationId.Abstractions;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    internal static class AuditLogImpl
    {
        /// <summary>
        /// Extension entry point for storage code; with a null provider no audit record is written.
        /// </summary>
        internal static void AddDocumentAuditLog(this IStorageSession storageSession, IServiceProvider svcProvider, string actionType,
           string documentId, string documentName, string documentType, string documentVersion, string description, bool isDraft = false)
        {
            if (svcProvider == null)
            {
                return;
            }
            var auditLogService = svcProvider.GetService<IAuditLogService>();
            var httpContext = svcProvider.GetService<IHttpContextAccessor>().HttpContext;
            // The correlation ID becomes the record's RequestID and is null when there is no
            // current correlation context; this overload always passes a null link.
            var requestId = svcProvider.GetService<ICorrelationContextAccessor>().CorrelationContext?.CorrelationId;
            AddDocumentAuditLog(storageSession, auditLogService, httpContext, actionType,
               documentId, documentName, documentType, documentVersion, requestId, null, description, isDraft);
        }

        /// <summary>
        /// Returns without logging when there is no HTTP context, so no record is written for work
        /// done outside a request.
        /// </summary>
        internal static void AddDocumentAuditLog(IStorageSession storageSession, IAuditLogService auditLogService, HttpContext httpContext, string actionType,
                 string documentId, string documentName, string documentType, string documentVersion, string requestId, string link, string description, bool isDraft = false)
        {
            if (null == httpContext)
            {
                return;
            }
            // An absent header leaves an empty StringValues, which becomes a null string when it
            // is passed on as a string argument.
            httpContext.Request.Headers.TryGetValue("RemoteIpAddress", out var clienIP);
            httpContext.Request.Headers.TryGetValue("RequestDevice", out var requestDevice);
            httpContext.Request.Headers.TryGetValue("RequestSource", out var requestSource);
            // A request without a local address is logged with no server IP.
            AddDocumentAuditLog(storageSession, auditLogService, httpContext.User, requestId, actionType,
                    requestDevice, requestSource, documentId, documentName, documentType, documentVersion, clienIP,
                    httpContext.Connection.LocalIpAddress?.ToString(), link, description, isDraft);
        }


        /// <summary>
        /// Works only from values already resolved; with no audit service it returns before any
        /// reference lookup is done.
        /// </summary>
        internal static void AddDocumentAuditLog(IStorageSession storageSession, IAuditLogService auditLogService, ClaimsPrincipal userInfo, string requestId, string actionType,
                     string requestDevice, string requestSource, string documentId, string documentName, string documentType, string documentVersion, string clientIP,
                     string serverIP, string link, string description, bool isDraft = false)
        {
            if (null == auditLogService)
            {
                return;
            }
            RequestInfo auditLogRequestInfo = new RequestInfo
            {
                RequestID = requestId,
                ActionType = actionType,
                RequestDevice = requestDevice,
                RequestSource = requestSource,
                DocumentId = documentId,
                DocumentName = documentName,
                DocumentType = documentType,
                DocumentVersion = documentVersion,
                ClientIP = clientIP,
                ServerIP = serverIP,
                Link = link,
                Description = description
            };
            // Without a storage session, SemanticModelName and SemanticModelVersion stay unset.
            if (null != storageSession)
            {
                // The lookup runs through a session impersonating Users.LocalAdmin, which is
                // disposed when the block ends.
                using (var session = storageSession.Impersonate(Users.LocalAdmin))
                {
                    var referenceUsedVersions = new List<VersionAndName>();
                    // Published documents are searched in DocumentReference and drafts in
                    // DocumentDraftReference. Both filter on the document id, the version compared
                    // as text and resource type "smdsc", then join on RefId to Document to get
                    // each referenced title. For example, documentVersion "3" matches references
                    // whose DocumentVersion is 3.
                    if (!isDraft)
                    {
                        referenceUsedVersions = session.Query<DocumentReference>()
                                                        .Where(dr => dr.Value.DocumentId == documentId
                                                        && dr.Value.DocumentVersion.ToString() == documentVersion &&
                                                        dr.Value.ResourceType == "smdsc")
                                                        .Join(session.Query<Document>(), (docRef) => new { Id = docRef.Value.RefId }, (doc) => new { doc.Id },
                                                        (docRef, doc) => new VersionAndName { RefDocVersion = docRef.Value.RefVersion, RefDocName = doc.Value.Title }).ToList();
                    }
                    else
                    {
                        referenceUsedVersions = session.Query<DocumentDraftReference>()
                                                        .Where(dr => dr.Value.DocumentId == documentId
                                                        && dr.Value.DocumentVersion.ToString() == documentVersion &&
                                                        dr.Value.ResourceType == "smdsc")
                                                        .Join(session.Query<Document>(), (docRef) => new { Id = docRef.Value.RefId }, (doc) => new { doc.Id },
                                                        (docRef, doc) => new VersionAndName { RefDocVersion = docRef.Value.RefVersion, RefDocName = doc.Value.Title }).ToList();
                    }

                    // Both lists come from the same result, so their positions line up: references
                    // titled "A" at version 2 and "B" at version 5 give name "A,B" and version
                    // "2,5".
                    if (referenceUsedVersions.Count() > 0)
                    {
                        auditLogRequestInfo.SemanticModelName = string.Join(",", referenceUsedVersions.Select(r => r.RefDocName));
                        auditLogRequestInfo.SemanticModelVersion = string.Join(",", referenceUsedVersions.Select(r => r.RefDocVersion));
                    }
                }
            }

            // The write is not awaited, so this method returns before the record is stored; errors
            // raised by AddRequestLog are not seen by the caller.
            Task.Run(() => auditLogService.AddRequestLog(auditLogRequestInfo, userInfo));
        }

        /// <summary>
        /// Join projection holding a referenced document's version and title.
        /// </summary>
        private class VersionAndName
        {
            public int RefDocVersion { get; set; }

            public string RefDocName { get; set; }
        }
    }
}
