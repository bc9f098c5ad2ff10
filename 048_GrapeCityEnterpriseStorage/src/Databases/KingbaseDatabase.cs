/*
 * Describes Kingbase to the storage engine. Both UseDatabase and CreateNativeConnection throw
 * DatabaseUnsupportedException, so no EF Core context or raw connection can be built for it. The
 * nested generator still produces ALTER TABLE text for boolean, timestamp and text columns. The
 * transaction controller and the remapped byte column type are null.
 */
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Data;

namespace GrapeCity.Enterprise.Storage.Databases
{
    internal class KingbaseDatabase : IStorageDatabase
    {
        private KingbaseNativeSQLGenerator _nativeSQLGenerator = new KingbaseNativeSQLGenerator();

        public string RemappPluginInfoModelBytesColumnType => null;

        public void UseDatabase(DbContextOptionsBuilder optionsBuilder, string connectionString, int commandTimeoutSeconds)
        {
            // The exception is raised before the options builder is touched, so any caller
            // selecting Kingbase stops here.
            throw new DatabaseUnsupportedException("Kingbase");
        }

        public IDbConnection CreateNativeConnection(string connectionString)
        {
            throw new DatabaseUnsupportedException("Kingbase");
        }

        public INativeSQLGenerator NativeSQLGenerator => _nativeSQLGenerator;
        public ITransactionController TransactionController => null;

        /// <summary>
        /// The generator is stateless. It can be used on its own, even though connections cannot be
        /// made through this class.
        /// </summary>
        private class KingbaseNativeSQLGenerator : INativeSQLGenerator
        {
            /// <summary>
            /// Identifiers are double-quoted, and the schema is prefixed only when it is non-empty.
            /// The IF NOT EXISTS clause asks the server to skip a column that is already present
            /// instead of failing. For schema S, table T and column C the result is ALTER TABLE
            /// "S"."T" ADD COLUMN IF NOT EXISTS "C" boolean.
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
                    // This is a plain timestamp column, with no time zone and no precision given.
                    return $"ALTER TABLE \"{nativeSchemaName}\".\"{nativeTableName}\" ADD COLUMN IF NOT EXISTS \"{addColumnName}\" timestamp";
                }

                return $"ALTER TABLE \"{nativeTableName}\" ADD COLUMN IF NOT EXISTS \"{addColumnName}\" timestamp";
            }

            public string AlterTableAddTextColumn(string nativeSchemaName, string nativeTableName, string addColumnName)
            {
                if (!string.IsNullOrEmpty(nativeSchemaName))
                {
                    // The text type carries no length limit in the statement.
                    return $"ALTER TABLE \"{nativeSchemaName}\".\"{nativeTableName}\" ADD COLUMN IF NOT EXISTS \"{addColumnName}\" text";
                }

                return $"ALTER TABLE \"{nativeTableName}\" ADD COLUMN IF NOT EXISTS \"{addColumnName}\" text";
            }
        }
    }
}
