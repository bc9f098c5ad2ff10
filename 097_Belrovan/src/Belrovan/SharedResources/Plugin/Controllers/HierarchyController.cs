/*
 * An ASP.NET Core API controller that creates, replaces, deletes and reads hierarchy documents
 * held in a storage session. A hierarchy is a tree of nodes, each naming a GeoJSON document. Post
 * and Put walk the tree to collect those Ids and reject the request if any Id is absent from
 * storage. They then upload the view model as an attachment, add or update the hierarchy document,
 * and add one DocumentReference per found GeoJSON document. Delete and Get first confirm that the
 * Id belongs to a document of type "hierarchy". Writes go through the injected session and are
 * persisted only when ApplyChanges runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Belrovan.SharedResources.Plugin.Models;
using Belrovan.SharedResources.Plugin.ViewModels;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Belrovan.SharedResources.Plugin.ErrorHandling;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Mvc;

namespace Belrovan.SharedResources.Plugin.Controllers
{
    [Route("api/hierarchy")]
    [Authorize]
    public class HierarchyController : Controller
    {
        private readonly Microsoft.Extensions.Logging.ILogger<HierarchyController> _logger;
        private readonly IStorageSession _session;
        /// <summary>
        /// Stored as DocumentType to mark hierarchy documents, used as the filter in every query
        /// here, and used as ResourceType on the references.
        /// </summary>
        private readonly string HIERARCHY_TYPE = "hierarchy";
        public HierarchyController(Microsoft.Extensions.Logging.ILogger<HierarchyController> logger, IStorageSession session)
        {
            _logger = logger;
            _session = session;
        }

        /// <summary>
        /// Get list of geoJson Ids for node, related to current geoJson
        /// </summary>
        private void GetGeoJsonIdList(HierarchyNode node, HashSet<string> refsIdList)
        {
            // The node's own Id is added before its children are visited, and the set drops
            // repeats. For example, root A with children B and A yields {A, B}. A node with null
            // or empty Children ends that branch.
            refsIdList.Add(node.GeoJsonId);
            if (node.Children != null && node.Children.Any())
            {
                node.Children.ForEach(child =>
                {
                    GetGeoJsonIdList(child, refsIdList);
                });
            }
        }

        /// <summary>
        /// Check that the stored document with given Id is a hierarchy
        /// </summary>
        private bool IsHierarchyDocument(string id)
        {
            // Returns false both when no document has this Id and when the document has another
            // type, so callers treat the two cases alike.
            return _session.Query<Grapecity.Enterprise.Server.Storage.Document>()
                .Any(d => d.Id == id && d.Value.DocumentType == HIERARCHY_TYPE);
        }

        /// <summary>
        /// Get all geoJson document Ids related to current Hierarchy
        /// </summary>
        private List<StorageDocumentId> GetReferences(HierarchyNode root)
        {
            HashSet<string> refsIdList = new();
            GetGeoJsonIdList(root, refsIdList);

            // The first ToList ends the storage query, so StorageDocumentId is built in memory
            // from the Id and Version pairs. Ids with no stored document are simply not returned,
            // which is how callers find missing references.
            var envelopedDocuments = _session.Query<Grapecity.Enterprise.Server.Storage.Document>().Where(d => refsIdList.Contains(d.Id))
                .Select(d => new { Id = d.Id, Version = d.Version }).ToList()
                .Select(t => new StorageDocumentId(t.Id, t.Version)).ToList();

            return envelopedDocuments;
        }


        [HttpPost]
        public ActionResult Post([FromBody] HierarchyViewModel viewModel)
        {
            // The null-conditional guards against a missing or unparseable body.
            if (!ModelState.IsValid) return BadRequest(new InvalidViewModel(viewModel?.Title));

            string title = viewModel.Title;

            var envelopedDocuments = _session.Query<Grapecity.Enterprise.Server.Storage.Document>();
            // Titles must be unique only among hierarchy documents; a document of another type
            // with the same title does not block creation.
            if (envelopedDocuments.Any(d => d.Value.DocumentType == HIERARCHY_TYPE && d.Value.Title == title))
                return BadRequest(new DocumentExistErrorModel(viewModel.Title));

            var validatedReferences = GetReferences(viewModel.Content);
            HashSet<string> refsIdList = new();
            GetGeoJsonIdList(viewModel.Content, refsIdList);

            // Requested Ids are compared against the Ids actually found. For example, if the tree
            // names {g1, g2} and only g1 is stored, docId becomes g2 and the request fails naming
            // g2 and the title.
            HashSet<string> validateReferenceIdHashset = new(validatedReferences.Select(r => r.DocId));

            var docId = refsIdList.FirstOrDefault(id => !validateReferenceIdHashset.Contains(id));
            if (!string.IsNullOrEmpty(docId)) return BadRequest(new DocumentWasNotFoundModel(docId, title));

            try
            {
                string attachId;
                // The content is uploaded before the document exists, and the stream is disposed
                // as soon as the upload returns.
                using (var fileStream = viewModel.ToAttachmentStream())
                {
                    attachId = _session.UploadAttachment<Grapecity.Enterprise.Server.Storage.Document>(fileStream);
                }

                Grapecity.Enterprise.Server.Storage.Document doc = new()
                {
                    Title = title,
                    DocumentType = HIERARCHY_TYPE,
                    IsSystemReserved = true
                };

                // The returned envelope supplies the new document's Id and Version for the
                // references below; a null comment falls back to a fixed message.
                var envelopedDocument = _session.Add(doc, attachId, viewModel.Comment ?? "Create new Hierarchy");

                // Each reference pins the new hierarchy version to the version of the GeoJSON
                // document read in GetReferences.
                foreach (var reference in validatedReferences)
                {
                    _session.Add(new DocumentReference()
                    {
                        DocumentId = envelopedDocument.Id,
                        DocumentVersion = envelopedDocument.Version,
                        RefId = reference.DocId,
                        RefVersion = reference.Revision.Value,
                        ResourceType = HIERARCHY_TYPE,
                        ResourceName = reference.DocId
                    });
                };

                // Nothing above is persisted until this call. Any exception up to here is logged
                // and answered with a generic ErrorModel.
                _session.ApplyChanges();
                var res = Json(new { id = envelopedDocument.Id });
                return res;

            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error updating hierarchy!");
                return BadRequest(new ErrorModel());
            }
        }

        [HttpPut("{id}")]
        public ActionResult Put(string id, [FromBody] HierarchyViewModel viewModel)
        {
            if (string.IsNullOrEmpty(id))
                return BadRequest(new DocumentExistErrorModel(viewModel.Title));

            if (!ModelState.IsValid) return BadRequest(new InvalidViewModel(viewModel?.Title));

            // Uses the same missing-reference check as Post, but the error carries an empty title.
            var validatedReferences = GetReferences(viewModel.Content);
            HashSet<string> refsIdList = new();
            GetGeoJsonIdList(viewModel.Content, refsIdList);

            HashSet<string> validatedReferenceIdHashset = new(validatedReferences.Select(r => r.DocId));

            var doc = refsIdList.FirstOrDefault(i => !validatedReferenceIdHashset.Contains(i));
            if (!string.IsNullOrEmpty(doc))
            {
                return BadRequest(new DocumentWasNotFoundModel(doc, ""));
            }

            try
            {
                string attachId;
                using (var fileStream = viewModel.ToAttachmentStream())
                {
                    attachId = _session.UploadAttachment<Grapecity.Enterprise.Server.Storage.Document>(fileStream);
                }

                // The document is looked up by the route Id, which is also used in messages and as
                // DocumentId of the new references.
                var docDb = _session.Get<Grapecity.Enterprise.Server.Storage.Document>(id);

                try
                {
                    // A document of another type is reported the same way as a missing one.
                    if (docDb.Value.DocumentType != HIERARCHY_TYPE)
                        return BadRequest(new DocumentWasNotFoundModel(id, viewModel.Title));

                    docDb.Value.Title = viewModel.Title;
                    // Update returns a new envelope; docDb is reassigned so that DocumentVersion
                    // below is the updated version rather than the one read before.
                    docDb = _session.Update(docDb, attachId, "Updated document Id=<" + id + ">");
                }
                catch (EntityNotFoundException)
                {
                    return BadRequest(new DocumentWasNotFoundModel(id, viewModel.Title));
                }

                // References are computed again and added for the new version only; no existing
                // reference is removed here.
                var validatedReferences2 = GetReferences(viewModel.Content);

                foreach (var reference in validatedReferences2)
                {
                    _session.Add(new DocumentReference()
                    {
                        DocumentId = id,
                        DocumentVersion = docDb.Version,
                        RefId = reference.DocId,
                        RefVersion = reference.Revision.Value,
                        ResourceType = HIERARCHY_TYPE,
                        ResourceName = reference.DocId
                    });
                };

                // The document update and the added references are committed together.
                _session.ApplyChanges();

                // The title in the response is read back from the updated envelope.
                JsonResult JsonString = Json(new
                {
                    Title = $"Updated document Id=<{id}>, Title = `{docDb.Value.Title}`",
                    Count = 1,
                });

                return JsonString;

            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error updating hierarchy.");
                return BadRequest(new ErrorModel());
            }
        }

        [HttpDelete("{id}")]
        public ActionResult Delete(string id)
        {
            if (string.IsNullOrEmpty(id))
                return BadRequest(new DocumentWasNotFoundModel(id, ""));

            try
            {
                // The type check makes non-hierarchy Ids answer 404 instead of being deleted
                // through this endpoint.
                if (!IsHierarchyDocument(id))
                    return NotFound();

                _session.Delete<Grapecity.Enterprise.Server.Storage.Document>(id);
                _session.ApplyChanges();
            }
            catch (EntityNotFoundException)
            {
                // A document that vanishes between the check and the delete also yields 404.
                return NotFound();
            }

            JsonResult JsonString = Json(new
            {
                Message = "Document with Id=<" + id + "> was deleted!",
                Count = 1,
            });

            return JsonString;
        }

        [HttpGet("{id}")]
        public ActionResult Get(string id)
        {
            // Shared by both missing-content paths. The hierarchy document exists at this point,
            // so absent content is a server-side 500, not a 404.
            ActionResult InternalError() {
                _logger.LogError("Attachment id not found for hierarchy " + id);
                return StatusCode(500, "Document content missing.");
            }
            
            if (string.IsNullOrEmpty(id))
                return BadRequest();

            if (!IsHierarchyDocument(id))
                return NotFound();

            Stream content = null;
            try
            {
                // The attachment is fetched by the document Id, with no separate attachment Id.
                content = _session.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document>(id);
            }
            catch (EntityNotFoundException)
            {
                return NotFound();
            }
            catch (AttachmentNotFoundException)
            {
                return InternalError();
            }

            // A null stream is handled the same as AttachmentNotFoundException.
            if (content == null) 
            {
                return InternalError();
            }
                
            // Both the stream and the reader are disposed. The whole attachment is read as text
            // and returned as the 200 body.
            using (content)
            using (var reader = new StreamReader(content))
            {
                string realContent = reader.ReadToEnd();
                return Ok(realContent);
            }
        }
    }
}
