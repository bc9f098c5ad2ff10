/*
 * Streams a stored document's attachment by id and optional revision, and adds or removes a
 * document's thumbnail. It also asks plugins to refresh the references that point at a document.
 * Thumbnail upload and removal follow the same path: load the current document, change its
 * Thumbnail field, and let the plugin that claims the document type decide whether to bump the
 * version (yes when no plugin claims it). They then save with a JSON operation comment, copy
 * DocumentReference rows onto the new version, call ApplyChangesAsync once, and write an audit
 * entry. Most failures are returned as JSON bodies rather than error status codes.
 */
using Grapecity.Enterprise.Server.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using System.ComponentModel.DataAnnotations;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System.IO;
using CorrelationId;
using CorrelationId.Abstractions;
using Grapecity.Enterprise.Server.Plugins;
using Newtonsoft.Json;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Model;
using Microsoft.AspNetCore.Http;
using System.Security.Claims;
using Microsoft.Extensions.Primitives;
using Microsoft.EntityFrameworkCore;
using static Grapecity.Enterprise.Server.Controllers.GraphQl.Mutations;
using OperationComment = Grapecity.Enterprise.Server.Controllers.GraphQl.Mutations.OperationComment;

namespace Grapecity.Enterprise.Server.Controllers
{
    [Route("api/Documents")]
    public class DocumentsController : BaseController<DocumentsController>
    {
        /// <summary>
        /// Module name under which thumbnail bytes are stored through the resource service.
        /// </summary>
        private const string ThumbnailModule = "thumbnail";

