/*
 * Migration step that adds a bool Certified column to sharedResources_Visual, left alone if the
 * column is already there.
 */
using System.Data.Common;

namespace Grapecity.Enterprise.SharedResources.Migration
{
    public class CustomVisualAddCertified
    {
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "sharedResources_Visual", "Certified", typeof(bool));
        }
    }
}
