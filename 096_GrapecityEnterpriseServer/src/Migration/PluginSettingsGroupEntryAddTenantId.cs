using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class PluginSettingsGroupEntryAddTenantId
    {
        /// <summary>
        /// Adds the tenant id column to plug-in settings group entries, for settings of one organization.
        /// </summary>
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_PluginSettingsGroupEntry", "TenantId", typeof(string));
        }
    }
}
