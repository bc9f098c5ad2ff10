/*
 * Upgrades an existing audit log database in place. It opens a connection through AuditLogContext,
 * adds the Info_ResultURL column to RequestInfos, and then renames the three audit tables to their
 * "cyravex"-prefixed names. The column step must run first because it names the old table. Each
 * step catches its own exception and logs it at information level as work already done, so
 * rerunning against an upgraded database only writes log entries. Failures outside the steps, such
 * as opening the connection, are logged as a warning.
 */
using System;
using System.Data.Common;
using Grapecity.Enterprise.Server.Migration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    internal class AuditLogMigration
    {
        /// <summary>
        /// A null connection string means the database type and connection string are taken from
        /// configuration instead of the arguments; with no audit log configuration nothing is
        /// migrated.
        /// </summary>
        internal static void Migration(IConfiguration configuration, ILogger logger, AuditLogDatabaseType auditLogDatabaseType, string connectionString)
        {
            try
            {
                if (connectionString == null)
                {
                    var config = AuditLogUtil.InitAuditLogConfig(configuration);
                    if (config == null)
                    {
                        return;
                    }
                    auditLogDatabaseType = config.AuditLogDatabaseType;
                    connectionString = config.ConnectionString;
                }
                using (var context = new AuditLogContext(auditLogDatabaseType, connectionString))
                {
                    var connection = context.Database.GetDbConnection();
                    // Opened explicitly because both steps below use this raw DbConnection rather
                    // than the context.
                    connection.Open();

                    // The enum names passed here must match the case labels in RenameTableName,
                    // such as "Postgres" or "Oracle".
                    AddResultURLColumn(logger, connection, auditLogDatabaseType.ToString());
                    RenameTableName(logger, connection, auditLogDatabaseType.ToString());
                }
            }
            catch (Exception e)
            {
                logger?.LogWarning("The audit log mirgation failed. " + e.Message);
            }
        }

        private static void AddResultURLColumn(ILogger logger, DbConnection connection, string databaseType)
        {
            // A failure here is read as the column already existing and is logged only at
            // information level.
            try
            {
                MigrationHelper.AddColumnIfNotExist(connection, databaseType, "RequestInfos", "Info_ResultURL", typeof(string));
            }
            catch (Exception e)
            {
                logger?.LogInformation("Cannot add ResultURL column in audit log table. It has been added. " + e.Message);
            }
        }

        private static void RenameTableName(ILogger logger, DbConnection connection, string databaseType)
        {
            try
            {
                string sqlCommandText = string.Empty;
                // Postgres, SqlServer and MySql rename all three tables in one command batch;
                // Oracle takes a separate path and returns early.
                switch (databaseType)
                {
                    case "Postgres":
                        sqlCommandText = "ALTER TABLE \"RequestInfos\" RENAME TO \"cyravexRequestInfos\"; ALTER TABLE \"SemanticAttributeInfos\" RENAME TO \"cyravexSemanticAttributeInfos\"; ALTER TABLE \"ServiceInfos\" RENAME TO \"cyravexServiceInfos\";";
                        break;
                    case "SqlServer":
                        sqlCommandText = "exec sp_rename 'RequestInfos','cyravexRequestInfos'; exec sp_rename 'SemanticAttributeInfos','cyravexSemanticAttributeInfos'; exec sp_rename 'ServiceInfos','cyravexServiceInfos'; ";
                        break;
                    case "MySql":
                        sqlCommandText = "RENAME TABLE `RequestInfos` TO `cyravexRequestInfos`, `SemanticAttributeInfos` TO `cyravexSemanticAttributeInfos`, `ServiceInfos` TO `cyravexServiceInfos`; ";
                        break;
                    case "Oracle":
                        RenameOracleTableName(connection);
                        return;
                }
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sqlCommandText;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                // Any failure is read as the tables already carrying the new names.
                logger?.LogInformation("Cannot rename audit log table name. It has been renamed. " + e.Message);
            }
        }

        /// <summary>
        /// Runs one RENAME per command execution; if one fails, the later renames are skipped and
        /// the exception reaches the catch in RenameTableName.
        /// </summary>
        private static void RenameOracleTableName(DbConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "RENAME \"RequestInfos\" TO \"cyravexRequestInfos\"";
                command.ExecuteNonQuery();
                command.CommandText = "RENAME \"SemanticAttributeInfos\" TO \"cyravexSemanticAttributeInfos\"";
                command.ExecuteNonQuery();
                command.CommandText = "RENAME \"ServiceInfos\" TO \"cyravexServiceInfos\"";
                command.ExecuteNonQuery();
            }
        }

    }
}
