/*
 * Runs one scheduled report export and keeps the exported bytes in memory for the host to stream
 * out later. RunAsync reads the bound Payload and picks a path. With a session id, the report is
 * rebuilt from a stored session snapshot and its captured data. Otherwise the document is loaded
 * by DocumentId and processed with payload parameters and user functions. Both paths set the
 * scope's token cache and the thread culture, then render, prerender and export into the _stream
 * field. ResponseTo copies that buffer and Dispose closes it, so RunAsync must complete on the
 * same instance before ResponseTo is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Scripting;
using Grapecity.Enterprise.ReportingPayloads.Worker;
using Grapecity.Enterprise.ReportingWorker.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using Grapecity.Enterprise.ReportingWorker.Controllers.RenderHelpers;
using Grapecity.Enterprise.ReportingWorker.UserFunctions;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Features;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Worker;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.ReportingPayloads.Worker.Export;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Export;
using GrapeCity.ActiveReports.Rendering;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Worker.Rendering;
using Grapecity.Enterprise.WorkerApp;
using InvalidParametersException = Grapecity.Enterprise.ReportingPayloads.Worker.Export.InvalidParametersException;

namespace Grapecity.Enterprise.ReportingWorker.Services
{
    /// <summary>
    /// Payload and _stream are instance state, so the run that fills the buffer and the ResponseTo
    /// call that reads it must use the same object.
    /// </summary>
    public class ReportingExportWorkerTaskRunner : IWorkerTaskRunner, IDisposable, ISupportStreams, IPayloadBinding<SchedulingExportPayload>
    {
        private readonly ILogger<ReportingExportWorkerTaskRunner> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IFontsFactoryManager _fontsFactoryManager;
        private readonly IUserFunctionsService _userFunctionsService;

        /// <summary>
        /// Export buffer, assigned a new MemoryStream by each export path before writing and left
        /// null until a path reaches that point.
        /// </summary>
        private Stream _stream;

        public ReportingExportWorkerTaskRunner(
            ILogger<ReportingExportWorkerTaskRunner> logger,
            IFontsFactoryManager fontsFactoryManager,
            IServiceScopeFactory serviceScopeFactory,
            IUserFunctionsService userFunctionsService)
        {
            _logger = logger;
            _fontsFactoryManager = fontsFactoryManager;
            _serviceScopeFactory = serviceScopeFactory;
            _userFunctionsService = userFunctionsService;
        }

        /// <summary>
        /// Export request bound by the host; RunAsync dereferences it directly, so it must be set
        /// before running.
        /// </summary>
        public SchedulingExportPayload Payload { get; set; }

        /// <summary>
        /// Turns any failure into a fail response. Exceptions that are not ReportingWorkerException
        /// are wrapped in UnknownInitException, so the DTO always receives a worker exception.
        /// IncludeFields makes public fields of the DTO appear in the JSON along with its
        /// properties. The message is logged at error level and the full exception at debug level.
        /// </summary>
        private async Task<TaskResponseMessage> Error(TaskSimpleRequestMessage task, Exception ex)
        {
            _logger.LogError("Failed to export. Reason: {0}", ex.Message);
            _logger.LogDebug("Reason (extended): {0}", ex);
            ReportingWorkerException exToThrow = (ex as ReportingWorkerException) ?? new UnknownInitException(ex);
            var exceptionDTO = new ReportingWorkerExceptionDTO(exToThrow);

            var options = new JsonSerializerOptions { IncludeFields = true };
            return await Task.FromResult(task.CreateFailResponse(new TaskError
            {
                Message = exceptionDTO.Message,
                Exception = JsonSerializer.Serialize(exceptionDTO, options)
            }));
        }

        public async Task<TaskResponseMessage> RunAsync(TaskSimpleRequestMessage task, CancellationToken token)
        {
            _logger.LogInformation("Exporting document " + task.DocumentId);
            _logger.LogDebug("Started exporting document {0}", task.DocumentId);

            // A non-empty session id selects the snapshot path, which passes the snapshot's stored
            // data to rendering; an empty or null id loads and processes the document by
            // DocumentId.
            if (!string.IsNullOrEmpty(Payload.SessionId))
            {
                return await ExportReportFromSnapshot(task, token);
            }

            return await ExportReport(task, token);
        }

        private async Task<TaskResponseMessage> ExportReportFromSnapshot(TaskSimpleRequestMessage task, CancellationToken token)
        {
            // An unknown export format yields null and is reported before any scope is created or
            // server request is made.
            var extensionConfig = ExportController.GetExtensionConfig(new[] { Payload.ExportFormat });
            if (extensionConfig == null)
                return await Error(task, new UnknownRenderingExtensionException(Payload.ExportFormat));

            // The task token is stored in the scope's cache before the scope's server is resolved
            // and used; the scope disposes both when the method returns.
            using var scope = _serviceScopeFactory.CreateScope();
            var tokenCache = scope.ServiceProvider.GetService<ITokenCache>();
            if (tokenCache != null)
            {
                tokenCache.SetToken(task.Token);
            }

            var server = scope.ServiceProvider.GetService<IBackendServer>();

            // Without the culture feature, the thread keeps whatever culture it already had while
            // the report is formatted.
            var feature = task.Features.Get<TaskCultureFeature>();
            if (feature != null)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = feature.Culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = feature.UICulture;
            }

            // Because the path begins with a slash, it replaces any path in server.Url and keeps
            // only its scheme, host and port.
            var resourceRootUri = new Uri(server.Url, $"/api/reporting/session/{Payload.SessionId}/resource/snapshot.json");

            var resultResponse = await server.Get(resourceRootUri);
            ReportSnapshot snapshot;
            // The response stream is disposed right after Load, so Load must read everything it
            // needs while the stream is open.
            await using (var resultStream = await resultResponse.Content.ReadAsStreamAsync(token))
            {
                snapshot = ReportSnapshot.Load(resultStream);
            }

            ReferencesCollectorContract referencesCollector;
            // This relative URI resolves against the snapshot URI, replacing its last segment, so
            // both files come from the same session resource folder.
            using (var referencesResponse = await server.Get(new Uri(resourceRootUri, "referencesStorage.json")))
            {
                await using var referencesStream = await referencesResponse.Content.ReadAsStreamAsync(token);
                // Null options mean default System.Text.Json settings, where property names match
                // case-sensitively.
                referencesCollector = await JsonSerializer.DeserializeAsync<ReferencesCollectorContract>(referencesStream, (JsonSerializerOptions)null, token);
            }

            // The same locator is passed to template loading, Render and Prerender, so every
            // resource lookup uses the snapshot's reference map rooted at RootKey.
            var resourceLocator = new BelrovanSnapshotResourceLocator(server, new GrapeCity.ActiveReports.DefaultResourceLocator(), ReferencesCollectorImpl.ToReferencesCollector(referencesCollector), referencesCollector.RootKey);

            GrapeCity.ActiveReports.PageReportModel.Report report;
            using (var sr = new StringReader(snapshot.Template))
            {
                report = GrapeCity.ActiveReports.Rdl.Persistence.PersistenceFilter.Load(sr, resourceLocator, true);
            }

            _logger.LogDebug("Just finished loading of the report {0}", report.Name);

            var documentName = report.Name;
            // The "Report" fallback is used for logging only; the returned FileName below uses
            // report.Name as it is.
            var displayFileName = string.IsNullOrEmpty(documentName) ? "Report" : documentName;
            _logger.LogInformation("File name: " + displayFileName + ", export extension: " + extensionConfig.ContentType);

            // Each stored key/value pair becomes a data parameter, converted with the report's
            // parameter definitions.
            var spsParameters = snapshot.Parameters.Select(
                kv => ReportControllerImpl.MakeDataParameter(kv.Key, kv.Value, report.ReportParameters)).ToArray();

            var reportInformationService = new ReportInformationService
            { ReportName = report.Name, UserID = task.GetUser().FriendlyName };

            string dynamicFileName = null;

            try
            {
                // Payload settings override the format defaults, and the merged settings then
                // drive the extension config, the timestamp, prerendering, the file-name template
                // and export, in that order.
                var settings = ExportController.GetOverridenSettings(extensionConfig.DefaultSettings,
                    Payload?.Settings);

                extensionConfig = ExportController.GetOverridenExtensionConfig(extensionConfig, settings);
                report = ExportController.AddTimestamp(report, settings);

                // Fonts are resolved through the references of the snapshot's root document.
                var fontsFactory = _fontsFactoryManager.MakeBelrovanFontsFactory(server, referencesCollector.ReferencesMap[referencesCollector.RootKey]);
                var config = ArConfig.CreateDataTreeConfig(task.Token, server);

                // A missing action list becomes an empty array, so Render and Prerender never
                // receive null actions.
                var actions = Payload.InteractiveActions?.Select(a => (GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey)a).ToArray() ?? Array.Empty<GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey>();

                var (doc, dataSnapshot) = ExportController.Render(report, snapshot?.Data, spsParameters, actions, resourceLocator, token, config, null, reportInformationService);

                // If there is no data and SkipEmptyReport=true
                if (Payload.SkipEmptyReport && !dataSnapshot.HasData())
                {
                    // Skipping still counts as success. The result carries RenderingSkipped and no
                    // FileName, and on this path no buffer has been created yet.
                    var notHandled = task.CreateSuccessResponse();
                    notHandled.Result.Add("RenderingSkipped", true);
                    return await Task.FromResult(notHandled);
                }

                // The provider writes into the new buffer and is given the report name and the
                // format's file extension.
                _stream = new MemoryStream();
                var provider = new WebStreamProvider(new WriteOnlyStreamWrapper(_stream), token, report.Name, extensionConfig.FileExtension);
                // Prerender may return a different document; it replaces doc, so the file-name
                // template and export both work on the prerendered result.
                doc = extensionConfig.Prerender(doc, settings, snapshot?.Data, spsParameters, actions, resourceLocator, token, config, null, reportInformationService);

                // A string FilenameTemplate setting builds a name from the report and the
                // prerendered document; without it, the response falls back to report.Name.
                if (Utils.TryGetValue<string>(settings, "FilenameTemplate", out var filenameTemplate))
                {
                    dynamicFileName = ReportFilenameBuilder.Build(report, doc, filenameTemplate, fontsFactory, token);
                }

                extensionConfig.Export(doc, provider, settings, fontsFactory, token);
            }
            catch (Exception ex)
            {
                // Any failure from settings through export is wrapped in UnknownInitException,
                // even when it already was a worker exception.
                return await Error(task, new UnknownInitException(ex));
            }

            _logger.LogDebug("Finished exporting document from {0}", Payload.ResourceRootURI);

            var response = task.CreateSuccessResponse();
            // The extension is appended exactly as configured; for example, the name Sales with
            // extension .pdf gives Sales.pdf.
            response.Result.Add("FileName", (dynamicFileName ?? report.Name) + extensionConfig.FileExtension);
            return await Task.FromResult(response);
        }

        /// <summary>
        /// Loads the report from the server and applies payload parameters and user functions
        /// through a ReportProcessor. It then follows the snapshot path's render, skip, prerender
        /// and export steps, with a license check added after rendering.
        /// </summary>
        private async Task<TaskResponseMessage> ExportReport(TaskSimpleRequestMessage task, CancellationToken token)
        {
            var extensionConfig = ExportController.GetExtensionConfig(new[] { Payload.ExportFormat });
            if (extensionConfig == null)
                return await Error(task, new UnknownRenderingExtensionException(Payload.ExportFormat));

            using var scope = _serviceScopeFactory.CreateScope();
            var tokenCache = scope.ServiceProvider.GetService<ITokenCache>();
            if (tokenCache != null)
            {
                tokenCache.SetToken(task.Token);
            }

            var server = scope.ServiceProvider.GetService<IBackendServer>();

            var feature = task.Features.Get<TaskCultureFeature>();
            if (feature != null)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = feature.Culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = feature.UICulture;
            }

            GrapeCity.ActiveReports.PageReportModel.Report report;
            DocumentDescription description;
            BelrovanResourceLocator resourceLocator;
            // Load failures are classified as a missing file, a document API failure carrying its
            // message, or anything else as unable to load. C# requires the specific clauses to
            // come before the general one.
            try
            {
                (report, description, resourceLocator) = await ExportController.GetReportAsync(task.DocumentId, server);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                return await Error(task, new Grapecity.Enterprise.ReportingPayloads.Worker.Rendering.FileNotFoundException(task.DocumentId, ex));
            }
            catch (InternalDocumentApiException ex)
            {
                return await Error(task, new InternalDocumentApiFailCheckException(ex.ErrorMessage, ex));
            }
            catch (Exception ex)
            {
                return await Error(task, new UnableToLoadFileException(task.DocumentId, ex));
            }

            _logger.LogDebug("Just finished loading of the report {0}", report.Name);

            var config = ArConfig.CreateDataTreeConfig(task.Token, server);
            // The loader is disposed only when the method returns, after Prerender and export have
            // used the custom context built from it.
            using var assemblyLoader = new AssemblyLoader();

            // Each entry's key becomes the Language and its value the Code; with no user functions
            // in the payload this is null, not an empty array.
            var userFunctions = Payload?.UserFunctions?.Select(uf => new SourceCode
            { Type = SourceCodeType.UserFunction, Code = uf.Value, Language = uf.Key }).ToArray();

            // The payload's allowed claims and the task's claims are both passed in, so user
            // functions run in a context tied to the requesting task.
            var customContext = ArConfig.PopulateCustomContext(_userFunctionsService, Payload?.AllowedClaims, task.Claims, assemblyLoader, server, report, userFunctions);
            var processor = new ReportProcessor(report, null, config, customContext, null, null);

            // A false result aborts with InvalidParametersException before anything is rendered.
            if (!ReportControllerImpl.ApplyParameters(processor.Parameters, Payload?.Parameters))
                return await Error(task, new InvalidParametersException());

            // A non-empty title renames the report, so the information service, the provider and
            // the returned FileName all use the title.
            if (!string.IsNullOrEmpty(description.Title))
            {
                report.Name = description.Title;
            }

            // Parameters are sorted first, and each value current after ApplyParameters becomes a
            // DataParameter.
            var parameters = ReportControllerImpl.SortParameters(processor.Parameters)
                .Select(p => new DataParameter(p.Name, p.CurrentValue)).ToArray();

            var reportInformationService = new ReportInformationService
            { ReportName = report.Name, UserID = task.GetUser().FriendlyName };

            string dynamicFileName = null;

            try
            {
                var settings = ExportController.GetOverridenSettings(extensionConfig.DefaultSettings,
                    Payload?.Settings);

                // The email-body overrides are applied after the payload settings, so they take
                // precedence over both the payload and the defaults.
                if (Payload.IsEmailBody)
                {
                    settings = ExportController.GetOverrideEmailBodySettings(settings);
                }

                extensionConfig = ExportController.GetOverridenExtensionConfig(extensionConfig, settings);
                report = ExportController.AddTimestamp(report, settings);

                // This path creates the buffer before rendering, so a skipped run still leaves an
                // empty buffer behind.
                _stream = new MemoryStream();
                var fontsFactory = _fontsFactoryManager.MakeBelrovanFontsFactory(server, description.References);

                var actions = Payload.InteractiveActions?.Select(a => (GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey)a).ToArray() ?? Array.Empty<GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey>();

                var (doc, dataSnapshot) = ExportController.Render(report, null, parameters, actions, resourceLocator, token, config, customContext, reportInformationService);

                // An exception thrown by the license check is caught below and reported through
                // UnknownInitException.
                LicenseChecker.CheckLicenseStatus(doc, task.Claims);

                // If there is no data and SkipEmptyReport=true
                if (Payload.SkipEmptyReport && !dataSnapshot.HasData())
                {
                    var notHandled = task.CreateSuccessResponse();
                    notHandled.Result.Add("RenderingSkipped", true);
                    return await Task.FromResult(notHandled);
                }

                var provider = new WebStreamProvider(new WriteOnlyStreamWrapper(_stream), token, report.Name, extensionConfig.FileExtension);
                // Data is passed as null here because it comes from processing the report rather
                // than from a stored snapshot.
                doc = extensionConfig.Prerender(doc, settings, null, parameters, actions, resourceLocator, token, config, customContext, reportInformationService);

                if (Utils.TryGetValue<string>(settings, "FilenameTemplate", out var filenameTemplate))
                {
                    dynamicFileName = ReportFilenameBuilder.Build(report, doc, filenameTemplate, fontsFactory, token);
                }

                extensionConfig.Export(doc, provider, settings, fontsFactory, token);
            }
            catch (Exception ex)
            {
                return await Error(task, new UnknownInitException(ex));
            }

            _logger.LogDebug("Finished exporting a document from {0}", task.DocumentId);

            var response = task.CreateSuccessResponse();
            response.Result.Add("FileName", (dynamicFileName ?? report.Name) + extensionConfig.FileExtension);
            return await Task.FromResult(response);
        }

        public async Task ResponseTo(Stream stream, CancellationToken token)
        {
            // Export leaves the position at the end of the written bytes, so the buffer is rewound
            // to copy all of it to the caller.
            _stream.Position = 0;
            await _stream.CopyToAsync(stream, token);
        }

        public void Dispose()
        {
            // The null check covers instances whose runs never reached buffer creation.
            _stream?.Close();
        }
    }
}
