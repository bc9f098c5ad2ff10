/*
 * Serves document content and document descriptions on an internal route. Both actions first pass
 * the id through DocumentDraft.IsDraft, parse the result as a storage id, and then read either a
 * draft or a stored document revision. Get streams the attachment through the injected execute
 * session and maps each storage exception to a 404 body with a numeric code; for permission and
 * attachment errors it looks up the title as the local admin so the message can name the document.
 * GetDocumentDescription reads as the local admin and lists the document's live references, each
 * with a relative URL that leads back into Get.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

using Microsoft.AspNetCore.Mvc;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.WorkerApp;

using StorageDocumentReference = Grapecity.Enterprise.Server.Storage.DocumentReference;
using DocumentReference = Grapecity.Enterprise.WorkerApp.DocumentReference;

namespace Grapecity.Enterprise.Server.Controllers
{
    [Route("internalApi/documents")]
    public class InternalDocumentsController : BaseController<InternalDocumentsController>
    {
        [HttpGet("{id}")]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public async Task<ActionResult> Get(
            string id,
            [FromQuery] int? rev,
            [FromServices] IExecuteSession storageSession,
            [FromServices] IDocumentDraftService draftService)
        {
            // IsDraft overwrites id with the value it returns through out, and that value is what
            // gets parsed and what all later messages and the fallback file name use.
            var IsDraft = DocumentDraft.IsDraft(id, out id);
            if (!StorageDocumentId.TryParse(id, out var docId))
            {
                return NotFound(new { message = "Invalid document id", code = InternalDocumentApiErrorCodes.INVALID_DOCUMENT_ID });
            }
            // An explicit rev query value replaces the revision carried by the parsed id; without
            // it the parsed revision, possibly null, is kept.
            if (rev != null)
            {
                docId = new StorageDocumentId(docId, rev);
            }

            try
            {
                Stream contentStream;
                string title;
                if (IsDraft)
                {
                    // Drafts are fetched from the draft service by document id only; the revision
                    // is not passed here.
                    var doc = draftService.GetDraftEntityById(docId.DocId);
                    contentStream = storageSession.GetAttachmentContent(doc);
                    title = doc.Value.Title;
                }
                else
                {
                    var doc = storageSession.Get<Document>(docId.DocId, docId.Revision);
                    contentStream = storageSession.GetAttachmentContent(doc);
                    title = doc.Value.Title;


                    this.Logger.Debug("get document {@Document} attachment successfully", doc);
                }

                // Registering the stream with the response ensures it is disposed when the request
                // completes, even if the file result is never written.
                Response.RegisterForDispose(contentStream);
                // When the document has no title, the id is used as the download file name.
                return File(contentStream, "application/octet-stream", title ?? id);
            }
            catch (EntityNotFoundException)
            {
                return NotFound(new { message = "Document with id <" + id + "> was not found!", code = InternalDocumentApiErrorCodes.DOCUMENT_NOT_FOUND });
            }
            catch (RevisionNotFoundException)
            {
                return NotFound(new { message = $"Document revision with id <{id}> and version <{docId.Revision}> was not found!", code = InternalDocumentApiErrorCodes.DOCUMENT_REVISION_NOT_FOUND });
            }
            catch (NoEntityPermissionException)
            {
                // The session was denied, so the title is fetched through an admin impersonation;
                // GetTitle returns null on any failure, and the message then falls back to the id.
                var title = this.GetTitle(storageSession, docId.DocId, docId.Revision);
                if (title != null)
                {
                    return NotFound(new { message = "You have no permission to access document with title <" + title + ">.", context = new Dictionary<string, string> { ["title"] = title }, code = InternalDocumentApiErrorCodes.NO_READ_PERMISSION });
                }
                else
                {
                    return NotFound(new { message = "You have no permission to access document with id <" + id + ">.", code = InternalDocumentApiErrorCodes.NO_READ_PERMISSION });

                }
            }
            catch (AttachmentNotFoundException)
            {
                // Same title lookup as above; a missing attachment is reported to the client as
                // corrupted content.
                var title = this.GetTitle(storageSession, docId.DocId, docId.Revision);
                if (title != null)
                {
                    return NotFound(new { message = "Attachment of document with title <" + title + "> was corrupted.", context = new Dictionary<string, string> { ["title"] = title }, code = InternalDocumentApiErrorCodes.ATTACHMENT_CORRUPTED });
                }
                else
                {
                    return NotFound(new { message = "Attachment of document with id <" + id + "> was corrupted.", code = InternalDocumentApiErrorCodes.ATTACHMENT_CORRUPTED });
                }
            }
        }

        [HttpGet("{id}/description")]
        [ProducesResponseType(typeof(DocumentDescription), 200)]
        public ActionResult<DocumentDescription> GetDocumentDescription(
            string id,
            [FromServices] IStorageSessionFactory sessionFactory)
        {
            var IsDraft = DocumentDraft.IsDraft(id, out id);
            if (!StorageDocumentId.TryParse(id, out var docId))
            {
                return NotFound(new { message = "Invalid document id", code = InternalDocumentApiErrorCodes.INVALID_DOCUMENT_ID });
            }

            // The description is read as the local admin, not as the requester, and only not-found
            // errors are mapped to 404 below.
            using var session = sessionFactory.OpenSession(Users.LocalAdmin);
            (string docId, int docVersion, Document document) docInfo;

            try
            {
                if (IsDraft)
                {
                    // Unlike Get, drafts here are read from storage as DocumentDraft entities,
                    // using the parsed revision.
                    var doc = session.Get<DocumentDraft>(docId.DocId, docId.Revision);
                    // The loaded entity's RefId and Version, not the request id, drive the
                    // reference query below.
                    docInfo = (doc.RefId, doc.Version, doc.Value);
                }
                else
                {
                    var doc = session.Get<Document>(docId.DocId, docId.Revision);
                    docInfo = (doc.RefId, doc.Version, doc.Value);
                }
            }
            catch (EntityNotFoundException)
            {
                return NotFound(new { message = "Document with id <" + id + "> was not found!", code = InternalDocumentApiErrorCodes.DOCUMENT_NOT_FOUND });
            }
            catch (RevisionNotFoundException)
            {
                return NotFound(new { message = $"Document revision with id <{id}> and version <{docId.Revision}> was not found!", code = InternalDocumentApiErrorCodes.DOCUMENT_REVISION_NOT_FOUND });
            }

            // References must match both the document id and its exact version; entries whose
            // RefHasBeenRemoved is true are dropped, while null counts as still present. Only four
            // fields are projected before ToList runs the query.
            var references = session.Query<StorageDocumentReference>()
                .Where(r => r.Value.DocumentId == docInfo.docId && r.Value.DocumentVersion == docInfo.docVersion)
                .Where(r => r.Value.RefHasBeenRemoved == null || r.Value.RefHasBeenRemoved == false)
                .Select(r => new { r.Value.RefId, r.Value.ResourceName, r.Value.RefVersion, r.Value.ResourceType })
                .ToList();

            var docRefs = new List<DocumentReference>();
            foreach (var r in references)
            {
                // Each reference gets a relative ContentUrl that points at Get on this controller
                // with the referenced id and version, so following it returns that exact revision.
                docRefs.Add(new DocumentReference
                {
                    DocumentId = r.RefId,
                    ResourceName = r.ResourceName,
                    ResourceDocType = r.ResourceType,
                    DocumentRev = r.RefVersion,
                    ContentUrl = new Uri($"/internalApi/documents/{new StorageDocumentId(r.RefId, r.RefVersion)}", UriKind.Relative)
                });
            }

            return new DocumentDescription
            {
                Id = docInfo.docId,
                Type = docInfo.document.DocumentType,
                Title = docInfo.document.Title,
                FileName = docInfo.document.MakeFileName(),
                DocumentRev = docInfo.docVersion,
                References = docRefs,
                Meta = docInfo.document.Meta
            };
        }

        /// <summary>
        /// Numeric codes placed in the code field of 404 bodies; all these failures share the same
        /// status, so the code is how clients tell them apart.
        /// </summary>
        private static class InternalDocumentApiErrorCodes
        {
            public const int DOCUMENT_NOT_FOUND = 17001;
            public const int DOCUMENT_REVISION_NOT_FOUND = 17002;
            public const int NO_READ_PERMISSION = 17003;
            public const int ATTACHMENT_CORRUPTED = 17004;
            public const int INVALID_DOCUMENT_ID = 17005;
        }

        /// <summary>
        /// Looks up a document title as the local admin for use in error messages; any exception is
        /// logged as a warning and yields null, so callers must handle a missing title.
        /// </summary>
        private string? GetTitle(IStorageSession userSession, string docId, int? docVersion)
        {
            using (var adminSession = userSession.Impersonate(Users.LocalAdmin))
            {
                try
                {
                    var documentEntity = adminSession.Get<Document>(docId, docVersion);
                    var title = documentEntity.Value.Title;
                    return title;
                }
                catch (Exception ex)
                {
                    this.Logger.Warning($"Failed to get document title with admin session. Ex: {ex}");
                }
            }
            return null;
        }
    }
}
