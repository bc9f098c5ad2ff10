/*
 * Runs a two-step admin import of a zip package: the upload is parsed, checked against the license
 * and held under a new session id, and a later call starts the import on a background task. When
 * the EnableMultipleServers setting is on, every action keeps the session, the attachments, the
 * progress and the results in the Redis cache under keys derived from the session id. Otherwise
 * the parsed context is held in a process-wide expiring dictionary. The client calls Index to
 * upload and get the session id, then Process to start the import, then Status repeatedly until
 * the code is 1 (done) or 2 (failed). Cancel discards the cached session data.
 */
using CorrelationId.Abstractions;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services.AuditLogService;
using Grapecity.Enterprise.Server.Services.DistributedCache.Redis;
using Grapecity.Enterprise.Server.Services.ImportExportService;
using Grapecity.Enterprise.Server.Controllers;
using Newtonsoft.Json;
using System.Text;
using ImportContext = Grapecity.Enterprise.Server.Services.ImportExportService.ImportContext;

namespace Grapecity.Enterprise.Server.Areas.Admin.Controllers
{
    /// <summary>
    /// Only callers that pass the AdminOnly policy reach these actions. Every action picks the
    /// Redis path or the in-memory path from _multipleServers, so both paths must stay in step when
    /// the import flow changes.
    /// </summary>
    [Area("Admin")]
    [Authorize("AdminOnly")]
    [Route("admin/api/import")]
    public class ImportController : BaseController<ImportController>
    {
        /// <summary>
        /// 设置导入时使用的内存数据暂存区超时回收时间
        /// </summary>
        private static readonly ExpirationDictionary<string, ImportContext> _importSession = new ExpirationDictionary<string, ImportContext>();

        /// <summary>
        /// Read once from configuration in the constructor. Every action branches on this flag, and
        /// the two branches keep session state in different places.
        /// </summary>
        private readonly bool _multipleServers;
        private readonly IImportService _importService;
        private readonly IStorageSessionFactory _sessionFactory;
        /// <summary>
        /// Assigned only when _multipleServers is true and null otherwise, so only the multi-server
        /// branches may touch it.
        /// </summary>
        private readonly RedisDistributedCacheService _redisCacheService;
        /// <summary>
        /// Its GetLicensedDocumentsLeft is the only source for the per-plugin quota check run
        /// before a session is cached.
        /// </summary>
        private readonly ILicenseService _licenseChecker;
        private readonly ILogger<ImportController> _logger;

        /// <summary>
        /// Logger attached to the import context when Process starts an import. It takes the
        /// correlation id and the user claims from the AuditLogData captured during the Process
        /// request, not from whatever request is current.
        /// </summary>
        private class ImportLogger : CustomLogger<ImportController>
        {
            private readonly AuditLogData auditLogData;

            public ImportLogger(AuditLogData auditLogData, Microsoft.AspNetCore.Mvc.Controllers.ControllerActionDescriptor actionDescriptor)
                : base(null, () => actionDescriptor, true)
            {
                this.auditLogData = auditLogData;
            }

            protected override string GetCorrelationId()
            {
                // Yields null when no audit data was captured.
                return auditLogData?.RequestID;
            }

            protected override IEnumerable<global::System.Security.Claims.Claim> GetUserClaims()
            {
                // Falls back to an empty claim list, so callers never get null even when the audit
                // data or its user info is missing.
                return auditLogData?.UserInfo?.Claims ?? Enumerable.Empty<global::System.Security.Claims.Claim>();
            }
        }

        /// <summary>
        /// JSON body returned by Index, Process and ErrorResult. On success Errors stays null;
        /// ErrorResult sets only Success = false and Errors.
        /// </summary>
        private class ImportResult
        {
            public bool Success { get; set; }
            public string SessionId { get; set; }
            public UploadDocument[] Documents { get; set; }
            public ImportError[] Errors { get; set; }
            public UploadSetting[] Settings { get; set; }
        }

        /// <summary>
        /// One row per non-reserved package document, showing what the import would do with it.
        /// Warnings is filled only in the single-server path, when the plugin reports that
        /// authorization is required.
        /// </summary>
        private class UploadDocument
        {
            public string Title { get; set; }
            public string DocumentType { get; set; }
            public DocumentOperation Action { get; set; }
            
            public IEnumerable<ImportError> Warnings { get; set; }
        }

        /// <summary>
        /// One row per setting in the package. In this controller its Action is always set to
        /// Update.
        /// </summary>
        private class UploadSetting
        {
            public string Title { get; set; }
            public string Type { get; set; }
            public SettingOperation Action { get; set; }
        }

        private enum SettingOperation
        {
            Add,
            Update,
            NotFound,
            Ignore
        }

        /// <summary>
        /// Dependencies come from DI. Only the Redis service is built here, and only when
        /// multi-server mode is on.
        /// </summary>
        public ImportController(IConfiguration config, IImportService importService, IStorageSessionFactory sessionFactory, ILicenseService licenseChecker, ILogger<ImportController> logger)
        {
            // A missing or unparsable value gives false. For example "True" parses to true, while
            // "yes" fails TryParse and so turns the flag off.
            _multipleServers = bool.TryParse(config[ConfigurationKeys.EnableMultipleServers], out bool enableMultipleServers) && enableMultipleServers;

            if (_multipleServers)
            {
                _redisCacheService = RedisDistributedCacheService.FromConfiguration(config);
            }

            _importService = importService;
            _sessionFactory = sessionFactory;
            _licenseChecker = licenseChecker;
            _logger = logger;
        }

