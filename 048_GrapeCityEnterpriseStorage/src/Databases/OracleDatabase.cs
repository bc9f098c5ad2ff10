/*
 * Connects the storage engine to Oracle through Oracle.ManagedDataAccess. UseDatabase configures
 * EF Core with the given command timeout, and CreateNativeConnection returns a raw
 * OracleConnection. A nested generator writes ALTER TABLE statements that add columns for
 * booleans, timestamps and text. Unlike the other providers in this document, it names a remapped
 * column type for plugin model bytes.
 */
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging.Abstractions;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Timers;

namespace GrapeCity.Enterprise.Storage.Databases
{
    internal class OracleDatabase : IStorageDatabase
    {
        private OracleNativeSQLGenerator _nativeSQLGenerator = new OracleNativeSQLGenerator();

        /// <summary>
        /// This is the only provider here that returns a value ("BLOB"); the DM, Kingbase, MySQL,
        /// Postgres and SQL Server classes return null.
        /// </summary>
        public string RemappPluginInfoModelBytesColumnType => "BLOB";

        public void UseDatabase(DbContextOptionsBuilder optionsBuilder, string connectionString, int commandTimeoutSeconds)
        {
            optionsBuilder.UseOracle(connectionString, option =>
            {
                option.CommandTimeout(commandTimeoutSeconds);
            });
        }

        public IDbConnection CreateNativeConnection(string connectionString)
        {
            // The connection is returned unopened, and the caller owns and disposes it.
            return new OracleConnection(connectionString);
        }

        public INativeSQLGenerator NativeSQLGenerator => _nativeSQLGenerator;
        public ITransactionController TransactionController => null;

        /// <summary>
        /// The generator is stateless, so the single instance serves every call.
        /// </summary>
        private class OracleNativeSQLGenerator : INativeSQLGenerator
        {
            /// <summary>
            /// Oracle has no boolean column type here, so NUMBER(1) stores the flag as a number.
            /// Identifiers are double-quoted, and the schema is prefixed only when it is non-empty,
            /// giving ALTER TABLE "S"."T" ADD ("C" NUMBER(1)).
            /// </summary>
            public string AlterTableAddBooleanColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    return $"ALTER TABLE \"{nativeSchemaName}\".\"{nativeTableName}\" ADD (\"{addColumnName}\" NUMBER(1))";
                }

                return $"ALTER TABLE \"{nativeTableName}\" ADD (\"{addColumnName}\" NUMBER(1))";
            }

            public string AlterTableAddDateTimeColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    // TIMESTAMP(7) keeps seven fractional-second digits, matching the 100 ns tick
                    // of .NET DateTime.
                    return $"ALTER TABLE \"{nativeSchemaName}\".\"{nativeTableName}\" ADD (\"{addColumnName}\" TIMESTAMP(7))";
                }

                return $"ALTER TABLE \"{nativeTableName}\" ADD (\"{addColumnName}\" TIMESTAMP(7))";
            }

            public string AlterTableAddTextColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    // NVARCHAR2(2000) limits added text columns to 2000 characters.
                    return $"ALTER TABLE \"{nativeSchemaName}\".\"{nativeTableName}\" ADD (\"{addColumnName}\" NVARCHAR2(2000))";
                }

                return $"ALTER TABLE \"{nativeTableName}\" ADD (\"{addColumnName}\" NVARCHAR2(2000))";
            }
        }
    }
}
