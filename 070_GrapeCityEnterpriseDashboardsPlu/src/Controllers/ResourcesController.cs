/*
 * Serves dashboard images, GeoJSON map data and floor plans to signed-in callers, and reports
 * which of a list of document ids the caller can read. Each download endpoint first runs the
 * permission check as the caller. A missing document becomes a 404, named by its removed-reference
 * title where one exists, and a denied one becomes a 403. The document and its attachment are then
 * loaded through a second session that impersonates the local administrator.
 * processNegotiationCache stamps Last-Modified and can end the request with 304 before any
 * attachment is opened.
 */
using Server = Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Dashboards.Plugin.ErrorHandling;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Controllers
{
    [Route("api/dashboardResources")]
    [Authorize]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ResourcesController : Controller
    {
        private readonly ILogger<ResourcesController> _logger;
        /// <summary>
        /// The caller's own session, used where the caller's rights must limit the result: the
        /// operations table and the removed-reference lookup in EnsureDocumentAccess.
        /// </summary>
        private readonly IStorageSession _documentSession;
        /// <summary>
        /// The same storage seen as the local administrator. It is used for reads after the
        /// permission check has passed, and for lookups the caller's rights could hide.
        /// </summary>
        private readonly IStorageSession _powerDocumentSession;

        /// <summary>
        /// Returns true when the client's copy is current, so the caller should answer 304. The
        /// date is formatted with the "r" pattern and compared to If-Modified-Since by exact string
        /// equality. An equivalent date in another format, or any later date, therefore counts as
        /// modified. The class-level no-store Cache-control is replaced with no-cache, so clients
        /// keep the copy but must revalidate it.
        /// </summary>
        private bool processNegotiationCache(DateTime modifyDate)
        {
            var modify = modifyDate.ToString("r");
            var isModify = Request.Headers.TryGetValue("If-Modified-Since", out var val);
            Response.Headers.Add("Last-Modified", modify);
            Response.Headers.Remove("Cache-control");
            Response.Headers.Add("Cache-control", "no-cache");
            if (isModify && modify == val)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the exact value "image/svg" is rewritten to the registered SVG media type; every
        /// other content type, null included, passes through unchanged.
        /// </summary>
        private string convertImageContentType(string contentType)
        {
            //modify svg to image/svg+xml
            if (contentType == "image/svg")
            {
                return "image/svg+xml";
            }
            return contentType;
        }

        public ResourcesController(IStorageSession documentSession, ILogger<ResourcesController> logger)
        {
            _documentSession = documentSession;
            // The administrator view is created once per controller instance, from the caller's
            // session.
            _powerDocumentSession = documentSession.Impersonate(Users.LocalAdmin);
            _logger = logger;
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        [HttpGet("image/{imageId}")]
        public async Task<IActionResult> Image(string imageId, [FromQuery] string dashboardId, [FromServices] PermissionHelper permissionHelper)
        {
            if (string.IsNullOrEmpty(imageId))
            {
                return BadRequest(new ModelInvalidErrorModel("imageId"));
            }
            try
            {
                // Throws DocumentNotFoundException or NotPermittedException instead of returning a
                // status; only those two are caught here, so any other exception propagates.
                await permissionHelper.ExecutePermissionCheckAsync(imageId, DocumentType.Image);
            }
            catch (DocumentNotFoundException de)
            {
                try
                {
                    // The document may have been removed, so its title is looked for in the
                    // reference records matching imageId to give the 404 a readable name.
                    var t = _powerDocumentSession.Query<Grapecity.Enterprise.Server.Storage.DocumentReference>()
                        .Where(docRef =>
                            docRef.Value.RefId.Equals(imageId))
                        .Select(docRef => new
                        {
                            name = docRef.Value.RemovedRefTitle,
                            type = docRef.Value.ResourceType

                        }).FirstOrDefault();
                    // With no matching reference the error is built with an empty name.
                    var name = "";
                    if (t != null)
                    {
                        name = t.name;
                    }
                    return NotFound(NotFoundErrorModel.FromException(new DocumentNotFoundException(imageId, name, DocumentType.Image)));
                }
                catch (DocumentNotFoundException)
                {
                    // If the reference lookup itself reports not-found, the original exception
                    // from the permission check is returned instead.
                    return NotFound(NotFoundErrorModel.FromException(de));
                }

            }
            catch (NotPermittedException npe)
            {
                return StatusCode(403, UnauthorizedErrorModel.FromException(npe));
            }

            // Read with the administrator session because access was already proven above.
            var image = _powerDocumentSession.Query<Server.Storage.Document>().FirstOrDefault(d => d.Id == imageId);

            if (processNegotiationCache(image.Modified))
            {
                return StatusCode(304);
            }

            // A document without an attachment id has no content to send, so this is treated as a
            // server-side 500 rather than a 404.
            var attId = image.AttachmentId;
            if (string.IsNullOrEmpty(attId))
            {
                _logger.LogError($"Attachment id not found for image {imageId}.");
                return StatusCode(500, "Document content missing.");
            }
            var attachment = _powerDocumentSession.GetAttachmentContentById<Server.Storage.Document>(attId);
            if (attachment == null)
            {
                _logger.LogError($"Attachment not found for image {imageId}.");
                return StatusCode(500, "Document content missing.");
            }
            // The stream is disposed after the response body has been written, not here, because
            // the file result reads from it later.
            Response.RegisterForDispose(attachment);
            var contentType = convertImageContentType(image.Value.ContentType);
            // imageId is passed as the download file name, so the response carries it as the
            // attachment name.
            return await Task.Run(() => File(attachment, contentType, imageId));
        }

        /// <summary>
        /// 获取geoJson
        /// </summary>
        [HttpGet("geoJson/{docId}")]
        public async Task<ActionResult> GetGeoJson(string docId, [FromQuery] string dashboardId, [FromServices] PermissionHelper permissionHelper)
        {
            if (string.IsNullOrEmpty(docId))
            {
                return BadRequest(new ModelInvalidErrorModel("docId"));
            }
            try
            {
                await permissionHelper.ExecutePermissionCheckAsync(docId, DocumentType.GeoJson);
            }
            catch (DocumentNotFoundException de)
            {
                try
                {
                    var t = _powerDocumentSession.Query<Grapecity.Enterprise.Server.Storage.DocumentReference>()
                        .Where(docRef =>
                            docRef.Value.RefId.Equals(docId))
                        .Select(docRef => new
                        {
                            name = docRef.Value.RemovedRefTitle,
                            type = docRef.Value.ResourceType

                        }).FirstOrDefault();
                    var name = "";
                    if (t != null)
                    {
                        name = t.name;
                    }
                    return NotFound(NotFoundErrorModel.FromException(new DocumentNotFoundException(docId, name, DocumentType.GeoJson)));
                }
                catch (DocumentNotFoundException)
                {
                    return NotFound(NotFoundErrorModel.FromException(de));
                }

            }
            catch (NotPermittedException npe)
            {
                return StatusCode(403, UnauthorizedErrorModel.FromException(npe));
            }

            // The GeoJson record type is found at runtime in the first loaded assembly whose name
            // starts with this prefix, so this code has no compile-time reference to it.
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(asm => asm.GetName().Name.StartsWith("Belrovan.SharedResources.Plugin"));
            var docType = assembly.GetType("Belrovan.SharedResources.Plugin.GeoJson");
            // Takes the first public instance method named Query on the session's runtime type and
            // closes it over the runtime type. This is the reflective form of Query<T>() for a T
            // known only at runtime.
            var mthd = _powerDocumentSession.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "Query").First();
            var obj = (mthd.MakeGenericMethod(docType).Invoke(_powerDocumentSession, null)) as IQueryable<dynamic>;

            // Every record of that type is loaded into memory and then matched on
            // Value.DocumentId; First throws if no record matches. Projection is read through
            // dynamic binding.
            dynamic obj2 = obj.ToList().First(d => d.Value.DocumentId == docId);
            var typeProjection = obj2.Value.Projection;

            // The stored document supplies the modification date and attachment id; the reflected
            // record above supplies only the projection.
            var geoJson = _powerDocumentSession.Query<Server.Storage.Document>().FirstOrDefault(d => d.Id == docId);
            if (processNegotiationCache(geoJson.Modified))
            {
                return StatusCode(304);
            }
            var attId = geoJson.AttachmentId;
            if (string.IsNullOrEmpty(attId))
            {
                _logger.LogError($"Attachment id not found for geoJson {docId}.");
                return StatusCode(500, "Document content missing.");
            }
            var geoJSONFile = _powerDocumentSession.GetAttachmentContentById<Server.Storage.Document>(attId);
            if (geoJSONFile == null)
            {
                _logger.LogError($"Attachment not found for geoJson {docId}.");
                return StatusCode(500, "Document content missing.");
            }
            Response.RegisterForDispose(geoJSONFile);
            // The whole attachment is read as text and parsed by Json.NET. The response then
            // embeds a JSON tree rather than an escaped string.
            var json = new StreamReader(geoJSONFile).ReadToEnd();
            // Response shape: { Projection, GeoJson }, with the projection taken from the GeoJson
            // record.
            return Ok(new { Projection = typeProjection, GeoJson = JsonConvert.DeserializeObject(json) });
        }
        /// <summary>
        /// 获取平面图
        /// </summary>
        [HttpGet("floorPlan/{docId}")]
        public async Task<ActionResult> GetFloorPlan(string docId, [FromQuery] string dashboardId, [FromServices] PermissionHelper permissionHelper)
        {
            if (string.IsNullOrEmpty(docId))
            {
                return BadRequest(new ModelInvalidErrorModel("docId"));
            }
            try
            {
                await permissionHelper.ExecutePermissionCheckAsync(docId, DocumentType.FloorPlan);
            }
            catch (DocumentNotFoundException de)
            {
                try
                {
                    var t = _powerDocumentSession.Query<Grapecity.Enterprise.Server.Storage.DocumentReference>()
                        .Where(docRef =>
                            docRef.Value.RefId.Equals(docId))
                        .Select(docRef => new
                        {
                            name = docRef.Value.RemovedRefTitle,
                            type = docRef.Value.ResourceType

                        }).FirstOrDefault();
                    var name = "";
                    if (t != null)
                    {
                        name = t.name;
                    }
                    return NotFound(NotFoundErrorModel.FromException(new DocumentNotFoundException(docId, name, DocumentType.FloorPlan)));
                }
                catch (DocumentNotFoundException)
                {
                    return NotFound(NotFoundErrorModel.FromException(de));
                }

            }
            catch (NotPermittedException npe)
            {
                return StatusCode(403, UnauthorizedErrorModel.FromException(npe));
            }

            // Same flow as Image, except the content is returned as parsed JSON instead of a file.
            var floorPlan = _powerDocumentSession.Query<Server.Storage.Document>().FirstOrDefault(d => d.Id == docId);

            if (processNegotiationCache(floorPlan.Modified))
            {
                return StatusCode(304);
            }

            var attId = floorPlan.AttachmentId;
            if (string.IsNullOrEmpty(attId))
            {
                _logger.LogError($"Attachment id not found for floorPlan {docId}.");
                return StatusCode(500, "Document content missing.");
            }
            var floorPlanInfo = _powerDocumentSession.GetAttachmentContentById<Server.Storage.Document>(attId);
            if (floorPlanInfo == null)
            {
                _logger.LogError($"Attachment not found for floorPlan {docId}.");
                return StatusCode(500, "Document content missing.");
            }
            Response.RegisterForDispose(floorPlanInfo);
            var json = new StreamReader(floorPlanInfo).ReadToEnd();
            // Response shape: { FloorPlan } holding the parsed attachment.
            return Ok(new { FloorPlan = JsonConvert.DeserializeObject(json) });
        }

        /// <summary>
        /// 检查文档是否具有访问权限
        /// </summary>
        [HttpPost("EnsureDocumentAccess")]
        public ActionResult EnsureDocumentAccess([FromBody] List<string> docIds)
        {
            // docIds is null when the body is missing or cannot be bound to a string list.
            if (!ModelState.IsValid || docIds == null)
            {
                return BadRequest(new ModelInvalidErrorModel(nameof(docIds)));
            }
            var docIdList = docIds.ToList();
            // Keeps ids whose effective operations include every bit of Operations.Read, so a mask
            // that also holds other operations still counts. The table comes from the caller's
            // session, so it reflects the caller's rights.
            var accessibleDocIds = _documentSession.GetEffectiveOperationsTable<Server.Storage.Document>(d => docIdList.Contains(d.Id)).Where(p => (p.Value & Operations.Read) == Operations.Read).Select(p => p.Key).ToList();
            var existDocIds = new HashSet<string>();
            // All existing documents are listed, but the title is filled only for readable ones;
            // the rest have canRead false and a null name.
            var data = _powerDocumentSession.Query<Server.Storage.Document>().Where(d => docIdList.Contains(d.Id))
                .Select(d => new { id = d.Id, removed = false, canRead = accessibleDocIds.Contains(d.Id), name = accessibleDocIds.Contains(d.Id) ? d.Value.Title : null, type = DocumentTypes.GetDocumentTypeEnum(d.Value.DocumentType) }).ToList();
            data.ForEach(v => existDocIds.Add(v.id));
            // Requested ids that match no live document are treated as removed. A duplicate id in
            // the request yields a duplicate here.
            var removedDocIds = docIdList.Where(i => !existDocIds.Contains(i)).ToList();

            var hash = new HashSet<string>();
            // Matching references are sorted by RefVersion descending, and hash.Add passes only
            // the first row per RefId, so the newest title wins. For example, references to id A
            // with versions 1 and 3 keep only version 3. An id with no reference at all is left
            // out of the result.
            var removedDocs = _documentSession.Query<Server.Storage.DocumentReference>().Where(docReference => removedDocIds.Contains(docReference.Value.RefId))
                .AsEnumerable().OrderByDescending((docReference) => docReference.Value.RefVersion)
                .Select(docRef => new
                { id = docRef.Value.RefId, removed = true, canRead = false, name = docRef.Value.RemovedRefTitle, type = DocumentTypes.GetDocumentTypeEnum(docRef.Value.ResourceType) })
                .Where(p => hash.Add(p.id)).ToList();
            // Live documents come first, then removed ones, in the order the two queries produced
            // them.
            var r = data.Concat(removedDocs);

            return Ok(r);
        }
    }
}
