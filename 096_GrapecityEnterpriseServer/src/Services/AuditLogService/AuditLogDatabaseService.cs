/*
 * Maps a provider name to an audit-log database kind, builds a connection string for that kind,
 * and checks or prepares the database behind it. GetDatabaseType yields the AuditLogDatabaseType
 * that every other method takes. GetConnectionString turns AuditLogInfo fields into a
 * provider-specific string, which the other methods pass to a driver connection or a new
 * AuditLogContext. Each check opens its own connection or context and disposes it before
 * returning, so only the logger is shared between calls. Failures come back as values: message
 * strings where null means success, and booleans for the existence checks.
 */
using System;
using System.Linq;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging;
using MySqlConnector;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    internal class AuditLogDatabaseService : IAuditLogDatabaseService
    {
        /// <summary>
        /// Used only by CreateDatabase and CreateTable, which call it null-conditionally, so a null
        /// logger only suppresses logging.
        /// </summary>
        private readonly ILogger _logger;

        public AuditLogDatabaseService(ILogger<AuditLogDatabaseService> logger)
        {
            _logger = logger;
        }

        public AuditLogDatabaseType GetDatabaseType(string provider)
        {
            // The match is exact and case-sensitive, so the caller's string must read
            // "PostgresSQL" as written here; any other text, including null, falls to Unknown.
            switch (provider)
            {
                case "MS SQL Server":
                    return AuditLogDatabaseType.SqlServer;
                case "MySQL":
                    return AuditLogDatabaseType.MySql;
                case "Oracle":
                    return AuditLogDatabaseType.Oracle;
                case "PostgresSQL":
                    return AuditLogDatabaseType.Postgres;
                default:
                    return AuditLogDatabaseType.Unknown;
            }
        }

        public string GetConnectionString(AuditLogInfo auditLogInfo, AuditLogDatabaseType auditLogDatabaseType)
        {
            // With the advanced option on, the stored string is returned verbatim, ignoring the
            // database type and every per-field setting below.
            if (auditLogInfo.OpenAdvancedOption)
            {
                return auditLogInfo.ConnectionString;
            }

            switch (auditLogDatabaseType)
            {
                case AuditLogDatabaseType.SqlServer:
                    // Only the exact value "integration" selects integrated security; any other
                    // value, including null, builds a user id and password login.
                    if (auditLogInfo.SqlServerAuthenticationMethod == "integration")
                    {
                        // SQL Server takes the port after a comma in Server ("host,port");
                        // TryGetPort receives 1433 as its fallback.
                        return $"Server={auditLogInfo.SqlServerServerName},{AuditLogUtil.TryGetPort(auditLogInfo.SqlServerPort, "1433")};Database={auditLogInfo.SqlServerDatabaseName};Integrated Security=true";
                    }
                    else
                    {
                        return $"Server={auditLogInfo.SqlServerServerName},{AuditLogUtil.TryGetPort(auditLogInfo.SqlServerPort, "1433")};Database={auditLogInfo.SqlServerDatabaseName};User Id={auditLogInfo.SqlServerUserName};Pwd={auditLogInfo.SqlServerPassword}";
                    }
                case AuditLogDatabaseType.MySql:
                    return $"Server={auditLogInfo.MySqlServerName};Port={AuditLogUtil.TryGetPort(auditLogInfo.MySqlPort, "3306")};Database={auditLogInfo.MySqlDatabaseName};Uid={auditLogInfo.MySqlUserName};Pwd={auditLogInfo.MySqlPassword}";
                case AuditLogDatabaseType.Oracle:
                    // Oracle gets an inline descriptor instead of TryGetPort: a null or empty port
                    // becomes 1521, and any other text is used unchanged. For example, server
                    // "db1" with port "" yields HOST=db1 and PORT=1521.
                    return $"USER ID={auditLogInfo.OracleUserName};PASSWORD={auditLogInfo.OraclePassword};DATA SOURCE='(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={auditLogInfo.OracleServerName})(PORT={(string.IsNullOrEmpty(auditLogInfo.OraclePort) ? "1521" : auditLogInfo.OraclePort)}))(CONNECT_DATA=(SERVICE_NAME={auditLogInfo.OracleServiceName})))'";
                case AuditLogDatabaseType.Postgres:
                    return $"User ID={auditLogInfo.PostgresUserName};Password={auditLogInfo.PostgresPassword};Host={auditLogInfo.PostgresHost};Port={AuditLogUtil.TryGetPort(auditLogInfo.PostgresPort, "5432")};Database={auditLogInfo.PostgresDatabaseName}";
                default:
                    // Unknown yields an empty string, which the other methods then hand to a
                    // driver or context unchanged.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Opens a raw driver connection without AuditLogContext; null means the open succeeded or
        /// failed with one provider-specific tolerated code, and otherwise the exception message is
        /// returned.
        /// </summary>
        public string GetConnectErrorMessage(AuditLogDatabaseType auditLogDatabaseType, string connectionString)
        {
            string error;
            switch (auditLogDatabaseType)
            {
                case AuditLogDatabaseType.MySql:
                    try
                    {
                        using (MySqlConnection connection = new MySqlConnection(connectionString))
                        {
                            connection.Open();
                            error = null;
                        }
                    }
                    catch (MySqlException e)
                    {
                        // A MySQL error with SqlState 42000 is reported as null, exactly like a
                        // successful open; any other MySqlException returns its message.
                        error = e.SqlState == "42000" ? null : e.Message;
                    }
                    catch (Exception e)
                    {
                        error = e.Message;
                    }
                    break;
                case AuditLogDatabaseType.Oracle:
                    try
                    {
                        // Oracle has no tolerated code, so every exception is returned as its
                        // message.
                        using (OracleConnection connection = new OracleConnection(connectionString))
                        {
                            connection.Open();
                            error = null;
                        }
                    }
                    catch (Exception e)
                    {
                        error = e.Message;
                    }
                    break;
                case AuditLogDatabaseType.Postgres:
                    try
                    {
                        using (var connection = new NpgsqlConnection(connectionString))
                        {
                            connection.Open();
                            error = null;
                        }
                    }
                    catch (PostgresException e)
                    {
                        // A PostgresException with SqlState 3D000 is reported as null; other
                        // server errors and non-Postgres exceptions return their message.
                        error = e.SqlState == "3D000" ? null : e.Message;
                    }
                    catch (Exception e)
                    {
                        error = e.Message;
                    }
                    break;
                case AuditLogDatabaseType.SqlServer:
                    try
                    {
                        using (SqlConnection connection = new SqlConnection(connectionString))
                        {
                            connection.Open();
                            error = null;
                        }
                    }
                    catch (SqlException e)
                    {
                        // A SqlException with Number 4060 is reported as null, the same as a
                        // successful open.
                        error = e.Number == 4060 ? null : e.Message;
                    }
                    catch (Exception e)
                    {
                        error = e.Message;
                    }
                    break;
                default:
                    // Unknown returns null without opening anything, so the caller receives the
                    // same value as a successful check.
                    return null;
            }
            return error;
        }

        public bool ConfirmDatabaseExsit(AuditLogDatabaseType auditLogDatabaseType, string connectionString)
        {
            // The context is built from the type and string and is disposed on every return path.
            using (AuditLogContext context = new AuditLogContext(auditLogDatabaseType, connectionString))
            {
                try
                {
                    var databaseCreater = context.GetService<Microsoft.EntityFrameworkCore.Storage.IRelationalDatabaseCreator>();
                    // Any exception from the creator or from Exists is swallowed, so an
                    // unreachable server also returns false, the same as a missing database.
                    if (databaseCreater.Exists())
                    {
                        return true;
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        public bool ConfirmExistAllTable(AuditLogDatabaseType auditLogDatabaseType, string connectionString)
        {
            using (AuditLogContext context = new AuditLogContext(auditLogDatabaseType, connectionString))
            {
                var databaseCreater = context.GetService<Microsoft.EntityFrameworkCore.Storage.IRelationalDatabaseCreator>();
                try
                {
                    // Each FirstOrDefault forces a real query against one table. The first table
                    // that throws ends the check with false, so true means all three tables could
                    // be queried.
                    context.SemanticAttributeInfos.FirstOrDefault();
                    context.ServiceInfos.FirstOrDefault();
                    context.RequestInfos.FirstOrDefault();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool ConfirmExistPartTable(AuditLogDatabaseType auditLogDatabaseType, string connectionString)
        {
            using (AuditLogContext context = new AuditLogContext(auditLogDatabaseType, connectionString))
            {
                var databaseCreater = context.GetService<Microsoft.EntityFrameworkCore.Storage.IRelationalDatabaseCreator>();
                try
                {
                    // Returns true at the first of the three tables that can be queried and false
                    // only if all three fail. Paired with ConfirmExistAllTable, this separates a
                    // partial set of tables from none at all.
                    context.SemanticAttributeInfos.FirstOrDefault();
                    return true;
                }
                catch 
                {
                }

                try
                {
                    context.ServiceInfos.FirstOrDefault();
                    return true;
                }
                catch 
                {
                }

                try
                {
                    context.RequestInfos.FirstOrDefault();
                    return true;
                }
                catch
                {

                }

                return false;
            }
        }

        public string CreateDatabase(AuditLogDatabaseType auditLogDatabaseType, string connectionString)
        {
            try
            {
                using (AuditLogContext context = new AuditLogContext(auditLogDatabaseType, connectionString))
                {
                    var databaseCreater = context.GetService<Microsoft.EntityFrameworkCore.Storage.IRelationalDatabaseCreator>();
                    // EnsureCreated creates the database and its schema when the database does not
                    // exist, and does nothing when it already exists. The method returns null on
                    // success; on failure it logs the exception and returns its message.
                    databaseCreater.EnsureCreated();

                    return null;
                }
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Create database for audit log failed.");
                return e.Message;
            }
        }

        public string CreateTable(AuditLogDatabaseType auditLogDatabaseType, string connectionString)
        {
            try
            {
                using (AuditLogContext context = new AuditLogContext(auditLogDatabaseType, connectionString))
                {
                    var databaseCreater = context.GetService<Microsoft.EntityFrameworkCore.Storage.IRelationalDatabaseCreator>();
                    // CreateTables issues the table-creation commands against the database named
                    // in the connection string. The method returns null on success; any failure is
                    // logged and its message returned.
                    databaseCreater.CreateTables();

                    return null;
                }
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Create database tables for audit log failed.");
                return e.Message;
            }
        }
    }
}
