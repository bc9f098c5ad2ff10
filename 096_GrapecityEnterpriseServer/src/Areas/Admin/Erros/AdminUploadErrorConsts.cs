namespace Grapecity.Enterprise.Server.Areas.Admin.Erros
{
    public class AdminUploadErrorConsts
    {
        protected AdminUploadErrorConsts()
        {
        }

        /// <summary>
        /// invalid document type
        /// </summary>
        public const string InvalidDocumentTypeErrorCode = "uploadErr_200_001";

        /// <summary>
        /// invalid document type
        /// </summary>
        public const string InvalidDocumentTypeErrorMessage = "Unsupported document type.";

        /// <summary>
        /// not found plugin
        /// </summary>
        public const string NotFoundPluginErrorCode = "uploadErr_200_002";

        /// <summary>
        /// not found plugin
        /// </summary>
        public const string NotFoundPluginErrorMessage = "SharedResource Plugin not found.";

        /// <summary>
        /// uploading failed
        /// </summary>
        public const string UploadFailedErrorCode = "uploadErr_200_003";

        /// <summary>
        /// uploading failed
        /// </summary>
        public const string UploadFailedErrorMessage = "Uploading failed.";


        /// <summary>
        /// invalid overwrite policy
        /// </summary>
        public const string InvalidOverwritePolicyErrorCode = "uploadErr_200_004";

        /// <summary>
        /// invalid overwrite policy
        /// </summary>
        public const string InvalidOverwritePolicyErrorMessage = "Unsupported 'OverwritePolicy'.";

        /// <summary>
        /// upload failed for other reason
        /// </summary>
        public const string UploadOtherErrorCode = "uploadErr_200_005";

        /// <summary>
        /// upload failed for other reason
        /// </summary>
        public const string UploadOtherErrorMessage = "Something wrong.";

        /// <summary>
        /// upload failed for invalid file
        /// </summary>
        public const string UploadEmptyFileErrorCode = "uploadErr_200_006";

        /// <summary>
        /// upload failed for invalid file
        /// </summary>
        public const string UploadEmptyFileErrorMessage = "Empty file.";

        /// <summary>
        /// upload failed for validation file
        /// </summary>
        public const string UploadFileValidationErrorCode = "uploadErr_200_007";

        /// <summary>
        /// upload failed for validation file
        /// </summary>
        public const string UploadFileValidationErrorMessage = "Validation error.";

        /// <summary>
        /// upload failed for no permission
        /// </summary>
        public const string UploadFileNoPermissionErrorCode = "uploadErr_200_008";

        /// <summary>
        /// upload failed for no permission
        /// </summary>
        public const string UploadFileNoPermissionErrorMessage = "Permission denied.";

        /// <summary>
        /// overwrite failed for system reserved
        /// </summary>
        public const string UploadFileSystemReservedErrorCode = "uploadErr_200_009";

        /// <summary>
        /// overwrite failed for system reserved
        /// </summary>
        public const string UploadFileSystemReservedErrorMessage = "Document reserved by system cannot be overwritten.";

        /// <summary>
        /// upload old version failed for version less than or equal to current
        /// </summary>
        public const string UploadOldVersionFileErrorCode = "uploadErr_200_010";

        /// <summary>
        /// upload old version failed for version less than or equal to current
        /// </summary>
        public const string UploadOldVersionFileErrorMessage = "The version is lower than or equal to current.";
    }
}