        [HttpGet("{id}")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public async Task<ActionResult> Get(string id, [FromQuery] int? rev, [FromServices] IStorageSession storageSession)
        {
            // An id that fails to parse raises ArgumentNullException, so the request fails with an
            // exception instead of a NotFound body.
            if (!StorageDocumentId.TryParse(id, out StorageDocumentId storageDocumentId))
            {
                throw new ArgumentNullException(nameof(id));
            }
            // A rev query value replaces whatever revision the parsed id carried and keeps the
            // same DocId.
            if (rev != null)
            {
                storageDocumentId = new StorageDocumentId(storageDocumentId.DocId, rev);
            }
            try
            {
                Stream contentStream;
                string title, ext;
                // With a revision, that exact version is loaded by DocId and number; otherwise the
                // id is passed back as a string in the form it was parsed from.
                if (storageDocumentId.Revision != null)
                {
                    var docRv = await storageSession.GetAsync<Document>(storageDocumentId.DocId, storageDocumentId.Revision.Value);
                    contentStream = await storageSession.GetAttachmentContentAsync(docRv);
                    title = docRv.Value.Title;
                    ext = docRv.Value.FileExt;
                }
                else
                {
                    var docEv = await storageSession.GetAsync<Document>((string)storageDocumentId);
                    contentStream = await storageSession.GetAttachmentContentAsync(docEv);
                    title = docEv.Value.Title;
                    ext = docEv.Value.FileExt;
                }
                // Ties the stream's lifetime to the response, so it is closed after the body is
                // written rather than when the action returns.
                Response.RegisterForDispose(contentStream);
                // The extension is compared case-insensitively with and without the leading dot,
                // so "SVG", ".svg" and ".Svg" all match.
                bool isSvg = StringComparer.InvariantCultureIgnoreCase.Equals(ext, ".svg") || StringComparer.InvariantCultureIgnoreCase.Equals(ext, "svg");
                if (isSvg)
                {
                    // SVG can embed script, so it is served with a sandbox policy and nosniff, and
                    // the browser keeps the declared image type.
                    Response.Headers["Content-Security-Policy"] = "sandbox";
                    Response.Headers["X-Content-Type-Options"] = "nosniff";
                }
                // Every other type goes out as octet-stream, and the download name falls back to
                // DocId when Title is null.
                return File(contentStream, isSvg ? "image/svg+xml" : "application/octet-stream", title ?? storageDocumentId.DocId);
            }
            catch (EntityNotFoundException)
            {
                return NotFound(new { error = "Document with id <" + storageDocumentId.DocId + "> was not found!" });
            }
            catch (RevisionNotFoundException)
            {
                return NotFound(new { error = $"Document with id <{storageDocumentId.DocId}> version <{storageDocumentId.Revision.Value}>was not found!" });
            }
            catch (NoEntityPermissionException)
            {
                // A permission failure is reported as 404 with a message, the same status as a
                // missing document.
                return NotFound(new { error = "You have no permission to access document with id <" + storageDocumentId.DocId + ">." });
            }
            catch(AttachmentNotFoundException)
            {
                // A document without attachment content yields an empty 404.
                return NotFound();
            }
        }

        /// <summary>
        /// Upload document thumbnail.
        /// </summary>
        /// <param name="id">Document id.</param>
        [HttpPut("thumbnail/upload/{id}")]
        public async Task<ActionResult> UploadThumbnail(
            string id,
            [FromServices] IStorageSession storageSession,
            [FromServices] IResourceService resourceService,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] PluginRepository pluginRepository)
        {
            if (!StorageDocumentId.TryParse(id, out StorageDocumentId storageDocumentId))
            {
                throw new ArgumentNullException(nameof(id));
            }

            IFormCollection form = null;
            // Only form-encoded or multipart bodies are read; anything else gets 400 before
            // storage is touched.
            if (this.HttpContext.Request.HasFormContentType)
            {
                var f = await this.HttpContext.Request.ReadFormAsync();
                form = f;
            }
            else
            {
                return BadRequest("Invalid parameter.");
            }

            if (form.Files.Count == 0)
            {
                return BadRequest("Thumbnail not found.");
            }

            // Only the first uploaded file is used; any others are ignored.
            var thumbnail = form.Files[0];
            // This load sits outside the try block below, so an exception it raises is not turned
            // into the JSON error.
            var env = await storageSession.GetAsync<Document>((string)storageDocumentId);
            var document = env;
            string resourceId = null;
            // The whole upload is buffered in memory because AddResource takes a byte array; the
            // resource is linked to the document's id.
            using (var ms = new MemoryStream())
            {
                await thumbnail.CopyToAsync(ms);
                resourceId = resourceService.AddResource(ResourceType.Attachment, ThumbnailModule, ms.ToArray(), document.Id, storageSession);
            }

            // A null or empty resource id counts as failure, and the document is left unchanged.
            if (string.IsNullOrEmpty(resourceId))
            {
                return Json(new { error = "Thumbnail upload failed." });
            }

            // The stored URL ends with the resource id, and RemoveThumbnail recovers it by taking
            // the text after the last '/'.
            var thumbnailUrl = $"api/resource/thumbnail/{resourceId}";
            document.Value.Thumbnail = thumbnailUrl;

            var imageFileName = thumbnail.FileName;
            // Records the action type and the uploaded file name; the JSON form becomes the update
            // comment on the saved version.
            var operationComment = new OperationComment()
            {
                actionType = "changeThumbnail",
                content = new Dictionary<string, string>()
                {
                    { "imageFileName", imageFileName }
                }
            };
            var updateCommentJsonStr = JsonConvert.SerializeObject(operationComment);
            try
            {
                var plugins = pluginRepository.Modules;
                // The first plugin whose DocumentTypes contains a key equal to the document type
                // decides whether to bump the version, and the lookup runs twice. When no plugin
                // claims the type, for example a type "X" known to none, the update always creates
                // a new version.
                var autoIncreaseVersion = (plugins.FirstOrDefault(p => p.DocumentTypes.Any(dt => dt.Key == document.Value.DocumentType)) == null) ? true : await plugins.FirstOrDefault(p => p.DocumentTypes.Any(dt => dt.Key == document.Value.DocumentType)).AutoIncreaseVersion(storageSession, document);
                // newDoc carries the Id and Version that the update produced, which the reference
                // copies below point at.
                var newDoc = await storageSession.UpdateAsync(document, updateComment: updateCommentJsonStr, increaseVersion: autoIncreaseVersion);
                if (autoIncreaseVersion)
                {
                    // References to the version as loaded are cloned and re-pointed at newDoc's id
                    // and version, so the originals stay attached to the previous version.
                    var documentReferences = await storageSession.AsAsync(storageSession.Query<DocumentReference>().Where(dr => dr.Value.DocumentId == document.Id && dr.Value.DocumentVersion == document.Version)).ToListAsync();
                    foreach (var docRefsItem in documentReferences)
                    {
                        var docRef = docRefsItem.Value.Clone();
                        docRef.DocumentId = newDoc.Id;
                        docRef.DocumentVersion = newDoc.Version;
                        await storageSession.AddAsync(docRef);
                    }
                }
                // Called once after the update and all reference additions have been queued on the
                // session.
                await storageSession.ApplyChangesAsync();
                // The audit entry is written only after changes are applied; an exception here
                // still reaches the catch below and returns the failure body.
                Services.AuditLogService.AuditLogImpl.AddDocumentAuditLog(storageSession, auditLogService, this.HttpContext, "Change Thumbnail", document.Id, document.Value.Title, document.Value.DocumentType, document.Version.ToString(), correlationContextAccessor.CorrelationContext.CorrelationId, null, "Document thumbnail has been changed to " + imageFileName + ".");
            }
            catch
            {
                return Json(new { error = "Thumbnail upload failed." });
            }

            return Json(new
            {
                url = thumbnailUrl,
            });
        }

