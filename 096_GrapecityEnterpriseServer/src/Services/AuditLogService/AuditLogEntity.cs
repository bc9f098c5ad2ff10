/*
 * Entity types for three kinds of audit records, each wrapping an info object and stamped at
 * construction with a fresh GUID string ID plus local and UTC creation times from the shared base.
 * The private parameterless constructors let Entity Framework materialize rows, and it overwrites
 * those stamps through the private setters.
 */
using System;
using System.Linq;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    internal abstract class AuditLogEntityBase
    {
        public AuditLogEntityBase()
        {
            ID = Guid.NewGuid().ToString();
            ServerDatetime = DateTime.Now;
            UTCTime = DateTime.UtcNow;
        }
        public string ID { get; private set; }
        public DateTime ServerDatetime { get; private set; }
        public DateTime UTCTime { get; private set; }
    }

    internal class RequestInfoEntity : AuditLogEntityBase
    {
        private RequestInfoEntity() { }
        /// <summary>
        /// requestInfo must not be null, because its DocumentType is rewritten below; since Info
        /// holds the same object, the stored record gets the converted value.
        /// </summary>
        public RequestInfoEntity(RequestInfo requestInfo, ClaimsPrincipal userInfo)
        {
            Info = requestInfo;
            if (userInfo?.Claims != null)
            {
                UserName = userInfo.Claims.FirstOrDefault(c => c.Type == "name")?.Value;
                Email = userInfo.Claims.FirstOrDefault(c => c.Type == "email")?.Value;
                // Each Claim renders as its type and value, so UserContext lists every claim
                // separated by commas. UserName and Email take the first claim of that exact type,
                // or stay null.
                UserContext = string.Join(",", userInfo.Claims);
            }
            requestInfo.DocumentType = AuditLogUtil.CovertDocumentTypeFriendly(requestInfo.DocumentType);
        }
        public string UserName { get; private set; }
        public string Email { get; private set; }
        public string UserContext { get; private set; }
        public RequestInfo Info { get; set; }
    }

    internal class SemanticAttributeInfoEntity : AuditLogEntityBase
    {
        private SemanticAttributeInfoEntity() { }
        public SemanticAttributeInfoEntity(SemanticAttributeInfo semanticAttributeInfo)
        {
            Info = semanticAttributeInfo;
        }
        public SemanticAttributeInfo Info { get; private set; }
    }

    internal class ServiceInfoEntity : AuditLogEntityBase
    {
        private ServiceInfoEntity() { }
        public ServiceInfoEntity(ServiceInfo serviceInfo)
        {
            Info = serviceInfo;
        }
        public ServiceInfo Info { get; private set; }
    }
}
