/*
 * Migration step that adds two string columns to sharedResources_Visual, VisualId and then
 * VisualVersion, checking each on its own so an existing one doesn't block the other.
 */
using System.Data.Common;

namespace Grapecity.Enterprise.SharedResources.Migration
{
    public class CustomVisualAddIdAndVersion
    {
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "sharedResources_Visual", "VisualId", typeof(string));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "sharedResources_Visual", "VisualVersion", typeof(string));
        }
    }
}