        /// <summary>
        /// Remove document thumbnail.
        /// </summary>
        /// <param name="id">Document id.</param>
        [HttpDelete("thumbnail/remove/{id}")]
        public async Task<ActionResult> RemoveThumbnail(
            string id,
            [FromServices] IStorageSession storageSession,
            [FromServices] IResourceService resourceService,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] PluginRepository pluginRepository)
        {
            if (!StorageDocumentId.TryParse(id, out StorageDocumentId storageDocumentId))
            {
                throw new ArgumentNullException(nameof(id));
            }
            string thumbnail;
            var env = await storageSession.GetAsync<Document>((string)storageDocumentId);
            var document = env;
            // A missing envelope or value is reported as success false rather than as a 404.
            if (document == null || document.Value == null)
            {
                return Json(new
                {
                    success = false,
                    error = $"Document with id '{storageDocumentId}' does not exist.",
                });
            }

            thumbnail = document.Value.Thumbnail;
            // With no thumbnail set, the call reports success without saving anything, so
            // repeating a removal is harmless.
            if (string.IsNullOrWhiteSpace(thumbnail))
            {
                return Json(new
                {
                    success = true,
                });
            }
            // Takes the text after the last '/'; "api/resource/thumbnail/abc" gives "abc", and a
            // value with no '/' gives LastIndexOf -1, so the whole string is used.
            var thumbnailId = thumbnail.Substring(thumbnail.LastIndexOf('/') + 1);
            try
            {
                // The resource is deleted before the document is updated; both steps are inside
                // the try, so a failure in either returns the error body.
                resourceService.DeleteResources(new[] { thumbnailId }, storageSession);

                document.Value.Thumbnail = null;
                var operationComment = new OperationComment()
                {
                    actionType = "removeThumbnail",
                    content = new Dictionary<string, string>()
                    {
                        { "thumbnailId", thumbnailId }
                    }
                };
                var comment = JsonConvert.SerializeObject(operationComment);
                var plugins = pluginRepository.Modules;
                // Same version rule as upload: the first plugin claiming the type decides, and an
                // unclaimed type always gets a new version.
                var autoIncreaseVersion = (plugins.FirstOrDefault(p => p.DocumentTypes.Any(dt => dt.Key == document.Value.DocumentType)) == null) ? true : await plugins.FirstOrDefault(p => p.DocumentTypes.Any(dt => dt.Key == document.Value.DocumentType)).AutoIncreaseVersion(storageSession, document);
                var newDoc = await storageSession.UpdateAsync(document, updateComment: comment, increaseVersion: autoIncreaseVersion);
                if (autoIncreaseVersion)
                {
                    // Copies references from the loaded version to the new one, as in
                    // UploadThumbnail.
                    var documentReferences = await storageSession.AsAsync(storageSession.Query<DocumentReference>().Where(dr => dr.Value.DocumentId == document.Id && dr.Value.DocumentVersion == document.Version)).ToListAsync();
                    foreach (var docRefsItem in documentReferences)
                    {
                        var docRef = docRefsItem.Value.Clone();
                        docRef.DocumentId = newDoc.Id;
                        docRef.DocumentVersion = newDoc.Version;
                        await storageSession.AddAsync(docRef);
                    }
                }
                await storageSession.ApplyChangesAsync();
                Services.AuditLogService.AuditLogImpl.AddDocumentAuditLog(storageSession, auditLogService, this.HttpContext, "Remove Thumbnail", document.Id, document.Value.Title, document.Value.DocumentType, document.Version.ToString(), correlationContextAccessor.CorrelationContext.CorrelationId, null, "Document thumbnail '" + thumbnailId + "' has been removed.");
            }
            catch (Exception ex)
            {
                // The whole exception object is placed in errorText for the caller.
                return Json(new
                {
                    success = false,
                    error = "Remove document thumbnail failed.",
                    errorText = ex
                });
            }

            return Json(new
            {
                success = true
            });
        }

