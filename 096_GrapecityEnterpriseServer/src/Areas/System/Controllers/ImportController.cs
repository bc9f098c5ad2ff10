/*
 * Admin-only endpoint that imports a package uploaded as the raw request body and reports each
 * document's outcome as JSON. Query options control the import: new IDs, JSON patches, a name
 * prefix and suffix, and share settings. When patches are given, the server's own GraphQL endpoint
 * is called through a loopback to list the available data source providers. The import service
 * parses the body into a context. The context gets audit, plugin, logging and user data, is
 * checked against licensed per-plugin document limits, and is then run through its import
 * function.
 */
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.ImportExportService;
using CorrelationId.Abstractions;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ImportContext = Grapecity.Enterprise.Server.Services.ImportExportService.ImportContext;

namespace Grapecity.Enterprise.Server.Areas.System.Controllers
{
    /// <summary>
    /// 导入解压出来的yml和资源文件到Document表中
    /// </summary>
    [Authorize("AdminOnly")]
    [Area("System")]
    [Route("system/api/import")]
    public class ImportController : Controller
    {
        /// <summary>
        /// The injected service is used here only for plugin lookups in the license check, while
        /// Index parses and imports through its own injected import parameter.
        /// </summary>
        private readonly IImportService _importService;
        private readonly ILicenseService _licenseChecker;
        private readonly ILicensedPlugins _plugins;
        private readonly ILogger<ImportController> _logger;
        public ImportController(IImportService importService, ILicenseService licenseChecker, ILicensedPlugins plugins, ILogger<ImportController> logger)
        {
            _importService = importService;
            _licenseChecker = licenseChecker;
            _plugins = plugins;
            _logger = logger;
        }

        /// <summary>
        /// The size limit is lifted so large packages can be uploaded, and the body is passed on as
        /// a stream.
        /// </summary>
        [HttpPost, DisableRequestSizeLimit]
        public async Task<IActionResult> Index([FromServices] IImportService import, [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor, [FromServices] IHttpLoopback2 httpLoopback2,
            [FromQuery] bool newId = false, [FromQuery] string patch = null,
            [FromQuery]string docPrefix = null, [FromQuery] string docSuffix = null, [FromQuery] string share = null)
        {
            // A declared Content-Length of zero or less is rejected with 400 before any options
            // are built or the body is read.
            var len = HttpContext.Request.ContentLength.Value;
            if (len <= 0)
                return new BadRequestResult();

            var opt = new ImportOptions();
            opt.GenerateNewId = newId;

            // Patch text that is not valid JSON for a PatchContent array is skipped without any
            // error, and the import goes on without patches.
            if (!string.IsNullOrEmpty(patch) && TryDeserializeObject<PatchContent[]>(patch, out var patchs))
            {
                opt.Patchs = patchs;

                // The provider list is fetched only when patches are present, through a GraphQL
                // query for each provider's name, display name and category.
                HttpRequestMessage providersHttpRequest = new HttpRequestMessage(HttpMethod.Post, "api/graphql")
                {
                    Content = new StringContent("{\"query\": \"{datasourceProviders{name, displayName, category}}\" }", Encoding.UTF8, "application/json")
                };

                // A loopback failure, an unexpected response shape or an unknown category is
                // swallowed here, which leaves LoadedDataProviders unset while the patches still
                // apply.
                try
                {
                    var list = new List<DataProvider>();

                    using (var response = (await httpLoopback2.SendAsync(providersHttpRequest, HttpCompletionOption.ResponseContentRead, true)))
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        JToken jo = JObject.Parse(result);
                        // The response must look like data.datasourceProviders[] with name,
                        // displayName and category fields; category matches ProviderCategory
                        // ignoring case, and one unmatched value throws and discards the whole
                        // list.
                        foreach (var item in jo["data"]["datasourceProviders"])
                        {
                            list.Add(new DataProvider()
                            {
                                Name = item.Value<string>("name"),
                                DisplayName = item.Value<string>("displayName"),
                                Category = Enum.Parse<ProviderCategory>(item.Value<string>("category"), true)
                            });
                        }
                    }

                    // The list is assigned only after every entry has parsed, so a partial
                    // provider list is never stored.
                    opt.LoadedDataProviders = list.ToArray();
                }
                catch (Exception)
                {
                }
            }

            // An empty or missing prefix or suffix leaves the option at its ImportOptions default.
            if (!string.IsNullOrEmpty(docPrefix))
            {
                opt.DocPrefix = docPrefix;
            }

            if (!string.IsNullOrEmpty(docSuffix))
            {
                opt.DocSuffix = docSuffix;
            }

            // Share text that cannot be deserialized is ignored, just like invalid patch text.
            if (!string.IsNullOrEmpty(share) && TryDeserializeObject<ShareOption>(share, out var shareOption))
            {
                opt.Share = shareOption;
            }

            string[] _;
            string[] __;
            try
            {
                var context = import.ParseImportStream(HttpContext.Request.Body, out _, out __, opt);
                context.AuditLogService = auditLogService;
                context.AuditLogData = AuditLogData.CreateInstance(correlationContextAccessor, HttpContext);
                context.Plugins = _plugins;
                context.Logger = _logger;
                context.CurrentUser = new DbUser(User);
                // The license check runs before ImportFunc, so an upload over the limit throws
                // before the import function is ever called.
                ChekLicenseDocumentCountLimit(context);
                await context.ImportFunc(new ProcessImportingContext(context, Guid.NewGuid().ToString()));
                // Parsed documents are indexed by Id so that results without a stored Document can
                // fall back to the parsed metadata; two parsed documents with the same Id make
                // ToDictionary throw, and that ends as a JSON error.
                var docMap = context.Docs.ToDictionary(r => r.Id);
                // Results whose stored document is system-reserved are hidden, but results with no
                // stored document are kept; for those, the creator, modifier and time fields come
                // out null.
                return Json(new
                {
                    data = context.Result.Where(d => d.Value.Document == null || d.Value.Document.Value.IsSystemReserved != true).Select(r => new
                    {
                        success = r.Value.Success,
                        operation = r.Value.Operation,
                        error = r.Value.Error,
                        doc = new
                        {
                            id = r.Value.Document?.Id ?? docMap[r.Key].Id,
                            title = r.Value.Document?.Value?.Title ?? docMap[r.Key].Title,
                            documentType = r.Value.Document?.Value?.DocumentType ?? docMap[r.Key].DocumentType,
                            fileExt = r.Value.Document?.Value?.FileExt ?? docMap[r.Key].FileExt,
                            contentType = r.Value.Document?.Value?.ContentType ?? docMap[r.Key].ContentType,
                            creatorName = r.Value.Document?.Value?.CreatorName,
                            modifierName = r.Value.Document?.Value?.ModifierName,
                            createdTime = Utils.FixToLocalTime(r.Value.Document?.Created),
                            modifiedTime = Utils.FixToLocalTime(r.Value.Document?.Modified)
                        }
                    })
                });
            }
            catch (Exception ex)
            {
                // Every failure in parsing, the license check or the import, including the
                // license-limit exception, returns a JSON error message through Json rather than
                // an error status code.
                return Json(new { error = ex.Message });
            }
        }

