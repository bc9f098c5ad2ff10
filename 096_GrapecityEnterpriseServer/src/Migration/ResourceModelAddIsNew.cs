using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class ResourceModelAddIsNew
    {
        /// <summary>
        /// Adds the is-new flag column to resources.
        /// </summary>
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_ResourceModel", "IsNew", typeof(bool));
        }
    }
}
