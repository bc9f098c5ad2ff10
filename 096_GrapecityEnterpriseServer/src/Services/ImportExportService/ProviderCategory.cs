namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// Values follow declaration order, from File=0 to ODBC=4. Append new members at the end.
    /// </summary>
    public enum ProviderCategory
    {
        File,

        NoSqlDB,

        RDBMS,

        Web,

        ODBC
    }
}
