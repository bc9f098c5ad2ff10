/*
 * Numeric error codes for import failures in two ranges: 100_xxx for document-level problems such
 * as invalid file types or license limits, and 200_xxx for import-setting problems.
 */
namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    public class CustomErrorCodes
    {
        public const int InvalidFileType = 100_007;
        public const int BuiltInResourceNotFound = 100_008;
        public const int DuplicateAttachments = 100_011;
        public const int CircularReferenceFailed = 100_041;
        public const int ExceedLicenseDocumentCountLimit = 100_080;
    }

    public class CustomImportSettingErrorCodes
    {
        public const int ImportSettingException = 200_001;
        public const int SettingIsInvalid = 200_002;
        public const int SettingalreadyExist = 200_003;
    }
}
