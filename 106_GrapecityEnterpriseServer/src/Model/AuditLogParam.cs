/*
 * Carries request facts for audit logging: server and client IP, the caller's claims principal,
 * and the request's device and source.
 */
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.Model
{
    public class AuditLogParam
    {
        public string ServerIP { get; set; }
        public ClaimsPrincipal UserInfo { get; set; }
        public string ClientIP { get; set; }

        public string RequestDevice { get; set; }

        public string RequestSource { get; set; }
    }
}
