/*
 * Holds the audit-log settings as one flat object. It has the provider name, the advanced-option
 * switch and the raw connection string, then one group of server, port, database or service, user
 * and password fields for each of SQL Server, MySQL, Oracle and Postgres; SQL Server also has an
 * authentication method. Property names match the keys AuditLogUtil reads under portal:auditlog,
 * but OpenAdvancedOption is a bool here, where that code reads text.
 */
namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    public class AuditLogInfo
    {
        public string Provider { get; set; }
        public bool OpenAdvancedOption { get; set; }
        public string ConnectionString { get; set; }
        public string SqlServerServerName { get; set; }
        public string SqlServerPort { get; set; }
        public string SqlServerDatabaseName { get; set; }
        public string SqlServerAuthenticationMethod { get; set; }
        public string SqlServerUserName { get; set; }
        public string SqlServerPassword { get; set; }
        public string MySqlServerName { get; set; }
        public string MySqlPort { get; set; }
        public string MySqlDatabaseName { get; set; }
        public string MySqlUserName { get; set; }
        public string MySqlPassword { get; set; }
        public string OracleServerName { get; set; }
        public string OraclePort { get; set; }
        public string OracleServiceName { get; set; }
        public string OracleUserName { get; set; }
        public string OraclePassword { get; set; }
        public string PostgresHost { get; set; }
        public string PostgresPort { get; set; }
        public string PostgresDatabaseName { get; set; }
        public string PostgresUserName { get; set; }
        public string PostgresPassword { get; set; }
    }
}
