/*
 * Describes a database backend. It configures an EF Core options builder from a connection string
 * and a command timeout in seconds. It also supplies a native connection, a transaction controller
 * and a generator of statements that add a boolean, date-time or text column to a schema-qualified
 * table.
 */
using NewLife.Collections;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Storage.Databases
{
    public interface IStorageDatabase
    {
        void UseDatabase(DbContextOptionsBuilder optionsBuilder, string connectionString, int commandTimeoutSeconds);
        string RemappPluginInfoModelBytesColumnType { get; }

        INativeSQLGenerator NativeSQLGenerator { get; }

        ITransactionController TransactionController { get; }

        System.Data.IDbConnection CreateNativeConnection(string connectionString);
    }

    public interface INativeSQLGenerator
    {
        string AlterTableAddBooleanColumn(string nativeSchemaName, string nativeTableName, string addColumnName);
        string AlterTableAddDateTimeColumn(string nativeSchemaName, string nativeTableName, string addColumnName);
        string AlterTableAddTextColumn(string nativeSchemaName, string nativeTableName, string addColumnName);
    }
}
