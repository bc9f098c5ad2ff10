/*
 * Tracks one stored upload session and the files uploaded into it, taking each file from upload
 * through plugin validation to a state ready for commit. The constructor loads the session record
 * once, and its Id then limits every file query, lookup and deletion to this session.
 * ValidateFileAsync matches a file to a plugin by name, runs that plugin's validation and
 * existence checks, and promotes the file to Validated or Invalid. For a Validated file it then
 * re-resolves references across the session and spends the license budget over the session's
 * files. GetReadyCommitFiles orders candidate files so that each one's referenced resources are
 * already chosen.
 */
using Akka.Actor;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public class UploadSession
    {
        private readonly IConfiguration _configuration;
        private readonly ILicenseService _licenseService;
        private readonly ILicensedPlugins _plugins;
        private readonly IStorageSession _storageSession;
        private readonly ClaimsPrincipal _user;
        private readonly ILogger _logger;
        /// <summary>
        /// Envelope loaded in the constructor; its Id is compared against each file's SessionId to
        /// keep lookups, listings and deletions inside this session.
        /// </summary>
        private readonly Envelope<UploadSessionInfo> _sessionInfo;

        public string Id => _sessionInfo.Id;

        /// <summary>
        /// Leaves every field null and skips the session lookup done by the other constructor.
        /// </summary>
        protected UploadSession()
        {
        }

        public UploadSession(
            string sessionId,
            IConfiguration configuration,
            IStorageSession storageSession,
            ILicenseService licenseService,
            ILicensedPlugins plugins,
            ClaimsPrincipal user,
            ILogger logger)
        {
            // Only null or empty ids are rejected here; a whitespace id still goes on to the
            // storage lookup.
            if (string.IsNullOrEmpty(sessionId)) throw new ArgumentNullException("sessionId");

            var envelope = storageSession.Get<UploadSessionInfo>(sessionId);
            // A missing record and a record flagged Deleted are both rejected, so a constructed
            // instance refers to a session that existed and was not deleted when it was built.
            if (envelope?.Value == null || envelope.Value.Deleted)
            {
                throw new InvalidOperationException("Session with id '" + sessionId + "' does not exist.");
            }

            _sessionInfo = envelope;
            _configuration = configuration;
            _licenseService = licenseService;
            _plugins = plugins;
            _storageSession = storageSession;
            _user = user;
            _logger = logger;
        }

        /// <summary>
        /// Failures are collected per file name instead of aborting the batch; only UploadException
        /// is caught, so any other exception ends the loop and propagates; e.g. attributes A, B, A
        /// with both A entries failing give files [B] and errors["A"] holding two exceptions.
        /// </summary>
        public IEnumerable<MultiStateFile> StartBatchUpload(IEnumerable<FileAttributes> attributes, Dictionary<string,Controllers.UploadController.MiltipleUploadResponse> errors)
        {
            List<MultiStateFile> files = new();
            foreach (var attr in attributes)
            {
                try
                {
                    var uploadedFile = StartFileUpload(attr);
                    files.Add(uploadedFile);
                }
                catch (UploadException e)
                {
                    // The entry is created on the first failure for a name, and later failures for
                    // the same name are appended to it.
                    if (!errors.ContainsKey(attr.Name))
                    {
                        errors.Add(attr.Name,new());
                    }
                    errors[attr.Name].Errors.Add(e);
                }
            }

            return files;
        }

        public MultiStateFile StartFileUpload(FileAttributes attributes)
        {
            if (attributes == null) throw new ArgumentNullException("attributes");

            // Uses the attributes-based MultiStateFile constructor, which receives this session's
            // id and the shared storage session.
            return new MultiStateFile(_sessionInfo.Id, attributes, _storageSession);
        }

        /// <summary>
        /// Blank ids, unknown ids and files belonging to another session are all ignored without
        /// error.
        /// </summary>
        public async Task DeleteFileAsync(string fileId)
        {
            if (!string.IsNullOrWhiteSpace(fileId))
            {
                var envelope = await _storageSession.Query<UploadSessionFileInfo>().
                    FirstOrDefaultAsync(e => e.Id == fileId);
                if (envelope?.Value != null && envelope.Value.SessionId == _sessionInfo.Id)
                {
                    await _storageSession.DeleteAsync(envelope);
                    // The deletion is persisted right away instead of waiting for a later
                    // ApplyChangesAsync.
                    await _storageSession.ApplyChangesAsync();
                }
            }
        }

        public async Task<MultiStateFile> GetFileAsync(string fileId)
        {
            // Returns null rather than throwing for blank ids, missing files and files from other
            // sessions, so a file id alone cannot reach another session's file.
            if (string.IsNullOrWhiteSpace(fileId))
                return null;

            var envelope = await _storageSession.GetAsync<UploadSessionFileInfo>(fileId);
            if (envelope?.Value == null || envelope.Value.SessionId != _sessionInfo.Id)
                return null;

            return new MultiStateFile(_sessionInfo.Id, envelope, _storageSession, inferValidationResult: true);
        }

        /// <summary>
        /// State is compared for equality, so only files whose state is exactly fileState are
        /// returned.
        /// </summary>
        public async Task<IEnumerable<MultiStateFile>> GetFilesAsync(FileState fileState)
        {
            var data = await _storageSession
                .Query<UploadSessionFileInfo>()
                .Where(e => e.Value != null && e.Value.SessionId == Id && e.Value.State == fileState)
                .ToListAsync();

            // The query has already run through ToListAsync, but Select is lazy: new
            // MultiStateFile wrappers are built each time the result is enumerated.
            return data.Select(e => new MultiStateFile(Id, e, _storageSession, inferValidationResult: true));
        }

        public async Task<IEnumerable<MultiStateFile>> GetFilesAsync()
        {
            var data = await _storageSession
                .Query<UploadSessionFileInfo>()
                .Where(e => e.Value != null && e.Value.SessionId == Id)
                .ToListAsync();

            return data.Select(e => new MultiStateFile(Id, e, _storageSession, inferValidationResult: true));
        }

        public async Task<bool> IsValidAsync(IEnumerable<MultiStateFile> files = null)
        {
            files ??= await GetFilesAsync();
            // All returns true for an empty sequence, so a session with no files counts as valid.
            return files.All(f => f.State == FileState.Valid);
        }

        /// <summary>
        /// Returns only successfully resolved files and the files resolved subset of files that refer resolved files.
        /// </summary>
        /// <returns>Dictionary of MultiStateFile of resolved id and the resolved MultiStateFiles.</returns>
        public IDictionary<string, MultiStateFile> GetReadyCommitFiles(IEnumerable<MultiStateFile> fileList)
        {
            // Select the Valid or Validated Document whose action is not None.
            // Valid Document do not have any of its reference resolved since reference resolution is an
            // indepedent stage of *uploading*
            var validFiles = fileList.
                                Where(msf => msf.State == FileState.Valid && msf.ValidFile.Action != DocumentAction.None);

            // Validated files qualify only if every recorded error is a reference error; a
            // Validated file with no errors at all also passes All.
            var validatedFiles = fileList.
                Where(msf => msf.State == FileState.Validated && msf.ValidatedFile.Action != DocumentAction.None &&
                             msf.ValidatedFile.Errors.All(e => e.IsReferenceError));

            // All file that need references resolution
            var toBeCommitFiles = validFiles.Concat(validatedFiles);

            // Resolve files in `toBeCommitFiles`. A ready-to-commit file must have all resources
            // that it referenced existing in system (resolved file) or will exists in the system
            // (files need to be resolve as well).
            Dictionary<string, MultiStateFile> readyCommitFiles = new();

            // Counts passes over the candidates and bounds how long the loop can keep trying.
            var att = 0;
            // toBeCommitFiles is a lazy chain, so each Count() and each enumeration re-runs the
            // filters over fileList; Ids become dictionary keys, so candidates need distinct Ids.
            while (readyCommitFiles.Count < toBeCommitFiles.Count())
            {
                // The check sees att before it is incremented, so with n candidates up to n + 1
                // passes run before every candidate is returned, ready or not.
                if (att++ > toBeCommitFiles.Count())
                {
                    // In this case we may have files that cannot be resolved.
                    return toBeCommitFiles.ToDictionary(f => f.Id, f => f);
                }

                // The Where is evaluated lazily against the dictionary, so a file added earlier in
                // a pass can make later files ready in the same pass; e.g. candidates B, A where A
                // refers to B: B has no refs and is added, then A sees B and is added, all in one
                // pass.
                foreach (var file in toBeCommitFiles.Where(f => !readyCommitFiles.ContainsKey(f.Id)))
                {
                    var ready = true;
                    // Valid files read their refs from ValidFile, and Validated files read theirs
                    // from ValidatedFile.
                    var fileResources = file.ValidFile != null ?
                        file.ValidFile.ResolvedResourceRefs : file.ValidatedFile.ResolvedResourceRefs;

                    foreach (var ref_ in fileResources)
                    {
                        // A file is ready only when every resolved ResourceId is already a key in
                        // the result; a file with no refs is ready on its first pass.
                        if (!readyCommitFiles.Select(f => f.Key).Contains(ref_.ResourceId))
                        {
                            ready = false;
                            break;
                        }
                    }

                    if (ready)
                    {
                        readyCommitFiles.Add(file.Id, file);
                    }
                }
            }

            return readyCommitFiles;
        }

        /// <summary>
        /// Requires the Validated flag, so callers must promote the file before calling this.
        /// </summary>
        private async Task ResolveRefsForNewFileAsync(MultiStateFile newValidatedFile)
        {
            if (!newValidatedFile.State.HasFlag(FileState.Validated))
            {
                throw new ArgumentException("MultiStateFile must be in Validated state.");
            }

            var validFiles = await GetFilesAsync(FileState.Valid);
            // Every Valid file in the session goes through UnresolveAsync before any re-resolution
            // starts.
            foreach (var validFile in validFiles)
            {
                await validFile.UnresolveAsync();
            }

            // The Validated list is read only after the Valid files were unresolved, so it
            // reflects whatever those calls persisted.
            var validatedFiles = (await GetFilesAsync(FileState.Validated)).ToList();
            // Lazy, so each resolver call below enumerates the plugins' document types again.
            var allDocumentTypes = _plugins.SelectMany(p => p.DocumentTypes);

            // Resolve reference in all validated files
            await UploadResolveRefsImpl.ResolveExistingRefsWithNewFileAsync(validatedFiles, newValidatedFile, allDocumentTypes);

            // Resolve reference to DB resource in new validated file 
            UploadResolveRefsImpl.ResolveDbRefsWithinDb(_storageSession, newValidatedFile);

            // Resolve references with uploaded validated files
            var validatedFilesDict = (await GetFilesAsync()).ToDictionary(f => f.Id, f => f);
            // The dictionary holds every file in the session whatever its state, including the new
            // file itself.
            UploadResolveRefsImpl.ResolveFileRefsWithinSession(validatedFilesDict, newValidatedFile, allDocumentTypes);

            if (newValidatedFile.ValidatedFile.HasUnresolvedRefs)
            {
                // Lookup by name in storage runs only as a fallback for references still
                // unresolved after the id-based passes.
                UploadResolveRefsImpl.ResolveNameRefsWithinDb(_storageSession, newValidatedFile, allDocumentTypes);
            }

            // commit changes made by newValidatedIdFile because itself may not have reference to be resolve with new files
            // but it can resolve other files.
            await newValidatedFile.UpdateValidatedFileContentAsync();
        }

        /// <summary>
        /// Maps each plugin Key to the documents it may still create; the check below treats -1 as
        /// unlimited.
        /// </summary>
        public IDictionary<string, int> CountLicensesForPlugins()
        {
            var licencesDict = _plugins.ToDictionary(p => p.Key,
                p => _licenseService.GetLicensedDocumentsLeft(p.Key));
            return licencesDict;
        }

        private async Task CheckSessionWithLicenseCountAsync(IDictionary<string, int> licensesLeft)
        {
            // The delegate spends licensesLeft as a running budget across the files
            // SessionValidator passes to it, decrementing the caller's dictionary in place; e.g.
            // with licensesLeft["x"] = 1 and two files that create documents for plugin x, the
            // first drops the count to 0 and the second gets uploadErr_10008 and fails.
            Func<ValidatedFile, bool> check = validatedFile =>
            {
                var plugin = validatedFile.AssociatedPlugin;
                // Files for plugin "data" are exempt unless their DocumentType is "dsc" or
                // "smdsc".
                if (plugin == "data" && validatedFile.DocumentType is not "dsc" and not "smdsc")
                {
                    return true;
                }
                if (plugin == "inputform")
                {
                    return true;
                }

                // A set Action other than Create, or an unlimited count, uses no license; a null
                // Action falls through and consumes one.
                if ((validatedFile.Action.HasValue && validatedFile.Action != DocumentAction.Create) || licensesLeft[plugin] == -1)
                {
                    return true;
                } 
                // Any plugin that reaches this point must be a key in licensesLeft, or the indexer
                // throws KeyNotFoundException.
                if (licensesLeft[plugin] == 0)
                {
                    validatedFile.Errors.Add(new UploadException("uploadErr_10008"));
                    return false;
                }
                licensesLeft[plugin]--;
                return true;
            };
            await SessionValidator.CheckSessionReadyAsync(this, check);
        }

        public async Task CheckSessionWithLicenseCountAsync()
        {
            // Reads fresh counts on every call, so calls do not share one budget.
            await CheckSessionWithLicenseCountAsync(CountLicensesForPlugins());
        }

        /// <summary>
        /// Validate a file with matching plugin format and resolve references detect 
        /// </summary>
        public async Task ValidateFileAsync(MultiStateFile file, IDictionary<string, int> licenseCount, bool checkReference = true)
        {
            // Only files carrying the Uploaded flag are validated; any other state marks the file
            // invalid and stops here.
            if (!file.State.HasFlag(FileState.Uploaded))
            {
                await file.PromoteToInvalidAsync(new UploadException("uploadErr_10001")); // 已经验证或者状态不正确 10001
                return;
            }

            (ValidationResult result, bool success, string associatedPlugin)? processResult = null;

            FileAttributes attributes = file.Attributes;
            // The first plugin in _plugins order wins; EndsWith tests the whole name without
            // regard to case, so known types "txt" and ".txt" both match "Notes.TXT".
            IServerPlugin plugin = _plugins.FirstOrDefault(p => p.DocumentTypes.Any(
                d => d.KnownFileTypes.Any(k => attributes.Name.EndsWith(k, StringComparison.OrdinalIgnoreCase))
            ));
            if (plugin == null)
            {
                await file.PromoteToInvalidAsync(new UploadException("uploadErr_10002")); // 文件不支持，没有匹配的插件  10002
                return;
            }

            try
            {
                Stream fileStream = await file.GetContentAsync();
                var validationResult = await plugin.ValidateDocumentAsync(_configuration, new ValidationContext(attributes.ContentType, Path.GetExtension(attributes.Name)), fileStream);
                // success requires both the plugin's verdict and the access check on the lowercase
                // extension without its dot, e.g. "Notes.TXT" becomes "txt".
                processResult = (validationResult, validationResult.IsValid && UploadAccessControl.CheckUploadAccess(Path.GetExtension(attributes.Name).ToLower().TrimStart('.'), _storageSession.CurrentUser), plugin.Key);
            }
            catch (Exception e)
            {
                // Errors while reading content or running the plugin mark the file invalid and
                // carry the plugin name and message.
                var ex = new UploadException("uploadErr_10003", new Dictionary<string, string>
                {
                    ["pluginName"] = plugin.Name,
                    ["exceptionMessage"] = e.Message
                });

                await file.PromoteToInvalidAsync(ex);
                return;
            }

            Exception activityException = null;
            // processResult always has a value here, because the catch block returns.
            var (result, success, associatedPlugin) = processResult.Value;
            if (result is ValidationResult.ValidatedFile validated)
            {
                // success is false both when the plugin reports invalid and when the access check
                // fails, and both cases end up in the unsupported-type branch.
                if (success)
                {
                    int isActivityFailed = 0;
                    try
                    {
                        // Set document type according to file
                        await file.SetDocumentTypeAsync(validated);

                        // Check validation for existence
                        var existenceCheckCtx = new ExistenceValidationContext(
                            Path.GetFileNameWithoutExtension(attributes.Name),
                            file.DocumentType,
                            validated.ExtendedDocumentInfo);

                        var existenceCheckResult = plugin.ValidateDocumentExistence(existenceCheckCtx, _storageSession);

                        if (existenceCheckResult.IsValid)
                        {
                            var allowedActions = existenceCheckResult.UploadAvailableDocumentActions;
                            var existingId = existenceCheckResult.ExistingId;
                            var warnings = new List<UploadException>();

                            // The IsAuthRequired entry with error code 100009 still lets the file
                            // become Validated, but it adds a non-blocking warning carrying that
                            // entry.
                            if (existenceCheckResult.ErrorCode == 100009 &&
                                existenceCheckResult.ErrorInfo.ContainsKey("IsAuthRequired"))
                            {
                                var data = existenceCheckResult.ErrorInfo.First(d => d.Key == "IsAuthRequired");
                                var dict = new Dictionary<string, string> { [data.Key] = data.Value };
                                warnings.Add(new UploadException("uploadWarning_10001", dict, false, true));
                            }

                            // Promotion has to come before reference resolution, which rejects
                            // files without the Validated flag.
                            await file.PromoteToValidatedAsync(associatedPlugin, validated, allowedActions, existingId, warnings);

                            if (checkReference)
                            {
                                await ResolveRefsForNewFileAsync(file);
                            }
                        }
                        else
                        {
                            // A failed existence check marks the file invalid with the check's
                            // ErrorInfo as parameters.
                            var exception = new UploadException("uploadErr_10026", existenceCheckResult.ErrorInfo);
                            await file.PromoteToInvalidAsync(exception);
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        // Catches failures from setting the type, the existence check, promotion
                        // and resolution; PromoteToInvalidAsync is then called even if the file
                        // was already promoted to Validated.
                        activityException = e;
                        isActivityFailed = 1;
                    }
                    if (isActivityFailed == 1)
                    {
                        var ex = new UploadException("uploadErr_10004", new Dictionary<string, string>
                        {
                            ["exceptionMessage"] = activityException.Message
                        });
                        await file.PromoteToInvalidAsync(ex);
                        return;
                    }
                }
                else // unsupported document type
                {
                    var docType = "documentType_" + validated.DocumentType;
                    await file.PromoteToInvalidAsync(new UploadException("uploadErr_10005", new Dictionary<string, string>
                    {
                        ["documentType"] = docType
                    }));
                    return;
                }
            }
            else if (result is ValidationResult.ValidationFailed failed)
            {
                // Each plugin validation error becomes its own uploadErr_10006 exception, and all
                // are passed to PromoteToInvalidAsync together.
                var exception = failed.ValidationErrors.Select(e =>
                    new UploadException("uploadErr_10006", new Dictionary<string, string>
                    {
                        ["exceptionMessage"] = e.Message
                    }));

                await file.PromoteToInvalidAsync(exception);
                return;
            }
            else
            {
                // Any other ValidationResult subtype marks the file invalid.
                await file.PromoteToInvalidAsync(new UploadException("uploadErr_10007"));
                return;
            }


            // Reached only by a file that passed validation, the access check and the existence
            // check.
            _logger.LogInformation($"Validated file <{file.Id}> in session <{Id}>");

            // Evaluated over every file in the session before the license check, and used only in
            // the log line below.
            var isValid = await IsValidAsync();

            if (checkReference)
            {
                // With checkReference false, both reference resolution and the license check are
                // skipped for this file.
                await CheckSessionWithLicenseCountAsync(licenseCount);
            }

            _logger.LogInformation($"Resolved references in session <{Id}>: <valid: {isValid}>");
        }
    }
}
