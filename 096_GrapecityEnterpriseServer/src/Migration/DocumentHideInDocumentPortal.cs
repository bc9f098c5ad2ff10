/*
 * Adds a Boolean HideInDocumentPortal column to both server_Document and server_Document_rev
 * through MigrationHelper.AddColumnIfNotExist, using the given connection and database type.
 */
using System;
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class DocumentHideInDocumentPortal
    {
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Document", "HideInDocumentPortal", typeof(Boolean));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Document_rev", "HideInDocumentPortal", typeof(Boolean));
        }
    }
}
