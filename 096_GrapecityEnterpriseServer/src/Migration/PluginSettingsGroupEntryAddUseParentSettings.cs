using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class PluginSettingsGroupEntryAddUseParentSettings
    {
        /// <summary>
        /// Adds the column that marks an organization's settings group as using its parent's settings.
        /// </summary>
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_PluginSettingsGroupEntry", "UseParentSettings", typeof(bool));
        }
    }
}
