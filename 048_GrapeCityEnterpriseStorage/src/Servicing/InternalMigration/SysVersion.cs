/*
 * Records one applied migration, copying version and description from the migration and stamping
 * AppliedAt with the local time at which FromMigration is called.
 */
using GrapeCity.Enterprise.Storage.Databases;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System;

namespace GrapeCity.Enterprise.Storage.Servicing.InternalMigration
{
    internal class SysVersion
    {
        public int Version { get; private set; }
        public string Description { get; private set; }
        public DateTime AppliedAt { get; private set; }

        public static SysVersion FromMigration(IStorageMigration migration)
        {
            return new SysVersion
            {
                Version = migration.Version,
                Description = migration.Description,
                AppliedAt = DateTime.Now,
            };
        }
    }
}