        /// <summary>
        /// 压缩流转换到ImportContext并缓存
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="sourceStream"></param>
        /// <param name="plugins"></param>
        /// <returns>
        /// ImportResult
        /// </returns>
        /// <exception cref="ParseManifestException">
        /// 解析manifest.json异常
        /// </exception>
        /// <exception cref="AttachmentNotFoundException">
        /// 附件包文件丢失
        /// </exception>
        /// <exception cref="OperationCanceledException">
        /// 任务取消
        /// </exception>
        private ImportResult ParseImportStream(string sessionId, Stream sourceStream, ILicensedPlugins plugins, IAuditLogService auditLogService, CorrelationId.Abstractions.ICorrelationContextAccessor correlationContextAccessor)
        {
            // Single-server upload path. The service parses the zip into an ImportContext that
            // keeps attachments in memory. The two out values are discarded, and the
            // request-scoped services are attached so the later background import can use them.
            ImportContext context = _importService.ParseImportStream(sourceStream, out _, out _);
            context.AuditLogService = auditLogService;
            context.CorrelationContextAccessor = correlationContextAccessor;
            context.Plugins = plugins;
            // Keyed by document id. Dictionary.Add throws on a repeated id, so a package that
            // lists one document id twice fails here and Index reports it as an unknown error.
            Dictionary<string, DocumentOperation> MapIdToOperation = new Dictionary<string, DocumentOperation>();
            Dictionary<string, IEnumerable<ImportError>> MapIdToWarrings = new Dictionary<string, IEnumerable<ImportError>>();

            // 检查License文档数量
            var docTypeCount = new Dictionary<string, int>();
            // The existence checks run as the local admin user, whatever the caller's own rights.
            // The context's own session factory is used here.
            using (var session = context.SessionFactory.OpenSession(Users.LocalAdmin))
            {
                foreach (var doc in context.Docs)
                {
                    // System-reserved documents are neither counted against the license nor listed
                    // in the response; the result projection below uses the same filter.
                    if (doc.IsSystemReserved == true)
                    {
                        continue;
                    }

                    var attachment = context.Attachment[doc.Id];
                    var ctx = new ExistenceValidationContext(doc.Id, doc.DocumentType, attachment);
                    // A document is checked only when a plugin exists for its type and that plugin
                    // is associated with its file extension. Any other document is marked NotFound
                    // without asking a plugin.
                    var isCorrespondingPluginExisted = _importService.CheckCorrespondingPlugin(plugins, doc.DocumentType) != null;
                    var pluginAssociated = isCorrespondingPluginExisted && _importService.CheckAssociatedPlugin(plugins, doc.DocumentType, doc.FileExt);
                    if (pluginAssociated)
                    {
                        var plugin = _importService.CheckCorrespondingPlugin(plugins, doc.DocumentType);
                        // The plugin decides whether the document would be created or updated by
                        // comparing the attachment with what the storage session already holds.
                        var result = plugin.ValidateDocumentExistence(ctx, session);
                        MapIdToOperation.Add(doc.Id, result.ImportDocumentOperation);

                        if (result.ImportDocumentOperation == DocumentOperation.Create)
                        {
                            // Only documents that would be created count toward the quota, per
                            // plugin key. For example, three new documents and one update under
                            // key "X" give docTypeCount["X"] = 3.
                            docTypeCount[plugin.Key] = docTypeCount.ContainsKey(plugin.Key) ? docTypeCount[plugin.Key] + 1 : 1;
                        }

                        // A PluginAuthRequired result adds a warning only when its ErrorInfo also
                        // carries the IsAuthRequired key. The warning's Context is {
                        // isAuthRequired = true } and has no error code.
                        if (result.ErrorCode == ServerErrorCodes.PluginAuthRequired && result.ErrorInfo.ContainsKey("IsAuthRequired"))
                        {
                            MapIdToWarrings.Add(doc.Id, new List<ImportError> { new ImportError { Context = new { isAuthRequired = true } } }.AsEnumerable());
                        }
                    }
                    else
                    {
                        MapIdToOperation.Add(doc.Id, DocumentOperation.NotFound);
                    }
                }
            }


            // 抛出异常 终止导入流程
            CheckLicenseDocumentCount(docTypeCount);

            // The context is cached only after the license check passes, so a package over quota
            // leaves nothing behind. The entry lives one hour, and SessionExpiredFunc decides what
            // happens when that hour runs out.
            _importSession.Add(sessionId, context, SessionExpiredFunc, TimeSpan.FromHours(1));

            // Documents uses the same reserved-document filter as the loop, so every listed id has
            // a map entry. GetValueOrDefault still yields the enum default and a null Warnings for
            // ids without one.
            ImportResult result2 = new ImportResult
            {
                Success = true,
                Documents = context.Docs.Where(d => d.IsSystemReserved != true).Select(d => new UploadDocument
                {
                    Title = d.Title,
                    DocumentType = d.DocumentType,
                    Action = MapIdToOperation.GetValueOrDefault(d.Id),
                    Warnings = MapIdToWarrings.GetValueOrDefault(d.Id)
                }).ToArray(),
                Settings = context.Sets.Select(p => new UploadSetting
                {
                    Title = p.Name,
                    Type = p.Type,
                    Action = SettingOperation.Update
                }).ToArray(),
                SessionId = sessionId
            };
            return result2;
        }

