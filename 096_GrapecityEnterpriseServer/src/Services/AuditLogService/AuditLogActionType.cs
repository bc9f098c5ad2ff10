/*
 * String constants naming the actions written to the audit log. The values are human-readable text
 * with spaces, for example SoftDelete holds "Soft Delete", so identifier and stored text differ.
 * Because each value is const, it is compiled into the code that uses it.
 */
namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    public static class AuditLogActionType
    {
        public const string Create = "Create";

        public const string Delete = "Delete";

        /// <summary>
        /// Soft delete and restoring it are separate actions from the permanent Delete.
        /// </summary>
        public const string SoftDelete = "Soft Delete";

        public const string RestoreSoftDeleted = "Restore Soft Deleted";

        public const string Update = "Update";

        public const string Preview = "Preview";

        public const string Refresh = "Refresh";

        public const string Download = "Download";

        public const string Upload = "Upload";

        public const string Rename = "Rename";

        public const string Copy = "Copy";

        public const string ChangePermission = "Change Permission";

        /// <summary>
        /// Export and import actions exist both for documents and for system settings.
        /// </summary>
        public const string DocumentExport = "Document Export";

        public const string DocumentImport = "Document Import";

        public const string SystemSettingsExport = "System Settings Export";

        public const string SystemSettingsImport = "System Settings Import";

        public const string ChangeThumbnail = "Change Thumbnail";

        public const string RemoveThumbnail = "Remove Thumbnail";

        public const string DatasetRecordExport = "Dataset Record Export";

        /// <summary>
        /// The draft actions cover creating, updating, deleting and previewing drafts, and
        /// submitting, approving, rejecting and publishing them.
        /// </summary>
        public const string CreateDraft = "Create Draft";

        public const string UpdateDraft = "Update Draft";

        public const string DeleteDraft = "Delete Draft";

        public const string PreviewDraft = "Preview Draft";

        public const string SubmitDraft = "Submit Draft";

        public const string ApproveDraft = "Approve Draft";

        public const string RejectDraft = "Reject Draft";

        public const string PublishDraft = "Publish Draft";
  
    }
}
