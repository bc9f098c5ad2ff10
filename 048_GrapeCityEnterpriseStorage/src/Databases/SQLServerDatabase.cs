/*
 * Connects the storage engine to SQL Server. UseDatabase configures EF Core with the given command
 * timeout, and CreateNativeConnection returns a raw Microsoft.Data.SqlClient connection. A nested
 * generator writes ALTER TABLE statements that add bit, datetime2 or nvarchar(max) columns. The
 * transaction controller and the remapped byte column type are both null.
 */
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging.Abstractions;
using System.Data;
using System.Timers;

namespace GrapeCity.Enterprise.Storage.Databases
{
    internal class SQLServerDatabase : IStorageDatabase
    {
        private SQLServerNativeSQLGenerator _nativeSQLGenerator = new SQLServerNativeSQLGenerator();

        public string RemappPluginInfoModelBytesColumnType => null;

        public void UseDatabase(DbContextOptionsBuilder optionsBuilder, string connectionString, int commandTimeoutSeconds)
        {
            optionsBuilder.UseSqlServer(connectionString, option =>
            {
                option.CommandTimeout(commandTimeoutSeconds);
            });
        }

        public IDbConnection CreateNativeConnection(string connectionString)
        {
            // The type is written in full, so the connection comes from Microsoft.Data.SqlClient.
            // It is returned unopened, and the caller owns and disposes it.
            return new Microsoft.Data.SqlClient.SqlConnection(connectionString);
        }

        public INativeSQLGenerator NativeSQLGenerator => _nativeSQLGenerator;
        public ITransactionController TransactionController => null;

        /// <summary>
        /// The generator is stateless, so the single instance serves every call.
        /// </summary>
        private class SQLServerNativeSQLGenerator : INativeSQLGenerator
        {
            /// <summary>
            /// Identifiers are wrapped in square brackets, and the schema is prefixed only when it
            /// is non-empty. For schema S, table T and column C the result is ALTER TABLE [S].[T]
            /// ADD [C] bit.
            /// </summary>
            public string AlterTableAddBooleanColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    return $"ALTER TABLE [{nativeSchemaName}].[{nativeTableName}] ADD [{addColumnName}] bit";
                }

                return $"ALTER TABLE [{nativeTableName}] ADD [{addColumnName}] bit";
            }

            public string AlterTableAddDateTimeColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    // datetime2(7) keeps seven fractional-second digits, matching the 100 ns tick
                    // of .NET DateTime.
                    return $"ALTER TABLE [{nativeSchemaName}].[{nativeTableName}] ADD [{addColumnName}] datetime2(7)";
                }

                return $"ALTER TABLE [{nativeTableName}] ADD [{addColumnName}] datetime2(7)";
            }

            public string AlterTableAddTextColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    // nvarchar(max) places no length cap on added text columns.
                    return $"ALTER TABLE [{nativeSchemaName}].[{nativeTableName}] ADD [{addColumnName}] nvarchar(max)";
                }

                return $"ALTER TABLE [{nativeTableName}] ADD [{addColumnName}] nvarchar(max)";
            }
        }
    }
}
