/*
 * Implements IAuditLogService by writing request, semantic attribute and service records to the
 * audit database. Each call rereads the audit settings from configuration and opens its own
 * AuditLogContext, so no context is shared between calls. When the settings are absent a call does
 * nothing. Exceptions inside the try blocks are caught and logged as warnings rather than
 * rethrown.
 */
using System.Linq;
using System.Security.Claims;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;

namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    public class AuditLogService : IAuditLogService
    {
        private readonly ILogger _logger;
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Rebuilt from configuration on every read and not cached; AddRequestLog reads it three
        /// times, and the other methods copy it once into a local.
        /// </summary>
        private AuditLogConfig Config
        {
            get { return AuditLogUtil.InitAuditLogConfig(_configuration); }
        }

        public AuditLogService(IConfiguration configuration, ILogger<AuditLogService> logger = null)
        {
            _logger = logger;
            _configuration = configuration;
        }

        /// <summary>
        /// Inserts one new row built from the request info and the user's claims; AuditLogImpl runs
        /// it through Task.Run.
        /// </summary>
        public void AddRequestLog(RequestInfo requestInfo, ClaimsPrincipal userInfo)
        {
            if (Config == null)
            {
                return;
            }
            try
            {
                using (var context = new AuditLogContext(Config.AuditLogDatabaseType, Config.ConnectionString))
                {
                    var requestInfoEntity = new RequestInfoEntity(requestInfo, userInfo);
                    context.Add(requestInfoEntity);
                    context.SaveChanges();
                }
            }
            catch
            {
                _logger?.LogWarning("Record audit log fail");
            }
        }

        /// <summary>
        /// Upserts by RequestID. It loads the first row with a matching Info.RequestID and inserts
        /// a new entity when there is none. A found row is merged, so an update carrying only
        /// Description "done" keeps the row's other stored fields.
        /// </summary>
        public void UpdateRequestLog(RequestInfo newRequestInfo, ClaimsPrincipal userInfo)
        {
            var auditLogInfo = Config;
            if (auditLogInfo == null)
            {
                return;
            }
            try
            {
                using (var context = new AuditLogContext(auditLogInfo.AuditLogDatabaseType, auditLogInfo.ConnectionString))
                {
                    var requestInfoEntity = context.RequestInfos.Where(a => a.Info.RequestID == newRequestInfo.RequestID).FirstOrDefault();
                    if (requestInfoEntity == null)
                    {
                        context.Add(new RequestInfoEntity(newRequestInfo, userInfo));
                    }
                    else
                    {
                        // MergeWith changes the tracked Info in place and returns the same object.
                        requestInfoEntity.Info = requestInfoEntity.Info.MergeWith(newRequestInfo);
                    }
                    context.SaveChanges();
                }
            }
            catch
            {
                _logger?.LogWarning("Record audit log fail");
            }
        }

        public void AddSemanticAttributeLog(SemanticAttributeInfo semanticAttributeInfo)
        {
            try
            {
                // Unlike the other methods, this one reads configuration inside the try, so a
                // failure there is logged too.
                var auditLogInfo = Config;
                if (auditLogInfo == null)
                {
                    return;
                }
                using (var context = new AuditLogContext(auditLogInfo.AuditLogDatabaseType, auditLogInfo.ConnectionString))
                {
                    var semanticAttributeInfoEntity = new SemanticAttributeInfoEntity(semanticAttributeInfo);
                    context.Add(semanticAttributeInfoEntity);
                    context.SaveChanges();
                }
            }
            catch
            {
                _logger?.LogWarning("Record audit log fail");
            }
        }

        public void AddServiceLog(ServiceInfo serviceInfo)
        {
            var auditLogInfo = Config;
            if (auditLogInfo == null)
            {
                return;
            }
            try
            {
                using (var context = new AuditLogContext(auditLogInfo.AuditLogDatabaseType, auditLogInfo.ConnectionString))
                {
                    var serviceInfoEntity = new ServiceInfoEntity(serviceInfo);
                    context.Add(serviceInfoEntity);
                    context.SaveChanges();
                }
            }
            catch
            {
                _logger?.LogWarning("Record service audit log fail");
            }
        }
    }
}
