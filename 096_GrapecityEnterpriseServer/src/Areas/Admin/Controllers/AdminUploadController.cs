/*
 * Accepts multipart uploads of shared resource documents from organization admins and stores each
 * one as a new document or as a replacement for an existing one. The single POST action reads the
 * form and checks the overwrite policy once. It then takes each file through the same steps: write
 * it to a temporary folder, validate it with the shared resources plugin, check it against
 * existing documents, and rename it when both copies are kept. The file content is then uploaded
 * as an attachment, and the document record is committed with Add or Update followed by
 * ApplyChanges. Most per-file failures are collected instead of ending the request, and the
 * temporary folder is deleted after the loop.
 */
namespace Grapecity.Enterprise.Server.Areas.Admin.Controllers
{
    using GrapeCity.Enterprise.Storage.Facade;
    using Grapecity.Enterprise.Server.Areas.Admin.Erros;
    using Grapecity.Enterprise.Server.Controllers;
    using Grapecity.Enterprise.Server.Plugins;
    using Grapecity.Enterprise.Server.Services;
    using Grapecity.Enterprise.Server.Storage;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Primitives;
    using Newtonsoft.Json;
    using static Grapecity.Enterprise.Server.Controllers.GraphQl.Mutations;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Linq;
    using global::System.Reflection;
    using global::System.Threading.Tasks;

    using StringDictionary = global::System.Collections.Generic.Dictionary<string, string>;