        /// <summary>
        /// Malformed JSON returns false with result left at default, while the literal JSON null
        /// returns true with a null result.
        /// </summary>
        private bool TryDeserializeObject<T>(string value, out T result)
        {
            result = default;
            try
            {
                result = JsonConvert.DeserializeObject<T>(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Counts, per plugin key, the parsed documents that would be newly created. Documents that
        /// are not reserved go through their associated plugin's existence check, using a
        /// LocalAdmin storage session.
        /// </summary>
        private void ChekLicenseDocumentCountLimit(ImportContext context)
        {
            var docTypeCount = new Dictionary<string, int>();
            using (var session = context.SessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
            {
                foreach (var doc in context.Docs)
                {
                    if (doc.IsSystemReserved != true)
                    {
                        var stm = context.Attachment[doc.Id];
                        var context1 = new ExistenceValidationContext(doc.Id, doc.DocumentType, stm);
                        var plugin = _importService.CheckCorrespondingPlugin(_plugins, doc.DocumentType);
                        // Only documents whose type has a plugin that is also associated with
                        // their file extension are counted; all others add nothing toward any
                        // limit.
                        var hasAssociatedPlugin = plugin != null && _importService.CheckAssociatedPlugin(_plugins, doc.DocumentType, doc.FileExt);
                        if (hasAssociatedPlugin)
                        {
                            var r1 = plugin.ValidateDocumentExistence(context1, session);
                            if (r1.ImportDocumentOperation == DocumentOperation.Create)
                            {
                                // Example: two documents that the plugin reports as Create and one
                                // reported as an update, all under plugin key A, give A → 2.
                                docTypeCount[plugin.Key] = docTypeCount.ContainsKey(plugin.Key) ? docTypeCount[plugin.Key] + 1 : 1;
                            }
                        }
                    }
                };
            };
            CheckLicenseDocumentCount(docTypeCount);
        }

        private void CheckLicenseDocumentCount(Dictionary<string, int> docTypeCount)
        {
            var overDocumentCountList = new List<string>();
            foreach (var item in docTypeCount)
            {
                int documentsLeft = _licenseChecker.GetLicensedDocumentsLeft(item.Key);
                // A value of -1 means no limit. With 5 documents left and 6 to create, the key is
                // over the limit; with 6 left and 6 to create, the import is allowed.
                if (documentsLeft != -1 && documentsLeft < item.Value)
                {
                    overDocumentCountList.Add(item.Key);
                }
            }

            if (overDocumentCountList.Count > 0)
            {
                // A single exception covers every key over its limit, and the collected keys are
                // not part of the message.
                throw new Exception($"The number of documents has reached the limit, you can't import new documents.");
            }
        }
    }
}
