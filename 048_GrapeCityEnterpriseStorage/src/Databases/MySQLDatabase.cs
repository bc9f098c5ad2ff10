/*
 * Connects the storage engine to MySQL through the MySqlConnector driver. UseDatabase sets up EF
 * Core with an auto-detected server version and the given command timeout, and
 * CreateNativeConnection returns a raw MySqlConnection. A nested generator writes ALTER TABLE
 * statements that add boolean, datetime or longtext columns. No transaction controller or remapped
 * byte column type is supplied.
 */
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using MySqlConnector;
using System.Data;

namespace GrapeCity.Enterprise.Storage.Databases
{
    internal class MySQLDatabase : IStorageDatabase
    {
        private MySQLNativeSQLGenerator _nativeSQLGenerator = new MySQLNativeSQLGenerator();

        public string RemappPluginInfoModelBytesColumnType => null;

        public void UseDatabase(DbContextOptionsBuilder optionsBuilder, string connectionString, int commandTimeoutSeconds)
        {
            // ServerVersion.AutoDetect connects with this connection string to read the server
            // version, so the server must be reachable when the options are built.
            optionsBuilder.UseMySql(connectionString, ServerVersion.AutoDetect(connectionString), option =>
            {
                option.CommandTimeout(commandTimeoutSeconds);
            });
        }

        public IDbConnection CreateNativeConnection(string connectionString)
        {
            // The connection is returned unopened, and the caller owns and disposes it.
            return new MySqlConnection(connectionString);
        }

        public INativeSQLGenerator NativeSQLGenerator => _nativeSQLGenerator;
        public ITransactionController TransactionController => null;

        /// <summary>
        /// The generator is stateless, so the single instance serves every call.
        /// </summary>
        private class MySQLNativeSQLGenerator : INativeSQLGenerator
        {
            /// <summary>
            /// Identifiers are wrapped in backticks, and the schema acts as the database qualifier
            /// only when it is non-empty. For schema S, table T and column C the result is ALTER
            /// TABLE `S`.`T` ADD COLUMN `C` boolean.
            /// </summary>
            public string AlterTableAddBooleanColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    return $"ALTER TABLE `{nativeSchemaName}`.`{nativeTableName}` ADD COLUMN `{addColumnName}` boolean";
                }

                return $"ALTER TABLE `{nativeTableName}` ADD COLUMN `{addColumnName}` boolean";
            }

            public string AlterTableAddDateTimeColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    // datetime(6) keeps microseconds, so ticks finer than 1 µs in a .NET DateTime
                    // are not stored.
                    return $"ALTER TABLE `{nativeSchemaName}`.`{nativeTableName}` ADD COLUMN `{addColumnName}` datetime(6)";
                }

                return $"ALTER TABLE `{nativeTableName}` ADD COLUMN `{addColumnName}` datetime(6)";
            }

            public string AlterTableAddTextColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    // longtext is used so that text values have no practical length cap.
                    return $"ALTER TABLE `{nativeSchemaName}`.`{nativeTableName}` ADD COLUMN `{addColumnName}` longtext";
                }

                return $"ALTER TABLE `{nativeTableName}` ADD COLUMN `{addColumnName}` longtext";
            }
        }
    }
}
