using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class UserInfoModelAddUserThemeUserLanguage
    {
        /// <summary>
        /// Adds the user theme and user language columns to user infos.
        /// </summary>
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_UserInfo", "UserTheme", typeof(string));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_UserInfo", "UserLanguage", typeof(string));
        }
    }
}
