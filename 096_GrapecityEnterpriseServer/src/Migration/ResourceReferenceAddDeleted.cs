using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class ResourceReferenceAddDeleted
    {
        /// <summary>
        /// Adds the deleted flag column to resource references.
        /// </summary>
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_ResourceReference", "Deleted", typeof(bool));
        }
    }
}
