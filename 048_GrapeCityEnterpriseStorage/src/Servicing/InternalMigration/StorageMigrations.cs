/*
 * Lists the built-in storage migrations and picks those a database still needs.
 * ComputeRequiredMigrations filters the static list by version and sorts ascending. Each migration
 * yields SQL for one plugin's entity table, named plugin name, underscore, mapped table, through
 * the supplied SQL generator. Version 0 is a baseline that throws if asked for SQL.
 */
using GrapeCity.Enterprise.Storage.Databases;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Storage.Servicing.InternalMigration
{
    /// <summary>
    /// Built-in migrations.
    /// </summary>
    internal class StorageMigrations
    {
        /// <summary>
        /// Registration order here does not matter because results are sorted; two entries with
        /// equal versions would both be returned.
        /// </summary>
        private static List<IStorageMigration> _migrations = new List<IStorageMigration>
            {
                new StorageMigration_Version_0(),
                new StorageMigration_Version_1(),
                new StorageMIgration_Version_2(),
            };

        public static IReadOnlyList<IStorageMigration> ComputeRequiredMigrations(int dbVersion)
        {
            // Keeps only versions strictly above dbVersion, e.g. dbVersion 0 gives versions 1 then
            // 2, dbVersion 2 gives an empty list, and -1 gives all three.
            return _migrations.Where(m => m.Version > dbVersion).OrderBy(m => m.Version).ToList();
        }
    }

    internal class StorageMigration_Version_0 : IStorageMigration
    {
        public int Version => 0;

        public string Description => "Initial version based on storage 2.1.26.";

        public IEnumerable<string> CreateMigrationSQLs(string pluginName, ModelStructure entityModel, INativeSQLGenerator nativeSQLGenerator)
        {
            // Version 0 is returned only for a dbVersion below 0, and asking it for SQL then
            // throws.
            throw new StorageInternalException("Should not reach this code.");
        }
    }

    internal class StorageMigration_Version_1 : IStorageMigration
    {
        public int Version => 1;

        public string Description => "Added IsSoftDeleted on envelope tables to support soft-delete feature.";

        public IEnumerable<string> CreateMigrationSQLs(string pluginName, ModelStructure entityModel, INativeSQLGenerator nativeSQLGenerator)
        {
            // Schema is passed as null; plugin "Crm" with mapped table "Orders" targets table
            // "Crm_Orders". Because of yield, nothing is generated until the result is enumerated.
            yield return nativeSQLGenerator.AlterTableAddBooleanColumn(null, $"{pluginName}_{entityModel.MapToTable}", "IsSoftDeleted");
        }
    }

    internal class StorageMIgration_Version_2 : IStorageMigration
    {
        public int Version => 2;

        public string Description => "Added DeletedBy and DeletedAt on envelope tables to store operator and datetime of the operation 'soft-delete'.";

        public IEnumerable<string> CreateMigrationSQLs(string pluginName, ModelStructure entityModel, INativeSQLGenerator nativeSQLGenerator)
        {
            // Yields two statements in order, the DeletedAt date-time column first and then the
            // DeletedBy text column, both on the same table.
            yield return nativeSQLGenerator.AlterTableAddDateTimeColumn(null, $"{pluginName}_{entityModel.MapToTable}", "DeletedAt");
            yield return nativeSQLGenerator.AlterTableAddTextColumn(null, $"{pluginName}_{entityModel.MapToTable}", "DeletedBy");
        }
    }
}
