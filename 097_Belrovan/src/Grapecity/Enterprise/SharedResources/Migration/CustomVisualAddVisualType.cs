/*
 * Migration step that adds a string VisualType column to sharedResources_Visual unless that column
 * already exists.
 */
using System.Data.Common;

namespace Grapecity.Enterprise.SharedResources.Migration
{
    public class CustomVisualAddVisualType
    {
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "sharedResources_Visual", "VisualType", typeof(string));
        }
    }
}