        /// <summary>
        /// Multi-server upload path. The parse is keyed by the session id, and attachments are read
        /// back from Redis one by one. Process later loads the context from Redis under the same
        /// session id, so this method keeps nothing in process memory.
        /// </summary>
        private async Task<ImportResult> ParseImportStreamAsync(string sessionId, Stream sourceStream, ILicensedPlugins plugins)
        {
            ImportContext2 context = await _importService.ParseImportStreamAsync(sessionId, sourceStream);

            // 检查License文档数量
            var docTypeCount = new Dictionary<string, int>();
            Dictionary<string, DocumentOperation> MapIdToOperation = new Dictionary<string, DocumentOperation>();

            // Unlike the single-server path, this uses the injected factory and does not record
            // auth-required warnings, so every Warnings value in this response is null.
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                foreach (var doc in context.Docs)
                {
                    if (doc.IsSystemReserved == true)
                    {
                        continue;
                    }

                    var attachmentId = ImportExportUtils.AttachmentKey(sessionId, doc.Id);
                    // The attachment key is built from the session id and the document id,
                    // matching the key the parse step used to store it.
                    var attachment = await _redisCacheService.GetStreamAsync(attachmentId);
                    var ctx = new ExistenceValidationContext(doc.Id, doc.DocumentType, attachment);
                    var isCorrespondingPluginExisted = _importService.CheckCorrespondingPlugin(plugins, doc.DocumentType) != null;
                    var pluginAssociated = isCorrespondingPluginExisted && _importService.CheckAssociatedPlugin(plugins, doc.DocumentType, doc.FileExt);
                    if (pluginAssociated)
                    {
                        var plugin = _importService.CheckCorrespondingPlugin(plugins, doc.DocumentType);
                        var result = plugin.ValidateDocumentExistence(ctx, session);
                        MapIdToOperation.Add(doc.Id, result.ImportDocumentOperation);

                        if (result.ImportDocumentOperation == DocumentOperation.Create)
                        {
                            docTypeCount[plugin.Key] = docTypeCount.ContainsKey(plugin.Key) ? docTypeCount[plugin.Key] + 1 : 1;
                        }
                    }
                    else
                    {
                        MapIdToOperation.Add(doc.Id, DocumentOperation.NotFound);
                    }
                }
            }
            // 抛出异常 终止导入流程
            CheckLicenseDocumentCount(docTypeCount);

            // Built the same way as the single-server result, with reserved documents excluded and
            // every setting shown as Update.
            return new ImportResult
            {
                Success = true,
                Documents = context.Docs.Where(d => d.IsSystemReserved != true).Select(d => new UploadDocument
                {
                    Title = d.Title,
                    DocumentType = d.DocumentType,
                    Action = MapIdToOperation.GetValueOrDefault(d.Id),
                }).ToArray(),
                Settings = context.Sets.Select(p => new UploadSetting
                {
                    Title = p.Name,
                    Type = p.Type,
                    Action = SettingOperation.Update
                }).ToArray(),
                SessionId = sessionId
            };
        }

        /// <summary>
        /// 检查License，确保文档数量未超License限制
        /// </summary>
        /// <param name="docTypeCount">文档类型与对应的文档数量；K-文档类型；V-数量</param>
        /// <exception cref="ImportServiceException">License已超过限定值，抛出异常</exception>
        private void CheckLicenseDocumentCount(Dictionary<string, int> docTypeCount)
        {
            // Collects every plugin over its quota instead of stopping at the first one, so a
            // single error names all of them.
            var exceededPlugins = new List<string>();
            foreach (var item in docTypeCount)
            {
                // A left value of -1 means unlimited. Otherwise the new-document count must not
                // exceed it: with 5 left, 5 new documents pass and 7 fail.
                var left = _licenseChecker.GetLicensedDocumentsLeft(item.Key);
                // -1:表示不受限制
                if (left != -1 && left < item.Value)
                {
                    exceededPlugins.Add(item.Key);
                }
            }

            if (exceededPlugins.Count > 0)
            {
                // The error text is the plugin keys joined by commas, for example "a,b". Index
                // catches this exception and returns its Error unchanged.
                throw new ImportServiceException(new ImportError()
                {
                    ErrorCode = ServerErrorCodes.LicenseExceeded,
                    ErrorText = string.Join(',', exceededPlugins)
                });
            }
        }

