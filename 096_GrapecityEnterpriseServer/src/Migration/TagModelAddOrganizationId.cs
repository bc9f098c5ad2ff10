using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class TagModelAddOrganizationId
    {
        /// <summary>
        /// Adds the organization id column to tags.
        /// </summary>
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Tag", "OrganizationId", typeof(string));
        }
    }
}
