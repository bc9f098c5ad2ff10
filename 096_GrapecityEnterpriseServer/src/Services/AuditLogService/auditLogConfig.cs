/*
 * Result of InitAuditLogConfig: the chosen provider and the connection string to open.
 */
namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    public class AuditLogConfig
    {
        public AuditLogDatabaseType AuditLogDatabaseType { get; set; }
        public string ConnectionString { get; set; }
    }
}
