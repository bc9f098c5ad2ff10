/*
 * Calls MigrationHelper.RemoveForeignKeyIfExist for the RefId column of server_DocumentReference
 * first. It then adds three columns to that table: Boolean RefHasBeenRemoved, plus string columns
 * RemovedRefTitle and RemovedRefInfo.
 */
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class DocumentReferenceRemoveForeignKey
    {
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.RemoveForeignKeyIfExist(con, dbType, "server_DocumentReference", "RefId");
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_DocumentReference", "RefHasBeenRemoved", typeof(bool));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_DocumentReference", "RemovedRefTitle", typeof(string));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_DocumentReference", "RemovedRefInfo", typeof(string));
        }
    }
}
