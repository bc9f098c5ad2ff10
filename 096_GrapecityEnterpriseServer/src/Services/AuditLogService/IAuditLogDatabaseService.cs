/*
 * Contract for preparing the audit log database. It checks that the database and all or some of
 * its tables exist, creates them, reports connection errors, builds a connection string and maps a
 * provider name to a database type. Every database call takes the database type together with the
 * connection string.
 */
namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    public interface IAuditLogDatabaseService
    {
        bool ConfirmDatabaseExsit(AuditLogDatabaseType auditLogDatabaseType, string connectionString);
        bool ConfirmExistAllTable(AuditLogDatabaseType auditLogDatabaseType, string connectionString);
        bool ConfirmExistPartTable(AuditLogDatabaseType auditLogDatabaseType, string connectionString);
        string CreateDatabase(AuditLogDatabaseType auditLogDatabaseType, string connectionString);
        string CreateTable(AuditLogDatabaseType auditLogDatabaseType, string connectionString);
        string GetConnectErrorMessage(AuditLogDatabaseType auditLogDatabaseType, string connectionString);
        string GetConnectionString(AuditLogInfo auditLogInfo, AuditLogDatabaseType auditLogDatabaseType);
        AuditLogDatabaseType GetDatabaseType(string provider);
    }
    public enum AuditLogDatabaseType
    {
        SqlServer,
        Oracle,
        MySql,
        Postgres,
        /// <summary>
        /// Last member with value 4; the enum's default value 0 is SqlServer.
        /// </summary>
        Unknown
    }
}
