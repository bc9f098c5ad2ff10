namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// Import session and package error codes (100_000 range, beside CustomErrorCodes). Where a
    /// CustomErrorCodes code means the same, that code is used.
    /// </summary>
    public static class ImportExportServiceErrorCodes
    {
        public const int ArchiveInvalidData = 100_001;
        public const int ArchiveManifestInvalid = 100_002;
        public const int ArchiveLostData = 100_003;
        public const int ArchiveAttachmentLost = 100_004;
        public const int ServiceInvalidId = 100_005;
        public const int ImportInProgress = 100_006;
        public const int FileInvalid = CustomErrorCodes.InvalidFileType;
        public const int ParameterInvalid = 100_010;
    }

    /// <summary>
    /// Import errors raised by the server around the package (licence limit, empty manifest, a
    /// plug-in that needs authorization).
    /// </summary>
    public static class ServerErrorCodes
    {
        public const int LicenseExceeded = CustomErrorCodes.ExceedLicenseDocumentCountLimit;
        public const int ImportManifestZero = 100_012;
        public const int PluginAuthRequired = 100_013;
    }
}
