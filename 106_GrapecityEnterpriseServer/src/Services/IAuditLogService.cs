/*
 * Contract for writing audit records: request logs that are added and later updated along with the
 * caller's claims, plus semantic-attribute logs and service logs.
 */
using Grapecity.Enterprise.Server.Model;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IAuditLogService
    {
        void AddRequestLog(RequestInfo requestInfo, ClaimsPrincipal userInfo);
        void UpdateRequestLog(RequestInfo requestInfo, ClaimsPrincipal userInfo);
        void AddSemanticAttributeLog(SemanticAttributeInfo semanticAttributeInfo);
        void AddServiceLog(ServiceInfo serviceInfo);
    }
}
