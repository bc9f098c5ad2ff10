/*
 * Turns the configured "PathBase" value into a path prefix with a leading slash, and writes
 * document audit entries. For an audit entry, it takes the client IP, device and source from
 * request headers and the server IP from the connection, then packs them with the caller's
 * document details into a RequestInfo. That RequestInfo goes to the audit log service on a
 * background task. The two helpers share no state.
 */
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System;
using System.Threading.Tasks;

namespace Belrovan.SharedResources.Plugin.Controllers
{
    internal static class ControllerInfoHelper
    {
        internal static string GetPathBase(IConfiguration configuration)
        {
            var pathBase = configuration["PathBase"];
            if (!string.IsNullOrWhiteSpace(pathBase))
            {
                // Only slashes are trimmed, not spaces. For example, "api/v1/" becomes "/api/v1"
                // and "//x//" becomes "/x".
                pathBase = "/" + pathBase.Trim('/');
            }
            else
            {
                // A missing, empty or whitespace-only setting gives no prefix at all, rather than
                // "/".
                pathBase = string.Empty;
            }
            return pathBase;
        }

        internal static void AddDocumentAuditLog(IAuditLogService auditLogService, HttpContext httpContext, string requestId, string actionType, string documentId, string documentName, string documentType, string documentVersion, string link, string description)
        {
            var localIpAddress = httpContext.Connection.LocalIpAddress.ToString();
            var userInfo = httpContext.User;
            string remoteIpAddress;
            // If the header is absent, the StringValues stays empty and converts to a null string.
            // If there are several values, they are joined with commas.
            httpContext.Request.Headers.TryGetValue("RemoteIpAddress", out var valueRemoteIpAddress);
            remoteIpAddress = valueRemoteIpAddress;
            httpContext.Request.Headers.TryGetValue("RequestDevice", out var valueRequestDevice);
            var device = valueRequestDevice;
            httpContext.Request.Headers.TryGetValue("RequestSource", out var valueRequestSource);
            var source = valueRequestSource;
            var auditLogRequestInfo = new RequestInfo()
            {
                RequestID = requestId,
                ActionType = actionType,
                RequestDevice = device,
                RequestSource = source,
                DocumentId = documentId,
                DocumentName = documentName,
                DocumentType = documentType,
                DocumentVersion = documentVersion,
                ClientIP = remoteIpAddress,
                ServerIP = localIpAddress,
                Link = link,
                Description = description
            };
            // The task is not awaited, so this method returns before the entry is written. The
            // caller never sees an exception from AddRequestLog.
            Task.Run(() => { auditLogService.AddRequestLog(auditLogRequestInfo, userInfo); });
        }
    }
}
