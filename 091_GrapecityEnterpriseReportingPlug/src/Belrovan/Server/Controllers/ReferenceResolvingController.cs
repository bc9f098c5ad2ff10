using System;
using System.IO;
using System.Linq;
using System.Net;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Mvc;

namespace Belrovan.Server.Controllers
{
    /// <summary>
    /// Resolves a reference written in a report (a document id, or a document's name with or
    /// without its extension) to the stored document: { id, revision, documentType }. The
    /// reporting worker calls it for subreports, drill-through targets and external resources.
    /// </summary>
    [Route("api/reporting/resolve")]
    public class ReferenceResolvingController : Controller
    {
        [HttpGet("{name}")]
        public IActionResult Resolve([FromRoute] string name, [FromServices] IExecuteSession executeSession, [FromQuery(Name = "type")] string documentType = "")
        {
            var doc = GetResolvedDocument(WebUtility.UrlDecode(name), documentType, executeSession);
            if (!doc.HasValue)
            {
                return NotFound();
            }
            return Json(new { id = doc.Value.Id, revision = doc.Value.Revision, documentType = doc.Value.DocumentType });
        }

        /// <summary>
        /// An id is looked up directly; any other value is searched by document title. An empty
        /// documentType matches every type. Null when nothing matches.
        /// </summary>
        public static (string Id, int Revision, string DocumentType)? GetResolvedDocument(string name, string documentType, IStorageSession session)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            if (Utils.IsId(name) && StorageDocumentId.TryParse(name, out var storageId))
            {
                try
                {
                    var revision = session.Get<Document>(storageId.DocId, storageId.Revision);
                    if (string.IsNullOrEmpty(documentType) || revision.Value.DocumentType == documentType)
                    {
                        return (revision.RefId, revision.Version, revision.Value.DocumentType);
                    }
                }
                catch (Exception ex) when (ex is EntityNotFoundException || ex is RevisionNotFoundException)
                {
                }
                return null;
            }

            var title = Path.GetFileNameWithoutExtension(name);
            var candidates = session.Query<Document>()
                .Where(d => d.Value.Title == name || d.Value.Title == title)
                .ToList()
                .Where(d => string.IsNullOrEmpty(documentType) || d.Value.DocumentType == documentType)
                .OrderBy(d => d.Value.Title == name ? 0 : 1)
                .ToList();
            var found = candidates.FirstOrDefault();
            return found == null ? null : (found.Id, found.Version, found.Value.DocumentType);
        }

        public static bool TryResolveByDbSearch(string name, IExecuteSession executeSession, out StorageDocumentId documentId)
        {
            var doc = GetResolvedDocument(name, string.Empty, executeSession);
            documentId = doc.HasValue ? new StorageDocumentId(doc.Value.Id) : StorageDocumentId.Null;
            return doc.HasValue;
        }
    }
}
