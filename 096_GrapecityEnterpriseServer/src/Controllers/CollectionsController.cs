/*
 * Serves the "documents" collection over HTTP: a GET streams one document's content as a file
 * download, and a DELETE removes one document. Both actions load the document through the injected
 * storage session and allow only super users or the document's creator. They then hand the work to
 * the first licensed plugin whose document types include the document's type. A document whose
 * type no licensed plugin lists is answered as not found, and storage lookup failures become 404
 * responses.
 */
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using CorrelationId.Abstractions;
using static Grapecity.Enterprise.Server.Model.DocumentDownload;
using Grapecity.Enterprise.Server.Plugins;
using Microsoft.AspNetCore.Mvc;
using Serilog;
using System.ComponentModel.Design;
using Grapecity.Enterprise.Server.Services.AuditLogService;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Net.Http.Headers;

namespace Grapecity.Enterprise.Server.Controllers
{
    /// <summary>
    /// <para>Controller to provides resource for <see cref="Document"/>.</para>
    /// </summary>
    [Route("api/collections")]
    // Doesn't need authorization because there is a second check which allows the controller to access collections
    // with anonymous access. But it checks if a type is supported by the license.
    public class CollectionsController : BaseController<CollectionsController>
    {

        /// <summary>
        /// Request-scoped session that provides document lookup, the current user, the services
        /// passed to plugins and the ApplyChangesAsync commit used by Delete.
        /// </summary>
        protected readonly IStorageSession _storageSession;
        /// <summary>
        /// Plugins enabled by the license; a document type is usable only when one of these lists
        /// it among its DocumentTypes keys.
        /// </summary>
        protected readonly ILicensedPlugins _plugins;

        public CollectionsController(IStorageSession documentSession,
            ILicensedPlugins plugins)
        {
            _storageSession = documentSession;
            _plugins = plugins;
        }


        /// <summary>
        /// Provides document by id
        /// </summary> 
        /// <param name="collection">"documents"</param>
        /// <param name="id">document id</param>
        /// <param name="rev">Document revision</param>
        /// <param name="auditLogService"></param>
        /// <param name="correlationContextAccessor"></param>
        [HttpGet("{collection}/{id}/{rev?}")]
        [ProducesResponseType(typeof(FileContentResult), StatusCodes.Status200OK)]
        public async Task<ActionResult> Get(string collection, string id, int? rev,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            // Everything thrown in this block ends in the catch clauses below, including the
            // NotSupportedException and ArgumentNullException: missing entity, revision or
            // attachment give 404, and any other exception gives 400 with its message.
            try
            {
                if (!collection.Equals("documents"))
                {
                    throw new NotSupportedException();
                }

                if (!StorageDocumentId.TryParse(id, out var parsedId))
                {
                    throw new ArgumentNullException("id");
                }
                // A rev route segment takes precedence over any revision parsed from the id
                // itself.
                if (rev != null)
                {
                    parsedId = new StorageDocumentId(parsedId.DocId, rev);
                }

                Revision<Document> docRev;
                // Without a revision the latest envelope is fetched and cast to a revision, so
                // both branches give the same type for the ownership check and the audit entry.
                if (parsedId.Revision.HasValue)
                {
                    docRev = await _storageSession.GetAsync<Document>(parsedId.DocId, parsedId.Revision);
                }
                else
                {
                    docRev = (await _storageSession.GetAsync<Document>(parsedId.DocId)).CastToRevision();
                }

                // SuperUsers are allowed to access all documents
                if (!_storageSession.CurrentUser.IsSuperUser() && _storageSession.CurrentUser.Key != docRev.CreatedBy)
                {
                    // The ownership check runs before the license check, so a caller who does not
                    // own a document gets 403 even when its type is unlicensed.
                    return new ForbidResult();
                }

                // IsLicensedDocumentType returns true when no plugin handles the type, so this
                // branch rejects types without a licensed plugin.
                if (IsLicensedDocumentType(docRev.Value.DocumentType))
                {
                    return NotFound(new { message = "Document with id <" + id + "> is provided by a plugin you do not have license for!" });
                }
               
                // The audit entry is written before the plugin produces any content, so it is
                // recorded even if the download below then fails.
                AuditLogImpl.AddDocumentAuditLog(
                    this._storageSession,
                    auditLogService: auditLogService,
                    httpContext: HttpContext,
                    actionType: "Download",
                    documentId: docRev.RefId,
                    documentName: docRev.Value.Title,
                    documentType: docRev.Value.DocumentType,
                    documentVersion: docRev.Version.ToString(),
                    requestId: correlationContextAccessor.CorrelationContext.CorrelationId,
                    link: Request.Path.Value,
                    description: "Document downloaded successfully"
                    );

                Logger.Info("get {@Document} attachment successfully", docRev);

                var result = new ContentDispositionHeaderValue("attachment");
                // Example: Title null, id "abc" and FileExt ".xlsx" give "abc.xlsx", because the
                // leading dot is trimmed and a single dot is added back.
                result.SetHttpFileName((docRev.Value.Title ?? id) + "." + (docRev.Value.FileExt ?? string.Empty).TrimStart('.'));

                // These headers are set directly on the response because the body is copied
                // straight to the response stream and the action returns EmptyResult.
                this.HttpContext.Response.Headers[HeaderNames.ContentDisposition] = result.ToString();
                this.HttpContext.Response.Headers[HeaderNames.ContentType] = "application/octet-stream";
                // The plugin writes into this in-memory buffer, and RegisterForDispose disposes it
                // when the response finishes.
                var stream = new MemoryStream();
                Response.RegisterForDispose(stream);

                // This uses the same type match as IsLicensedDocumentType, so when that check
                // passed, a plugin is found here.
                var plugin = _plugins.FirstOrDefault(p => p.DocumentTypes.Any(dt => dt.Key == docRev.Value.DocumentType));
                DocumentDownloadResult documentDownloadResult =await plugin.DownloadDocument(_storageSession, _storageSession.Services, stream, docRev.CastToEnvelope());
                if (documentDownloadResult.Success)
                {
                    var fs = HttpContext.Response.BodyWriter.AsStream();
                    // Rewinds after the plugin's writes so that the copy starts at the first byte.
                    if (stream.CanSeek)
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                    }
                    await stream.CopyToAsync(fs);
                    return new EmptyResult();
                }
                else
                {
                    // The plugin's DownloadError becomes the body of a 400 response.
                    return BadRequest(documentDownloadResult.DownloadError);
                }                
            }
            catch (EntityNotFoundException)
            {
                return NotFound(new { message = "Document with id <" + id + "> was not found!" });
            }
            catch (RevisionNotFoundException)
            {
                return NotFound(new { message = $"Document with id <{id}> version <{rev}> was not found!" });
            }
            catch (AttachmentNotFoundException)
            {
                return NotFound();
            }
            catch (Exception ex)
            {
                // The full exception stays in the server log; the caller gets its message only.
                Logger.Error(ex, "Download of document {Id} failed.", id);
                return BadRequest(new
                {
                    message = ex.Message
                });
            }

        }

