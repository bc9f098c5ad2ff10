/*
 * Adds a string Meta column to server_Document and server_Document_rev through
 * MigrationHelper.AddColumnIfNotExist with the given connection and database type.
 */
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class DocumentModelAddMeta
    {
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Document", "Meta", typeof(string));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Document_rev", "Meta", typeof(string));
        }
    }
}
