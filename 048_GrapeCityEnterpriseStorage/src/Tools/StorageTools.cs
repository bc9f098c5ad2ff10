using System;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Tools
{
    /// <summary>
    /// Tools for the GrapeCity Enterprise Storage Engine.
    /// </summary>
    public static class StorageTools
    {
        /// <summary>
        /// This method is used to migrate the all data entities from the original database to another database 
        /// which built on the given database type and the given connection string directly.
        /// </summary>
        /// <param name="source">
        /// The IStorageSessionFactory instance which will be referenced for the data migration. 
        /// This IStorageSessionFactory instance must be in maintenance mode when calling this method.
        /// </param>
        /// <param name="targetDatabaseType">
        /// The database type of the target database.
        /// </param>
        /// <param name="targetDatabaseConnectionString">
        /// The connection string of the target database.
        /// </param>
        /// <returns>
        /// System.Threading.Tasks.Task that represents the execution of this method.
        /// </returns>
        /// <exception cref="ParallelMigrationException">
        /// ParallelMigrationException will be thrown in the situations:
        /// (a) The source IStorageSessionFactory is not originated from IStorageSessionFactoryBuilder.
        /// (b) The source IStorageSessionFactory is not in maintenance mode.
        /// (c) The migration is failed for any reason.
        /// </exception>
        public static async Task ParallelMigrate(IStorageSessionFactory source, StorageEngineDatabaseType targetDatabaseType, string targetDatabaseConnectionString)
        {
            // A new migrator is built for each call, so no state is shared between migrations.
            var engine = new ParallelMigrator(source, targetDatabaseType, targetDatabaseConnectionString);
            // Exceptions from checking the source factory surface when the migrator is
            // constructed, before any target database is touched; later failures arrive as
            // ParallelMigrationException from Migrate.
            await engine.Migrate();
        }
    }
}
