/*
 * Adds a Boolean HideOnMobile column to server_Document and server_Document_rev via
 * MigrationHelper.AddColumnIfNotExist, passing the connection and database type through unchanged.
 */
using System;
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    public class DocumentModelAddHideOnMobile
    {
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Document", "HideOnMobile", typeof(Boolean));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Document_rev", "HideOnMobile", typeof(Boolean));
        }
    }
}