        /// <summary>
        /// 导入Zip包转换到ImportContext，随后缓存
        /// </summary>
        /// <param name="auditLogService"></param>
        /// <param name="plugins">许可服务实体</param>
        /// <returns>
        /// 导入结果情况
        /// </returns>
        [HttpPost]
        [DisableRequestSizeLimit]
        [ProducesResponseType(typeof(ImportResult), 200)]
        public async Task<ActionResult> Index([FromServices]ILicensedPlugins plugins, [FromServices] IAuditLogService auditLogService, [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            // An empty body is rejected before any parsing starts.
            var requestSize = HttpContext.Request.ContentLength.Value;
            if (requestSize <= 0L)
            {
                return ErrorResult(new ImportError[]
                {
                    new ImportError
                    {
                        ErrorCode = ServerErrorCodes.ImportManifestZero,
                        ErrorText = "ContentLength is zero"
                    }
                });
            }
            // The file-name header is optional. When it is present, its first value must be
            // non-empty with an extension of exactly ".zip". The comparison is ordinal, so
            // "pkg.zip" passes while "pkg.ZIP" and "pkg.rar" are rejected.
            if (HttpContext.Request.Headers.TryGetValue("Upload-file-name", out StringValues uploadFileName) && (string.IsNullOrEmpty(uploadFileName[0]) || !string.Equals(Path.GetExtension(uploadFileName[0]), ".zip")))
            {
                return ErrorResult(new ImportError[]
                {
                    new ImportError
                    {
                        ErrorCode = ImportExportServiceErrorCodes.FileInvalid,
                        ErrorText = "File type is invalid"
                    }
                });
            }
            // Each upload gets a fresh GUID. That id keys the in-memory entry or the Redis keys,
            // and every later call for this import must pass it back.
            string sessionId = Guid.NewGuid().ToString();
            try
            {
                ImportResult importResult;
                // The body stream is handed straight to the parser, so the request must still be
                // open while parsing runs, which is why both branches complete before the
                // response.
                if (_multipleServers)
                {
                    var result = await ParseImportStreamAsync(sessionId, HttpContext.Request.Body, plugins);
                    importResult = result;
                }
                else
                {
                    importResult = ParseImportStream(sessionId, HttpContext.Request.Body, plugins, auditLogService, correlationContextAccessor);
                }

                // Success responses carry the session id and the planned per-document actions.
                // Nothing has been imported yet at this point.
                return Json(importResult);
            }
            catch (InvalidDataException)
            {
                // 错误码：INVALID_DATA
                return ErrorResult(new ImportError[]
                {
                    new ImportError
                    {
                        ErrorCode = ImportExportServiceErrorCodes.ArchiveInvalidData,
                        ErrorText = $"File is an invalid zip archive"
                    }
                });
            }
            catch (ParseManifestException ex)
            {
                // 错误码：MANIFEST_INVALID
                return ErrorResult(new ImportError[]
                {
                    new ImportError
                    {
                        ErrorCode = ImportExportServiceErrorCodes.ArchiveManifestInvalid,
                        ErrorText = ex.Message,
                        Context = ex
                    }
                });
            }
            catch (ManifestBrokenException ex)
            {
                // 错误码：MANIFEST_BROKEN
                return ErrorResult(new ImportError[]
                {
                    new ImportError
                    {
                        ErrorCode = ImportExportServiceErrorCodes.ArchiveLostData,
                        ErrorText = ex.Message,
                        Context = ex
                    }
                });
            }
            catch (AttachmentNotFoundException ex)
            {
                // 错误码：ZIP_RESOURCE_LOST
                return ErrorResult(new ImportError[]{
                    new ImportError
                    {
                        ErrorCode = ImportExportServiceErrorCodes.ArchiveAttachmentLost,
                        ErrorText = ex.Message,
                        Context = ex
                    }
                });
            }
            catch (ImportServiceException ex)
            {
                // Covers errors raised with a ready-made ImportError, such as the license quota
                // error from CheckLicenseDocumentCount, and passes it through as is.
                return ErrorResult(new ImportError[]
                {
                    ex.Error
                });
            }
            catch (Exception ex)
            {
                // 错误码：UNKNOWN_ERROR
                return ErrorResult(new ImportError[]
                {
                    new ImportError
                    {
                        // Fallback for anything else. The exception message becomes the text and
                        // the exception itself travels as Context.
                        ErrorCode = 100009,
                        ErrorText = ex.Message,
                        Context = ex
                    }
                });
            }
        }

        /// <summary>
        /// 取消导入操作。释放暂存区内存数据
        /// </summary>
        /// <param name="sessionId">导入缓存服务ID</param>
        /// <returns></returns>
        [HttpGet]
        [Route("cancel/{sessionId}")]
        public async Task<ActionResult> Cancel(string sessionId)
        {
            // The route always binds a segment, so this guards only direct calls with a null id.
            if (sessionId == null)
            {
                return BadRequest();
            }

            if (_multipleServers)
            {
                // The cached context lists the Redis keys of every attachment and document
                // resource, so it is read first to know what to delete.
                var cacheBytes = await _redisCacheService.GetAsync(sessionId);
                if (cacheBytes != null)
                {
                    ImportContext2 context = ImportContext2.FromByteArray(cacheBytes);
                    if (context != null)
                    {
                        // The Redis service and the two key lists are captured into locals before
                        // the fire-and-forget task. The task then works from lists taken now and
                        // does not depend on the controller or the cached bytes.
                        var cacheService = _redisCacheService;
                        var attachments = context.Attachments.ToList();
                        var resources = context.DocumentResources.ToList();
                        // Ok is returned without waiting for the deletes. Any failure during
                        // removal is swallowed, so cancelling never reports an error.
                        _ = Task.Run(
                            async () =>
                            {
                                try
                                {
                                    foreach (string attachmentId in attachments)
                                    {
                                        await cacheService.RemoveAsync(attachmentId);
                                    }
                                    foreach (string docResourceId in resources)
                                    {
                                        await cacheService.RemoveAsync(docResourceId);
                                    }
                                    // The session key goes last, so an interrupted cleanup still
                                    // leaves the context that lists the remaining keys.
                                    await cacheService.RemoveAsync(sessionId);
                                }
                                catch
                                {
                                }
                            }
                        );
                    }
                }
            }
            else
            {
                // Removing the entry first means SessionExpiredFunc sees a Manual removal and
                // leaves the cleanup to this call.
                if (_importSession.Remove(sessionId, out var context))
                {
                    ClearContext(ref context);
                }
            }
            // Ok is also returned when the session was unknown or already gone.
            return Ok();
        }

        /// <summary>
        /// Multi-server start. It returns null when the background import was launched, or an
        /// ImportError describing why it was not.
        /// </summary>
        private async Task<ImportError> ProcessImportAsync(string sessionId, IAuditLogService auditLogService, ILicensedPlugins plugins, ICorrelationContextAccessor correlationContextAccessor)
        {
            byte[] cacheBytes = await _redisCacheService.GetAsync(sessionId);
            if (cacheBytes == null)
            {
                return new ImportError
                {
                    ErrorCode = ImportExportServiceErrorCodes.ServiceInvalidId,
                    ErrorText = $"Session <{sessionId}> context doesn't find."
                };
            }

            // A context that cannot be deserialized gets its own error instead of a crash.
            ImportContext2 context2 = ImportContext2.FromByteArray(cacheBytes);
            if (context2 == null)
            {
                return new ImportError
                {
                    ErrorCode = 100090,
                    ErrorText = $"Session <{sessionId}> context deserialize failed."
                };
            }

            // The status switch must succeed before a task is started. A false result returns
            // ImportInProgress instead of starting a second task for the same session.
            if (!context2.SwitchToNewStatus(ImportStatus.Importing, ImportStatus.Uploaded))
            {
                return new ImportError
                {
                    ErrorCode = ImportExportServiceErrorCodes.ImportInProgress,
                    ErrorText = $"Session <{sessionId}> import task is running"
                };
            }

            // The service expands the cached ImportContext2 into a full ImportContext before the
            // request-scoped services are attached.
            ImportContext context = await _importService.BuildImportContextAsync(context2);

            context.AuditLogService = auditLogService;
            context.Plugins = plugins;
            context.CorrelationContextAccessor = correlationContextAccessor;

            // Audit data, and the user through DbUser, are captured from the live request now,
            // because the import itself runs after this request has returned.
            context.AuditLogData = AuditLogData.CreateInstance(context.CorrelationContextAccessor, HttpContext);
            var importLogger = new ImportLogger(context.AuditLogData, ControllerContext?.ActionDescriptor);

            context.Logger = importLogger;
            context.CurrentUser = new DbUser(User);

            ProcessImportingContext context3 = new ProcessImportingContext(context, sessionId);
            // ImportFunc returns a task, so StartNew yields a task of a task. Unwrap gives the
            // inner task, which finishes only when the import does. LongRunning asks for a
            // dedicated thread instead of a pool thread.
            context.ImportTask = Task.Factory.StartNew(context.ImportFunc, context3, TaskCreationOptions.LongRunning).Unwrap();
            return null;
        }

        [HttpGet]
        [Route("process/{sessionId}")]
        [ProducesResponseType(typeof(ImportResult), 200)]
        public async Task<ActionResult> Process(string sessionId, [FromServices]IAuditLogService auditLogService, [FromServices] ILicensedPlugins plugins, [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            // Reported as an ImportResult error rather than a bare 400, so clients parse the same
            // shape as other failures.
            if (sessionId == null)
            {
                return ErrorResult(new ImportError[]
                {
                    new ImportError
                    {
                        ErrorCode = ImportExportServiceErrorCodes.ParameterInvalid,
                        ErrorText = "SessionId is empty"
                    }
                });
            }

            ImportError importError = _multipleServers ? await ProcessImportAsync(sessionId, auditLogService, plugins, correlationContextAccessor) : ProcessImport(sessionId);
            if (importError == null)
            {
                // Success only means the import was started. Clients poll Status for progress and
                // the final results.
                return Json(new ImportResult { Success = true });
            }
            return ErrorResult(new ImportError[] { importError });
        }

        /// <summary>
        /// Single-server start. Like the multi-server version, it returns null on launch or an
        /// ImportError, but here the context comes from the in-memory session map.
        /// </summary>
        private ImportError ProcessImport(string sessionId)
        {
            if (!_importSession.TryGetValue(sessionId, out ImportContext context))
            {
                return new ImportError
                {
                    ErrorCode = ImportExportServiceErrorCodes.ServiceInvalidId,
                    ErrorText = $"Session <{sessionId}> context doesn't find"
                };
            }

            // Same guard as the Redis path: a session can be started only while it is still in the
            // uploaded state.
            if (!context.SwitchToNewStatus(ImportStatus.Importing, ImportStatus.Uploaded))
            {
                return new ImportError
                {
                    ErrorCode = ImportExportServiceErrorCodes.ImportInProgress,
                    ErrorText = $"Session <{sessionId}> import task is running"
                };
            }

            context.AuditLogData = AuditLogData.CreateInstance(context.CorrelationContextAccessor, HttpContext);

            var importLogger = new ImportLogger(context.AuditLogData, ControllerContext?.ActionDescriptor);
            // The global log context is opened here and handed to the continuation below. It is
            // disposed only once the import task ends, not when this request does.
            var logContext = importLogger.InitGlobalLogContext();
            context.Logger = importLogger;
            context.CurrentUser = new DbUser(User);

            ProcessImportingContext context2 = new ProcessImportingContext(context, sessionId);
            Task task = Task.Factory.StartNew(context.ImportFunc, context2, TaskCreationOptions.LongRunning).Unwrap();

            // ImportTask is the continuation, not the raw import task, so Status sees completion
            // only after the expiry has been extended and the log context disposed.
            context.ImportTask = task.ContinueWith((t, state) =>
                {
#pragma warning disable SG002 // 长时间运行线程不应使用泛型线程池 API。
                    // After a successful import the entry gets a fresh hour from now. Results then
                    // stay readable through Status even when the upload happened close to an hour
                    // earlier.
                    if (t.IsCompletedSuccessfully)
                    {
                        if (state is string sessionId && !string.IsNullOrEmpty(sessionId))
                        {
                            _importSession.ChangeExpirationPeriodFromNow(sessionId, TimeSpan.FromHours(1));
                        }
                    }
#pragma warning restore SG002 // 长时间运行线程不应使用泛型线程池 API。

                    logContext?.Dispose();
                    logContext = null;
                    // GetResult rethrows the import's original exception, so a failed import also
                    // faults ImportTask. Its Exception then wraps that original, which
                    // GetImportStatus returns as InnerException.
                    t.GetAwaiter().GetResult();
                }, sessionId);

            return null;
        }

        /// <summary>
        /// In-memory status poll. It returns code 0 with progress while running, 1 with
        /// per-document and per-setting results on success, and 2 with the exception on failure.
        /// </summary>
        private ActionResult GetImportStatus(
            string sessionId,
            IStorageSession session,
            IAuditLogService auditLogService,
            CorrelationId.Abstractions.ICorrelationContextAccessor correlationContextAccessor
        )
        {
            // Unknown, cancelled, cleared or expired sessions all answer 404.
            if (!_importSession.TryGetValue(sessionId, out ImportContext context))
            {
                return NotFound();
            }

            // A session that was uploaded but never started also reports in progress, because
            // ImportTask stays null until Process runs.
            if (context.ImportTask == null || !context.ImportTask.IsCompleted)
            {
                // Status is 1 while settings are not yet imported and 2 once they are. Progress is
                // finished documents over all documents, rounded to two places: 2 of 3 gives 0.67.
                return Json(new
                {
                    Code = 0,
                    InProgress = true,
                    Status = context.SettingStatus != ImportStatus.Imported ? 1 : 2,
                    Progress = Math.Round((double)context.Result.Keys.Count / context.Docs.Count, 2),
                });
            }

            if (context.ImportTask.IsCompletedSuccessfully)
            {
                var docMap = context.Docs.ToDictionary(r => r.Id);
                var setMap = context.Sets.ToDictionary(r => r.Id);

                // Sets that are both of type "sys-cat" and named with a leading "$" get no audit
                // entry. A "sys-cat" set named "Reports", or any other type, is logged when its
                // import succeeded.
                foreach (var set in context.Sets.Where(s => (s.Type != "sys-cat") || !s.Name.StartsWith("$")))
                {
                    context.Result2.TryGetValue(set.Id, out var importResult);
                    if (importResult.Success)
                    {
                        // Settings of type "sys-conf-ui" are logged under the fixed name "System"
                        // instead of their own name.
                        AuditLogImpl.AddDocumentAuditLog(
                            session,
                            auditLogService,
                            HttpContext,
                            actionType: "System Settings Import",
                            documentId: set.Id,
                            documentName: (set.Type == "sys-conf-ui") ? "System" : set.Name,
                            documentType: set.Type,
                            documentVersion: null,
                            requestId: correlationContextAccessor.CorrelationContext.CorrelationId,
                            link: null,
                            description: "System settings imported successfully"
                        );
                    }
                }

                // On success the context is left in the map until its extended expiry, so repeated
                // polls return the same results.
                return Json(new
                {
                    Code = 1,
                    Docs = context.Result
                        .Where(d => d.Value.Document == null || d.Value.Document.Value.IsSystemReserved != true)
                        .ToDictionary(
                            r => r.Key,
                            r => new
                            {
                                r.Value.Success,
                                r.Value.Operation,
                                r.Value.Error,
                                doc = new
                                {
                                    id = r.Value.Document?.Id ?? docMap[r.Key].Id,
                                    title = r.Value.Document?.Value?.Title ?? docMap[r.Key].Title,
                                    docType = r.Value.Document?.Value?.DocumentType ?? docMap[r.Key].DocumentType,
                                    fileExt = r.Value.Document?.Value?.FileExt ?? docMap[r.Key].FileExt,
                                    contentType = r.Value.Document?.Value?.ContentType ?? docMap[r.Key].ContentType,
                                    createdBy = r.Value.Document?.Value?.CreatorName,
                                    modifiedBy = r.Value.Document?.Value?.ModifierName,
                                    created = Utils.FixToLocalTime(r.Value.Document?.Created),
                                    modified = Utils.FixToLocalTime(r.Value.Document?.Modified)
                                }
                            }),
                    Sets = context.Result2.ToDictionary(
                        r => r.Key,
                        r => new
                        {
                            r.Value.Success,
                            r.Value.Error,
                            setting = new
                            {
                                id = r.Value.Setting?.Id ?? setMap[r.Key].Id,
                                name = r.Value.Setting?.Name ?? setMap[r.Key].Name,
                                type = r.Value.Setting?.Type ?? setMap[r.Key].Type,
                                items = r.Value.Setting?.Items ?? setMap[r.Key].Items,
                            }
                        })
                });
            }

            // A failed import is removed and cleared right away, so the next poll for it answers
            // 404.
            if (_importSession.Remove(sessionId, out var removedContext))
            {
                ClearContext(ref removedContext);
            }
            return Json(new
            {
                Code = 2,
                Ex = context.ImportTask.Exception.InnerException
            });
        }

        /// <summary>
        /// Redis status poll. Its codes match GetImportStatus, but progress, results and failure
        /// details come from separate keys derived from the session id.
        /// </summary>
        private async Task<IActionResult> GetImportStatusAsync(
            string sessionId,
            IStorageSession session,
            IAuditLogService auditLogService,
            CorrelationId.Abstractions.ICorrelationContextAccessor correlationContextAccessor
        )
        {
            // The session key is gone when the session was never created, was cancelled, or was
            // already cleaned after completion.
            var cacheBytes = await _redisCacheService.GetAsync(sessionId);
            if (cacheBytes == null)
            {
                _logger?.LogInformation($"No status data found for the importing session '{sessionId}'.");
                return NotFound();
            }

            ImportContext2 context = ImportContext2.FromByteArray(cacheBytes);
            if (context == null)
            {
                var errorText = $"Failed to deserialize the import context for importing session '{sessionId}'.";
                _logger?.LogInformation(errorText);
                return BadRequest(new
                {
                    ErrorCode = 100090,
                    ErrorText = errorText
                });
            }

            // The first byte of the completion flag drives the branch below. A missing flag or 0
            // means still running, 1 means finished successfully, and any other value means
            // failed.
            string flagKey = ImportExportUtils.CompleteFlagKey(sessionId);
            var flagBytes = await _redisCacheService.GetAsync(flagKey);
            if (flagBytes == null || flagBytes[0] == 0)
            {
                double progress = 0;
                var resultsKey = ImportExportUtils.DocResultsKey(sessionId);
                var resultsBytes = await _redisCacheService.GetAsync(resultsKey);
                if (resultsBytes != null)
                {
                    var resultIds = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(resultsBytes));
                    // Progress counts the document result keys written so far. For example, 3 ids
                    // for 4 documents gives 0.75, and no list yet gives 0.
                    progress = Math.Round((double)resultIds.Count / context.Docs.Count, 2);
                }

                return Json(new
                {
                    Code = 0,
                    InProgress = true,
                    Status = context.SettingStatus != ImportStatus.Imported ? 1 : 2,
                    Progress = progress,
                });
            }

            if (flagBytes[0] == 1)
            {
                var setRstsKey = ImportExportUtils.SetResultsKey(sessionId);
                var setRstsBytes = await _redisCacheService.GetAsync(setRstsKey);
                // The list holds the Redis keys of the individual setting results, not setting
                // ids, so each key is fetched on its own. A missing entry maps to null.
                List<string> setIds = setRstsBytes != null ? JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(setRstsBytes)) : new List<string>();
                var sets = setIds.ToDictionary(
                    id => id,
                    id =>
                    {
                        var bytes = _redisCacheService.Get(id);
                        if (bytes == null)
                        {
                            return null;
                        }

                        return JsonConvert.DeserializeObject<SettingImportResult>(Encoding.UTF8.GetString(bytes));
                    }
                );
                if (context.Sets != null)
                {
                    foreach (var set in context.Sets.Where(s => (s.Type != "sys-cat") || !s.Name.StartsWith("$")))
                    {
                        // Results are keyed by SetResultKey, so the lookup rebuilds that key from
                        // the setting id. A missing or failed result writes no audit entry.
                        sets.TryGetValue(ImportExportUtils.SetResultKey(sessionId, set.Id), out var importResult);
                        if (importResult != null && importResult.Success)
                        {
                            AuditLogImpl.AddDocumentAuditLog(
                                session,
                                auditLogService,
                                HttpContext,
                                actionType: "System Settings Import",
                                documentId: set.Id,
                                documentName: (set.Type == "sys-conf-ui") ? "System" : set.Name,
                                documentType: set.Type,
                                documentVersion: null,
                                requestId: correlationContextAccessor.CorrelationContext.CorrelationId,
                                link: null,
                                description: "System settings imported successfully"
                            );
                        }
                    }
                }

                // Both maps are keyed by the same result keys as docs and sets, so each result can
                // fall back to the manifest entry it belongs to.
                var docMap = context.Docs != null ? context.Docs.ToDictionary(d => ImportExportUtils.DocResultKey(sessionId, d.Id)) : new Dictionary<string, ExportDocument2>();
                var setMap = context.Sets != null ? context.Sets.ToDictionary(s => ImportExportUtils.SetResultKey(sessionId, s.Id)) : new Dictionary<string, Setting>();

                var docRstsKey = ImportExportUtils.DocResultsKey(sessionId);
                var docRstsBytes = await _redisCacheService.GetAsync(docRstsKey);
                List<string> docIds = docRstsBytes != null ? JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(docRstsBytes)) : new List<string>();
                var docs = docIds.ToDictionary(
                    id => id,
                    id =>
                    {
                        var bytes = _redisCacheService.Get(id);
                        if (bytes == null)
                        {
                            return null;
                        }

                        return DocumentImportResult2.FromByteArray(bytes);
                    }
                );
                List<string> attIds = context.Attachments != null ? context.Attachments.ToList() : new List<string>();
                List<string> resIds = context.DocumentResources != null ? context.DocumentResources.ToList() : new List<string>();

                // Cleanup runs without being awaited, so the response is not delayed. The flag and
                // session keys go last, which keeps a concurrent poll from finding a half-removed
                // session that still looks live.
                _ = Task.Run(
                    async () =>
                    {
                        foreach (string setId in setIds)
                        {
                            await _redisCacheService.RemoveAsync(setId);
                        }
                        await _redisCacheService.RemoveAsync(setRstsKey);

                        foreach (string docId in docIds)
                        {
                            await _redisCacheService.RemoveAsync(docId);
                        }
                        await _redisCacheService.RemoveAsync(docRstsKey);

                        foreach (string attachmentId in attIds)
                        {
                            await _redisCacheService.RemoveAsync(attachmentId);
                        }
                        foreach (string docResourceId in resIds)
                        {
                            await _redisCacheService.RemoveAsync(docResourceId);
                        }

                        await _redisCacheService.RemoveAsync(flagKey);
                        await _redisCacheService.RemoveAsync(sessionId);
                    }
                );

                // The response is built from the dictionaries read above, so it is unaffected by
                // the deletes running in parallel. Polls made after cleanup finishes answer 404.
                return Json(new
                {
                    Code = 1,
                    Docs = docs
                        .Where(d => d.Value.Id == null || d.Value.IsSystemReserved != true)
                        .ToDictionary(
                            r => r.Key,
                            r => new
                            {
                                r.Value.Success,
                                r.Value.Operation,
                                r.Value.Error,
                                doc = new
                                {
                                    id = r.Value.Id ?? (docMap.TryGetValue(r.Key, out var d) ? d.Id : null),
                                    title = r.Value.Title ?? (docMap.TryGetValue(r.Key, out d) ? d.Title : null),
                                    docType = r.Value.DocumentType ?? (docMap.TryGetValue(r.Key, out d) ? d.DocumentType : null),
                                    fileExt = r.Value.FileExt ?? (docMap.TryGetValue(r.Key, out d) ? d.FileExt : null),
                                    contentType = r.Value.ContentType ?? (docMap.TryGetValue(r.Key, out d) ? d.ContentType : null),
                                    createdBy = r.Value.CreatedBy,
                                    modifiedBy = r.Value.ModifiedBy,
                                    created = Utils.FixToLocalTime(r.Value.Created),
                                    modified = Utils.FixToLocalTime(r.Value.Modified)
                                }
                            }),
                    Sets = sets.ToDictionary(
                        r => r.Key,
                        r => new
                        {
                            r.Value.Success,
                            r.Value.Error,
                            setting = new
                            {
                                id = r.Value.Setting?.Id ?? (setMap.TryGetValue(r.Key, out var s) ? s.Id : null),
                                name = r.Value.Setting?.Name ?? (setMap.TryGetValue(r.Key, out s) ? s.Name : null),
                                type = r.Value.Setting?.Type ?? (setMap.TryGetValue(r.Key, out s) ? s.Type : null),
                                items = r.Value.Setting?.Items ?? (setMap.TryGetValue(r.Key, out s) ? s.Items : null),
                            }
                        })
                });
            }

