/*
 * Connects the storage engine to PostgreSQL through Npgsql. UseDatabase configures EF Core with
 * the given command timeout, and CreateNativeConnection returns a raw NpgsqlConnection. The static
 * constructor switches Npgsql to its legacy timestamp handling before any instance exists. A
 * nested generator writes idempotent ALTER TABLE statements for boolean, timestamp and text
 * columns.
 */
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging.Abstractions;
using Npgsql;
using System;
using System.Data;
using System.Timers;

namespace GrapeCity.Enterprise.Storage.Databases
{
    internal class PostgresDatabase : IStorageDatabase
    {
        private PostgresNativeSQLGenerator _nativeSQLGenerator = new PostgresNativeSQLGenerator();

        /// <summary>
        /// The static constructor runs once, before the first instance is created, so the switch is
        /// set before UseDatabase or CreateNativeConnection can run.
        /// </summary>
        static PostgresDatabase()
        {
            // AppContext switches are process-wide, so every Npgsql use in the process, not only
            // this provider's, gets the legacy timestamp behaviour.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        public string RemappPluginInfoModelBytesColumnType => null;

        public void UseDatabase(DbContextOptionsBuilder optionsBuilder, string connectionString, int commandTimeoutSeconds)
        {
            optionsBuilder.UseNpgsql(connectionString, option =>
            {
                option.CommandTimeout(commandTimeoutSeconds);
            });
        }

        public IDbConnection CreateNativeConnection(string connectionString)
        {
            // The connection is returned unopened, and the caller owns and disposes it.
            return new NpgsqlConnection(connectionString);
        }

        public INativeSQLGenerator NativeSQLGenerator => _nativeSQLGenerator;
        public ITransactionController TransactionController => null;

        /// <summary>
        /// The generator is stateless, so the single instance serves every call.
        /// </summary>
        private class PostgresNativeSQLGenerator : INativeSQLGenerator
        {
            /// <summary>
            /// Identifiers are double-quoted, and the schema is prefixed only when it is non-empty.
            /// IF NOT EXISTS lets the same statement run again without failing once the column
            /// exists. For schema S, table T and column C the result is ALTER TABLE "S"."T" ADD
            /// COLUMN IF NOT EXISTS "C" boolean.
            /// </summary>
            public string AlterTableAddBooleanColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    return $"ALTER TABLE \"{nativeSchemaName}\".\"{nativeTableName}\" ADD COLUMN IF NOT EXISTS \"{addColumnName}\" boolean";
                }

                return $"ALTER TABLE \"{nativeTableName}\" ADD COLUMN IF NOT EXISTS \"{addColumnName}\" boolean";
            }

            public string AlterTableAddDateTimeColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    // This is timestamp without time zone, which pairs with the legacy timestamp
                    // switch set above.
                    return $"ALTER TABLE \"{nativeSchemaName}\".\"{nativeTableName}\" ADD COLUMN IF NOT EXISTS \"{addColumnName}\" timestamp";
                }

                return $"ALTER TABLE \"{nativeTableName}\" ADD COLUMN IF NOT EXISTS \"{addColumnName}\" timestamp";
            }

            public string AlterTableAddTextColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    return $"ALTER TABLE \"{nativeSchemaName}\".\"{nativeTableName}\" ADD COLUMN IF NOT EXISTS \"{addColumnName}\" text";
                }

                return $"ALTER TABLE \"{nativeTableName}\" ADD COLUMN IF NOT EXISTS \"{addColumnName}\" text";
            }
        }
    }
}