        /// <summary>
        /// 更新复核单引用的历史版本数据至最新
        /// </summary>
        [HttpPost("updated/{documentId}")]
        public async Task<ActionResult> UpdateReferenceDocumentsDocumentVersionToLast(string documentId, [FromServices] PluginRepository pluginRepository, [FromServices] IStorageSession storageSession, [FromServices] IServiceProvider serviceProvider)
        {
            var plugins = pluginRepository.Modules;
            if (string.IsNullOrEmpty(documentId))
            {
                return BadRequest();
            }

            Envelope<Document> document = null;
            try
            {
                // Uses the synchronous Get; any exception, not only a missing document, becomes a
                // 404 carrying the exception message.
                document = storageSession.Get<Document>(documentId);
            }
            catch (Exception ex)
            {
                return NotFound(new { error = "Document with id <" + documentId + "> was not found!", errorText = ex.Message });
            }
            // Joins each DocumentReference whose RefId equals documentId to its owning document
            // and collects the owners' document types. Distinct runs in memory after the query
            // returns.
            var docTypes = (await (from documentReference in storageSession.Query<DocumentReference>()
                                   join doc in storageSession.Query<Document>()
                                   on documentReference.Value.DocumentId equals doc.Id
                                   where documentReference.Value.RefId == documentId
                                   select doc.Value.DocumentType).ToListAsync()).Distinct().ToList();
            // Every plugin claiming at least one of those types is selected; a plugin claiming
            // several still runs only once.
            var modules = plugins.Where(p => p.DocumentTypes.Any(pdt => docTypes.Contains(pdt.Key))).ToList();
            var updateResults = new List<DocumentUpdateResult>();
            // One audit parameter object is built from the request and shared by all plugin calls.
            var auditLogParam = GenerateAuditLogParam(HttpContext);
            foreach (var module in modules)
            {
                // Plugins run one after another on the same storage session, and each result is
                // kept, whether it succeeded or failed.
                var result = await module.UpdateDocumentReferences(storageSession, serviceProvider, document, auditLogParam);
                updateResults.Add(result);
            }
            // If any plugin fails, the error texts of only the failed ones are listed; updates
            // made by plugins that succeeded are not undone here.
            if (updateResults.Any(item => item.Success == false))
            {
                return Json(new
                {
                    success = false,
                    error = "updateFailed",
                    errorText = updateResults.Where(item => item.Success == false).Select(item => item.Error.ErrorText).ToList()
                });
            }
            return Json(new
            {
                success = true,
                info = "updateSuccess"
            });
        }

        /// <summary>
        /// Builds audit details: the client IP, device and source come from the request headers
        /// "RemoteIpAddress", "RequestDevice" and "RequestSource". The server IP is the
        /// connection's local address, and the user is the request principal.
        /// </summary>
        private AuditLogParam GenerateAuditLogParam(HttpContext httpContext)
        {
            var serverIP = httpContext.Connection.LocalIpAddress.ToString();
            var user = httpContext.User;
            // A missing header leaves the StringValues empty, so the matching audit field is empty
            // rather than an error.
            httpContext.Request.Headers.TryGetValue("RemoteIpAddress", out StringValues remoteIpAddress);
            httpContext.Request.Headers.TryGetValue("RequestDevice", out StringValues requestDevice);
            httpContext.Request.Headers.TryGetValue("RequestSource", out StringValues requestSource);
            var auditLogParam = new AuditLogParam
            {
                RequestDevice = requestDevice,
                RequestSource = requestSource,
                ClientIP = remoteIpAddress,
                ServerIP = serverIP,
                UserInfo = user,
            };
            return auditLogParam;
        }
    }
}
