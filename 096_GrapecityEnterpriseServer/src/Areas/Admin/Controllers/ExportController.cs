/*
 * Exports selected content as a zip download in two steps: a POST builds an export context and
 * returns a new session id, then a GET with that id streams the zip straight into the response
 * body while a status endpoint can be polled. In single-server mode, contexts and statuses live in
 * static in-process dictionaries shared by every controller instance. With multiple servers
 * enabled, both are serialized into a Redis distributed cache under the id and the id plus
 * "_status", so any server can answer. Status code 0 is set before streaming, 1 after it ends
 * without a last error, and 2 otherwise.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CorrelationId.Abstractions;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Areas.Admin.Model;
using Grapecity.Enterprise.Server.Controllers;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.DistributedCache.Redis;
using Grapecity.Enterprise.Server.Services.ImportExportService;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Areas.Admin.Controllers
{
    [Authorize(Policy = "AdminOnly")]
    [Area("Admin")]
    [Route("admin/api/export")]
    public class ExportController : BaseController<ExportController>
    {
        /// <summary>
        /// Static because a controller instance lives for one request; the POST that adds a context
        /// and the GET that removes it are handled by different instances.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ExportContext> _exportSession = new ConcurrentDictionary<string, ExportContext>();
        private readonly bool _multipleServers;
        private readonly RedisDistributedCacheService _redisCacheService;
        private readonly IExportService _exportService;

        /// <summary>
        /// Holds the status code and the service's last error per session id; entries get a
        /// one-minute expiration once the export ends.
        /// </summary>
        private static readonly ExpirationDictionary<string, (int statusCode, ExportException lastError)> _statusSession =
            new ExpirationDictionary<string, (int, ExportException)>();

        public ExportController(IConfiguration config, IExportService exportService)
        {
            // A missing or unparsable value counts as single-server mode; only a string that
            // bool.TryParse reads as true enables Redis.
            _multipleServers = bool.TryParse(config[ConfigurationKeys.EnableMultipleServers], out var enableMultipleServers) && enableMultipleServers;
            if (_multipleServers)
            {
                // The Redis service is created only in multi-server mode and stays null otherwise,
                // so every use of it sits behind a _multipleServers check.
                _redisCacheService = RedisDistributedCacheService.FromConfiguration(config);
            }

            _exportService = exportService;
        }

        [HttpPost]
        [ProducesResponseType(typeof(string), (int)HttpStatusCode.OK)]
        public async Task<ActionResult> Index([FromBody] ExportModel model)
        {
            // A null body, a null Include or an empty Include array returns 400 before any session
            // is created.
            if (model == null || model.Include == null || model.Include.Length == 0)
            {
                return BadRequest();
            }

            string sessionId = Guid.NewGuid().ToString();
            if (!_multipleServers)
            {
                var context = _exportService.CreateContext(model.Include);
                _exportSession.TryAdd(sessionId, context);
            }
            else
            {
                ExportContext2 context2 = await _exportService.CreateContext2Async(model.Include);
                // The sliding hour keeps the context alive while it is read within each hour; the
                // download later overwrites this key instead of deleting it.
                await _redisCacheService.SetAsync(sessionId, context2.ToByteArray(), new DistributedCacheEntryOptions{ SlidingExpiration = TimeSpan.FromHours(1)});
            }

            return Json(sessionId);
        }

        private async Task<bool> DownloadAsync(string sessionId, ILicensedPlugins plugins, IAuditLogService auditLogService, ICorrelationContextAccessor correlationContextAccessor)
        {
            // TryRemove makes a single-server download one-shot: a repeated or unknown id finds
            // nothing and the caller turns false into 404.
            if (!_exportSession.TryRemove(sessionId, out var context2))
            {
                return false;
            }

            // Per-request services are attached only at download time; RequestAborted as the token
            // lets a client disconnect cancel the export.
            var logger = new CustomLogger<ExportController>(() => HttpContext, () => ControllerContext?.ActionDescriptor, true);
            context2.Logger = logger;
            context2.Plugins = plugins;
            context2.AuditLogService = auditLogService;
            context2.AuditLogData = AuditLogData.CreateInstance(correlationContextAccessor, HttpContext);
            context2.Token = HttpContext.RequestAborted;

            // Headers must be set before the export writes to the body, since they cannot change
            // once the response has started. The name carries the server's local time as 14
            // digits.
            SetResponseHeader(HttpContext.Response, $"cyravex-export-{DateTime.Now.ToString("yyyyMMddHHmmss")}.zip");
            using (logger.InitGlobalLogContext())
            {
                try
                {
                    // Status 0 is stored before streaming so a concurrent status poll sees the
                    // export as running.
                    _statusSession.Add(sessionId, (0, null));
                    await _exportService.ExportContextToStream(context2, HttpContext.Response.Body, true);
                }
                finally
                {
                    // The finally block runs on success, failure and cancellation alike; the
                    // service's last error alone decides between 1 and 2.
                    var lastError = _exportService.GetLastError();
                    _statusSession[sessionId] = (lastError == null ? 1 : 2, lastError);
                    _statusSession.SetExpiration(sessionId, TimeSpan.FromMinutes(1));
                }
            }

            // Reached only when the export did not throw; clearing and dropping the collections
            // releases the documents held by the removed context.
            context2.Refs?.Clear();
            context2.Docs?.Clear();
            context2.Refs = null;
            context2.Docs = null;

            return true;
        }

        private async Task<bool> DownloadLoadBalanceAsync(string sessionId, IStorageSession session, ILicensedPlugins plugins,
            IAuditLogService auditLogService, ICorrelationContextAccessor correlationContextAccessor)
        {
            // A missing or expired key comes back null, which the caller turns into 404.
            var data = await _redisCacheService.GetAsync(sessionId);
            if (data == null)
            {
                return false;
            }

            ExportContext2 context2 = ExportContext2.FromByteArray(data);
            // The stored context is rebuilt around this request's storage session, so the export
            // reads through the server that handles the download.
            var context = new ExportContext(session, context2);

            var logger = new CustomLogger<ExportController>(() => HttpContext, () => ControllerContext?.ActionDescriptor, true);
            context.Logger = logger;
            context.Plugins = plugins;
            context.AuditLogService = auditLogService;
            context.AuditLogData = AuditLogData.CreateInstance(correlationContextAccessor, HttpContext);
            context.Token = HttpContext.RequestAborted;

            SetResponseHeader(HttpContext.Response, $"cyravex-export-{DateTime.Now.ToString("yyyyMMddHHmmss")}.zip");
            var status = new ExportStatus(0, null);
            using (logger.InitGlobalLogContext())
            {
                try
                {
                    // Written before streaming, with the same sliding hour as the context, so any
                    // server can report status 0 during the export.
                    await _redisCacheService.SetAsync(sessionId + "_status", status.ToByteArray(),
                        new DistributedCacheEntryOptions { SlidingExpiration = TimeSpan.FromHours(1) });
                    await _exportService.ExportContextToStream(context, HttpContext.Response.Body, true);
                }
                finally
                {
                    ExportException lastError = _exportService.GetLastError();
                    status = new ExportStatus(lastError == null ? 1 : 2, lastError);

                    // After the export, failed or aborted too, both keys switch from a sliding hour
                    // to a fixed five minutes. They vanish five minutes after completion even if
                    // polled.
                    DistributedCacheEntryOptions expiresIn5Minutes = new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(5) };
                    await _redisCacheService.SetAsync(sessionId + "_status", status.ToByteArray(), expiresIn5Minutes);
                    await _redisCacheService.SetAsync(sessionId, new byte[] { 0x1 }, expiresIn5Minutes);
                }
            }
            return true;
        }

        [HttpGet]
        [Route("{sessionId}")]
        [ProducesResponseType(typeof(FileContentResult), (int)HttpStatusCode.OK)]
        public async Task<ActionResult> Download(
            string sessionId,
            [FromServices] IStorageSession session,
            [FromServices] ILicensedPlugins plugins,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor
        )
        {
            if (sessionId == null)
            {
                return BadRequest();
            }

            // Only the branch for the current mode runs. True means the zip is already written to
            // the body, so an empty result avoids writing anything more; false means no usable
            // session and gives 404.
            if ((_multipleServers && await DownloadLoadBalanceAsync(sessionId, session, plugins, auditLogService, correlationContextAccessor))
                || (!_multipleServers && await DownloadAsync(sessionId, plugins, auditLogService, correlationContextAccessor)))
            {
                return new EmptyResult();
            }

            return NotFound();
        }

        [HttpGet]
        [Route("status/{sessionId}")]
        public async Task<ActionResult> Status(string sessionId)
        {
            if (sessionId == null)
            {
                return BadRequest();
            }

            if (_multipleServers)
            {
                // Reads the status stored by whichever server ran the export; a missing or expired
                // key gives 404.
                byte[] data = await _redisCacheService.GetAsync(sessionId + "_status");
                if (data == null)
                {
                    return NotFound();
                }

                ExportStatus status = ExportStatus.FromByteArray(data);
                return Json(new { status.StatusCode, status.LastError });
            }
            else
            {
                // A session that was never downloaded, or whose status expired one minute after
                // finishing, is not found.
                if (!_statusSession.TryGetValue(sessionId, out var status))
                {
                    return NotFound();
                }

                return Json(new { StatusCode = status.statusCode, LastError = status.lastError });
            }
        }


        [HttpPost]
        [Route("list/{type?}")]
        public async Task<ActionResult> List(string type, [FromBody] FilterModel filter, 
            [FromServices] IStorageSession session, [FromServices] ILicensedPlugins plugins,  [FromServices] IServiceProvider serviceProvider,
            [FromServices] ResourceLocator locator)
            
        {
            // With a type, a registered resource service answers; an unknown type gives 404 except
            // "$$documents", which falls through to the plugin document list just as an empty type
            // does.
            if (!string.IsNullOrEmpty(type))
            {
                var service = locator.GetResourceService(type);
                if (service != null)
                {
                    string[] filters = filter?.Filters;
                    // An empty filter array is turned into null, so it is passed on exactly like a
                    // missing filter.
                    if (filters != null && filters.Length == 0)
                    {
                        filters = null;
                    } 

                    // The service is initialised before it is asked for resources, and the same
                    // storage session and provider go to both calls.
                    await service.InitExportResource(session, serviceProvider, HttpContext.RequestAborted);
                    return Json(service.GetResources(session, serviceProvider, filters));
                }
                else if (type != "$$documents")
                {
                    return NotFound();
                }
                // 特殊的列表，插件的文档
            }

            // Gathers the document type keys of every licensed plugin; with no plugins the list is
            // empty and the query below matches nothing.
            var pluginDocuments = plugins.SelectMany(plugin => plugin.DocumentTypes.Select(s => s.Key)).ToList();
            // Keeps documents whose type belongs to a plugin and that are not system reserved,
            // where a null flag counts as not reserved; created and modified times go through
            // Utils.FixToLocalTime.
            var documents = session.Query<Document>()
                .Where(s => pluginDocuments.Contains(s.Value.DocumentType) && (s.Value.IsSystemReserved??false)==false)
                .Select(d => new {d.Id, d.Value.Title, Created = Utils.FixToLocalTime(d.Created), CreatedBy = d.Value.CreatorName, Modified = Utils.FixToLocalTime(d.Modified), ModifiedBy = d.Value.ModifierName, d.Value.DocumentType})
                .ToList();
            return Json(documents);
        }

        private void SetResponseHeader(HttpResponse response, string fileName)
        {
            // Octet-stream plus an attachment disposition makes browsers save the zip instead of
            // displaying it; SetHttpFileName encodes the file name for the header.
            response.ContentType = "application/octet-stream";
            var contentDisposition = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
            contentDisposition.SetHttpFileName(fileName);
            response.Headers["Content-Disposition"] = contentDisposition.ToString();
        }
    }
}
