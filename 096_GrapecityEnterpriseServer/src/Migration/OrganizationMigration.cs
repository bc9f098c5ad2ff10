using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    /// <summary>
    /// Schema step 8→9 (MigrationEntrance): the documents' organisation columns
    /// (Document.OrganizationId, Document.OrganizationIdPath), on the table and its revision table,
    /// in the form of the other column steps (e.g. DocumentHideInDocumentPortal). Existing rows keep
    /// null (no organisation). Written for the build from MigrationEntrance and the Document model.
    /// </summary>
    public class OrganizationMigration
    {
        internal static void Migration(DbConnection con, string dbType)
        {
            foreach (var table in new[] { "server_Document", "server_Document_rev" })
            {
                MigrationHelper.AddColumnIfNotExist(con, dbType, table, "OrganizationId", typeof(string));
                MigrationHelper.AddColumnIfNotExist(con, dbType, table, "OrganizationIdPath", typeof(string));
            }
        }
    }

    /// <summary>
    /// Schema step 16→17 (MigrationEntrance): the documents' thumbnail column (Document.Thumbnail,
    /// the path of the thumbnail resource), on the table and its revision table. Existing rows keep
    /// null (no thumbnail). Written for the build from MigrationEntrance and the Document model.
    /// </summary>
    public class ThumbnailMigration
    {
        internal static void Migration(DbConnection con, string dbType)
        {
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Document", "Thumbnail", typeof(string));
            MigrationHelper.AddColumnIfNotExist(con, dbType, "server_Document_rev", "Thumbnail", typeof(string));
        }
    }
}
