/*
 * Writes audit log entries for data monitoring actions. BuildRequestInfoAndUser turns the current
 * HttpContext into a RequestInfo plus the signed-in user. One AddAuditLog overload resolves the
 * audit service, HTTP context and correlation id from a service provider, the other takes them
 * directly, and both hand the entry to IAuditLogService on a background task.
 * AddDocumentAuditLogSync writes an entry the caller has already built, on the calling thread.
 */
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Utils
{
    internal static class AuditLogImpl
    {
        internal static void AddAuditLog(IServiceProvider svcProvider, string actionType, string dataMonitoringId, string dataMonitoringName, string description)
        {
            var auditLogService = svcProvider.GetService<IAuditLogService>();
            // Requires an active request: outside one, HttpContext is null and building the entry
            // fails.
            var httpContext = svcProvider.GetService<IHttpContextAccessor>().HttpContext;
            var correlationContextAccessor = svcProvider.GetService<CorrelationId.Abstractions.ICorrelationContextAccessor>();
            // The correlation id of the current request becomes the audit RequestID, so the entry
            // carries the same id as the request's correlation context.
            var requestID = correlationContextAccessor.CorrelationContext.CorrelationId;
            AddAuditLog(auditLogService, httpContext, requestID, actionType, dataMonitoringId, dataMonitoringName, description);
        }

        internal static void AddAuditLog(IAuditLogService auditLogService, HttpContext httpContext, string requestId, string actionType, string dataMonitoringId, string dataMonitoringName, string description)
        {
            // The entry is built before Task.Run, while the request is still live, because
            // HttpContext must not be read after the request completes.
            var (auditLogRequestInfo, userInfo) = BuildRequestInfoAndUser(httpContext, requestId, actionType, dataMonitoringId, dataMonitoringName, description);

            // Fire and forget: the caller does not wait, and an exception from AddRequestLog is
            // not observed here.
            Task.Run(() =>
            {
                auditLogService.AddRequestLog(auditLogRequestInfo, userInfo);
            });
        }

        internal static void AddDocumentAuditLogSync(IAuditLogService auditLogService, RequestInfo auditLogRequestInfo, System.Security.Claims.ClaimsPrincipal userInfo)
        {
            auditLogService.AddRequestLog(auditLogRequestInfo, userInfo);
        }

        internal static (RequestInfo, System.Security.Claims.ClaimsPrincipal) BuildRequestInfoAndUser(HttpContext httpContext, string requestId, string actionType, string dataMonitoringId, string dataMonitoringName, string description)
        {
            string serverIP = httpContext.Connection.LocalIpAddress.ToString();
            var userInfo = httpContext.User;

            // Device and source headers from a forwarding front end are taken as sent; absent
            // headers leave empty StringValues.
            httpContext.Request.Headers.TryGetValue("RemoteIpAddress", out var remoteIpAddress);
            httpContext.Request.Headers.TryGetValue("RequestDevice", out var requestDevice);
            httpContext.Request.Headers.TryGetValue("RequestSource", out var requestSource);
            // The client address always comes from the connection, not from a request header.
            remoteIpAddress = httpContext.Connection.RemoteIpAddress.ToString();

            // DocumentType and DocumentVersion are fixed for every data monitoring entry.
            var requestInfo = new RequestInfo
            {
                RequestID = requestId,
                ActionType = actionType,
                RequestDevice = requestDevice,
                RequestSource = requestSource,
                DocumentId = dataMonitoringId,
                DocumentName = dataMonitoringName,
                DocumentType = "Data Monitoring",
                DocumentVersion = "1",
                ClientIP = remoteIpAddress,
                ServerIP = serverIP,
                Description = description
            };

            return (requestInfo, userInfo);
        }
    }
}