        /// <summary>
        /// Returns true when none of the licensed plugins lists documentType as a key. Callers
        /// treat true as unavailable and answer 404.
        /// </summary>
        private bool IsLicensedDocumentType(string documentType)
        {
            return !_plugins.Any(plugin => plugin.DocumentTypes.Any(dt => dt.Key == documentType));
        }

        /// <summary>
        /// DELETE existing document by specified id in 'collection'.
        /// </summary>
        /// <param name="collection">"documents"</param>
        /// <param name="id">document id</param>
        [HttpDelete("{collection}/{id?}")]
        public async Task<ActionResult> Delete(string collection, string? id)
        {
            // This is checked before the collection name, so a request without an id gets 400
            // whatever collection it names.
            if (string.IsNullOrEmpty(id))
            {
                return BadRequest(new { message = "Can't delete when no id given!" });
            }

            // This throw is outside the try block, so the catch below does not handle it.
            if (!collection.Equals("documents"))
            {
                throw new NotSupportedException();
            }

            try
            {
                // Loads the latest envelope. An EntityNotFoundException from this call or the
                // steps after it is answered with 404.
                var env = await _storageSession.GetAsync<Document>(id);

                // SuperUsers are allowed to delete all documents
                if (!_storageSession.CurrentUser.IsSuperUser() && _storageSession.CurrentUser.Key != env.CastToRevision().CreatedBy)
                {
                    return new ForbidResult();
                }

                if (IsLicensedDocumentType(env.Value.DocumentType))
                {
                    return NotFound(new { message = "Document with id <" + id + "> is provided by a plugin you do not have license for!" });
                }

                var plugin = _plugins.FirstOrDefault(p => p.DocumentTypes.Any(dt => dt.Key == env.Value.DocumentType));
                // The plugin receives the session and the id, and ApplyChangesAsync then commits
                // the session's pending changes.
                plugin.DeleteDocument(_storageSession, id);

                await _storageSession.ApplyChangesAsync();
                // The count in the response is the fixed value 1, because only one id is handled
                // per request.
                return Json(new { message = "Document with Id = " + id + " was deleted!", deleted = 1 });

            }
            catch (EntityNotFoundException)
            {
                return NotFound(new { message = "Object with id = <" + id + "> was not found!" });
            }
        }
    }
}
