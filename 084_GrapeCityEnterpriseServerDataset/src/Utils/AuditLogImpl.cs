using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Builds audit records for data source and dataset actions and hands them to IAuditLogService.
    /// </summary>
    internal static class AuditLogImpl
    {
        internal static void AddDocumentAuditLog(IServiceProvider svcProvider, string actionType, string documentId, string documentName,
            string docType, string docRevision, string description)
        {
            var auditLogService = svcProvider.GetService<IAuditLogService>();
            var httpContext = svcProvider.GetService<IHttpContextAccessor>()?.HttpContext;
            // Entries are only recorded inside an HTTP request.
            if (auditLogService == null || httpContext == null)
            {
                return;
            }
            var requestId = svcProvider.GetService<CorrelationId.Abstractions.ICorrelationContextAccessor>()?.CorrelationContext?.CorrelationId;
            // Request details are read here, on the request thread, because HttpContext must not
            // be touched after the request ends.
            var (requestInfo, userInfo) = BuildRequestInfoAndUser(httpContext, requestId, actionType, documentId, documentName,
                docType, docRevision, null, null, description);
            Task.Run(() => auditLogService.AddRequestLog(requestInfo, userInfo));
        }

        /// <summary>
        /// For callers that built the RequestInfo earlier, while the request was live, and write it
        /// when their work ends.
        /// </summary>
        internal static void AddDocumentAuditLogSync(IAuditLogService auditLogService, RequestInfo auditLogRequestInfo, ClaimsPrincipal userInfo)
        {
            auditLogService.AddRequestLog(auditLogRequestInfo, userInfo);
        }

        internal static (RequestInfo, ClaimsPrincipal) BuildRequestInfoAndUser(HttpContext httpContext, string requestId, string actionType,
            string documentId, string documentName, string documentType, string documentVersion, string datasetQuery, string link = null, string comment = null)
        {
            // Headers from a forwarding front end win over the socket values.
            httpContext.Request.Headers.TryGetValue("RemoteIpAddress", out var remoteIpAddress);
            httpContext.Request.Headers.TryGetValue("RequestDevice", out var requestDevice);
            httpContext.Request.Headers.TryGetValue("RequestSource", out var requestSource);
            var requestInfo = new RequestInfo
            {
                RequestID = requestId,
                ActionType = actionType,
                RequestDevice = requestDevice,
                RequestSource = requestSource,
                DocumentId = documentId,
                DocumentName = documentName,
                DocumentType = documentType,
                DocumentVersion = documentVersion,
                DatasetQuery = datasetQuery,
                ClientIP = (string)remoteIpAddress ?? httpContext.Connection.RemoteIpAddress?.ToString(),
                ServerIP = httpContext.Connection.LocalIpAddress?.ToString(),
                Link = link,
                Description = comment
            };
            return (requestInfo, httpContext.User);
        }
    }
}
