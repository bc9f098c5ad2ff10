/*
 * Lists the shared-resources schema migration steps as ascending version pairs from 0 to 6, with
 * each step starting at the version where the previous one ends.
 */
using System.Data.Common;
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.SharedResources.Migration
{
    internal static class MigrationEntrance
    {
        internal static IList<ModelMigrator> GetMigrators()
        {
            var result = new List<ModelMigrator>();
            // The steps from 0 to 1 and from 2 to 3 have empty actions, so those versions advance
            // without any schema change.
            result.Add(new ModelMigrator(0, 1, (DbConnection _, string __) => {}));
            result.Add(new ModelMigrator(1, 2, CustomVisualAddVisualType.Migration));
            result.Add(new ModelMigrator(2, 3, (DbConnection _, string __) => { }));
            result.Add(new ModelMigrator(3, 4, CustomVisualAddIdAndVersion.Migration));
            result.Add(new ModelMigrator(4, 5, CustomVisualAddCertified.Migration));
            result.Add(new ModelMigrator(5, 6, CustomVisualAddAuthRequired.Migration));
            return result;
        }
    }
}
