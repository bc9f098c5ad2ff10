/*
 * Turns an existence-check outcome into what an upload or import may do: the allowed
 * DocumentAction flags and the DocumentOperation to run. The constructor sets both from the
 * ExistenceValidationType and clears IsValid for old-version and invalid files. ErrorInfo and
 * ErrorCode are not set here.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Storage
{
    public class ExistenceValidationResult
    {
        public string ExistingId;
        /// <summary>
        /// Defaults to true; only the constructor can set it to false.
        /// </summary>
        public bool IsValid { get; } = true;

        public DocumentAction? UploadAvailableDocumentActions { get; }

        public DocumentOperation ImportDocumentOperation { get; }

        public Dictionary<string, string> ErrorInfo { get; set; }
        public int ErrorCode { get; set; }

        public ExistenceValidationResult(ExistenceValidationType type, bool? isSystemReserved, string existingId)
        {
            this.ExistingId = existingId;
            switch (type)
            {
                // New files leave UploadAvailableDocumentActions null and set only the import
                // operation.
                case ExistenceValidationType.NewFile:
                    this.ImportDocumentOperation = DocumentOperation.Add;
                    break;
                case ExistenceValidationType.ExistingFile:
                    DocumentAction action;
                    // System-reserved files allow only a new top version, while other files allow
                    // InsertTopVersion | UpdateMetaData; a null isSystemReserved counts as not
                    // reserved.
                    if (isSystemReserved == true)
                    {
                        action = DocumentAction.InsertTopVersion;
                    }
                    else
                    {
                        action = DocumentAction.InsertTopVersion | DocumentAction.UpdateMetaData;
                    }

                    this.UploadAvailableDocumentActions = action;
                    this.ImportDocumentOperation = DocumentOperation.Update;
                    break;
                case ExistenceValidationType.NewVersionFile:
                    this.UploadAvailableDocumentActions = DocumentAction.Upgrade;
                    this.ImportDocumentOperation = DocumentOperation.Upgrade;
                    break;
                // Both cases mark the result invalid and leave UploadAvailableDocumentActions
                // null.
                case ExistenceValidationType.OldVersionFile:
                case ExistenceValidationType.InvalidFile:
                    this.IsValid = false;
                    this.ImportDocumentOperation = DocumentOperation.Ignore;
                    break;
                // Any other type keeps IsValid true, leaves the actions null and leaves
                // ImportDocumentOperation at its default enum value.
                default:
                    break;
            }
        }
    }
}
