/*
 * Serves the "languageResources" HTTP endpoints for stored language resource documents: reading
 * one resource's languages with optional filtering and a version check, creating and updating
 * resources, and rendering the edit and view pages. Create and update follow the same path. The
 * model is validated by the language resource service, and the title is checked against other "lr"
 * documents, ignoring case. The model is then written into an uploaded attachment, the document
 * record is added or updated, changes are applied, and an audit entry is written. Create and
 * update failures come back as JSON error objects from the Json helper rather than as error status
 * codes. The page actions fill ViewBag from theme settings, the current culture and configuration
 * before returning fixed view paths.
 */
using CorrelationId.Abstractions;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Services;
using Belrovan.SharedResources.Plugin.ErrorHandling;
using Belrovan.SharedResources.Plugin.GetSupportLanguagesException;
using Belrovan.SharedResources.Plugin.Services;
using Belrovan.SharedResources.Plugin.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Belrovan.SharedResources.Plugin.Controllers
{
    [Route("languageResources")]
    public class LanguageResourceController : Controller
    {
        private readonly ILogger<LanguageResourceController> _logger;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Assembly version read once per controller instance and passed to both pages through
        /// ViewBag.Version.
        /// </summary>
        private Version _version = typeof(LanguageResourceController).Assembly.GetName().Version;

        public LanguageResourceController(ILogger<LanguageResourceController> logger,
                                          IConfiguration configuration)
        {
            _logger = logger;
            _configuration = configuration;
        }

        [HttpGet("{id}")]
        public async Task<ActionResult> GetLanguageResource(
            string id,
            [FromQuery] string lng,
            [FromQuery] string resourceKeys,
            [FromQuery] int? cachedVersion,
            [FromServices] IExecuteSession executeSession)
        {
            // A missing document gives 400 with the id in the message, not 404.
            var envelope = await executeSession.FetchAsync<Grapecity.Enterprise.Server.Storage.Document>(id);
            if (envelope == null)
            {
                return BadRequest("Language resource is not found. id:" + id);
            }
            // The client echoes the "version" field of an earlier response. If it sends
            // cachedVersion=3 and the stored version is still 3, the result is a bodiless 304. A
            // null cachedVersion always falls through to a full response.
            if (cachedVersion != null && cachedVersion == envelope.Version)
            {
                return StatusCode(304);
            }
            // An empty list means no key filter. "a,b" becomes ["a","b"]; parts are not trimmed,
            // so "a, b" looks for the key " b".
            string[] keyList = new string[] { };
            if (!string.IsNullOrEmpty(resourceKeys))
            {
                keyList = resourceKeys.Split(',');
            }
            var languageResourceContent = await executeSession.GetAttachmentContentByIdAsync<Grapecity.Enterprise.Server.Storage.Document, LanguageResource>(envelope.AttachmentId);
            var languageResource = languageResourceContent;

            // An empty lng returns every language; otherwise names must match exactly,
            // case-sensitively. An unknown lng still returns success with an empty languages list.
            // The query is lazy and runs when the result is serialized.
            var response = languageResource.languagesList
                .Where(item => string.IsNullOrEmpty(lng) || item.Name == lng)
                .Select(resource =>
                {
                    var reVal = resource.Name;
                    // Keeps only values whose Key appears in keyList; with no keys requested, each
                    // language's values are returned unfiltered.
                    var resourceValues = keyList.Length == 0 ?
                        resource.Values :
                        resource.Values.Where(item => keyList.Contains(item.Key));
                    return new { name = reVal, values = resourceValues };
                });

            // The version returned here is the value clients later send back as cachedVersion.
            var result = new { success = true, data = new { languages = response }, version = envelope.Version };

            return Ok(result);
        }

        [HttpPost]
        public async Task<ActionResult> AddLanguageResource([FromServices] IStorageSession storageSession,
                                                     [FromServices] IAuditLogService auditLogService,
                                                     [FromServices] ICorrelationContextAccessor correlationContextAccessor,
                                                     [FromServices] ILanguageResourceService languageResourceService,
                                                     [FromBody] LanguageResourceViewModel model)
        {
            // A null model or empty title is rejected before any service or storage call.
            if (model == null || string.IsNullOrEmpty(model.Title))
            {
                return Json(new InvalidViewModel(model?.Title));
            }
            try
            {
                // A non-null result is an error object to return as is. If the supported languages
                // can't be read, the exception becomes a dedicated error carrying its code and
                // message.
                var validation = await languageResourceService.CheakLanguageResourceViewModel(model);
                if (validation is not null)
                {
                    return Json(validation);
                }
            }
            catch (CanNotGetSupportLanguagesException ex)
            {
                return Json(new LanguageResourceCanNotGetSupportLanguageError(ex.ErrorCode, ex.Message));
            }

            var title = model.Title;
            // Titles are compared upper-cased across all "lr" documents, so "Main" and "MAIN"
            // count as the same and the second is rejected.
            bool exits = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>()
                .Any(env => env.Value.DocumentType == "lr" && env.Value.Title.ToUpper() == title.ToUpper());
            if (exits)
            {
                return Json(new DocumentExistErrorModel(model.Title));
            }
            try
            {
                // The attachment is uploaded first, with the model serialized into the stream, and
                // AddAsync then links the document to its id.
                var attachmentId = await storageSession.UploadAttachmentAsync<Grapecity.Enterprise.Server.Storage.Document>(
                    async stream =>
                    {
                        model.ToAttachmentStream(stream);
                    }
                    );

                var document = new Grapecity.Enterprise.Server.Storage.Document
                {
                    Title = title,
                    DocumentType = "lr",
                    FileExt = "lr",
                    IsResource = true
                };
                // A null or empty comment falls back to the default text.
                var addedDoc = await storageSession.AddAsync(document, attachmentId, !string.IsNullOrEmpty(model.Comment) ? model.Comment : "Create new language resource.");
                var tagIds = model.tagIds;
                // Each tag id becomes a DocumentTag for the new document. These rows are only
                // staged here and are persisted together with the document by ApplyChangesAsync. A
                // null or empty list adds none.
                if (tagIds != null && tagIds.Any())
                {
                    foreach (string id in tagIds)
                    {
                        var docTag = new Grapecity.Enterprise.Server.Storage.DocumentTag
                        {
                            DocumentId = addedDoc.Id,
                            TagId = id
                        };
                        storageSession.Add(docTag);
                    }
                }
                await storageSession.ApplyChangesAsync();

                // Audited only after ApplyChangesAsync succeeds, using the stored document's id,
                // title, type and version.
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, "Create", addedDoc.Id, addedDoc.Value.Title, addedDoc.Value.DocumentType, addedDoc.Version.ToString(), null, $"Document created successfully");
                return Json(new { id = addedDoc.Id });
            }
            catch (System.Exception ex)
            {
                // Any exception from upload through audit logging is returned as an ErrorModel in
                // JSON.
                return Json(new ErrorModel(ex));
            }
        }
        [HttpPut]
        public async Task<IActionResult> UpdateLanguageResource([FromServices] IStorageSession storageSession,
                                                            [FromServices] IAuditLogService auditLogService,
                                                            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
                                                            [FromServices] ILanguageResourceService languageResourceService,
                                                            [FromBody] LanguageResourceViewModel model)
        {
            // Update needs the document id. An empty title is only rejected further down, once the
            // title is known to differ.
            if (model == null || string.IsNullOrEmpty(model.Id))
            {
                return Json(new InvalidViewModel(null));
            }
            try
            {
                var validation = await languageResourceService.CheakLanguageResourceViewModel(model);
                if (validation is not null)
                {
                    return Json(validation);
                }
            }
            catch (CanNotGetSupportLanguagesException ex)
            {
                return Json(new LanguageResourceCanNotGetSupportLanguageError(ex.ErrorCode, ex.Message));
            }

            var doc = await storageSession.FetchAsync<Grapecity.Enterprise.Server.Storage.Document>(model.Id);
            // A missing id and a document of another type both get the same not-found response.
            if (doc == null || doc.Value.DocumentType != "lr")
            {
                return Json(new DocumentWasNotFoundModel(model.Id, model.Title));
            }

            // The uniqueness check only runs when the title really changes; a rename that only
            // alters case, such as "Main" to "main", skips it. A null model.Title never equals the
            // stored title, so it reaches the empty-name error below.
            if (!doc.Value.Title.Equals(model.Title, System.StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(model.Title))
                {
                    return Json(new EmptyDocumentNameErrorModel());
                }
                var result = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>().Where(d => d.Value.DocumentType == "lr" && d.Value.Title.ToUpper() == (model.Title.ToUpper()));
                if (result.Any())
                {
                    return Json(new DocumentExistErrorModel(model.Title));
                }
            }

            try
            {
                var attachmentId = await storageSession.UploadAttachmentAsync<Grapecity.Enterprise.Server.Storage.Document>(
                    async stream =>
                    {
                            model.ToAttachmentStream(stream);
                    });

                // Only a null comment gets the default text; unlike create, an empty string is
                // stored as given.
                var newDocument = await storageSession.UpdateAsync(doc, attachmentId,
                                                                  model.Comment ?? "Updated documentId=<$" + model.Id + ">");
                await storageSession.ApplyChangesAsync();
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, "Update", newDocument.Id, newDocument.Value.Title, newDocument.Value.DocumentType, newDocument.Version.ToString(), null, $"Document updated successfully");
                // Responds with the requested id, not the id of the document returned by
                // UpdateAsync.
                return Json(new { id = model.Id });
            }
            catch (System.Exception ex)
            {
                return Json(new ErrorModel(ex));
            }
        }

        /// <summary>
        /// Reads the assembly version afresh and returns it as a string.
        /// </summary>
        [HttpGet("config")]
        public ActionResult Config()
        {
            return Json(
                new
                {
                    version = typeof(LanguageResourceController).Assembly.GetName().Version.ToString()
                }
            );
        }

        /// <summary>
        /// The id is optional and is passed to the page without checking that the document exists.
        /// The ProductEdition setting must be present, since ToLower is called on it directly.
        /// </summary>
        [HttpGet("edit/{id?}")]
        public async Task<IActionResult> EditAsync(string id, [FromServices] IConfiguration config, [FromServices] ISupportLanguageService supportLanguageService, [FromServices] ICustomThemeService themeService)
        {
            var theme = themeService.GetThemeSettings();
            // The current culture name is normalized by the support language service before the
            // page uses it.
            ViewBag.Language = supportLanguageService.FormatLanguageCode(System.Globalization.CultureInfo.CurrentCulture.Name);
            ViewBag.ThemeName = theme.Name;
            ViewBag.IsBuildIn = theme.IsBuildIn;
            ViewBag.CustomDisplayName = theme.CustomDisplayName;
            ViewBag.Version = _version;
            ViewBag.Id = id;
            ViewBag.Edition = config["ProductEdition"].ToLower();
            // Falls back to "token" when the setting is null or empty.
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(config["IntegrationTokenName"]) ? "token" : config["IntegrationTokenName"];
            SetFavicon(config["portal:portal:favicon"]);
            return View("Views/LanguageResources/Index.cshtml");
        }

        [HttpGet("view/{id?}")]
        public async Task<IActionResult> View(string id,
            [FromServices] ICustomThemeService themeService,
             [FromServices] IStorageSession documentSession,
            [FromServices] ISupportLanguageService supportLanguageService,
            [FromServices] IConfigurationService config)
        {
            // Looks the document up by id and by the plugin's language resource type key. Any
            // mismatch counts as not found and leads to the error redirect.
            var doc = documentSession.Query<Grapecity.Enterprise.Server.Storage.Document>().FirstOrDefault(s => s.Id == id && s.Value.DocumentType == SharedResourcesPlugin.LanguageResourceType.Key);
            if (doc is null)
            {
                // The error page is addressed under the configured path base with a fixed error id
                // and its back button hidden.
                return Redirect(ControllerInfoHelper.GetPathBase(config) + "/error/?errorid=common_10003&hidebackbtn=true");
            }

            var theme = themeService.GetThemeSettings();
            ViewBag.Language = supportLanguageService.FormatLanguageCode(System.Globalization.CultureInfo.CurrentCulture.Name);
            ViewBag.ThemeName = theme.Name;
            ViewBag.IsBuildIn = theme.IsBuildIn;
            ViewBag.CustomDisplayName = theme.CustomDisplayName;
            ViewBag.Version = _version;
            ViewBag.Id = id;
            ViewBag.Edition = config["ProductEdition"].ToLower();
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(config["IntegrationTokenName"]) ? "token" : config["IntegrationTokenName"];
            SetFavicon(config["portal:portal:favicon"]);
            return View("Views/LanguageResources/View.cshtml");
        }

        protected void SetFavicon(string favicon)
        {
            // Only the exact value "/favicon-white.ico" passes through; any other value, including
            // null, gives "/favicon".
            ViewBag.Favicon = favicon == "/favicon-white.ico" ? favicon : "/favicon";
        }

        /// <summary>
        /// Returns an uppercase hex MD5 of the object's Json.NET serialization, always 32
        /// characters.
        /// </summary>
        private string ComputeHash(object instance)
        {
            using (var md5 = MD5.Create())
            {
                // The hash depends on the serialized JSON text, so two objects that serialize
                // identically hash the same.
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(instance));
                byte[] hashBytes = md5.ComputeHash(bytes);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // "X2" writes each byte as two uppercase hex digits, for example byte 10 as
                    // "0A", so leading zeros are kept.
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }

}