    /// <summary>
    /// Only callers meeting the OrgAdmin policy reach these routes, and responses are marked as not
    /// cacheable so upload results are never served from a cache.
    /// </summary>
    [Authorize("OrgAdmin")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    [Route("admin/api/documents/upload")]
    public class AdminUploadController : BaseController<AdminUploadController>
    {
        #region fields and constructor

        private static readonly StringComparer _nameComparer = StringComparer.InvariantCultureIgnoreCase;
        /// <summary>
        /// Allowed overwritePolicy values in lower case; the request value is lowercased before
        /// lookup, so "KeepBoth" or "OVERWRITE" are accepted too.
        /// </summary>
        private static List<string> OverwritePolicyList = new List<string> { "overwrite", "keepboth" };
        /// <summary>
        /// Set once per controller instance to a new GUID-named subfolder, so temporary copies from
        /// separate instances land in separate folders.
        /// </summary>
        private string TempFolderPath;

        /// <summary>
        /// Construction throws when no licensed plugin has the key "sharedResources", so a request
        /// to this controller fails before the action runs.
        /// </summary>
        public AdminUploadController(ILicensedPlugins plugins,IConfiguration configuration)
        {
            var sharedResourcePlugins = plugins.Where(p => p.Key.Equals("sharedResources"));
            if (!sharedResourcePlugins.Any())
            {
                throw new InvalidOperationException("Shared Resources plugin not found ");
            }

            // The base folder comes from the Upload:TempDirectoryPath setting; when that is
            // missing or empty, the folder holding the entry assembly is used instead.
            string tempPath = configuration["Upload:TempDirectoryPath"];
            if (string.IsNullOrEmpty(tempPath))
            {
                var workdir = Assembly.GetEntryAssembly().Location;
                tempPath = new FileInfo(workdir).Directory.FullName;
               
            }

            // For a base of /app this gives /app/<new guid>; the folder is only created when the
            // action saves its first file.
            TempFolderPath = Path.Combine(tempPath, Guid.NewGuid().ToString());
        }

        #endregion

        #region action

        /// <summary>
        /// Responds with JSON holding a Success list of id/name pairs and an Error list of
        /// AdminUploadError entries, unless the request fails as a whole earlier.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> UploadFilesAsync(
            [FromServices]IStorageSession storageSession,
            [FromServices]ILicensedPlugins plugins,
            [FromServices]ILicenseService licenseService)
        {
            // just in case.
            var sharedResourcePlugin = plugins.Where(p => p.Key.Equals("sharedResources")).FirstOrDefault();
            // Repeats the constructor's plugin lookup and reports a missing plugin as error code
            // uploadErr_200_002.
            if (sharedResourcePlugin == null)
            {
                Logger.LogError($"AdminUpload Error: SharedResource Plugin not found.");
                return new ErrorResult(new AdminUploadError("uploadErr_200_002", "SharedResource Plugin not found."));
            }

            // A request without form content yields null here and gets a 400 response.
            var formData = HttpContext.Request.HasFormContentType ? await HttpContext.Request.ReadFormAsync() : null;
            if (formData == null)
            {
                return BadRequest("Invalid parameter.");
            }
            // A missing field converts to an empty string, and a field sent several times converts
            // to its values joined by commas; neither matches a policy value, so both are rejected
            // below.
            string overwritePolicy = formData["overwritePolicy"].ToString();

            // Example: "KeepBoth" lowercases to "keepboth", which is found at index 1 and passes;
            // "merge" gives -1 and returns error uploadErr_200_004.
            if (AdminUploadController.OverwritePolicyList.IndexOf(overwritePolicy?.ToLower()) == -1)
            {
                Logger.LogError($"AdminUpload Error: Unsupported overwritePolicy: <{overwritePolicy}>");
                return new ErrorResult(
                        new AdminUploadError(
                            "uploadErr_200_004",
                            "Unsupported 'OverwritePolicy'.",
                            new Dictionary<string, object> { { "OverwritePolicy", overwritePolicy } }
                            ));
            }


            var files = formData.Files;
            // With no files the response is a plain 200 message instead of the Success/Error JSON
            // shape.
            if (files.Count() == 0)
            {
                return Ok("No any file");
            }

            // Errors for all files gather here, so one bad file does not stop the rest of the
            // batch.
            List<Object> uploadErrors = new List<Object>();

            // Query over stored documents, used for title collision checks and for finding the
            // document to overwrite.
            var collection = storageSession.Query<Document>();

            List<object> uploadSuccess = new List<object>();
            foreach (var formFile in files)
            {
                // For "Sales.XML" the title is "Sales" and the extension ".xml"; the extension is
                // lowercased before it is matched against the plugin's known file types.
                string originalTitle = Path.GetFileNameWithoutExtension(formFile.FileName);
                string extention = Path.GetExtension(formFile.FileName).ToLower();

                // Files whose extension is not among the plugin's known types get
                // uploadErr_200_001 and are skipped without being saved.
                if (!IsSupportedFile(extention, sharedResourcePlugin))
                {
                    Logger.LogError($"AdminUpload Error: Unsupported document type: <{formFile.FileName}>");
                    uploadErrors.Add(
                        new AdminUploadError(
                            "uploadErr_200_001",
                            "Unsupported document type.",
                            new Dictionary<string, object> { { "filename", formFile.FileName } }
                            )
                        );
                    continue;
                }

                #region validate

                // save to temp path for validating 
                Directory.CreateDirectory(TempFolderPath);

                string tempFilePath = null;
                // Only non-empty files are written to the temporary folder; empty ones get
                // uploadErr_200_006 and are skipped.
                if (formFile.Length > 0)
                {
                    // Path.GetFileName removes any directory parts from the client-supplied name,
                    // and FileMode.Create truncates a file of the same name saved earlier in the
                    // batch.
                    tempFilePath = Path.Combine(TempFolderPath, Path.GetFileName(formFile.FileName));
                    using (var fileStream = new FileStream(tempFilePath, FileMode.Create))
                    {
                        await formFile.CopyToAsync(fileStream);
                    }
                }
                else
                {
                    Logger.LogError($"AdminUpload Error: file length error: <{formFile.FileName}>");
                    uploadErrors.Add(new AdminUploadError
                        ("uploadErr_200_006", 
                        "Empty file.", 
                        new Dictionary<string, object> { { "filename", formFile.FileName }, { "message", "empty file" } })
                        );
                    continue;
                }
                // validate the document
                Grapecity.Enterprise.Server.Plugins.ValidationResult result = null;
                bool validationError = false;
                try
                {
                    // Any exception from the plugin is caught and recorded in validationError,
                    // which is handled after the explicit failure check below.
                    result = await sharedResourcePlugin.ValidateDocument(new ValidationContext("", extention), new FileInfo(tempFilePath));
                }
                catch (Exception e)
                {
                    validationError = true;
                }

                // A failed result carrying at least one error becomes uploadErr_200_007, and its
                // error messages are included in the entry.
                if (result?.IsValid == false && (result as Grapecity.Enterprise.Server.Plugins.ValidationResult.ValidationFailed)?.ValidationErrors.Count() > 0)
                {
                    Logger.LogError($"AdminUpload Error: file validation error: <{formFile.FileName}>");
                    uploadErrors.Add(
                        new AdminUploadError(
                            "uploadErr_200_007",
                            "Validation error.",
                            new Dictionary<string, object> { { "filename", formFile.FileName }, { "message", (result as Grapecity.Enterprise.Server.Plugins.ValidationResult.ValidationFailed)?.ValidationErrors.Select(ve => ve.Message) } }
                            )
                        );
                    continue;
                }
                // When validation threw, result is still null, so the check above did not match
                // and this branch reports uploadErr_200_007 with a generic message.
                if (validationError)
                {
                    Logger.LogError($"AdminUpload Error: file validation error: <{formFile.FileName}>");
                    uploadErrors.Add(
                        new AdminUploadError(
                            "uploadErr_200_007",
                            "Validation error.",
                            new Dictionary<string, object> { { "filename", formFile.FileName }, { "message", "validation error" } }
                            )
                        );
                    continue;
                }

                #endregion


                // check if the file exists
                var docType = (result as Grapecity.Enterprise.Server.Plugins.ValidationResult.ValidatedFile).DocumentType;
                // From here the result is used as a ValidatedFile; its document type, content type
                // and extended info feed both the existence check and the new record.
                var contentType = (result as Grapecity.Enterprise.Server.Plugins.ValidationResult.ValidatedFile).ContentType;
                var extendedInfo = (result as Grapecity.Enterprise.Server.Plugins.ValidationResult.ValidatedFile).ExtendedDocumentInfo;

                var vcontext = new Grapecity.Enterprise.Server.Storage.ExistenceValidationContext(originalTitle, docType, extendedInfo);
                // The plugin decides from the title, type and extended info whether the upload is
                // allowed, which action applies, and which existing document id it matches.
                var existenceResult = sharedResourcePlugin.ValidateDocumentExistence(vcontext, storageSession);

                // A rejected existence check becomes uploadErr_200_010; after the filename, every
                // key the plugin supplies in ErrorInfo is copied into the error details.
                if (existenceResult.IsValid == false)
                {
                    var errors = new Dictionary<string, object>();
                    errors.Add("filename", formFile.FileName);
                    foreach (var error in existenceResult.ErrorInfo)
                    {
                        errors.Add(error.Key, error.Value);
                    }
                    Logger.LogError(
                        $"AdminUpload Error: the version is lower than or equal to current <{formFile.FileName}>");
                    uploadErrors.Add(
                        new AdminUploadError(
                            "uploadErr_200_010",
                            "The version is lower than or equal to current.", errors)
                        );
                    continue;
                }

                var avaliableActions = existenceResult.UploadAvailableDocumentActions;
                var existingId = existenceResult.ExistingId;
                var title = originalTitle;

                // Renaming only happens under keepBoth when the plugin does not demand Replace,
                // and only if a title already matches case-insensitively.
                if (avaliableActions != Storage.DocumentAction.Replace
                    && overwritePolicy.Equals("keepBoth", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (collection.Any(doc => doc.Value.Title.ToUpper() == originalTitle.ToUpper()))
                    {
                        // Example: if "Sales" exists the title becomes "Sales(1)", or "Sales(2)"
                        // when "Sales(1)" is taken as well.
                        title = GetDocumentNewName(originalTitle, ref collection);
                    }
                }

                // create a document object for adding and updating
                var doc = new Document()
                {
                    Title = title,
                    FileExt = extention,
                    DocumentType = docType,
                    ContentType = contentType,
                    IsResource = true
                };

                string documentId = null;
                // The validated temporary copy is reopened read-only; the plugin may transform its
                // content before it is uploaded as an attachment.
                using (var uploadFileStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
                {
                    var versionSign = string.Empty;
                    using (var newFileStream = sharedResourcePlugin.UpdateFileContent(storageSession, uploadFileStream, extention, null))
                    {
                        // The version sign returned for the attachment is passed to Update or Add
                        // below to tie the record to the uploaded content.
                        versionSign = storageSession.UploadAttachment<Document>(newFileStream);
                    }

                    // find existing file in database
                    var env = collection.FirstOrDefault(a => a.Id == existingId);
                    // The overwrite path runs when the matching document exists and either the
                    // policy is overwrite or the plugin requires Replace, even under keepBoth;
                    // every other case adds a new document.
                    if (env != null && (overwritePolicy.Equals("overwrite", StringComparison.InvariantCultureIgnoreCase) || avaliableActions == DocumentAction.Replace))
                    {
                        // Documents flagged as system reserved are never replaced; the file gets
                        // uploadErr_200_009 and is skipped.
                        if (env.Value.IsSystemReserved == true)
                        {
                            Logger.LogError($"AdminUpload Error: file cannot be overwritten: <{formFile.FileName}>");
                            uploadErrors.Add(
                                new AdminUploadError(
                                    "uploadErr_200_009",
                                    "Document reserved by system cannot be overwritten.",
                                    new Dictionary<string, object>() { { "filename", formFile.FileName } }
                                    ));
                            continue;
                        }
                        // The existing id is kept as the reported id, since the record is updated
                        // in place instead of being created.
                        documentId = env.Id;

                        try
                        {
                            env.Value.ContentType = doc.ContentType;
                            env.Value.DocumentType = doc.DocumentType;
                            env.Value.FileExt = doc.FileExt;
                            env.Value.IsSystemReserved = doc.IsSystemReserved;
                            env.Value.Title = doc.Title;

                            var oc = new OperationComment { actionType = "replace", content = new Dictionary<string, string> { { "friendlyName", storageSession.CurrentUser.FriendlyName } } };
                            // The replacement is recorded together with a JSON operation comment
                            // holding the action type and the current user's friendly name.
                            storageSession.Update<Document>(env.Id, env.Value, versionSign, JsonConvert.SerializeObject(oc), true);

                            sharedResourcePlugin.StoreDocument(storageSession, env.Id, (result as Grapecity.Enterprise.Server.Plugins.ValidationResult.ValidatedFile).ExtendedDocumentInfo);
                            // Changes are committed only after the plugin has stored its extended
                            // document info for the same id.
                            storageSession.ApplyChanges();
                        }
                        catch (GrapeCity.Enterprise.Storage.Facade.Exceptions.NoEntityPermissionException e)
                        {
                            // Commit failures set validationError but do not skip the rest of the
                            // iteration, so the flag is what keeps this file out of the success
                            // list.
                            validationError = true;
                            Logger.LogError($"You do not have write permission for the document<{formFile.FileName}>.");
                            uploadErrors.Add(
                                new AdminUploadError(
                                    "uploadErr_200_008",
                                    "Permission denied.",
                                    new Dictionary<string, object>() { { "filename", formFile.FileName }, { "message", "Do not have write permission." } }
                                    )
                                );
                        }
                        catch (Exception e)
                        {
                            validationError = true;
                            Logger.LogError($"Error occurs when commit the document <{formFile.FileName}>. Error: <${e.Message}>");
                            uploadErrors.Add(
                                new AdminUploadError(
                                    "uploadErr_200_005",
                                    "Something wrong.",
                                    new Dictionary<string, object>() { { "filename", formFile.FileName }, { "message", "Error occurs when commit the document." } }
                                    )
                                );
                        }
                    }
                    else
                    {
                        // The licensed document count is checked only when a new document would be
                        // added; overwrites do not count against it.
                        if (licenseService.DocumentsExceedLicensedCount(sharedResourcePlugin.Key))
                        {
                            validationError = true;
                            Logger.LogError($"The number of licensed documents exceeded limit.");
                            uploadErrors.Add(
                                new AdminUploadError(
                                    "uploadErr_200_005",
                                    "Something wrong.",
                                    new Dictionary<string, object>() { { "filename", formFile.FileName }, { "message", "The number of licensed documents exceeded limit." } }
                                    )
                                );
                            continue;

                        }
                        var oc = new OperationComment { actionType = "upload", content = new Dictionary<string, string> { { "friendlyName", storageSession.CurrentUser.FriendlyName } } };
                        // Add returns the stored envelope, and its Id is the identifier reported
                        // back and passed to the plugin.
                        documentId = storageSession.Add(doc, versionSign, JsonConvert.SerializeObject(oc)).Id;

                        sharedResourcePlugin.StoreDocument(storageSession, documentId, (result as Grapecity.Enterprise.Server.Plugins.ValidationResult.ValidatedFile).ExtendedDocumentInfo);
                        storageSession.ApplyChanges();
                    }
                }


                // Validation failures already left the loop with continue, so here the flag is set
                // only by a failed commit.
                if (!validationError)
                {
                    uploadSuccess.Add(new StringDictionary { { "id", documentId }, { "name", formFile.FileName } });
                }
            }

            // The folder may not exist if every file was rejected before saving; a failed delete
            // is logged and rethrown, so the request fails after documents have already been
            // committed.
            if (Directory.Exists(TempFolderPath))
            {
                try
                {
                    Directory.Delete(TempFolderPath, true);
                }
                catch (IOException e)
                {
                    Logger.LogError($"AdminUpload Error: failed to delete temp direction: <{TempFolderPath}>");
                    throw e;
                }
            }

            return Json(new
            {
                Success = uploadSuccess,
                Error = uploadErrors
            });
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Appends "(1)", "(2)" and so on to the title and returns the first one that matches no
        /// stored title case-insensitively; the loop always adds at least one suffix.
        /// </summary>
        private static string GetDocumentNewName(string originalTitle, ref IQueryable<Envelope<Document>> collection)
        {
            var newFileName = originalTitle;
            int i = 1;
            do
            {
                newFileName = originalTitle + $"({i})";
                ++i;
            } while (collection.Any(doc => doc.Value.Title.ToUpper() == newFileName.ToUpper()));
            return newFileName;
        }

        private static bool IsSupportedFile(string documentExtension, IServerPlugin sharedPlugin)
        {
            // Flattens the known file types of every document type the plugin offers into one
            // sequence.
            var knownFileTypes = sharedPlugin.DocumentTypes.SelectMany(dt => dt.KnownFileTypes, (dt, kft) => kft);
            // Contains uses ordinal, case-sensitive string equality, so a listed type matches only
            // if it is written exactly like the lowercased extension the caller passes.
            var result = knownFileTypes.Contains(documentExtension);

            return result;
        }

        #endregion
    }
}
