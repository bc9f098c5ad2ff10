/*
 * Declares the ordered chain of data-model migration steps. Each step is a ModelMigrator holding a
 * starting version, an ending version and a delegate that receives the open DbConnection and the
 * database type string. Steps that change the schema point at the per-feature Migration methods in
 * this namespace. The rest are empty delegates that only carry the version number forward.
 */
using System.Collections.Generic;
using System.Data.Common;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Migration
{
    internal static class MigrationEntrance
    {
        /// <summary>
        /// Builds a fresh list on every call. Entries are in ascending order, and each entry's
        /// ending version equals the next entry's starting version, so the chain runs unbroken from
        /// 0 to 28. A new step should therefore start at 28, the last ending version, and be
        /// appended after the final entry.
        /// </summary>
        internal static IList<ModelMigrator> GetMigrators()
        {
            // The 25-to-27 entry spans two versions at once, so 26 is never the start or end of
            // any step. Empty entries such as 3-to-4 touch nothing in the database; only their
            // version pair matters.
            return new List<ModelMigrator>()
            {
                new ModelMigrator(0, 1, UserInfoModelAddUserThemeUserLanguage.Migration),
                new ModelMigrator(1, 2, DocumentModelAddHideOnMobile.Migration),
                new ModelMigrator(2, 3, DocumentModelAddMeta.Migration),
                new ModelMigrator(3, 4,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(4, 5,
                    (connection, dbType) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(5, 6, DocumentHideInDocumentPortal.Migration),
                new ModelMigrator(6, 7, PluginSettingsGroupEntryAddTenantId.Migration),
                new ModelMigrator(7, 8,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(8, 9, OrganizationMigration.Migration),
                new ModelMigrator(9, 10,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(10, 11, DocumentReferenceRemoveForeignKey.Migration),
                new ModelMigrator(11, 12, TagModelAddOrganizationId.Migration),
                new ModelMigrator(12, 13, PluginSettingsGroupEntryAddUseParentSettings.Migration),
                new ModelMigrator(13, 14,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(14, 15, ResourceModelAddIsNew.Migration),
                new ModelMigrator(15, 16, ResourceReferenceAddDeleted.Migration),
                new ModelMigrator(16, 17, ThumbnailMigration.Migration),
                new ModelMigrator(17, 18,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(18, 19,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(19, 20,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(20, 21, DocumentModelAddSchemaVersion.Migration),
                new ModelMigrator(21, 22,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(22, 23,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(23, 24,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(24, 25,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(25, 27,
                    (DbConnection _, string __) =>
                    {
                        // Nothing to do here.
                    }),
                new ModelMigrator(27,28,DocumentModelAddDeleterName.Migration),
            };
        }
    }
}
