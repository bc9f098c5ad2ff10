/*
 * Tracks one uploaded file through states persisted in an IStorageSession: Uploading, then
 * Uploaded, then Invalid or Validated, with Validated moving to Valid and back. Each file is
 * backed by two stored records: a file-info envelope holding metadata, state and the content
 * attachment, and a validated-file-info envelope whose attachment holds serialized validation
 * results. The Promote and Set methods check the current state flags, change the file-info value
 * and commit through UpdateFileInfoAsync. Those that change validation results then rewrite the
 * validation attachment and rebuild the in-memory InvalidFile, ValidatedFile and ValidFile
 * objects, which the getters expose only when State matches.
 */
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PluginValidatedFile = Grapecity.Enterprise.Server.Plugins.ValidationResult.ValidatedFile;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    /// <summary>
    /// Wrapper for multi-state file.
    /// </summary>
    public class MultiStateFile
    {
        /// <summary>
        /// Single storage session used for every query, attachment read or write, and commit made
        /// by this instance.
        /// </summary>
        private readonly IStorageSession _storageSession;

        // file state
        private Envelope<UploadSessionFileInfo> _fileInfo;

        // validation result
        private Envelope<UploadSessionValidatedFileInfo> _validatedFileInfo;

        #region alternative states

        /// <summary>
        /// Filled by inference, the Promote methods, syncing or a validation-content rewrite; the
        /// public getters below expose each one only when State matches, so an object left over
        /// from an earlier state stays hidden.
        /// </summary>
        private InvalidFile _invalidFile;
        private ValidatedFile _validatedFile;
        private ValidFile _validFile;

        #endregion

        /// <summary>
        /// The file ID.
        /// </summary>
        public string Id
        {
            get
            {
                // Comes from the envelope rather than its Value, so it is the storage ID produced
                // by Add in the first constructor or carried by the loaded envelope.
                return _fileInfo.Id;
            }
        }

        /// <summary>
        /// Attributes of the uploaded file.
        /// </summary>
        public FileAttributes Attributes
        {
            // Builds a new FileAttributes from the current metadata on every read, so it reflects
            // the latest envelope returned by UpdateAsync.
            get => new FileAttributes(_fileInfo.Value);
        }

        /// <summary>
        /// Current file state.
        /// </summary>
        public FileState State
        {
            get => _fileInfo.Value.State;
        }

        /// <summary>
        /// Document type defined by client.
        /// </summary>
        public string DocumentType
        {
            get => _fileInfo.Value.DocumentType;
        }

        /// <summary>
        /// System ID of the file being replaced
        /// </summary>
        public string ExistingId
        {
            get => _fileInfo.Value.ExistingId;
        }

        /// <summary>
        /// Extended document info type.
        /// </summary>
        public string ExtendedDocumentInfoType { get; private set; }

        /// <summary>
        /// Extended document info.
        /// </summary>
        public string ExtendedDocumentInfo { get; private set; }

        /// <summary>
        /// Returns true if the file content has been uploaded at least once.
        /// </summary>
        public bool IsUploaded { get; private set; }

        /// <summary>
        /// Gets the invalid file object if any.
        /// </summary>
        public InvalidFile InvalidFile
        {
            get
            {
                // Requires an exact match: any other state value yields null even if _invalidFile
                // was filled earlier.
                if (State != FileState.Invalid)
                {
                    return null;
                }

                return _invalidFile;
            }
        }

        /// <summary>
        /// Gets the validated file object if any.
        /// </summary>
        public ValidatedFile ValidatedFile
        {
            get
            {
                // Unlike the exact checks of InvalidFile and ValidFile, this is a bit test: any
                // state carrying all bits of FileState.Validated exposes the object.
                if ((State & FileState.Validated) != FileState.Validated)
                {
                    return null;
                }

                return _validatedFile;
            }
        }

        /// <summary>
        /// Gets the valid file object if any.
        /// </summary>
        public ValidFile ValidFile
        {
            get
            {
                // Exact match only; after UnresolveAsync moves the file back to Validated, this
                // returns null although _validFile is still held.
                if (State != FileState.Valid)
                {
                    return null;
                }

                return _validFile;
            }
        }

        /// <summary>
        /// Gets the reference to validated file info envelope.
        /// </summary>
        public Envelope<UploadSessionValidatedFileInfo> ValidatedFileInfo
        {
            // Returned by reference so SyncValidatedFileContent on another instance can point at
            // the same envelope.
            get => _validatedFileInfo;
        }

        /// <summary>
        /// Rebuilds the in-memory validation objects from storage for a file loaded from an
        /// existing envelope; when no matching record, attachment or content exists, nothing beyond
        /// _validatedFileInfo changes.
        /// </summary>
        private void InferValidationResult()
        {
            // The query takes the first validated-info record whose FileId equals this file's Id,
            // so _validatedFileInfo may end up null when none exists.
            UploadSessionValidatedFileContent validationContent = null;

            // load validated file info
            _validatedFileInfo = _storageSession.Query<UploadSessionValidatedFileInfo>()
                .FirstOrDefault(f => f.Value != null && f.Value.FileId == _fileInfo.Id);

            // load content
            if (_validatedFileInfo?.Value != null && !string.IsNullOrEmpty(_validatedFileInfo.AttachmentId))
            {
                // The attachment stream is disposed as soon as the content has been parsed.
                using (var stream = _storageSession.GetAttachmentContent(_validatedFileInfo))
                {
                    validationContent = UploadSessionValidatedFileContent.FromStream(stream);
                }
            }

            // Invalid files get only an InvalidFile, Valid and Validated files go through
            // identical steps, and any other state, such as Uploading or Uploaded, fills nothing.
            if (validationContent != null)
            {
                // infer validation status
                if (_fileInfo.Value.State == FileState.Invalid)
                {
                    _invalidFile = validationContent.InvalidFileInfo?.ToInvalidFile();
                }
                else if (_fileInfo.Value.State == FileState.Valid)
                {
                    // The extended info properties are copied from the stored validated file so
                    // they survive reloading; if the content has no ValidatedFileInfo they become
                    // null and ValidFile wraps null.
                    _validatedFile = validationContent.ValidatedFileInfo?.ToValidatedFile();
                    ExtendedDocumentInfoType = _validatedFile?.ExtendedDocumentInfoType;
                    ExtendedDocumentInfo = _validatedFile?.ExtendedDocumentInfo;
                    _validFile = new ValidFile(_validatedFile);
                }
                else if (_fileInfo.Value.State == FileState.Validated)
                {
                    _validatedFile = validationContent.ValidatedFileInfo?.ToValidatedFile();
                    ExtendedDocumentInfoType = _validatedFile?.ExtendedDocumentInfoType;
                    ExtendedDocumentInfo = _validatedFile?.ExtendedDocumentInfo;
                    _validFile = new ValidFile(_validatedFile);
                }
            }
        }

        /// <summary>
        /// Creates a multi-state file.
        /// </summary>
        /// <param name="sessionId">ID of the session.</param>
        /// <param name="attributes">File attributes.</param>
        public MultiStateFile(string sessionId, FileAttributes attributes, IStorageSession storageSession)
        {
            // All argument checks run before anything is written, so a rejected call leaves the
            // session untouched.
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new UploadException("uploadErr_10023", false);
            }

            if (attributes is null)
            {
                throw new UploadException("uploadErr_10019", false)
                    .AddInfo("attributeName", nameof(attributes));
            }

            if (string.IsNullOrWhiteSpace(attributes.Name))
            {
                throw new UploadException("uploadErr_10020", false);
            }

            // A zero-length file is rejected as empty.
            if (attributes.Length == 0)
            {
                throw new UploadException("uploadErr_10021", false);
            }

            // New files always start in the Uploading state, with no document type or attachment
            // set here; PromoteToUploadedAsync moves them on.
            var fileInfo = new UploadSessionFileInfo
            {
                SessionId = sessionId,
                Name = attributes.Name,
                ContentType = attributes.ContentType,
                Length = attributes.Length,
                State = FileState.Uploading
            };
            _fileInfo = storageSession.Add(fileInfo);

            // The validated-info record is keyed by the Id that Add just produced, so the file
            // record must be added first; ApplyChanges then commits both additions.
            var validatedFileInfo = new UploadSessionValidatedFileInfo(_fileInfo.Id);
            _validatedFileInfo = storageSession.Add(validatedFileInfo);

            storageSession.ApplyChanges();

            _storageSession = storageSession;
            IsUploaded = false;
        }

        /// <summary>
        /// Constructs a multi-state file from envelope object.
        /// </summary>
        /// <param name="sessionId">ID of the session.</param>
        /// <param name="env">Envelope of file metadata.</param>
        public MultiStateFile(string sessionId, Envelope<UploadSessionFileInfo> env, IStorageSession storageSession, bool inferValidationResult)
        {
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new UploadException("uploadErr_10023", false);
            }
            // A null envelope or one without a value is rejected; storageSession is not checked
            // here.
            if (env?.Value is null)
            {
                throw new UploadException("uploadErr_10024", false);
            }

            _fileInfo = env;
            _storageSession = storageSession;
            // Taken from the Uploaded flag of the stored state, because IsUploaded itself lives
            // only in memory.
            IsUploaded = _fileInfo.Value.State.HasFlag(FileState.Uploaded);

            // Infer validation result if the upload session hasn't been committed
            if (inferValidationResult)
            {
                // Without inference the validated envelope and all three state objects stay null,
                // so the three getters return null whatever the state and PromoteToResolvedAsync
                // has no _validatedFile to check.
                InferValidationResult();
            }
        }

        /// <summary>
        /// Gets file content.
        /// </summary>
        /// <returns>File content.</returns>
        public async Task<Stream> GetContentAsync()
        {
            // Returns null rather than calling storage when the envelope has no attachment ID,
            // that is, before any content upload.
            return string.IsNullOrEmpty(_fileInfo.AttachmentId) ? null : await _storageSession.GetAttachmentContentByIdAsync<UploadSessionFileInfo>(_fileInfo.AttachmentId);
        }

        /// <summary>
        /// Updated file content in draft.
        /// </summary>
        /// <param name="stream">Input stream containing updated content.</param>
        public async Task UploadByStreamAsync(Stream stream)
        {
            // The whole input is buffered in memory first, so the source stream is fully read
            // before storage is touched.
            using (var data = new MemoryStream())
            {
                await stream.CopyToAsync(data);
                // Rewinds the buffer; without this the upload would start reading at the end and
                // store nothing.
                data.Position = 0;

                // get old attachment ID
                var oldAttachmentId = _fileInfo.AttachmentId;

                // delete old attachment
                if (!string.IsNullOrEmpty(oldAttachmentId))
                {
                    // The previous attachment is deleted before the new one is uploaded, so
                    // repeated uploads replace content rather than accumulate it.
                    await _storageSession.DeleteAttachmentByIdAsync<UploadSessionFileInfo>(oldAttachmentId);
                }

                // add attachment
                var newAttachmentId = await _storageSession.UploadAttachmentAsync<UploadSessionFileInfo>(data);

                // if the attachment update succeeds, update metadata
                await UpdateFileInfoAsync(newAttachmentId, "upload by stream");
            }

            // Set only after the metadata commit returned; State is not changed here, so
            // PromoteToUploadedAsync is still needed.
            IsUploaded = true;
        }

        /// <summary>
        /// Update the file info envelope.
        /// </summary>
        /// <param name="attachementId">New attachment ID.</param>
        private async Task UpdateFileInfoAsync(string attachementId, string comment)
        {
            // UpdateAsync returns a new envelope that replaces _fileInfo, so later reads of Id,
            // AttachmentId and state use the stored version; every call commits at once, making
            // each change durable on its own.
            _fileInfo = await _storageSession.UpdateAsync(_fileInfo,
                attachementId, comment);
            await _storageSession.ApplyChangesAsync();
        }

        /// <summary>
        /// Rewrites the validation attachment, then refreshes the in-memory objects from the same
        /// content to keep memory and storage in step; for example, after SetActionAsync edits
        /// Action, _validatedFile is rebuilt from the edited content rather than patched.
        /// </summary>
        private async Task UpdateValidatedFileContentAsync(UploadSessionValidatedFileContent content)
        {
            // delete old attachment
            if (!string.IsNullOrEmpty(_validatedFileInfo?.AttachmentId))
            {
                await _storageSession.DeleteAttachmentByIdAsync<UploadSessionValidatedFileInfo>(_validatedFileInfo.AttachmentId);
                // record "detached" content ID
                _validatedFileInfo = await _storageSession.UpdateAsync(_validatedFileInfo, null, null, true);
            }

            using (var stream = content.ToStream())
            {
                // add attachment
                var newAttachmentId = await _storageSession.UploadAttachmentAsync<UploadSessionValidatedFileInfo>(stream);

                // if the attachment update succeeds, update metadata
                _validatedFileInfo = await _storageSession.UpdateAsync(_validatedFileInfo, newAttachmentId, null, true);
            }

            // One commit covers both envelope updates made above.
            await _storageSession.ApplyChangesAsync();

            // All three objects are replaced; ValidFile always wraps the new _validatedFile, even
            // when it is null because the content held only errors.
            _invalidFile = content.InvalidFileInfo?.ToInvalidFile();
            _validatedFile = content.ValidatedFileInfo?.ToValidatedFile();
            _validFile = new ValidFile(_validatedFile);
        }

        private Task UpdateValidatedFileContentAsync(IEnumerable<UploadException> validationErrors)
        {
            // The errors are converted into stored validation content, which InferValidationResult
            // later turns back into an InvalidFile.
            var content = UploadSessionValidatedFileContent.FromUploadExceptions(validationErrors);
            return UpdateValidatedFileContentAsync(content);
        }

        public Task UpdateValidatedFileContentAsync()
        {
            // Persists the current in-memory _validatedFile, so changes made on that object, such
            // as resolving references, reach storage only through this call.
            var content = UploadSessionValidatedFileContent.FromValidatedFile(_validatedFile);
            return UpdateValidatedFileContentAsync(content);
        }

        /// <summary>
        /// Synchronize validated file content when the fiel is promoted to valid state.
        /// </summary>
        /// <param name="file">File instance in multi-state files collection.</param>
        public void SyncValidatedFileContent(MultiStateFile file)
        {
            // A null file, or one with a different Id, is silently ignored.
            if (file == null || file.Id != _fileInfo.Id)
            {
                return;
            }

            // Shares the other instance's validated envelope, so later attachment rewrites here
            // start from its current AttachmentId.
            _validatedFileInfo = file.ValidatedFileInfo;

            // Round-trips through the stored-content form instead of assigning file.ValidatedFile
            // directly; that property is null unless the other file's state carries the Validated
            // bits.
            var content = UploadSessionValidatedFileContent.FromValidatedFile(file.ValidatedFile);
            _invalidFile = content.InvalidFileInfo?.ToInvalidFile();
            _validatedFile = content.ValidatedFileInfo?.ToValidatedFile();
            _validFile = new ValidFile(_validatedFile);
        }

        public async Task PromoteToUploadedAsync()
        {
            // Only a state including Uploading may be promoted; anything else throws
            // InvalidOperationException with no message.
            if (!State.HasFlag(FileState.Uploading))
            {
                throw new InvalidOperationException();
            }

            // The new value replaces the whole state; IsUploaded is not touched here.
            _fileInfo.Value.State = FileState.Uploaded;
            await UpdateFileInfoAsync(null, $"Update file state to '{FileState.Uploaded}'");
        }

        /// <summary>
        /// Promotes the file to invalid with one validation error.
        /// </summary>
        public Task PromoteToInvalidAsync(UploadException validationError)
            => PromoteToInvalidAsync(new[] { validationError });

        public async Task PromoteToInvalidAsync(IEnumerable<UploadException> validationErrors)
        {
            // Both invalid and validated promotion require the Uploaded flag, so each starts only
            // from an uploaded state.
            if (!State.HasFlag(FileState.Uploaded))
            {
                throw new InvalidOperationException();
            }

            // The state is committed before the errors are stored, in two separate commits.
            _fileInfo.Value.State = FileState.Invalid;
            await UpdateFileInfoAsync(null, $"Update file state to '{FileState.Invalid}'");

            // Set directly here, then rebuilt from the stored content by
            // UpdateValidatedFileContentAsync.
            _invalidFile = new InvalidFile(validationErrors);
            await UpdateValidatedFileContentAsync(validationErrors);
        }

        public async Task PromoteToValidatedAsync(string associatedPlugin, PluginValidatedFile validationResult,
            DocumentAction? availableDocumentActions, string existingId = null, List<UploadException> validationWarnings = null)
        {
            if (!State.HasFlag(FileState.Uploaded))
            {
                throw new InvalidOperationException();
            }

            // Content type is overwritten with the one the plugin reports, and ExistingId is
            // assigned even when null, clearing any earlier value.
            _fileInfo.Value.State = FileState.Validated;
            _fileInfo.Value.ContentType = validationResult.ContentType;
            _fileInfo.Value.ExistingId = existingId;

            // set extended document info
            if (validationResult.ExtendedDocumentInfo != null)
            {
                // serialize doc info data
                ExtendedDocumentInfo = JsonConvert.SerializeObject(validationResult.ExtendedDocumentInfo);
                // get the type of the doc info data
                ExtendedDocumentInfoType = validationResult.ExtendedDocumentInfo.GetType().FullName;
            }
            // This commit stores state, content type and ExistingId; the extended info lives on
            // this object and reaches storage only through the validated content below, and when
            // the plugin returns none the earlier values are kept.
            await UpdateFileInfoAsync(null, $"Update file state to '{FileState.Validated}'");

            // Plugin references all start unresolved, with no resolved references or errors;
            // Action is null, so ValidatedFile picks a default: available Insert|Replace gives
            // Insert, Replace alone gives Replace, and null leaves Action null.
            _validatedFile = new ValidatedFile(associatedPlugin, DocumentType,
                validationResult.GuidedReferences, null, null,
                ExtendedDocumentInfoType, ExtendedDocumentInfo, availableDocumentActions, null, validationWarnings);
            // The content is persisted last, which also rebuilds the three objects from it.
            _validFile = new ValidFile(_validatedFile);
            await UpdateValidatedFileContentAsync();
        }

        public async Task PromoteToResolvedAsync()
        {
            // Requires the Validated flag and a loaded _validatedFile, coming from this instance's
            // promotion, inference or sync.
            if (!State.HasFlag(FileState.Validated))
            {
                throw new InvalidOperationException();
            }

            // Every reference must be resolved first, for example through SetResolvedReference on
            // the ValidatedFile object.
            if (_validatedFile.HasUnresolvedRefs)
            {
                throw new InvalidOperationException("File cannot be marked as resolved if it has unresolved references!");
            }

            // Only the state changes; the validation content is not rewritten.
            _fileInfo.Value.State = FileState.Valid;
            await UpdateFileInfoAsync(null, $"Update file state to '{FileState.Valid}'");
        }

        public async Task UnresolveAsync()
        {
            // Reverses PromoteToResolvedAsync: only the state returns to Validated, while the
            // validation content and in-memory objects are kept.
            if (!State.HasFlag(FileState.Valid))
            {
                throw new InvalidOperationException();
            }

            _fileInfo.Value.State = FileState.Validated;
            await UpdateFileInfoAsync(null, $"Update file state to '{FileState.Validated}'");
        }

        /// <summary>
        /// Sets document action.
        /// </summary>
        /// <param name="action">The action to take on this document.</param>
        public async Task<MultiStateFile> SetActionAsync(DocumentAction action)
        {
            // update validated file content attachment
            if (_validatedFileInfo != null && !string.IsNullOrEmpty(_validatedFileInfo.AttachmentId))
            {
                // When stored validation content exists, the action is written into it and the
                // whole content is re-persisted, which also rebuilds the in-memory objects;
                // without an attachment only the file metadata changes.
                using (var stream = await _storageSession.GetAttachmentContentByIdAsync<UploadSessionValidatedFileInfo>(_validatedFileInfo.AttachmentId))
                {
                    var validationContent = UploadSessionValidatedFileContent.FromStream(stream);
                    validationContent.ValidatedFileInfo.Action = action;
                    await UpdateValidatedFileContentAsync(validationContent);
                }
            }

            // The action is also recorded on the file metadata and committed, and this is returned
            // so calls can be chained.
            _fileInfo.Value.Action = action;
            await UpdateFileInfoAsync(null, $"Set document action to '{action}'");

            return this;
        }

        public async Task<MultiStateFile> SetDocumentTypeAsync(PluginValidatedFile validationResult)
        {
            // Nothing is written when the type is unchanged; string.Equals compares ordinally and
            // treats two nulls as equal.
            if (!string.Equals(DocumentType, validationResult.DocumentType))
            {
                // update validated file content attachment
                if (_validatedFileInfo != null && !string.IsNullOrEmpty(_validatedFileInfo.AttachmentId))
                {
                    UploadSessionValidatedFileContent validationContent;
                    // The stream is read and disposed before the content is re-persisted, so the
                    // old attachment is closed when it is deleted.
                    using (var stream = await _storageSession.GetAttachmentContentByIdAsync<UploadSessionValidatedFileInfo>(_validatedFileInfo.AttachmentId))
                    {
                        validationContent = UploadSessionValidatedFileContent.FromStream(stream);
                        validationContent.ValidatedFileInfo.DocumentType = validationResult.DocumentType;
                    }
                    await UpdateValidatedFileContentAsync(validationContent);
                }

                _fileInfo.Value.DocumentType = validationResult.DocumentType;
                await UpdateFileInfoAsync(null, $"Set document type to '{validationResult.DocumentType}'");
            }

            return this;
        }
    }
}
