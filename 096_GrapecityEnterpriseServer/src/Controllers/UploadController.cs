/*
 * Exposes HTTP endpoints that move files through an upload session into document storage: creating
 * a session, registering file slots, streaming file bodies, validating them against the licensed
 * plugins, choosing a per-file document action, deleting files or sessions, and committing. The
 * one-shot POST runs the whole path in a single request: upload each form file, validate, apply
 * the overwrite policy, choose the files to commit, then commit. Commit is shared by UploadAsync
 * and Commit and runs in a fixed order. UploadDocumentAndAttachmentAsync creates or updates
 * Document records and maps session file ids to stored ids, StoreDocumentsWithoutReferenceAsync
 * hands each stored document to its plugin, and UpdateReferenceAsync writes DocumentReference
 * rows. CommitUploadToDBAsync applies the changes only when no error was collected and then
 * deletes the session. The errors and warnings lists are created per request and passed down so
 * that every pass appends to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CorrelationId.Abstractions;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.AuditLogService;
using Grapecity.Enterprise.Server.Services.UploadService;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Belrovan.SharedResources.Plugin.FontOriginalNameException;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using FileAttributes = Grapecity.Enterprise.Server.Services.UploadService.FileAttributes;
using static Grapecity.Enterprise.Server.Controllers.GraphQl.Mutations;

namespace Grapecity.Enterprise.Server.Controllers
{
    /// <summary>
    /// All routes sit under /api/upload, and responses are marked no-store so that clients polling
    /// session status are told not to keep cached copies.
    /// </summary>
    [Route("/api/upload")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class UploadController : BaseController<UploadController>
    {
        /// <summary>
        /// Shared by every duplicate-name check against files already in a session, so names that
        /// differ only in letter case count as the same file.
        /// </summary>
        private static readonly StringComparer _nameComparer = StringComparer.InvariantCultureIgnoreCase; // "The case variation of the letter I in lowercase" problem

        /// <summary>
        /// These dependencies are injected per request, and the two session helpers below pass them
        /// on so that each session is built or loaded against the current storage session, license
        /// service, plugin set and User.
        /// </summary>
        private readonly IStorageSession _storageSession;
        private readonly ILicenseService _licenseService;
        private readonly ILicensedPlugins _plugins;
        private readonly UploadService _uploadService;
        private readonly ILogger<UploadController> _logger;

        /// <summary>
        /// These are the only overwrite policies accepted after lowercasing. Any other value makes
        /// UploadAsync return 400 before a session is created.
        /// </summary>
        private static List<string> OverwritePolicyList = new List<string>() { "overwrite", "keepboth" };

        /// <summary>
        /// Bound from the multipart form of the one-shot upload. OverwritePolicy is optional and
        /// falls back to keepboth. When ValidationPolicy is true, only files that reached the Valid
        /// state with a non-zero action are committed.
        /// </summary>
        public class UploadResourceModel
        {
            public IFormFileCollection Files { get; set; }

            public string OverwritePolicy { get; set; }

            public bool ValidationPolicy { get; set; }
        }

        /// <summary>
        /// Refuses to build the controller when the plugin set is empty, because validation, the
        /// license counts and every commit pass look plugins up by document type.
        /// </summary>
        public UploadController(IStorageSession storageSession, ILicenseService licenseService, ILicensedPlugins plugins, UploadService uploadService, ILogger<UploadController> logger)
        {
            if (!plugins.Any())
            {
                throw new InvalidOperationException("No plugins provided to validate files!");
            }

            _storageSession = storageSession;
            _licenseService = licenseService;
            _plugins = plugins;
            _uploadService = uploadService;
            _logger = logger;
        }

        /// <summary>
        /// Creates a new, empty session owned by the current User. It is used by the one-shot
        /// upload and by the explicit "new" endpoint.
        /// </summary>
        private Task<UploadSession> CreateUploadSessionAsync()
        {
            return _uploadService.CreateUploadSessionAsync(_storageSession, _licenseService, _plugins, User);
        }

        /// <summary>
        /// Loads an existing session for the current User. Every caller treats a null result as a
        /// missing session and answers 404.
        /// </summary>
        private Task<UploadSession> GetUploadSessionAsync(string sessionId)
        {
            return _uploadService.GetSessionAsync(sessionId, _storageSession, _licenseService, _plugins, User);
        }

        /// <summary>
        /// One-shot upload: it creates its own session, uploads, validates and commits in one
        /// request, and returns per-title results, per-file validation errors, commit errors and
        /// warnings. Because the session is new, the duplicate check only sees files sent in this
        /// same request.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> UploadAsync([FromForm] UploadResourceModel model, [FromServices] IServiceProvider serviceProvider, [FromServices] IAuditLogService auditLogService, [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            // Matching with Contains lets values such as "multipart/form-data; boundary=..."
            // through. A missing header is rejected as well.
            if (Request.ContentType == null || !Request.ContentType.Contains("multipart/form-data"))
            {
                return BadRequest("Upload Api Error: Invalid Content-Type.");
            }

            // Lowercases the policy and treats a missing value as keepboth. For example,
            // "Overwrite" becomes "overwrite" and is accepted, while "replace" is rejected just
            // below.
            string overwritePolicy = model.OverwritePolicy?.ToLower() ?? "keepboth";
            bool validationPolicy = model.ValidationPolicy;
            IFormFileCollection UploadFiles = model.Files;

            if (OverwritePolicyList.IndexOf(overwritePolicy.ToLower()) == -1)
            {
                Logger.LogError($"Upload Api Error: Unsupported overwritePolicy: <{overwritePolicy}>");

                return BadRequest($"Upload Api Error: Unsupported overwritePolicy: <{overwritePolicy}>");
            }
            // Checked after the policy, so a request with a bad policy and no files reports the
            // policy error first.
            if (UploadFiles == null || !UploadFiles.Any())
            {
                return BadRequest("Upload Api Error: No any file");
            }

            List<string> errors = new List<string>();

            // The session is created only after the request-level checks pass, so a rejected
            // request leaves no session behind.
            var session = await CreateUploadSessionAsync();
            _logger.LogInformation($"Created upload session with ID = <" + session.Id + ">");

            // Firstly upload files
            foreach (var formFile in UploadFiles)
            {
                // An empty file name ends the whole request with 400 instead of skipping that one
                // file.
                if (string.IsNullOrEmpty(formFile.FileName))
                {
                    return BadRequest(new { message = "File name can't be empty." });
                }

                // The session's file list is re-read on each pass, so a second form file whose
                // name matches an earlier one case-insensitively (for example "Sales.rdlx" and
                // "sales.RDLX") is recorded in errors and skipped while the rest continue.
                var oldFile = (await session.GetFilesAsync()).SingleOrDefault(kvp => _nameComparer.Equals(kvp.Attributes.Name, formFile.FileName));

                if (oldFile != null)
                {
                    errors.Add($"File with name '{formFile.FileName}' already exists in current session.");
                    continue;
                }
                else
                {
                    // upload file 
                    var file = session.StartFileUpload(new FileAttributes(formFile.FileName, "", formFile.Length));
                    // The slot is created with an empty content type and the form file's length,
                    // and then filled from the form file stream. A file that has not finished
                    // uploading throws. Otherwise PromoteToUploadedAsync moves it to the state
                    // that validation expects.
                    await file.UploadByStreamAsync(formFile.OpenReadStream());

                    if (!file.IsUploaded)
                    {
                        throw new InvalidOperationException();
                    }

                    await file.PromoteToUploadedAsync();
                    _logger.LogInformation($"Successfully uploaded file <{file.Id}> in session <{session.Id}>");
                }
            }

            //Secondly validate files
            var files = (await session.GetFilesAsync());
            // License counts are taken once, after every upload, and the same dictionary is shared
            // by each file's validation. Each file is validated with the request's
            // ValidationPolicy.
            IDictionary<string, int> licenses = session.CountLicensesForPlugins();
            foreach (var file in files)
            {
                await session.ValidateFileAsync(file, licenses, validationPolicy);
            }

            var filestr = await session.GetFilesAsync();
            foreach (var f in filestr)
            {
                // keepboth maps to DocumentAction.New (store alongside, with a suffixed title) and
                // overwrite maps to DocumentAction.Replace.
                DocumentAction da = (_nameComparer.Equals(overwritePolicy, "keepboth") ? DocumentAction.New : DocumentAction.Replace);
                switch (f.State)
                {
                    case FileState.Validated:
                        // HasFlag with the combined value is true only when AvailableActions
                        // contains both New and Replace. A file offering just one of them, or with
                        // null actions, keeps the action chosen during validation.
                        if (f.ValidatedFile.AvailableActions?.HasFlag(DocumentAction.New | DocumentAction.Replace) ?? false)
                        {
                            f.ValidatedFile.Action = da;
                            await f.UpdateValidatedFileContentAsync();
                        }
                        break;
                    // Valid files get the same treatment through their ValidFile, and the change
                    // is persisted with the same update call.
                    case FileState.Valid:
                        if (f.ValidFile.AvailableActions?.HasFlag(DocumentAction.New | DocumentAction.Replace) ?? false)
                        {
                            f.ValidFile.Action = da;
                            await f.UpdateValidatedFileContentAsync();
                        }
                        break;
                    default:
                        break;
                }
            }

            // Thirdly resolve references
            var uploadedFiles = await session.GetFilesAsync();
            // Files are re-read so that the action updates above are visible. By default the
            // commit set comes from the session's own readiness rules.
            IDictionary<string, MultiStateFile> readyCommitFiles = session.GetReadyCommitFiles(uploadedFiles);
            // Lazy query: it is evaluated only if ValidationPolicy is true, when it replaces the
            // default commit set. A file in Validated state with outstanding errors is then left
            // out even if the session considered it ready.
            var validFiles = uploadedFiles.Where(msf => msf.State.HasFlag(FileState.Valid) && msf.ValidFile.Action != 0);

            if (validationPolicy)
            {
                readyCommitFiles.Clear();
                foreach (var f in validFiles)
                {
                    readyCommitFiles.Add(f.Id, f);
                }
            }

            // collect errors reported by plugins' Validate()
            Dictionary<string, List<UploadErrorApiResponse>> errorFiles = new Dictionary<string, List<UploadErrorApiResponse>>();

            // Files that are not going to be committed are reported back per plugin error. The key
            // is the file name without its extension, so "a.dsc" and "a.lr" share one key and the
            // later file's errors stand under it.
            var invalidValidatedFiles = uploadedFiles.Where(file => !readyCommitFiles.ContainsKey(file.Id));
            // Every uploaded file outside the commit set is reported. Invalid files contribute
            // their validation errors and Validated files their outstanding errors. A file that is
            // Valid but excluded (for example with action 0) adds no entry.
            foreach (var invalidF in invalidValidatedFiles)
            {
                var formatedName = System.IO.Path.GetFileNameWithoutExtension(invalidF.Attributes.Name);

                if (invalidF.State.HasFlag(FileState.Invalid))
                {
                    errorFiles[formatedName] =
                                   invalidF.InvalidFile.ValidationErrors
                                                       .Select(ve => ve.FormatApiResponse(ve)).ToList();
                }
                else if (invalidF.State.HasFlag(FileState.Validated))
                {
                    errorFiles[formatedName] =
                                   invalidF.ValidatedFile.Errors
                                                         .Select(error => error.FormatApiResponse(error)).ToList();
                }
            }


            // collect warnings
            Dictionary<string, Document> report = new Dictionary<string, Document>();
            // The report is filled by UpdateReferenceAsync, keyed by stored document id, and
            // turned into the per-title success list further down.
            List<WarningModel> warnings = new List<WarningModel>();

            // First pass: creates Document records and attachments and returns the map from
            // session file id to stored document id. License-limit and plugin-lookup failures go
            // into errors, and font-name problems go into warnings.
            var fileIdToDb = await UploadDocumentAndAttachmentAsync(_storageSession, _licenseService, _plugins, readyCommitFiles,
                                                                    errors, warnings);

            // Second iteration. Store documents without references
            if (fileIdToDb.Count > 0)
            {
                // These passes run only when at least one file was mapped. When nothing was
                // stored, CommitUploadToDBAsync is not reached, so this session is not deleted by
                // this request.
                await StoreDocumentsWithoutReferenceAsync(_storageSession, _plugins, readyCommitFiles, fileIdToDb, warnings);

                await UpdateReferenceAsync(_storageSession, _plugins, readyCommitFiles, fileIdToDb, report);

                // Changes are applied only if errors is still empty at this point. The session is
                // deleted inside this call either way.
                await CommitUploadToDBAsync(session.Id, _storageSession, _uploadService, _plugins, serviceProvider, auditLogService, correlationContextAccessor, readyCommitFiles, fileIdToDb, errors);
            }

            var successfullyReport = new Dictionary<string, Dictionary<string, string>>();

            // Successful documents are listed only when there are no commit errors. The key is the
            // document title and the value holds the stored id; documents of one title share the
            // key, the later one's id standing.
            if (errors.Count == 0)
            {
                // Success entries are built only when there are no commit errors. Otherwise
                // uploadResult stays empty and commitErrors is added to the response.
                foreach (var fileId in report.Keys)
                {
                    successfullyReport[report[fileId].Title] = new Dictionary<string, string> { { "id", fileId } };
                }

                return Json(new
                {
                    uploadResult = successfullyReport,
                    errors = errorFiles,
                    warnings = warnings
                });
            }
            else
            {
                // This shape differs from the success response only by the extra commitErrors
                // array.
                return Json(new
                {
                    uploadResult = successfullyReport,
                    errors = errorFiles,
                    commitErrors = errors,
                    warnings = warnings
                });
            }
        }

        /// <summary>
        /// Starts the multi-step flow. The returned id is the {sessionId} used by every other route
        /// in this controller.
        /// </summary>
        [HttpPost]
        [Route("new")]
        public async Task<IActionResult> New()
        {
            var session = await CreateUploadSessionAsync();
            string ret = $"Created upload session with ID = <" + session.Id + ">";
            _logger.LogInformation(ret);
            return Json(new { message = ret, id = session.Id });
        }

        /// <summary>
        /// Registers a file slot from client-sent attributes without content. The body is sent
        /// later to POST {sessionId}/file/{fileId} using the returned id.
        /// </summary>
        [HttpPost]
        [Route("{sessionId}/file")]
        public async Task<IActionResult> UploadFile(string sessionId, [FromBody] FileAttributes attributes)
        {
            if (string.IsNullOrEmpty(sessionId) || attributes == null)
            {
                return BadRequest();
            }

            var session = await GetUploadSessionAsync(sessionId);
            if (session == null)
            {
                return NotFound($"Session <{sessionId}> doesn't exist.");
            }

            // The duplicate check is case-insensitive, like the one in UploadAsync, and rejects
            // the whole request instead of skipping.
            var oldFile = (await session.GetFilesAsync()).SingleOrDefault(f => _nameComparer.Equals(f.Attributes.Name, attributes.Name));
            if (oldFile != null)
            {
                return BadRequest($"File with name {attributes.Name} already exists in current session");
            }

            var file = session.StartFileUpload(attributes);
            string ret = $"Starting file upload in session <{sessionId}>, new file id <{file.Id}>";
            _logger.LogInformation(ret);
            return Json(new { message = ret, id = file.Id });
        }

        /// <summary>
        /// Registers several file slots in one call and returns a status entry for every requested
        /// name: either a new file id or the errors that stopped it.
        /// </summary>
        [HttpPost]
        [Route("{sessionId}/files")]
        public async Task<IActionResult> UploadMultipleFiles(string sessionId, [FromBody] List<FileAttributes> attributeList)
        {
            if (string.IsNullOrEmpty(sessionId) || attributeList == null)
            {
                return BadRequest();
            }

            // Grouping uses the default case-sensitive string comparison, so "a.txt" twice is
            // rejected while "a.txt" and "A.txt" pass. This check also keeps the response
            // dictionary below from being given the same key twice.
            var groupedNames = attributeList.GroupBy(attributes => attributes.Name)
                                            .Where(grouped => grouped.Count() > 1);
            if (groupedNames.Any())
            {
                return BadRequest("File list contains repeating filenames!");
            }

            var session = await GetUploadSessionAsync(sessionId);
            if (session == null)
            {
                return NotFound($"Session <{sessionId}> doesn't exist.");
            }

            var response = new Dictionary<string, MiltipleUploadResponse>();
            // Each name starts with an empty Id and no errors. The entries are filled in by the
            // checks and the batch start below.
            attributeList.ForEach(x => response.Add(x.Name, new MiltipleUploadResponse()));

            var names = attributeList.Select(a => a.Name);
            // Report an error for each passed name that already exists in the session
            foreach (var file in (await session.GetFilesAsync()).Where(f => names.Contains(f.Attributes.Name)))
            {
                // Unlike the single-file routes, this clash check against existing session files
                // uses exact, case-sensitive matching. Each clashing name gets an error carrying
                // the file name.
                var fileName = file.Attributes.Name;
                response[fileName].Errors.Add(new UploadException($"uploadErr_10016",false).AddInfo("filename",fileName));
            }

            // Only names without an error are passed on to the batch start. The response map is
            // passed too, so the session receives the per-name entries along with the attributes.
            var attributes = attributeList.Where(x => response[x.Name].Errors.Count == 0);
            var files = session.StartBatchUpload(attributes, response);

            foreach (var file in files)
            {
                _logger.LogInformation($"Starting file upload in session <{sessionId}>, new file id <{file.Id}>");

                // Started files get their id. A name that was not started keeps the empty-string
                // Id it was given at construction.
                response[file.Attributes.Name].Id = file.Id;
            }

            return Json(new
            {
                status = response.Select(x => new
                {
                    name = x.Key,
                    fileId = x.Value.Id,
                    uploadErrors = x.Value.Errors
                })
            });
        }

        /// <summary>
        /// Creates, uploads and validates a single file in one call. The raw request body is the
        /// file content, and the name and content type come from the query string.
        /// </summary>
        [HttpPost]
        [Route("{sessionId}/file/stream")]
        public async Task<IActionResult> AutoUploadFileByStream(string sessionId, [FromQuery] string filename, [FromQuery] string contentType)
        {
            if (string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(contentType))
            {
                return BadRequest();
            }

            var session = await GetUploadSessionAsync(sessionId);
            if (session == null)
            {
                return NotFound($"Session <{sessionId}> doesn't exist.");
            }

            // A request without Content-Length (for example a chunked body) is answered with 411,
            // since the length is recorded in the file attributes.
            if (!Request.Headers.ContentLength.HasValue)
            {
                return new StatusCodeResult(StatusCodes.Status411LengthRequired);
            }

            var oldFile = (await session.GetFilesAsync()).SingleOrDefault(f => _nameComparer.Equals(f.Attributes.Name, filename));
            if (oldFile != null)
            {
                return BadRequest($"File with name " + filename + " already exists in current session");
            }

            // The HasValue test always passes here because of the 411 check above, so the declared
            // length is the request's Content-Length.
            var fileAttributes = new FileAttributes(filename, contentType, Request.Headers.ContentLength.HasValue ? Request.Headers.ContentLength.Value : 0);
            var file = session.StartFileUpload(fileAttributes);
            await file.UploadByStreamAsync(this.HttpContext.Request.Body);

            if (!file.IsUploaded)
            {
                throw new InvalidOperationException();
            }
            await file.PromoteToUploadedAsync();
            _logger.LogInformation($"Successfully uploaded file <{file.Id}> in session <{sessionId}>");

            IDictionary<string, int> licenses = session.CountLicensesForPlugins();
            // Streamed single files are always validated with the policy flag set to true,
            // whatever policy the one-shot upload would use.
            await session.ValidateFileAsync(file, licenses, true);

            return Json(new { fileId = file.Id });
        }

        /// <summary>
        /// Reports per-file processing state and three session-wide flags that clients use to
        /// decide whether to wait, ask for actions, or commit.
        /// </summary>
        [HttpGet]
        [Route("{sessionId}/Status")]
        public async Task<IActionResult> GetStatus(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return BadRequest();
            }

            var session = await GetUploadSessionAsync(sessionId);
            if (session == null)
            {
                return NotFound($"Session <{sessionId}> doesn't exist.");
            }

            var uploadedFiles = await session.GetFilesAsync();
            var statusList = uploadedFiles.Select(f => MapFileStatus(f)).ToList();

            // resolved is false as soon as any file with an action other than 0 is not Resolved or
            // Stored. A null Action also differs from 0, so a single Uploading file makes resolved
            // false. An empty session yields resolved true and both other flags false.
            bool resolved = !statusList.Any(fs => (fs.Status != FileStatus.ProcessingStatus.Resolved) && fs.Action != 0 && fs.Status != FileStatus.ProcessingStatus.Stored);
            // needResolve is true when some Resolved file still carries a non-zero (or null)
            // action, meaning it is waiting to be committed.
            bool needResolve = statusList.Any(fs => (fs.Status == FileStatus.ProcessingStatus.Resolved) && fs.Action != 0);
            // processing is true while any file is uploading, being validated (Uploaded state) or
            // still resolving (Validated with no errors).
            bool processing = statusList.Any(fs => (fs.Status == FileStatus.ProcessingStatus.Validating) || (fs.Status == FileStatus.ProcessingStatus.Resolving) || fs.Status == FileStatus.ProcessingStatus.Uploading);

            _logger.LogInformation($"Reported status for session <{sessionId}>");

            return Json(new
            {
                resolved = resolved,
                needResolve = needResolve,
                processing = processing,
                fileStatus = statusList
            });
        }

        /// <summary>
        /// Maps a session file's state to the public status. The switch matches whole state values,
        /// so a state equal to none of the five cases throws InvalidOperationException.
        /// </summary>
        private FileStatus MapFileStatus(MultiStateFile file)
        {
            switch (file.State)
            {
                case FileState.Uploading:
                    return new FileStatus
                    {
                        FileId = file.Id,
                        Status = FileStatus.ProcessingStatus.Uploading,
                    };

                case FileState.Uploaded:
                    return new FileStatus
                    {
                        FileId = file.Id,
                        Status = FileStatus.ProcessingStatus.Validating,
                    };

                // Invalid files carry their validation errors and no actions, so the GetStatus
                // flags treat their null Action as non-zero.
                case FileState.Invalid:
                    return new FileStatus
                    {
                        FileId = file.Id,
                        Status = FileStatus.ProcessingStatus.Invalid,
                        Errors = file.InvalidFile.ValidationErrors.ToList()
                    };

                case FileState.Validated:
                    var validatedStatus = new FileStatus
                    {
                        FileId = file.Id
                    };

                    // Validated with no errors means resolution is still in progress. Otherwise,
                    // if every error is a reference error the status is ReferenceUnresolved, and
                    // any other mix gives Unresolved. For example, one reference error plus one
                    // content error gives Unresolved.
                    if (file.ValidatedFile.Errors.Count == 0)
                    {
                        validatedStatus.Status = FileStatus.ProcessingStatus.Resolving;
                    }
                    else
                    {
                        if (file.ValidatedFile.Errors.All(e => e.IsReferenceError))
                        {
                            validatedStatus.Status = FileStatus.ProcessingStatus.ReferenceUnresolved;
                        }
                        else
                        {
                            validatedStatus.Status = FileStatus.ProcessingStatus.Unresolved;
                        }

                        validatedStatus.Errors = file.ValidatedFile.Errors;
                    }

                    // When a ValidFile exists, its actions take precedence over those of the
                    // ValidatedFile.
                    if (file.ValidFile != null)
                    {
                        validatedStatus.Actions = file.ValidFile.AvailableActions;
                        validatedStatus.Action = file.ValidFile.Action;
                    }
                    else
                    {
                        validatedStatus.Actions = file.ValidatedFile.AvailableActions;
                        validatedStatus.Action = file.ValidatedFile.Action;
                    }

                    return validatedStatus;

                case FileState.Valid:
                    return new FileStatus
                    {
                        FileId = file.Id,
                        Status = FileStatus.ProcessingStatus.Resolved,
                        Action = file.ValidFile.Action,
                        Actions = file.ValidFile.AvailableActions,
                        Warnings = file.ValidFile.Warnings.ToList()
                    };
            }

            throw new InvalidOperationException($"Unknown file state '{file.State}'!");
        }

        /// <summary>
        /// Sets the stored action for one file. Only Validated or Valid files accept it, and
        /// everything else gets 400.
        /// </summary>
        [HttpPost]
        [Route("{sessionId}/file/{fileId}/{documentAction}")]
        public async Task<IActionResult> SetDocumentAction(string sessionId, string fileId, DocumentAction documentAction)
        {
            if (string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(fileId))
            {
                return BadRequest();
            }

            var session = await GetUploadSessionAsync(sessionId);
            if (session == null)
            {
                return NotFound($"Session <" + sessionId + "> doesn't exist");
            }

            var file = await session.GetFileAsync(fileId);
            if (file == null)
            {
                return NotFound($"File <" + fileId + "> doesn't exist in session");
            }

            switch (file.State)
            {
                case FileState.Validated:
                case FileState.Valid:
                    await file.SetActionAsync(documentAction);
                    break;

                default:
                    return BadRequest("Action cannot be set: file is not validated nor valid.");
            }

            // Runs after the action is set, so the session's license check sees the new action.
            // What it does with an exceeded count is up to the session.
            await session.CheckSessionWithLicenseCountAsync();

            return Ok();
        }

        /// <summary>
        /// One entry of the batch action request: the target file id and the action to set.
        /// </summary>
        public class SessionFilePostModel
        {
            public string FileId { set; get; }
            public DocumentAction DocumentAction { set; get; }
        }

        /// <summary>
        /// Sets actions for many files and returns one entry per request item, in order: either
        /// just the file id or the file id with an error code. A failure on one item does not stop
        /// the others.
        /// </summary>
        [HttpPut]
        [Route("{sessionId}/files/updatestoremode")]
        public async Task<IActionResult> BatchSetDocumentAction(string sessionId, [FromBody] List<SessionFilePostModel> fileModels)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return BadRequest();
            }

            var session = await GetUploadSessionAsync(sessionId);
            if (session == null)
            {
                return NotFound($"Session <" + sessionId + "> doesn't exist");
            }

            var result = new List<object>();
            // Each item is checked in turn for an empty id, an unknown file, then a state that
            // accepts actions. Each failure is reported with its own error code.
            for (int i = 0; i < fileModels.Count; i++)
            {
                var fileId = fileModels[i].FileId;
                var action = fileModels[i].DocumentAction;

                if (string.IsNullOrEmpty(fileId))
                {
                    result.Add(new
                    {
                        fileId = fileId,
                        error = new
                        {
                            errCode = "uploadErr_10022"
                        }
                    });
                    continue;
                }

                var file = await session.GetFileAsync(fileId);
                if (file == null)
                {
                    result.Add(new
                    {
                        fileId = fileId,
                        error = new
                        {
                            errCode = "uploadErr_10023"
                        }
                    });
                    continue;
                }

                switch (file.State)
                {
                    case FileState.Validated:
                    case FileState.Valid:
                        await file.SetActionAsync(action);
                        break;

                    default:
                        result.Add(new
                        {
                            fileId = fileId,
                            error = new
                            {
                                errCode = "uploadErr_10024"
                            }
                        });
                        continue;
                }

                try
                {
                    // The license check runs after every item. If it throws, the action already
                    // set on that file stays in place and the item is reported with an error code.
                    await session.CheckSessionWithLicenseCountAsync();
                }
                catch
                {
                    result.Add(new
                    {
                        fileId = fileId,
                        error = new
                        {
                            errCode = "uploadErr_10025"
                        }
                    });
                    continue;
                }

                result.Add(new
                {
                    fileId = fileId
                });
            }

            return Json(result);
        }

        /// <summary>
        /// Deletes a whole session. The upload service signals an unknown id with
        /// KeyNotFoundException, which becomes 404.
        /// </summary>
        [HttpDelete]
        [Route("{sessionId}")]
        public async Task<IActionResult> DeleteSession(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                _logger.LogError($"Failed to delete session: session <" + sessionId + "> doesn't exist");
                return BadRequest();
            }

            try
            {
                await _uploadService.DeleteUploadSessionAsync(sessionId, _storageSession);
                _logger.LogInformation($"Successfully deleted session <" + sessionId + ">");
                return new OkResult();
            }
            catch (KeyNotFoundException)
            {
                return NotFound($"Session <" + sessionId + "> doesn't exist");
            }
        }

        /// <summary>
        /// Removing a file also re-resolves the references of files that pointed at it, then
        /// re-runs the license check. An unknown file id raises KeyNotFoundException and becomes
        /// 404.
        /// </summary>
        [HttpDelete]
        [Route("{sessionId}/file/{fileId}")]
        public async Task<IActionResult> DeleteFile(string sessionId, string fileId)
        {
            if (string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(fileId))
            {
                return BadRequest();
            }

            var session = await GetUploadSessionAsync(sessionId);
            if (session == null)
            {
                return NotFound($"Session <{sessionId}> doesn't exist.");
            }

            try
            {
                await session.DeleteFileAsync(fileId);
                // This must come after the deletion, because the re-resolution reads the session's
                // remaining files.
                await ResolveRefsOnRemovalAsync(session, fileId, _storageSession, GetAllDocumentTypes(_plugins));
                await session.CheckSessionWithLicenseCountAsync();

                _logger.LogInformation($"Successfully deleted file <{fileId}> in session <{sessionId}>");
                return new OkResult();
            }
            catch (KeyNotFoundException)
            {
                return NotFound("File <" + fileId + "> doesn't exist in session.");
            }
        }

        /// <summary>
        /// Receives the body for a slot created by the attribute-only POST. The file keeps its
        /// registered attributes and is then uploaded, promoted and validated with the policy flag
        /// set to true.
        /// </summary>
        [HttpPost("{sessionId}/file/{fileId}")]
        public async Task<IActionResult> UploadFile(string sessionId, string fileId)
        {
            if (string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(fileId))
            {
                return BadRequest();
            }

            var session = await GetUploadSessionAsync(sessionId);
            if (session == null)
            {
                return NotFound($"Session <{sessionId}> doesn't exist.");
            }

            // Content-Length is required even though the attributes were already registered.
            // Without it the request gets 411.
            if (!Request.Headers.ContentLength.HasValue)
            {
                return new StatusCodeResult(StatusCodes.Status411LengthRequired);
            }

            var file = await session.GetFileAsync(fileId);

            if (file == null)
            {
                // An unknown file id throws here instead of returning a status code.
                throw new InvalidOperationException();
            }

            await file.UploadByStreamAsync(this.HttpContext.Request.Body);

            if (!file.IsUploaded)
            {
                throw new InvalidOperationException();
            }
            await file.PromoteToUploadedAsync();
            _logger.LogInformation($"Successfully uploaded file <{file.Id}> in session <{sessionId}>");

            IDictionary<string, int> licenses = session.CountLicensesForPlugins();
            await session.ValidateFileAsync(file, licenses, true);

            return Json(new { fileId = file.Id });
        }

        /// <summary>
        /// Deletes several files in one call and returns one result per id, with an empty errors
        /// array on success. The license check runs once after all deletions.
        /// </summary>
        [HttpPut]
        [Route("{sessionId}/files")]
        public async Task<IActionResult> DeleteMultipleFiles(string sessionId, [FromBody] List<string> fileList)
        {
            if (string.IsNullOrEmpty(sessionId) || fileList == null)
            {
                return BadRequest();
            }

            var session = await GetUploadSessionAsync(sessionId);
            if (session == null)
            {
                return NotFound($"Session <{sessionId}> doesn't exist.");
            }

            List<object> answers = new List<object>();

            foreach (var fid in fileList)
            {
                try
                {
                    await session.DeleteFileAsync(fid);
                    // References are re-resolved after each deletion, so later deletions in the
                    // same list see the already-updated files.
                    await ResolveRefsOnRemovalAsync(session, fid, _storageSession, GetAllDocumentTypes(_plugins));
                    _logger.LogInformation($"Successfully deleted file <{fid}> in session <{sessionId}>");
                    answers.Add(new {fileId = fid, errors = new string[] { }});
                }
                catch (KeyNotFoundException)
                {
                    answers.Add(new {fileId = fid, errors = new [] { "File <" + fid + "> doesn't exist in session."}});
                }
            }

            await session.CheckSessionWithLicenseCountAsync();

            return Json(new {results = answers});
        }

        /// <summary>
        /// Re-links references after a file leaves a session. A map of the remaining files by id is
        /// built first, the files that referenced the removed id are collected, and each one is
        /// resolved against the other session files. Only if references are still unresolved does
        /// it fall back to matching names against stored documents.
        /// </summary>
        private async Task ResolveRefsOnRemovalAsync(UploadSession session, string removedFileId,
            IStorageSession storageSession, IEnumerable<DocumentType> allDocumentTypes)
        {
            var files = (await session.GetFilesAsync()).ToDictionary(f => f.Id);

            var resultFilesDict = await UploadResolveRefsImpl.RemoveRefsToFileAsync(files, removedFileId);

            // Only each returned entry's file is used. The id and the resolved references in the
            // tuple are ignored here.
            foreach (var (id, file, resRefs) in resultFilesDict)
            {
                UploadResolveRefsImpl.ResolveFileRefsWithinSession(files, file, allDocumentTypes);

                if (file.ValidatedFile.HasUnresolvedRefs)
                {
                    UploadResolveRefsImpl.ResolveNameRefsWithinDb(storageSession, file, allDocumentTypes);
                }
            }
        }        

        /// <summary>
        /// Flattens the document types of every plugin into one read-only list. ToList makes sure
        /// the plugin set is enumerated once per call.
        /// </summary>
        private static IEnumerable<DocumentType> GetAllDocumentTypes(IEnumerable<IServerPlugin> plugins)
        {
            return plugins
                .SelectMany(plugin => plugin.DocumentTypes, (plugin, d) => d)
                .ToList()
                .AsReadOnly();
        }

        /// <summary>
        /// Commits a session built through the multi-step routes, using the same passes as
        /// UploadAsync. Here all passes run even when nothing was mapped, so the session is deleted
        /// at the end whether or not errors occurred.
        /// </summary>
        [HttpPost]
        [Route("{sessionId}/commit")]
        public async Task<IActionResult> Commit(string sessionId, [FromServices] IServiceProvider serviceProvider, [FromServices] IAuditLogService auditLogService, [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return BadRequest();
            }

            var session = await GetUploadSessionAsync(sessionId);

            if (session == null)
            {
                return NotFound($"Session <{sessionId}> doesn't exist.");
            }

            List<string> errors = new List<string>();
            List<WarningModel> warnings = new List<WarningModel>();

            var collection = _storageSession.Query<Document>();
            var files = await session.GetFilesAsync();
            var readyCommitFiles = session.GetReadyCommitFiles(files);

            // First iteration. Store documents with references
            var fileIdToDb = await UploadDocumentAndAttachmentAsync(_storageSession, _licenseService, _plugins, readyCommitFiles, errors, warnings);

            // Second iteration. Store documents without references
            await StoreDocumentsWithoutReferenceAsync(_storageSession, _plugins, readyCommitFiles, fileIdToDb, warnings);

            // Third iteration. Update references
            Dictionary<string, Document> fileIdToDoc = new Dictionary<string, Document>();
            // The map is filled by the reference pass, keyed by stored document id, and returned
            // as Files. The description is "Failed" whenever any error was collected.
            await UpdateReferenceAsync(_storageSession, _plugins, readyCommitFiles, fileIdToDb, fileIdToDoc);

            await CommitUploadToDBAsync(sessionId, _storageSession, _uploadService, _plugins, serviceProvider, auditLogService, correlationContextAccessor, readyCommitFiles, fileIdToDb, errors);

            return Json(new
            {
                description = errors.Count == 0 ? "Successful" : "Failed",
                Files = fileIdToDoc,
                Errors = errors,
                Warnings = warnings
            });
        }

        /// <summary>
        /// Builds a title that differs from the stored ones by appending "(n)", starting at 1. It
        /// always appends a suffix, even when the bare title is unused. For example, with "Sales"
        /// and "Sales(1)" stored, "Sales(1)" is found, i becomes 2, and "Sales(2)" is returned.
        /// </summary>
        private string CreateNewTitle(string originalTitle, IEnumerable<Envelope<Document>> collection)
        {
            // Narrows the candidates to stored titles that start with the original title, ignoring
            // case, so the loop checks a small list.
            var titles = collection
                .Where(d => d.Value.Title.ToLower().StartsWith(originalTitle.ToLower()))
                .Select(d => d.Value.Title)
                .ToList();

            int i = 1;
            string newTitle;
            do
            {
                newTitle = originalTitle + $"({i})";
                i++;
            }
            while (titles.Contains(newTitle.ToLower(), StringComparer.OrdinalIgnoreCase));

            return newTitle;
        }

        /// <summary>
        /// A document type counts as a resource when any plugin lists it in one of its resource
        /// collections.
        /// </summary>
        private bool IsResourceDocument(string documentType, IEnumerable<IServerPlugin> plugins)
        {
            return plugins.Any(p => p.ResourceCollections.Any(rc => rc.DocumentTypes.Contains(documentType)));
        }

        /// <summary>
        /// Per-name entry of the batch registration response. Id stays "" unless a file was started
        /// for that name.
        /// </summary>
        public class MiltipleUploadResponse
        {
            public string Id { set; get; } = "";

            public List<UploadException> Errors { get; } = new List<UploadException>();
        }

        /// <summary>
        /// Writes documents in two passes and returns the map from session file id to stored
        /// document id. The first pass adds new Document records for files whose action is neither
        /// Replace nor Revert. The second pass either replaces the content of an existing document
        /// (Replace or Revert) or attaches content to a record added in the first pass. Problems
        /// are appended to errors or warnings instead of stopping the loop.
        /// </summary>
        private async Task<Dictionary<string, string>> UploadDocumentAndAttachmentAsync(
            IStorageSession storageSession,
            ILicenseService licenseService,
            ILicensedPlugins plugins,
            IDictionary<string, MultiStateFile> readyCommitFiles,
            List<string> errors,
            List<WarningModel> warnings)
        {
            //Sote: (oldFileId <-> newFileId)
            var fileIdToDb = new Dictionary<string, string>();

            // This snapshot of stored documents is used for title generation in the first pass. It
            // is taken once and is not refreshed inside the loop.
            var collection = await storageSession.Query<Document>().ToListAsync();


            // Store document record
            var commitedFiles = readyCommitFiles
                .Where(f => (f.Value.ValidFile != null && f.Value.ValidFile.Action != DocumentAction.Replace && f.Value.ValidFile.Action != DocumentAction.Revert)
                            || (f.Value.ValidatedFile != null && f.Value.ValidatedFile.Action != DocumentAction.Replace && f.Value.ValidatedFile.Action != DocumentAction.Revert));

            // A file qualifies when either its ValidFile or its ValidatedFile exists with an
            // action other than Replace or Revert.
            foreach (var (fileId, file) in commitedFiles)
            {
                var formatedName = System.IO.Path.GetFileNameWithoutExtension(file.Attributes.Name);
                // GetExtension keeps the leading dot and TrimEnd only strips trailing dots, so
                // "Sales.DSC" yields ".dsc" and that is what FileExt stores. The switch below
                // trims both ends and compares "dsc".
                var ext = System.IO.Path.GetExtension(file.Attributes.Name)
                    .ToLower()
                    .TrimEnd('.');
                var documentType = file.DocumentType;
                var contentType = file.Attributes.ContentType;
                var docAction = file.ValidFile != null
                    ? file.ValidFile.Action
                    : file.ValidatedFile.Action;

                // The plugin is chosen by a case-insensitive match of the file's document type
                // against each plugin's registered keys. The first match wins.
                var plugin = plugins.FirstOrDefault(x => x.DocumentTypes.Any(y => string.Equals(y.Key, documentType, StringComparison.OrdinalIgnoreCase)));

                if (plugin == null)
                {
                    errors.Add("No plugin which registered the document type '" + documentType + "' is detected.");
                }
                else
                {
                    // Only DocumentAction.New gets a suffixed title. Other actions that reach this
                    // point keep the bare file name.
                    var doc = new Document
                    {
                        Title = docAction == DocumentAction.New
                            ? CreateNewTitle(formatedName, collection)
                            : formatedName,
                        FileExt = ext,
                        DocumentType = documentType,
                        ContentType = contentType,
                        IsResource = IsResourceDocument(documentType, plugins)
                    };

                    // The listed extensions skip the license check. "dsc" is counted under "data",
                    // and any other extension is counted under the associated plugin chosen during
                    // validation.
                    switch (ext.Trim('.'))
                    {
                        case "dst":
                        case "cdst":
                        case "sdst":
                        case "pdst":
                        case "ipf":
                        case "smdsc":
                        case "modelx":
                        case "lr":
                            break;
                        case "dsc":
                            {
                                if (licenseService.DocumentsExceedLicensedCount("data"))
                                {
                                    errors.Add("The number of licensed documents exceeded limit.");
                                    // This continue applies to the enclosing foreach. The file
                                    // gets no record and no mapping, so the later passes skip it.
                                    continue;
                                }

                                break;
                            }
                        default:
                            {
                                var associatedPlugin = file.ValidFile != null
                                    ? file.ValidFile.AssociatedPlugin
                                    : file.ValidatedFile.AssociatedPlugin;

                                if (licenseService.DocumentsExceedLicensedCount(associatedPlugin))
                                {
                                    errors.Add("The number of licensed documents exceeded limit.");
                                    continue;
                                }

                                break;
                            }
                    }

                    // The new record's id is stored in the map, which is how the second pass and
                    // every later pass find the document created for this file.
                    var dbEnvelope = storageSession.Add(doc);
                    fileIdToDb.Add(fileId, dbEnvelope.Id);
                }
            }

            // The document list is re-read before the second pass, which looks up both existing
            // documents (by ExistingId) and records mapped in the first pass.
            collection = await storageSession.Query<Document>().ToListAsync();


            // Store Document Version
            foreach (var (fileId, file) in readyCommitFiles)
            {
                // This pass covers every ready file, including Replace and Revert files that the
                // first pass skipped.
                var formatedName = System.IO.Path.GetFileNameWithoutExtension(file.Attributes.Name);
                var ext = System.IO.Path.GetExtension(file.Attributes.Name)
                    .ToLower()
                    .TrimEnd('.');
                var documentType = file.DocumentType;
                var contentType = file.Attributes.ContentType;
                var docAction = file.ValidFile != null
                    ? file.ValidFile.Action
                    : file.ValidatedFile.Action;

                var plugin = plugins.FirstOrDefault(x => x.DocumentTypes.Any(y => string.Equals(y.Key, documentType, StringComparison.OrdinalIgnoreCase)));

                if (plugin == null)
                {
                    errors.Add("No plugin which registered the document type '" + documentType + "' is detected.");
                }
                else
                {
                    OperationComment uploadComment;
                    // Replace and Revert overwrite the document identified by the file's
                    // ExistingId. If that document is no longer in the list, the file is skipped
                    // without an error.
                    if (docAction == DocumentAction.Replace || docAction == DocumentAction.Revert)
                    {
                        var prevVersion = collection
                                .FirstOrDefault(env => env.Id == file.ExistingId);

                        if (prevVersion == null)
                            continue;

                        var resource = new Document
                        {
                            Title = formatedName,
                            FileExt = ext,
                            DocumentType = documentType,
                            ContentType = contentType,
                            IsResource = IsResourceDocument(documentType, plugins)
                        };
                        try
                        {
                            var attachmentId = string.Empty;
                            using (var content = await file.GetContentAsync())
                            using (var stream = plugin.UpdateFileContent(storageSession, content, ext))
                            {
                                // The plugin may rewrite the uploaded content before it is stored
                                // as the new attachment.
                                attachmentId = storageSession.UploadAttachment<Document>(stream);
                            }

                            // Metadata is copied from a freshly built Document, so the stored
                            // record takes the new name, extension and type from the upload.
                            prevVersion.Value.ContentType = resource.ContentType;
                            prevVersion.Value.DocumentType = resource.DocumentType;
                            prevVersion.Value.FileExt = resource.FileExt;
                            prevVersion.Value.IsSystemReserved = resource.IsSystemReserved;
                            prevVersion.Value.Title = resource.Title;

                            uploadComment = new OperationComment
                            {
                                actionType = "replace",
                                content = new Dictionary<string, string>
                                {
                                    { "friendlyName", storageSession.CurrentUser.FriendlyName }
                                }
                            };
                            // The plugin decides whether this replacement bumps the document
                            // version, and the result is passed to Update as the auto-increment
                            // flag.
                            bool autoDetectionSuccess = await plugin.AutoIncreaseVersion(storageSession, prevVersion);
                            bool autoIncrement = autoDetectionSuccess;

                            storageSession.Update<Document>(prevVersion.Id, prevVersion.Value, attachmentId,
                                JsonConvert.SerializeObject(uploadComment), autoIncrement);
                            // Replaced files are mapped to the existing document id, so the
                            // reference and commit passes treat them like newly stored ones.
                            fileIdToDb.Add(fileId, prevVersion.Id);
                            continue;
                        }
                        catch (CanNotExtractFontOriginalNameException e)
                        {
                            warnings.Add(new WarningModel { ErrorCode = e.ErrorCode, DocumentName = e.FontDocumentName });
                            continue;
                        }
                        catch (NoEntityPermissionException)
                        {
                            errors.Add("You do not have write permission for the document(" + file.Attributes.Name + ").");
                            continue;
                        }
                        catch (Exception ve)
                        {
                            errors.Add("Error occurs when commit the document(" + file.Attributes.Name + "). Error: $" + ve.Message);
                            continue;
                        }
                    }

                    uploadComment = new OperationComment
                    {
                        actionType = "upload",
                        content = new Dictionary<string, string>
                        {
                            { "friendlyName", storageSession.CurrentUser.FriendlyName }
                        }
                    };
                    // Files mapped in the first pass get their content attached with
                    // auto-increment off. Unmapped files, such as those over the license limit,
                    // get nothing here.
                    if(fileIdToDb.ContainsKey(fileId))
                    {
                        var prevVersion = collection
                                .FirstOrDefault(d => d.Id == fileIdToDb[fileId]);
                        if (prevVersion != null)
                        {
                            var attachmentId = string.Empty;
                            using (var content = await file.GetContentAsync())
                            using (var stream = plugin.UpdateFileContent(storageSession, content, ext))
                            {
                                attachmentId = storageSession.UploadAttachment<Document>(stream);
                                storageSession.Update<Document>(prevVersion, attachmentId,
                                    JsonConvert.SerializeObject(uploadComment), false);
                                continue;
                            }
                        }
                    }
                }
            }

            return fileIdToDb;
        }

        /// <summary>
        /// Gives each stored document to its plugin together with the file's extended info, packed
        /// as a JObject with "type" and "value" keys. Every exception becomes a warning, so this
        /// pass never adds to errors.
        /// </summary>
        private async Task StoreDocumentsWithoutReferenceAsync(
            IStorageSession storageSession,
            ILicensedPlugins plugins,
            IDictionary<string, MultiStateFile> readyCommitFiles,
            Dictionary<string, string> fileIdToDb,
            List<WarningModel> warnings)
        {
            var collection = storageSession.Query<Document>();

            foreach (var (fileId, file) in readyCommitFiles)
            {
                // Calling Plugin#StoreDocument
                if (fileIdToDb.ContainsKey(fileId))
                {
                    // The mapped id is looked up in the database query. A missing document is
                    // skipped silently.
                    var doc = await collection.FirstOrDefaultAsync(d => d.Id == fileIdToDb[fileId]);
                    if (doc != null)
                    {
                        var documentType = file.DocumentType;
                        var plugin = plugins.FirstOrDefault(x => x.DocumentTypes.Any(y => string.Equals(y.Key, documentType, StringComparison.OrdinalIgnoreCase)));
                        try
                        {
                            plugin.StoreDocument(storageSession, doc.Id,
                                new JObject
                                {
                                    ["type"] = file.ExtendedDocumentInfoType,
                                    ["value"] = file.ExtendedDocumentInfo
                                });
                        }
                        catch (CanNotExtractFontOriginalNameException e)
                        {
                            warnings.Add(new WarningModel {ErrorCode = e.ErrorCode, DocumentName = e.FontDocumentName});
                        }
                        catch (Exception e)
                        {
                            warnings.Add(new WarningModel {ErrorMessage = e.Message});
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A warning carries either an ErrorCode with the affected DocumentName (font extraction
        /// failures) or a plain ErrorMessage (other plugin failures).
        /// </summary>
        public class WarningModel
        {
            public string ErrorCode { get; set; }

            public string DocumentName { get; set; }

            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// Status row for one file as returned by GetStatus. Action is the chosen action and
        /// Actions holds the available action flags.
        /// </summary>
        public class FileStatus
        {
            public string FileId { get; set; }

            /// <summary>
            /// Serialized by name, so clients receive "Resolved" rather than 6.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverter))]
            public ProcessingStatus Status { get; set; }

            public DocumentAction? Action { get; set; }

            public DocumentAction? Actions { get; set; }

            public List<UploadException> Errors { get; set; } = new List<UploadException>();

            public List<UploadException> Warnings { get; set; } = new List<UploadException>();

            /// <summary>
            /// The numeric values are fixed explicitly. The statuses set by MapFileStatus run from
            /// Uploading through Resolved.
            /// </summary>
            public enum ProcessingStatus
            {
                Uploading = 0,
                Validating = 1,
                Invalid = 2,
                Resolving = 3,
                Unresolved = 4,
                ReferenceUnresolved = 5,
                Resolved = 6,
                Stored = 7,
            }
        }

        /// <summary>
        /// Writes DocumentReference rows for each mapped file and records its stored document in
        /// the report, keyed by document id. The plugin's AutoIncreaseVersion result decides
        /// whether existing references are kept. When it is false, they are deleted before the new
        /// ones are added.
        /// </summary>
        private async Task UpdateReferenceAsync(IStorageSession storageSession, ILicensedPlugins plugins, IDictionary<string, MultiStateFile> readyCommitFiles, Dictionary<string, string> fileIdToDb, Dictionary<string, Document> report)
        {
            var collection = await storageSession.Query<Document>().ToListAsync();

            foreach (var (fileId, file) in readyCommitFiles)
            {
                if (fileIdToDb.ContainsKey(fileId))
                {
                    var doc = collection
                        .FirstOrDefault(d => d.Id == fileIdToDb[fileId]);
                    var resultReference = new List<DocumentReference>();

                    // This is the remote resource
                    var resolvedResourceRefs = file.ValidFile != null
                        ? file.ValidFile.ResolvedResourceRefs
                        : file.ValidatedFile.ResolvedResourceRefs;

                    var plugin = plugins.FirstOrDefault(x => x.DocumentTypes.Any(y => string.Equals(y.Key, doc.Value.DocumentType, StringComparison.OrdinalIgnoreCase)));
                    // Existing references are also kept when no plugin matches the stored document
                    // type.
                    bool keepExistingReferences = plugin == null || await plugin.AutoIncreaseVersion(storageSession, doc);

                    if (!keepExistingReferences)
                    {
                        var referenceIds = storageSession.Query<DocumentReference>().Where(dr => dr.Value.DocumentId == doc.Id).Select(dr => dr.Id).ToList();
                        foreach (var referenceId in referenceIds)
                        {
                            storageSession.Delete<DocumentReference>(referenceId);
                        }
                    }

                    foreach (var resolvedResourceRef in resolvedResourceRefs)
                    {
                        // Database references already hold a stored id. Session references are
                        // translated through the map, so the referenced session file must have
                        // been stored by the first pass.
                        var dbDocumentId = resolvedResourceRef.IsDatabaseRef()
                            ? resolvedResourceRef.ResourceId
                            : fileIdToDb[resolvedResourceRef.ResourceId];
                        var resDocEnvelope = collection
                            .FirstOrDefault(d => d.Id == dbDocumentId);

                        // Each reference pins both versions: the referring document's current
                        // version and the version of the referenced document as read at the start
                        // of this pass.
                        resultReference.Add(new DocumentReference
                        {
                            DocumentId = doc.Id,
                            DocumentVersion = doc.Version,
                            RefId = dbDocumentId,
                            RefVersion = resDocEnvelope.Version,
                            ResourceName = resolvedResourceRef.ResourceRef.Reference.ResourceName,
                            ResourceType = resolvedResourceRef.ResourceRef.Reference.DocumentType
                                
                        });
                    }

                    foreach (var reference in resultReference)
                    {
                        storageSession.Add(reference);
                    }

                    report.Add(doc.Id, doc.Value);
                }
            }
        }


        /// <summary>
        /// Persists the work of the earlier passes only when errors is empty. It then calls each
        /// plugin's OnUploaded and writes an "Upload" audit entry per stored document. The session
        /// is deleted in every case, so a failed commit also discards its uploaded files.
        /// </summary>
        private async Task CommitUploadToDBAsync(
            string sessionId,
            IStorageSession storageSession,
            UploadService uploadService,
            IEnumerable<IServerPlugin> plugins,
            IServiceProvider serviceProvider,
            IAuditLogService auditLogService,
            ICorrelationContextAccessor correlationContextAccessor,
            IDictionary<string, MultiStateFile> readyCommitFiles,
            Dictionary<string, string> fileIdToDb,
            List<string> errors)
        {
            var collection = storageSession.Query<Document>();

            // Any error from an earlier pass skips ApplyChangesAsync, so the adds, updates and
            // reference changes made earlier are not persisted.
            if (errors.Count == 0)
            {
                // Save all change
                await storageSession.ApplyChangesAsync();

                // Calling plugin OnUploaded
                foreach (var kvp in readyCommitFiles)
                {
                    // Runs after the changes are applied, so plugins and the audit log see the
                    // stored documents and their versions.
                    var fileId = kvp.Key;
                    var file = kvp.Value;

                    if (fileIdToDb.ContainsKey(fileId))
                    {
                        var doc = await collection.FirstOrDefaultAsync(d => d.Id == fileIdToDb[fileId]);
                        
                        var plugin = plugins.FirstOrDefault(x => x.DocumentTypes.Any(y => string.Equals(y.Key, file.DocumentType, StringComparison.OrdinalIgnoreCase)));
                        // The caller's Authorization header is forwarded to the plugin as is. When
                        // the header is absent, the plugin receives empty StringValues.
                        Request.Headers.TryGetValue("Authorization",out StringValues token);
                        plugin.OnUploaded(storageSession, serviceProvider, doc.Id, token);
                        AuditLogImpl.AddDocumentAuditLog(storageSession, auditLogService, HttpContext, "Upload", doc.Id, doc.Value.Title, doc.Value.DocumentType, doc.Version.ToString(), correlationContextAccessor.CorrelationContext.CorrelationId, null, "Uploaded by " + storageSession.CurrentUser.FriendlyName);
                    }
                }

                _logger.LogInformation($"Successfully commited session <" + sessionId + ">");
            }

            // Runs whether or not the commit succeeded, removing the session and its uploaded
            // files.
            await uploadService.DeleteUploadSessionAsync(sessionId, storageSession);
        }
    }
}
