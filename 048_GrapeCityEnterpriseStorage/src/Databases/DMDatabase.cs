/*
 * Adapts the DM database to IStorageDatabase. UseDatabase points an EF Core options builder at DM
 * with the given command timeout, and CreateNativeConnection gives raw ADO.NET access through
 * DmConnection. A nested generator builds ALTER TABLE statements that add a boolean, date-time or
 * text column. The transaction controller and the remapped byte column type are both null.
 */
using Dm;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging.Abstractions;
using System.Data;
using System.Timers;

namespace GrapeCity.Enterprise.Storage.Databases
{
    internal class DMDatabase : IStorageDatabase
    {
        private DMNativeSQLGenerator _nativeSQLGenerator = new DMNativeSQLGenerator();

        public string RemappPluginInfoModelBytesColumnType => null;

        public void UseDatabase(DbContextOptionsBuilder optionsBuilder, string connectionString, int commandTimeoutSeconds)
        {
            optionsBuilder.UseDm(connectionString, option =>
            {
                // The timeout is applied to every command EF Core issues through this options
                // builder.
                option.CommandTimeout(commandTimeoutSeconds);
            });
        }

        public IDbConnection CreateNativeConnection(string connectionString)
        {
            // The connection is returned unopened, and the caller owns and disposes it.
            return new DmConnection(connectionString);
        }

        public INativeSQLGenerator NativeSQLGenerator => _nativeSQLGenerator;
        public ITransactionController TransactionController => null;

        /// <summary>
        /// The generator is stateless, so the single instance held per provider serves every call.
        /// </summary>
        private class DMNativeSQLGenerator : INativeSQLGenerator
        {
            /// <summary>
            /// Identifiers are wrapped in double quotes, and the schema prefix is added only when
            /// the schema is non-empty. For schema S, table T and column C the result is ALTER
            /// TABLE "S"."T" ADD ("C" NUMBER(1)).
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
                    // NVARCHAR2(2000) limits the new column to 2000 characters.
                    return $"ALTER TABLE \"{nativeSchemaName}\".\"{nativeTableName}\" ADD (\"{addColumnName}\" NVARCHAR2(2000))";
                }

                return $"ALTER TABLE \"{nativeTableName}\" ADD (\"{addColumnName}\" NVARCHAR2(2000))";
            }
        }
    }
}
