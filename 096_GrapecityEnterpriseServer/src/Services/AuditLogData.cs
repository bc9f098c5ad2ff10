using CorrelationId.Abstractions;
using Microsoft.AspNetCore.Http;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// What an audit entry records about the request that started a long-running job (export,
    /// import), taken while the request is still there: the user, the correlation id and the
    /// client values from the request headers, as AuditLogImpl reads them.
    /// </summary>
    public class AuditLogData
    {
        public ClaimsPrincipal UserInfo { get; set; }
        public string RequestID { get; set; }
        public string RequestDevice { get; set; }
        public string RequestSource { get; set; }
        public string ClientIP { get; set; }
        public string ServerIP { get; set; }

        public static AuditLogData CreateInstance(ICorrelationContextAccessor correlationContextAccessor, HttpContext httpContext)
        {
            httpContext.Request.Headers.TryGetValue("RemoteIpAddress", out var clientIP);
            httpContext.Request.Headers.TryGetValue("RequestDevice", out var requestDevice);
            httpContext.Request.Headers.TryGetValue("RequestSource", out var requestSource);
            return new AuditLogData
            {
                UserInfo = httpContext.User,
                RequestID = correlationContextAccessor?.CorrelationContext?.CorrelationId,
                RequestDevice = requestDevice,
                RequestSource = requestSource,
                ClientIP = clientIP,
                ServerIP = httpContext.Connection.LocalIpAddress?.ToString()
            };
        }
    }
}
