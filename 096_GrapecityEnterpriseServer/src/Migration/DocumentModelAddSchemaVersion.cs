/*
 * Adds a string SchemaVersion column to server_Document and server_Document_rev using
 * MigrationHelper.AddColumnIfNotExist; unlike the neighbouring migrations, this class is static.
 */
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public static class DocumentModelAddSchemaVersion
    {
        internal static void Migration(DbConnection dbConnection, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(dbConnection, dbType, "server_Document", "SchemaVersion",
                typeof(string));
            MigrationHelper.AddColumnIfNotExist(dbConnection, dbType, "server_Document_rev", "SchemaVersion", typeof(string));
        }
    }
}