            // Any flag value other than 0 or 1 lands here. The failure details are read from their
            // own key and returned as parsed JSON.
            var exBytesKey = ImportExportUtils.ExceptionKey(sessionId);
            var exBytes = await _redisCacheService.GetAsync(exBytesKey);
            if (exBytes == null)
            {
                // A failed flag without stored details still answers code 2, with a generic
                // message instead of an exception object.
                var errorText = $"Unknown error occurs when importing documents with session '{sessionId}'.";
                _logger?.LogInformation(errorText);
                return Json(new
                {
                    Code = 2,
                    Ex = errorText
                });
            }

            string exJsonString = Encoding.UTF8.GetString(exBytes);
            object exObj = JsonConvert.DeserializeObject(exJsonString);
            _logger?.LogInformation($"Error occurs when importing documents with session '{sessionId}', error information: {Environment.NewLine} {exJsonString}");
            return Json(new
            {
                Code = 2,
                Ex = exObj
            });
        }

        [HttpGet]
        [Route("status/{sessionId}")]
        public async Task<IActionResult> Status(string sessionId, [FromServices] IStorageSession session, [FromServices] IAuditLogService auditLogService, [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            // Returns a bare 400, unlike Process, which wraps the same condition in an
            // ImportResult.
            if (sessionId == null)
            {
                return BadRequest();
            }

            IActionResult actionResult;
            // The scoped storage session, audit service and correlation accessor are passed down
            // so successful setting imports can be audit-logged while results are read.
            if (_multipleServers)
            {
                var result = await GetImportStatusAsync(sessionId, session, auditLogService, correlationContextAccessor);
                actionResult = result;
            }
            else
            {
                actionResult = GetImportStatus(sessionId, session, auditLogService, correlationContextAccessor);
            }
            return actionResult;
        }

        /// <summary>
        /// 显示ImportResult(false)信息
        /// </summary>
        /// <param name="errors">指定ImportResult的errors信息</param>
        /// <returns></returns>
        private ActionResult ErrorResult(ImportError[] errors)
        {
            // Every error response shares this shape. SessionId, Documents and Settings stay null,
            // so clients should check Success before reading them.
            return Json(new ImportResult
            {
                Success = false,
                Errors = errors
            });
        }

        /// <summary>
        /// 清理ImportContext正在占用的内存数据
        /// </summary>
        /// <param name="context">当前的ImportContext</param>
        private void ClearContext(ref ImportContext context)
        {
            // Each attachment is cleared and closed before the map itself is emptied.
            foreach (var att in context.Attachment.Values)
            {
                att.Clear();
                att.Close();
            }
            context.Attachment.Clear();
            context.DocumentResource.Clear();

            // The document, reference and setting collections may already be null. Each one is
            // emptied and then set to null.
            if (context.Docs != null)
            {
                context.Docs.Clear();
                context.Docs = null;
            }
            if (context.Refs != null)
            {
                context.Refs.Clear();
                context.Refs = null;
            }
            if (context.Sets != null)
            {
                context.Sets.Clear();
                context.Sets = null;
            }

            // Dropping the delegate and nulling the caller's variable through ref means the caller
            // cannot keep using the cleared context.
            context.ImportFunc = null;
            context = null;
        }

        /// <summary>
        /// Eviction callback for the in-memory sessions. Manual removals are left to the code that
        /// removed the entry, while timed-out entries are cleared or kept alive.
        /// </summary>
        private void SessionExpiredFunc(string session, ImportContext context, ExpirationDictionaryRemovalReason reason)
        {
            if (reason == ExpirationDictionaryRemovalReason.Manual)
            {
                return;
            }

            // An import still running at expiry is put back for another hour instead of being torn
            // down. Its data is cleared only at a later expiry when the task has finished or never
            // started.
            if (context.ImportTask != null && !context.ImportTask.IsCompleted)
            {
                _importSession.Add(session, context, SessionExpiredFunc, TimeSpan.FromHours(1));
            }
            else
            {
                ClearContext(ref context);
            }
        }
    }
}
