namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// Values follow declaration order, from File=0 to System=5. Append new members at the end.
    /// </summary>
    public enum ProviderCategory
    {
        File,

        NoSqlDB,

        RDBMS,

        Web,

        ODBC,

        System
    }
}
