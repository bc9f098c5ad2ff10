namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// Values follow declaration order (Uploaded=0, Importing=1, Imported=2). Inserting a member
    /// renumbers the ones after it.
    /// </summary>
    public enum ImportStatus
    {
        /// <summary>
        /// Indicates a package has been successfully uploaded.
        /// </summary>
        Uploaded,

        /// <summary>
        /// Indicates the import process is still running.
        /// </summary>
        Importing,

        /// <summary>
        /// Indicates an import process has completed.
        /// The status only means a process is done, not whether the process is successful.
        /// </summary>
        Imported
    }
}
