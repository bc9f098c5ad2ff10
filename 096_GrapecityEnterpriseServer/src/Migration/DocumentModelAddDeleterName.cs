/*
 * Adds a string DeleterName column to four tables, server_Document and server_DocumentDraft plus
 * their _rev counterparts, with one MigrationHelper.AddColumnIfNotExist call per table on the same
 * connection and database type.
 */
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class DocumentModelAddDeleterName
    {
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Document", "DeleterName", typeof(string));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Document_rev", "DeleterName", typeof(string));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_DocumentDraft", "DeleterName", typeof(string));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_DocumentDraft_rev", "DeleterName", typeof(string));
        }
    }
}
