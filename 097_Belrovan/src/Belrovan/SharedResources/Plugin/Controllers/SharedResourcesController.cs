/*
 * Serves an HTTP API for shared resource documents (themes, custom visuals, floor plans and fonts)
 * held in an IStorageSession, plus views that preview images and themes. Create and update actions
 * share one pattern. They check the posted view model, reject a title already used by the same
 * document type ignoring case, upload the model's attachment stream, add or update the Document
 * envelope, apply the session's changes, write an audit entry and return a JSON result model.
 * Failures in that sequence come back as JSON error models, not as HTTP error codes. Read actions
 * return views, JSON or file content, and the visual and font reads answer 304 when
 * If-Modified-Since or If-None-Match shows the client copy is current. Saving a theme also records
 * DocumentReference rows for any custom fonts it names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Text;
using CorrelationId.Abstractions;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Storage;
using Belrovan.SharedResources.Plugin.ErrorHandling;
using Belrovan.SharedResources.Plugin.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using Belrovan.SharedResources.Plugin.Services;
using Newtonsoft.Json;
using System.Globalization;
using Microsoft.Net.Http.Headers;
using Serilog;
using Microsoft.Extensions.Logging;

namespace Belrovan.SharedResources.Plugin.Controllers
{
    /// <summary>
    /// Relative action routes get the api/resources prefix. Routes starting with '/' are absolute
    /// and ignore it, so /images/view/{id} and /theme/view/{id} are reached without the prefix.
    /// </summary>
    [Route("api/resources")]
    public class SharedResourcesController : Controller
    {
        private readonly ILogger<SharedResourcesController> _logger;

        public SharedResourcesController(ILogger<SharedResourcesController> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Fills ViewBag for the image preview view. The content URL is not read from storage
        /// directly: a GraphQL query is posted back into this server through the loopback service,
        /// carrying the caller's Authorization header, so the lookup runs with the caller's rights.
        /// The token query name and value are then appended to that URL for the view. Audit logging
        /// comes last and is best-effort.
        /// </summary>
        [HttpGet("image/{id}")]
        [HttpGet("/images/view/{id}")]
        public ActionResult Image(string id,
             [FromServices] IHttpLoopback loopbackService,
             [FromServices] IConfigurationService settings,
             [FromServices] IStorageSession documentSession,
             [FromServices] IAuditLogService auditLogService,
             [FromServices] ICorrelationContextAccessor correlationContextAccessor,
             [FromServices] ICustomThemeService themeService)
        {
            ViewBag.Id = id;

            // The assembly version is exposed to the view. getJsAssetUrlPrefix builds asset paths
            // from the same value.
            ViewBag.Version = typeof(SharedResourcesController).Assembly.GetName().Version;

            ViewBag.Theme = themeService.GetThemeSettings().Name;

            // Only the exact configured value '/favicon-white.ico' is passed through. Any other
            // value, including a missing setting, falls back to '/favicon'.
            ViewBag.Favicon = settings["portal:portal:favicon"] == "/favicon-white.ico" ? "/favicon-white.ico" : "/favicon";

            // Makes the id safe inside a quoted GraphQL string. Backslashes are doubled before
            // quotes are escaped; the other order would double the backslash just added in front
            // of each quote. Example: a\b" becomes a\\b" and then a\\b\".
            var escapedId = id.Replace("\\", "\\\\").Replace("\"", "\\\"");
            // The query text is wrapped in an object with a single 'query' property, the usual
            // body for a GraphQL POST. Serializing it escapes the text once more for JSON.
            var queryRevsionContentUrl = JsonConvert.SerializeObject(new
            {
                query = "query { " +
                    $"document(id: \"{escapedId}\") " +
                    "{ revisionContentUrl } }"
            });
            // The request URI stays empty because the relative path api/graphql is handed to
            // SendAsync separately.
            var msg = new HttpRequestMessage(HttpMethod.Post, string.Empty);
            msg.Headers.Add("Authorization", this.Request.Headers["Authorization"].ToString());
            msg.Content = new StringContent(queryRevsionContentUrl, Encoding.UTF8, "application/json");
            var postMsg = msg;
            // .Result blocks this synchronous action until the loopback call returns. The body
            // read on the next line blocks the same way.
            var response = loopbackService.SendAsync("api/graphql", postMsg).Result;
            var jsonString = response.Content.ReadAsStringAsync().Result;

            // Untyped deserialization yields a JObject that is read dynamically below. An empty
            // body deserializes to null.
            dynamic resData = JsonConvert.DeserializeObject(jsonString);
            // A null parse result means there was no JSON to read. The raw response text goes into
            // the exception to help diagnosis.
            if (resData == null)
            {
                throw new JsonException("Failed to parse GraphQL answer: " + jsonString);
            }
            else if (resData.data == null)
            {
                // When data is null, the GraphQL errors array is read into Exception objects only
                // to collect their Message values. These are joined with line breaks into one
                // exception. For errors with messages 'a' and 'b' the message is 'a', a newline,
                // then 'b'.
                List<Exception> errors = (List<Exception>)resData.errors.ToObject<List<Exception>>();

                throw new Exception(errors.Select(ex => ex.Message).Aggregate((res, next) => res = res + Environment.NewLine + next.ToString()));
            }

            //set authorization code name according to configuration file
            string tokenName = string.IsNullOrEmpty(settings["IntegrationTokenName"]) ? "token" : settings["IntegrationTokenName"];

            //security key
            StringValues tokenkey = this.HttpContext.Request.Query[tokenName];
            // A missing parameter gives an empty string, so nothing is appended below. If the
            // parameter repeats, StringValues.ToString joins the values with commas.
            string tokenvalue = tokenkey.ToString();

            //get file real path
            string realpath = resData.data.document.revisionContentUrl +
                (string.IsNullOrEmpty(tokenvalue) ? "" : ("?" + tokenName + "=" + tokenvalue)
                );

            //get first char, remove it if is "/"
            if (realpath.StartsWith("/"))
            {
                // Makes the URL relative for the view. Example: '/files/x?token=t' becomes
                // 'files/x?token=t'.
                realpath = realpath.Substring(1);
            }

            ViewBag.ContentUrl = realpath;

            ViewBag.Title = settings["portal:portal:title"];

            // The view gets the token parameter name along with the URL, so it can use the same
            // name that was appended here.
            ViewBag.IntegrationTokenName = tokenName;
            // The empty catch makes auditing best-effort. A failed id parse, document lookup or
            // audit write never stops the view from rendering once the GraphQL step has succeeded.
            try
            {
                if (!StorageDocumentId.TryParse(id, out var storageDocumentId))
                {
                    return null;
                }
                // The parsed id carries both document id and revision, so the audit names the
                // exact revision previewed. The entry records RefId rather than the raw route id.
                var revDoc = documentSession.Get<Grapecity.Enterprise.Server.Storage.Document>(storageDocumentId.DocId, storageDocumentId.Revision);
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                    "Preview", revDoc.RefId, revDoc.Value.Title, revDoc.Value.DocumentType, revDoc.Version.ToString(), this.Request.Path.Value, $"Document preview successful");
            }
            catch { }
            return View();
        }

        /// <summary>
        /// Fills ViewBag for the theme preview view. GetTheme runs outside the try block, so a
        /// theme whose content cannot be read fails the whole request. Only the title lookup and
        /// audit are best-effort.
        /// </summary>
        [HttpGet("theme/{id}")]
        [HttpGet("/theme/view/{id}")]
        public async Task<ActionResult> Theme(string id,
            [FromServices] IStorageSession documentSession,
            [FromServices] IConfigurationService settings,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] ISupportLanguageService supportLanguageService,
            [FromServices] ICustomThemeService themeService)
        {
            ViewBag.Id = id;

            ViewBag.Version = typeof(SharedResourcesController).Assembly.GetName().Version;

            // In this view ViewBag.ThemeString holds the active site theme name and ViewBag.Theme
            // holds the previewed Theme object. In the image view, ViewBag.Theme holds the name
            // string instead.
            ViewBag.ThemeString = themeService.GetThemeSettings().Name;

            ViewBag.Favicon = settings["portal:portal:favicon"] == "/favicon-white.ico" ? "/favicon-white.ico" : "/favicon";

            ViewBag.SiteName = settings["portal:portal:title"];

            // The current request culture name is passed through the language service before it
            // reaches the view.
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);

            Theme theme = GetTheme(documentSession, id);

            ViewBag.Theme = theme;

            // Uses the same 'token' default as the image view when IntegrationTokenName is not
            // configured.
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(settings["IntegrationTokenName"]) ? "token" : settings["IntegrationTokenName"];

            try
            {
                // The route id is used directly, without revision parsing, and is also the id
                // written to the audit entry.
                var theDoc = documentSession.Get<Grapecity.Enterprise.Server.Storage.Document>(id);

                ViewBag.ThemePreviewName = theDoc.Value.Title;
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                    "Preview", id, theDoc.Value.Title, theDoc.Value.DocumentType, theDoc.Version.ToString(), this.Request.Path.Value, $"Document preview successful");
            }
            catch { }

            return View();
        }

        /// <summary>
        /// Returns the described Theme object as JSON instead of a view. The document lookup and
        /// audit after GetTheme are best-effort, as in the view action.
        /// </summary>
        [HttpGet("/api/resources/theme/preview/{id}")]
        [ProducesResponseType(typeof(Theme), 200)]
        public ActionResult ThemePreview(string id,
            [FromServices] IStorageSession documentSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            Theme theme = GetTheme(documentSession, id);
            try
            {
                var theDoc = documentSession.Get<Grapecity.Enterprise.Server.Storage.Document>(id);
                ViewBag.ThemePreviewName = theDoc.Value.Title;
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                    "Preview", id, theDoc.Value.Title, theDoc.Value.DocumentType, theDoc.Version.ToString(), this.Request.Path.Value, $"Document preview successful");
            }
            catch { }

            return Json(theme);
        }

        /// <summary>
        /// The comparer makes lookups ignore case, so 'Dark-Forest' matches the 'dark-forest'
        /// entry.
        /// </summary>
        private static HashSet<string> builtInThemeMap = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "default",
            "light",
            "ars",
            "blue",
            "red",
            "forest",
            "dark-forest",
            "green",
            "warm-light",
            "minimal-blue"
        };

        [HttpGet("/api/resources/getjsasseturlprefix")]
        [ProducesResponseType(typeof(string), 200)]
        public string getJsAssetUrlPrefix()
        {
            var assemblyVersion = typeof(SharedResourcesController).Assembly.GetName().Version.ToString();
            var data = $"api/PluginAssets/sharedResources-{assemblyVersion}";
            return data;
        }

        /// <summary>
        /// Creates a theme document. It checks the fields, rejects a duplicate title among themes,
        /// uploads the serialized model, adds the envelope, queues references to any custom fonts
        /// and then applies all session changes in one call. An audit entry is written only after
        /// that call succeeds.
        /// </summary>
        [HttpPost("theme")]
        public async Task<ActionResult> Theme(
            [FromServices] IStorageSession storageSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromBody] ViewModels.ThemeViewModel model)
        {
            // Both font families are required on create, and so is the title.
            if (model == null || string.IsNullOrEmpty(model.Title) || string.IsNullOrEmpty(model.Info.MajorFontFamily) || string.IsNullOrEmpty(model.Info.MinorFontFamily))
            {
                return Json(new InvalidViewModel(model?.Title));
            }

            var title = model.Title;
            // Upper-casing both sides makes the check ignore case within type 'theme'. 'Blue'
            // clashes with an existing 'BLUE' theme but not with a floor plan named 'Blue'.
            var exDocument = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>()
                .Any(env => env.Value.DocumentType == "theme" && env.Value.Title.ToUpper()==title.ToUpper());
            if (exDocument)
            {
                return Json(new DocumentExistErrorModel(model.Title));
            }

            try
            {
                // Strips single quotes from both ends, as in quoted CSS font-family values. This
                // runs before the model becomes the attachment stream and before the reference
                // step, so "'font-abc'" becomes 'font-abc' and yields the font id 'abc' with no
                // quote characters.
                model.Info.MajorFontFamily = model.Info.MajorFontFamily.Trim('\'');
                model.Info.MinorFontFamily = model.Info.MinorFontFamily.Trim('\'');

                string bid;
                // The using block disposes the attachment stream as soon as the upload call
                // returns.
                using (var attachment = model.ToAttachmentStream())
                {
                    bid = storageSession.UploadAttachment<Document>(attachment);
                }
                // The type string 'theme' written here is the one the duplicate check and the
                // update action look for.
                var doc = new Grapecity.Enterprise.Server.Storage.Document() { Title = title, DocumentType = "theme", FileExt = ".rdlx-theme", IsResource = true };
                // An empty or missing comment is replaced with a default version comment.
                var addedDoc = storageSession.Add<Document>(doc, bid, !string.IsNullOrEmpty(model.Comment)? model.Comment: "Create new theme.");

                // Uses the id and version returned by Add, so each reference points at this exact
                // theme revision.
                await AddReferenceOfThemeAndFontAsync(addedDoc.Id, addedDoc.Version, model.Info, storageSession);

                // Commits the document together with the references queued by the step above.
                await storageSession.ApplyChangesAsync();
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                    "Create", addedDoc.Id, addedDoc.Value.Title, addedDoc.Value.DocumentType, addedDoc.Version.ToString(), null, $"Document created successfully");
                return Json(new FinishHandlerResult<object, string>(addedDoc.Id));
            }
            catch (Exception e)
            {
                // Errors are returned as a JSON ErrorModel with the default success status.
                // Clients must inspect the body.
                return Json(new ErrorModel(e));
            }
        }

        /// <summary>
        /// Replaces a theme's content and can rename it. The document must exist with type 'theme'.
        /// A title is checked for emptiness and clashes only when it differs from the stored title
        /// ignoring case.
        /// </summary>
        [HttpPut("theme")]
        public async Task<ActionResult> Theme([FromBody] ViewModels.ThemeViewModel model,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IStorageSession storageSession)
        {
            // Title is not required at this point. A missing title differs from the stored one, so
            // it is rejected below as an empty name.
            if (model == null || string.IsNullOrEmpty(model.Id) || string.IsNullOrEmpty(model.Info.MajorFontFamily) || string.IsNullOrEmpty(model.Info.MinorFontFamily))
            {
                return Json(new InvalidViewModel(null));
            }

            var doc = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>().FirstOrDefault(env => env.Id == model.Id);
            if (doc == null || doc.Value.DocumentType != "theme") {
                return Json(new DocumentWasNotFoundModel(model.Id, model.Title, null));
            }

            // Example: stored 'Blue' with a posted 'BLUE' skips both checks, while a posted null
            // or empty title fails Equals and returns EmptyDocumentNameErrorModel.
            if (!doc.Value.Title.Equals(model.Title, StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(model.Title))
                {
                    return Json(new EmptyDocumentNameErrorModel());
                }
                // The new title differs from this document's own title ignoring case, so any match
                // here must be another theme.
                var exDocument = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>().Where(d => d.Value.DocumentType == "theme" && d.Value.Title.ToUpper() == model.Title.ToUpper());
                if (exDocument.Any())
                {
                    return Json(new DocumentExistErrorModel(model.Title));
                }
            }

            try
            {
                Envelope<Document> d = null;
                // Quotes are trimmed for the same reason as on create, before serialization and
                // before font ids are extracted.
                model.Info.MajorFontFamily = model.Info.MajorFontFamily.Trim('\'');
                model.Info.MinorFontFamily = model.Info.MinorFontFamily.Trim('\'');

                using (var attachment = model.ToAttachmentStream())
                {
                    var bid = storageSession.UploadAttachment<Document>(attachment);
                    // The envelope returned by Update supplies the id and version that the font
                    // references are tied to.
                    d = storageSession.Update<Document>(doc, bid, model.Comment ?? ($"Updated documentId=<${model.Id}>"));
                }
                await AddReferenceOfThemeAndFontAsync(d.Id, d.Version, model.Info, storageSession);

                await storageSession.ApplyChangesAsync();
                // The logged version is computed as doc.Version + 1 from the envelope read before
                // the update. A theme read at version 3 is logged as 4.
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                    "Update", model.Id, model.Title, doc.Value.DocumentType, (doc.Version + 1).ToString(), null, $"Document updated successfully");
                return Json(new FinishHandlerResult<object, string>(model.Id));
            }
            catch (Exception e)
            {
                return Json(new ErrorModel(e));
            }
        }

        /// <summary>
        /// Treats a font family as a custom font document when it contains 'font-'. The id is the
        /// family with every 'font-' removed, so 'font-abc123' gives 'abc123'. Major and minor are
        /// checked separately, so one font used for both gets two reference additions. Families
        /// without the mark, such as 'Arial', add nothing.
        /// </summary>
        private async Task AddReferenceOfThemeAndFontAsync(string documentId, int documentVersion, Theme theme, IStorageSession storageSession)
        {
            string customFontMark = "font-";
            if (!string.IsNullOrEmpty(theme.MajorFontFamily) 
                && theme.MajorFontFamily.Contains(customFontMark))
            {
                string customFontId = theme.MajorFontFamily.Replace(customFontMark, "");
                await addThemeReference(documentId, documentVersion, customFontId, storageSession);
            }
            if (!string.IsNullOrEmpty(theme.MinorFontFamily)
                && theme.MinorFontFamily.Contains(customFontMark))
            {
                string customFontId = theme.MinorFontFamily.Replace(customFontMark, "");
                await addThemeReference(documentId, documentVersion, customFontId, storageSession);
            }
        }

        /// <summary>
        /// Reads the font document's current envelope so the reference stores that font's version,
        /// type and title as they are when the theme is saved. The caller applies session changes
        /// after all references are queued.
        /// </summary>
        private async Task addThemeReference(string documentId, int documentVersion, string customFontId, IStorageSession storageSession)
        {
            var envelope = storageSession.Get<Grapecity.Enterprise.Server.Storage.Document>(customFontId);
            await storageSession.AddAsync<DocumentReference>(new DocumentReference
            {
                DocumentId = documentId,
                DocumentVersion = documentVersion,
                RefId = customFontId,
                RefVersion = envelope.Version,
                ResourceType = envelope.Value.DocumentType,
                ResourceName = envelope.Value.Title
            });
        }

        /// <summary>
        /// Opens the stored theme content and converts it to a Theme. The using block closes the
        /// stream once Describe returns, so Describe must finish reading before then.
        /// </summary>
        private Theme GetTheme(IStorageSession documentSession, string themeId)
        {
            using (Stream fileContent = GraphQL.ThemeType.GetThemeContent(documentSession, themeId))
            {
                return GraphQL.ThemeDescriber.Describe(fileContent);
            }
        }

        #region visual

        /// <summary>
        /// Row shape returned by Visuals. It pairs a Visual record with the title of the Document
        /// it belongs to.
        /// </summary>
        [Serializable]
        public class VisualInfoViewModel
        {
            public string DocumentId { get; set; }
            public Visual Info { get; set; }
            public string Title { get; set; }
        }


        /// <summary>
        /// Date-based conditional check for the font download. It returns true, meaning the caller
        /// should answer 304, only when If-Modified-Since equals the modification time formatted
        /// with 'r' (RFC 1123) as an exact string. Any other value is a miss, even a later date. On
        /// a miss it sets Last-Modified and no-cache, so the client revalidates on every request.
        /// </summary>
        private bool processNegotiationCache(DateTime modifyDate)
        {
            var modifyStr = modifyDate.ToString("r");
            var result = Request.Headers.TryGetValue("If-Modified-Since", out var cacheVal);
            if (result && modifyStr == cacheVal)
            {
                return true;
            }
            else
            {
                Response.Headers.Add("Last-Modified", modifyStr);
                // The header is removed before Add because adding a key the header dictionary
                // already holds throws.
                Response.Headers.Remove("Cache-control");
                Response.Headers.Add("Cache-control", "no-cache");
                return false;
            }
        }

        /// <summary>
        /// ETag conditional check. The cache model is hashed through ComputeHash and compared with
        /// only the first If-None-Match tag, with its quotes trimmed. A match returns true for a
        /// 304. Otherwise the quoted hash is set as the ETag and no-cache forces revalidation.
        /// </summary>
        private bool ProcessNegotiationCacheWithETag(object cacheModel)
        {
            var etag = ComputeHash(cacheModel);
            var existingETags = Request.GetTypedHeaders().IfNoneMatch;
            var existingEtag = existingETags?.FirstOrDefault();

            if (existingEtag != null)
            {
                if (existingEtag.Tag.Value.Trim('"') == etag)
                {
                    return true;
                }
            }

            Response.GetTypedHeaders().ETag = new EntityTagHeaderValue($"\"{etag}\"");
            Response.GetTypedHeaders().CacheControl = new Microsoft.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
            return false;
        }

        /// <summary>
        /// Returns a custom visual's content and configuration. It opens the attachment and the
        /// Visual record first, mapping a missing document to 404 and missing content to 500. After
        /// a best-effort audit, it works out the license status, then answers 304 when the ETag
        /// matches, returns names only for ended or expired trials, and otherwise returns the
        /// parsed content.
        /// </summary>
        [HttpGet("visual/{id}")]
        public async Task<ActionResult> Visual(string id,
            [FromServices] IStorageSession documentSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] ICustomVisualService customVisualService)
        {
            if (string.IsNullOrEmpty(id))
            {
                return this.BadRequest();
            }

            Stream stream;
            Envelope<Visual> doc;
            try
            {
                stream = documentSession.GetAttachmentContent<Document>(id);
                // Ties the stream's lifetime to the response, so it is released even on the early
                // returns below that never read it.
                this.Response.RegisterForDispose(stream);

                // Visual metadata is a separate record whose DocumentId links it to the document
                // envelope.
                doc = documentSession.Query<Visual>()
                    .FirstOrDefault(env => env.Value.DocumentId == id);
            }
            catch (EntityNotFoundException)
            {
                return this.NotFound(new DocumentWasNotFoundModel(id, null, "visual"));
            }
            catch (AttachmentNotFoundException)
            {
                return this.StatusCode(500, "Document content missing.");
            }

            CVLicenseValidateStatus cvValidateStatus;

            try {
                if(!StorageDocumentId.TryParse(id, out var storageDocumentId)){
                    return null;
                }
                var revDoc = documentSession.Get<Grapecity.Enterprise.Server.Storage.Document>(storageDocumentId.DocId, storageDocumentId.Revision);
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId,
                    "Preview", revDoc.RefId, revDoc.Value.Title, revDoc.Value.DocumentType, revDoc.Version.ToString(), this.Request.Path.Value, $"Document preview successful");
            }
            catch { }

            if (doc.Value.AuthRequired == true) {
                try {
                    // Passes the raw Authorization value, including its 'Bearer ' prefix. The
                    // token is null when no header value starts with that prefix.
                    var token = this.HttpContext.Request.Headers.Authorization
                        .FirstOrDefault(h => h.StartsWith("Bearer "));

                    // Only the deconstructed id and version are passed to the license lookup.
                    var (iD, version, appId, configuration) = doc.Value;
                    var licenseModel = await customVisualService.GetLicenseStatusAsync(iD, version, token);
                    if (licenseModel != null) {
                        // Converts the service's license status and type into the validation
                        // status used for both caching and the response shape.
                        var validateModel = new Services.ValidateModel(licenseModel.LicenseStatus, licenseModel.LicenseType);
                        cvValidateStatus = customVisualService.GetValidateStatus(validateModel);                            
                    } else {
                        // A null license answer and any exception in the lookup both become the
                        // same 500 message. Exceptions are logged first.
                        return this.StatusCode(500, "Get custom visual license error.");
                    }                        
                } catch (Exception ex) {
                    _logger.LogError(ex.Message);
                    return this.StatusCode(500, "Get custom visual license error.");
                }
            } else {
                // Visuals that do not require auth are treated as Licensed, so their full content
                // is always served.
                cvValidateStatus = CVLicenseValidateStatus.Licensed;
            }

            // The ETag covers the id, modification time, configuration and license status. A
            // changed license, such as a trial running out, changes the tag even when the stored
            // content is unchanged.
            var cacheModel = new CustomVisualCacheModel(id, doc.Modified.ToString("r"), doc.Value.Configuration, cvValidateStatus);                
            var resStatusCode = ProcessNegotiationCacheWithETag(cacheModel);

            if(resStatusCode){
                return this.StatusCode(304);
            }
            
            // For an ended or expired trial, only the name, display name and status are returned.
            // The visual content is withheld.
            if(cvValidateStatus == CVLicenseValidateStatus.TrialEnd || cvValidateStatus == CVLicenseValidateStatus.TrialExpired) {
                var name = doc.Value.Name;
                var displayName = doc.Value.DisplayName;
                return Json(new {
                    documentId = id,
                    info = new { name, displayName },
                    cvValidateStatus
                });
            } else {
                // Disposing here overlaps with RegisterForDispose above. Disposing a stream more
                // than once is allowed.
                using (stream)
                using (var reader = new StreamReader(stream))
                {
                    var text = reader.ReadToEnd();

                    // The content is parsed as untyped JSON so that it appears as a nested object
                    // in the response, not as an escaped string.
                    var data = JsonConvert.DeserializeObject(text);
                    var configuration = doc.Value.Configuration;
                    return Json(new { documentId = id, info = data, configuration, cvValidateStatus });
                }
            }
        }

        /// <summary>
        /// Lists visuals with their document titles. Visual records are joined to documents by
        /// DocumentId and loaded into memory, then grouped per document, keeping the record with
        /// the earliest Modified time. The list is served with an ETag over its serialized form,
        /// and any exception becomes a logged 500.
        /// </summary>
        [HttpGet("visuals")]
        [ProducesResponseType(typeof(IEnumerable<VisualInfoViewModel>), 200)]
        public ActionResult Visuals([FromServices] IStorageSession documentSession)
        {
            try {
                _logger.LogInformation("Get visual list");

                var vs = documentSession.Query<Visual>();
                var ds = documentSession.Query<Document>();
                
                var visualInfos = vs.Join(
                    ds,
                    v => v.Value.DocumentId,
                    d => d.Id,
                    (v, d) => new {
                        v.Value.DocumentId,
                        Info = v.Value,
                        d.Value.Title,
                        v.Modified
                    })
                    .ToList()
                    .GroupBy(v => v.DocumentId)
                    .ToDictionary(v => v.Key, v => v.OrderBy(x => x.Modified).FirstOrDefault())
                    .Select(v => new VisualInfoViewModel
                    {
                        DocumentId = v.Value.DocumentId,
                        Info = v.Value.Info,
                        Title = v.Value.Title,
                    }).ToList();

                // The hash covers the serialized list, including its order. A change to any
                // visual's Info or title, or a reordering, produces a new tag.
                var resEtag = ComputeHash(visualInfos);

                var ifNoneMatchHeader = Request.GetTypedHeaders();

                // As in ProcessNegotiationCacheWithETag, only the first If-None-Match entry is
                // compared.
                if (ifNoneMatchHeader.IfNoneMatch.Count > 0)
                {
                    if (ifNoneMatchHeader.IfNoneMatch[0].Tag.Value.Trim('"') == resEtag)
                    {
                        _logger.LogDebug("Get visual list API return 304");
                        return this.StatusCode(304);
                    }
                }
                Response.GetTypedHeaders().ETag = new EntityTagHeaderValue("\"" + resEtag + "\"");
                Response.GetTypedHeaders().CacheControl = new Microsoft.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };

                _logger.LogDebug("Get visual list API return new visual list");

                return Json(visualInfos);
            }
            catch(Exception ex)
            {
                _logger.LogError("Get visual list error. " + ex.Message);
                return this.StatusCode(500, "Get visual list error");
            }
        }

        /// <summary>
        /// Changes only the Configuration of an existing Visual record. Update is given no
        /// attachment, so the visual content stays as it is.
        /// </summary>
        [HttpPost("visual/{id}")]
        public ActionResult Visual(string id,
            [FromServices] IStorageSession storageSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromBody] ViewModels.VisualViewModel model)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(model.Configuration))
            {
                return Json(new InvalidViewModel(id));
            }

            var doc = storageSession.Query<Visual>().FirstOrDefault(env => env.Value.DocumentId == id);
            if (doc == null)
            {
                return Json(new DocumentExistErrorModel(id));
            }

            // The new configuration is set on the queried envelope and takes effect only when
            // Update and ApplyChanges below run.
            doc.Value.Configuration = model.Configuration;

            try
            {
                storageSession.Update<Visual>(doc, null, $"Updated documentId=<${doc.Value.DocumentId}>", false);
                // Changes are applied before the id parse and audit. A failure after this point
                // leaves the new configuration stored but returns an ErrorModel or null.
                storageSession.ApplyChanges();

                if(!StorageDocumentId.TryParse(id, out var storageDocumentId)){
                    return null;
                }
                var revDoc = storageSession.Get<Grapecity.Enterprise.Server.Storage.Document>(storageDocumentId.DocId, storageDocumentId.Revision);
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                    "Update", revDoc.RefId, revDoc.Value.Title, revDoc.Value.DocumentType, revDoc.Version.ToString(), this.Request.Path.Value, $"Document updated successfully");
                return Json(new { });
            }
            catch (Exception e)
            {
                return Json(new ErrorModel(e));
            }
        }

        #endregion

        #region floorPlan

        /// <summary>
        /// Creates a floor plan document. It follows the theme create flow without font references
        /// and applies changes synchronously.
        /// </summary>
        [HttpPost("floorPlan")]
        public ActionResult FloorPlan([FromServices] IStorageSession storageSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromBody] ViewModels.FloorPlanViewModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.Title))
            {
                return Json(new InvalidViewModel(model?.Title));
            }

            var title = model.Title;
            var exDocument = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>()
                .Any(env => env.Value.DocumentType == "floorPlan" && env.Value.Title.ToUpper() == title.ToUpper());
            if (exDocument)
            {
                return Json(new DocumentExistErrorModel(model.Title));
            }

            try
            {
                // The type string 'floorPlan' written here is the one the update action requires.
                var doc = new Grapecity.Enterprise.Server.Storage.Document { Title = title, DocumentType = "floorPlan", FileExt = ".floorPlan", IsResource = true };
                using (var attachment = model.ToAttachmentStream())
                {
                    var bid = storageSession.UploadAttachment<Document>(attachment);
                    // The ?? keeps an empty comment as the version comment. The audit text below
                    // falls back to a default on an empty comment, so for Comment "" the version
                    // comment is "" and the audit message is the default.
                    var addedDoc = storageSession.Add<Document>(doc, bid, model.Comment ?? "Create new floor plan.");
                    // Changes are applied inside the using block, so the attachment stream is
                    // disposed only after the commit.
                    storageSession.ApplyChanges();
                    ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                        "Create", addedDoc.Id, addedDoc.Value.Title, addedDoc.Value.DocumentType, addedDoc.Version.ToString(), null, string.IsNullOrEmpty(model.Comment) ? $"Document created successfully" : model.Comment);
                    return Json(new FinishHandlerResult<object, string>(addedDoc.Id));
                }
            }
            catch (Exception e)
            {
                return Json(new ErrorModel(e));
            }
        }

        /// <summary>
        /// Replaces a floor plan's content. Lookup, type and rename checks follow the theme update:
        /// renaming is validated only when the title differs ignoring case.
        /// </summary>
        [HttpPut("floorPlan")]
        public ActionResult FloorPlan([FromBody] ViewModels.FloorPlanViewModel model,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IStorageSession storageSession)
        {
            if (model == null || string.IsNullOrEmpty(model.Id))
            {
                return Json(new InvalidViewModel(null));
            }

            var doc = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>().FirstOrDefault(env => env.Id == model.Id);
            if (doc == null || doc.Value.DocumentType != "floorPlan")
            {
                return Json(new DocumentWasNotFoundModel(model.Id, model.Title, null));
            }

            if (!doc.Value.Title.Equals(model.Title, StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(model.Title))
                {
                    return Json(new EmptyDocumentNameErrorModel());
                }
                var exDocument = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>().Where(d => d.Value.DocumentType == "floorPlan" && d.Value.Title.ToUpper() == model.Title.ToUpper());
                if (exDocument.Any())
                {
                    return Json(new DocumentExistErrorModel(model.Title));
                }
            }

            try
            {
                using (var attachment = model.ToAttachmentStream())
                {
                    var bid = storageSession.UploadAttachment<Document>(attachment);
                    storageSession.Update<Document>(doc, bid, model.Comment ?? $"Updated documentId=<${model.Id}>");
                }
                
                storageSession.ApplyChanges();
                // The logged version is doc.Version + 1, computed from the envelope read before
                // the update. The posted comment, if any, replaces the default audit message.
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                    "Update", model.Id, model.Title, doc.Value.DocumentType, (doc.Version + 1).ToString(), null, string.IsNullOrEmpty(model.Comment) ? $"Document updated successfully" : model.Comment);
                return Json(new FinishHandlerResult<object, string>(model.Id));
            }
            catch (Exception e)
            {
                return Json(new ErrorModel(e));
            }
        }

        /// <summary>
        /// Returns a floor plan's parsed content, id and title. The attachment text is parsed into
        /// Info only when non-empty; otherwise Info keeps its default. An audit entry is written
        /// only when isPreview is true, so floorPlan/x/true is logged and floorPlan/x/false is not.
        /// </summary>
        [HttpGet("floorPlan/{id}/{isPreview}")]
        public ActionResult FloorPlan(string id, bool isPreview,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IStorageSession documentSession)
        {
            var model = new ViewModels.FloorPlanViewModel();

            string documentContent = string.Empty;
            try
            {
                using(Stream content = documentSession.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document>(id))
                {
                    if(content== null)
                    {
                        // A null content stream is reported as a 500. A missing attachment
                        // surfaces as AttachmentNotFoundException and becomes a 404 below.
                        return this.StatusCode(500, "Document content missing.");
                    }
                    documentContent = new StreamReader(content).ReadToEnd();
                }

                var doc = documentSession.Get<Grapecity.Enterprise.Server.Storage.Document>(id);

                if (!string.IsNullOrEmpty(documentContent))
                {
                    model.Info = JsonConvert.DeserializeObject(documentContent);
                }

                model.Id = id;
                model.Title = doc.Value.Title;

                if (isPreview)
                {
                    ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                        "Preview", doc.Id, doc.Value.Title, doc.Value.DocumentType, doc.Version.ToString(), this.Request.Path.Value, $"Document preview successful");
                }

                return this.Ok(model);
            }
            catch (EntityNotFoundException)
            {
                // A missing document and a permission failure both map to 404, each with its own
                // message. This differs from the JSON-with-200 errors of the write actions.
                return this.NotFound(new OperationResult<string>($"Document with id <{id}> was not found!"));
            }
            catch (NoEntityPermissionException)
            {
                return this.NotFound(new OperationResult<string>($"You have no permission to access document with id <{id}>."));
            }
            catch (AttachmentNotFoundException)
            {
                return this.NotFound();
            }
        }

        #endregion

        #region font

        /// <summary>
        /// Creates a font document. The type is 'font/' plus the lower-cased extension, so Ext
        /// 'TTF' gives 'font/ttf' and FileExt '.ttf'. The display font name is read from the
        /// uploaded bytes or from the web URL and stored in Meta. Tag links are added, and the
        /// result message warns when no name was recognized.
        /// </summary>
        [HttpPost("font")]
        public async Task<ActionResult> Font([FromServices] IStorageSession storageSession, 
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromBody] ViewModels.FontViewModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.Title))
            {
                return Json(new InvalidViewModel(model?.Title));
            }

            model.Url = model.Url.Trim();
            var title = model.Title;
            var documentType = "font/" + model.Ext.ToLower();

            var exDocument = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>()
                .Any(env => env.Value.DocumentType == documentType && env.Value.Title.ToUpper() == title.ToUpper());
            if (exDocument)
            {
                return Json(new DocumentExistErrorModel(model.Title));
            }

            try
            {
                var doc = new Grapecity.Enterprise.Server.Storage.Document { Title = title, DocumentType = documentType, FileExt = "." + model.Ext.ToLower(), IsResource = true };

                string fontDisplayName = "";

                if (model.FontType == "local")
                {
                    // Only this exact data-URL prefix is removed, so
                    // 'data:application/octet-stream;base64,AAEC' leaves 'AAEC'. Any other prefix
                    // stays in the string, and FromBase64String then throws a FormatException,
                    // which the catch returns as an ErrorModel.
                    string data = model.LocalFontData.Replace("data:application/octet-stream;base64,", "");
                    byte[] fontbytes = Convert.FromBase64String(data);
                    fontDisplayName = FontService.GetFontName(fontbytes, model.Ext);
                }
                else if (model.FontType == "web")
                {
                    string fontName = await FontService.GetFontNameOnWebAsync(model.Url);
                    fontDisplayName = fontName;
                }

                // Meta is set only when a name was found. It takes the form 'ORIGINAL_NAME='
                // followed by the detected name.
                if (!string.IsNullOrEmpty(fontDisplayName))
                {
                    doc.Meta = "ORIGINAL_NAME=" + fontDisplayName;
                }

                using (var attachment = model.ToAttachmentStream())
                {
                    var bid = storageSession.UploadAttachment<Document>(attachment);
                    var addedDoc = storageSession.Add<Document>(doc, bid, model.Comment ?? "");

                    // Tag links are added to the same session and applied together with the
                    // document by the single ApplyChanges below.
                    foreach (var tagId in model.TagIds)
                    {
                        var documentTag = new Grapecity.Enterprise.Server.Storage.DocumentTag
                        {
                            TagId = tagId,
                            DocumentId = addedDoc.Id
                        };
                        storageSession.Add(documentTag);
                    }

                    storageSession.ApplyChanges();
                    ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                        "Create", addedDoc.Id, addedDoc.Value.Title, addedDoc.Value.DocumentType, addedDoc.Version.ToString(), null, string.IsNullOrEmpty(model.Comment) ? $"Document created successfully" : model.Comment);
                    // Success also carries a message. It is empty when a font name was detected
                    // and a warning otherwise.
                    return Json(new AdditionalOperationResult<string>(addedDoc.Id) { Message = string.IsNullOrEmpty(fontDisplayName) ? "The real font name of the uploaded font file cannot be automatically recognized." : "" });
                }
            }
            catch (Exception e)
            {
                return Json(new ErrorModel(e));
            }
        }

        /// <summary>
        /// Replaces a font's content. Any document whose type starts with 'font/' qualifies. Rename
        /// checks run only when the title differs ignoring case and compare against 'font/' plus
        /// the extension as posted.
        /// </summary>
        [HttpPut("font")]
        public ActionResult Font([FromBody] ViewModels.FontViewModel model,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IStorageSession storageSession)
        {
            if (model == null || string.IsNullOrEmpty(model.Id))
            {
                return Json(new InvalidViewModel(null));
            }

            model.Url = model.Url.Trim();
            var title = model.Title;
            var documentType = "font/" + model.Ext;

            var doc = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>().FirstOrDefault(env => env.Id == model.Id);
            if (doc == null || !doc.Value.DocumentType.StartsWith("font/"))
            {
                return Json(new DocumentWasNotFoundModel(model.Id, model.Title, null));
            }

            if (!doc.Value.Title.Equals(model.Title, StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(model.Title))
                {
                    return Json(new EmptyDocumentNameErrorModel());
                }

                var exDocument = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>().Where(d => d.Value.DocumentType == documentType && d.Value.Title.ToUpper() == model.Title.ToUpper());
                if (exDocument.Any())
                {
                    return Json(new DocumentExistErrorModel(model.Title));
                }
            }

            try
            {
                using (var attachment = model.ToAttachmentStream())
                {
                    var bid = storageSession.UploadAttachment<Document>(attachment);
                    storageSession.Update<Document>(doc, bid, model.Comment ?? $"Updated documentId=<${model.Id}>");
                }
                storageSession.ApplyChanges();
                // The logged version is doc.Version + 1, computed from the envelope read before
                // the update.
                ControllerInfoHelper.AddDocumentAuditLog(auditLogService, this.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, 
                    "Update", model.Id, model.Title, doc.Value.DocumentType, (doc.Version + 1).ToString(), null, string.IsNullOrEmpty(model.Comment) ? $"Document updated successfully" : model.Comment);
                return Json(new FinishHandlerResult<object, string>(model.Id));
            }
            catch (Exception e)
            {
                return Json(new ErrorModel(e));
            }
        }

        /// <summary>
        /// Serves a font by id through the execute session. It returns 400 without an id and a
        /// not-found JSON model when no document matches. When If-Modified-Since matches the
        /// document's modification time it answers 304. Otherwise it loads the attachment by its id
        /// and returns either parsed web-font JSON or the raw file.
        /// </summary>
        [HttpGet("fonts/{fontId?}")]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public async Task<IActionResult> GetAsync(
            string fontId,
            [FromServices] IExecuteSession executeSession)
        {
            if (string.IsNullOrEmpty(fontId))
            {
                return this.BadRequest(new InvalidViewModel(null));
            }

            var doc = executeSession.Query<Grapecity.Enterprise.Server.Storage.Document>().FirstOrDefault(d => d.Id == fontId);
            if (doc == null)
            {
                return Json(new DocumentWasNotFoundModel(fontId, null, null));
            }

            var modify = doc.Modified;
            var resStatusCode = processNegotiationCache(modify);
            if (resStatusCode)
            {
                return this.StatusCode(304);
            }

            var attachmentId = doc.AttachmentId;
            // A document without an attachment id, or whose attachment cannot be opened, is logged
            // and answered with 500.
            if (string.IsNullOrEmpty(attachmentId))
            {
                _logger.LogError($"Attachment id not found for font {fontId}.");
                return this.StatusCode(500, "Document content missing.");
            }

            var stream = executeSession.GetAttachmentContentById<Document>(attachmentId);
            if (stream == null)
            {
                _logger.LogError($"Attachment not found for font {fontId}.");
                return this.StatusCode(500, "Document content missing.");
            }
            // Registered for disposal so the stream is released after the response is written,
            // whichever branch below is taken.
            this.Response.RegisterForDispose(stream);
            // Files whose extension ends with 'webfont' hold JSON. It is parsed and returned as an
            // object rather than as a download.
            if (doc.Value.FileExt.EndsWith("webfont"))
            {
                string text = new StreamReader(stream).ReadToEnd();
                var fontInfo = JsonConvert.DeserializeObject(text);
                return Ok(fontInfo);
            }
            else
            {
                var mediaType = "application/octet-stream";
                // Binary fonts are sent as octet-stream, with the font id as the download file
                // name.
                return File(stream, mediaType, fontId);
            }
        }

        #endregion
        
        /// <summary>
        /// Builds a tag from an object's Json.NET serialization. MD5 runs over the UTF-8 bytes, and
        /// each byte is written as two upper-case hex digits, so 16 bytes give 32 characters and a
        /// byte 0x0A becomes '0A'. Equal serializations always give equal tags, so property values
        /// and list order both affect the result.
        /// </summary>
        private string ComputeHash(object instance)
        {
            var json = JsonConvert.SerializeObject(instance);
            using (var sha = MD5.Create())
            {
                var plainTextBytes = Encoding.UTF8.GetBytes(json);
                var hashBytes = sha.ComputeHash(plainTextBytes);
                var sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
