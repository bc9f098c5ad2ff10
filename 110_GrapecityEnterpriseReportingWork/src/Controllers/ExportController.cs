/*
 * Serves HTTP export requests that turn a stored report, or a captured report snapshot, into a
 * file in one of the registered formats. Each action picks an ExtensionConfig, loads the
 * definition through the backend server, prepares parameters, custom context and merged settings,
 * then gives DoLRTRendering a closure that renders data and layout with Render, runs the format's
 * Prerender, checks the license and calls the format's Export delegate. The job store runs that
 * closure with the current Response. Settings travel as string pairs that each Export method
 * parses for its own keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using Grapecity.Enterprise.LongRunningTask;
using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;
using Grapecity.Enterprise.ReportingPayloads.Worker;
using Grapecity.Enterprise.ReportingPayloads.Worker.Export;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Export;
using Grapecity.Enterprise.ReportingPayloads.Worker.Rendering;
using InvalidParametersException = Grapecity.Enterprise.ReportingPayloads.Worker.Export.InvalidParametersException;
using Grapecity.Enterprise.ReportingWorker.Controllers.RenderHelpers;
using Grapecity.Enterprise.ReportingWorker.UserFunctions;
using Grapecity.Enterprise.WorkerApp;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Core.Export.Word;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Export.Image.Page;
using GrapeCity.ActiveReports.Export.Pdf.Page;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    [Route("api/[controller]")]
    [Authorize]
    public partial class ExportController : Controller
    {
        private readonly ILogger<ExportController> _logger;
        private readonly IUserFunctionsService _userFunctionsService;
        /// <summary>
        /// Builds, per document, the fonts factory that every Export delegate and the file name
        /// builder receive.
        /// </summary>
        private IFontsFactoryManager _fontsFactoryManager { get; }

        public ExportController(IFontsFactoryManager fontsFactoryManager,
            [FromServices] ILogger<ExportController> logger,
            [FromServices] IUserFunctionsService userFunctionsService)
        {
            _fontsFactoryManager = fontsFactoryManager;
            _logger = logger;
            _userFunctionsService = userFunctionsService;
        }
        
        /// <summary>
        /// Loads a report definition with its document description and a resource locator that
        /// resolves references through the backend server. Ids accepted by
        /// Utils.TryParseTemporaryId are read from the store endpoint as a JSON document; all
        /// others go through the document API. The locator is returned so callers render with the
        /// same one that loaded the report.
        /// </summary>
        internal static async Task<(Report report, DocumentDescription documentDescription, BelrovanResourceLocator resourceLocator)> GetReportAsync(string id,
            IBackendServer server)
        {
            Report report;

            if (Utils.TryParseTemporaryId(id, out var tempId))
            {
                using var response = await server.Get(new Uri("/api/store/auth/" + tempId, UriKind.Relative));
                using var dataStream = await response.Content.ReadAsStreamAsync();
                using var documentJson = await JsonSerializer.DeserializeAsync<JsonDocument>(dataStream);
                
                // The store document must carry a Description object and a Report property; either
                // one missing raises FileFormatException, which Export reports as 404.
                if (!documentJson.RootElement.TryGetProperty("Description", out var descriptionJson))
                {
                    throw new FileFormatException($"Can't get report description from local store document ({id})");
                }
                
                if (!documentJson.RootElement.TryGetProperty(ExportController.DefaultReportName, out var dataJson))
                {
                    throw new FileFormatException($"Can't get report string from local store document ({id})");
                }

                var documentDescription = JsonSerializer.Deserialize<DocumentDescription>(descriptionJson);
                var resourceLocator = new BelrovanResourceLocator(server, new DefaultResourceLocator(), ReferencesCollector.MakeReferencesCollector(), documentDescription);
                // System.Text.Json reads a byte[] from a base64 string, so the Report property
                // holds the encoded definition bytes, read back as text below.
                var rdlReport = JsonSerializer.Deserialize<byte[]>(dataJson);
                
                using var memoryStream = new MemoryStream(rdlReport);
                using var streamReader = new StreamReader(memoryStream);
                report = PersistenceFilter.Load(streamReader, resourceLocator);
                return (report, documentDescription, resourceLocator);
            }

            {
                // The description is fetched first because it is passed both to the locator and to
                // BelrovanPatcher, which wraps the raw stream before PersistenceFilter parses it.
                var documentDescription = await server.GetDocumentDescription(id);
                var resourceLocator = new BelrovanResourceLocator(server, new DefaultResourceLocator(), ReferencesCollector.MakeReferencesCollector(), documentDescription);

                using var response = await server.ReadDocument(id);
                using var stream = await response.Content.ReadAsStreamAsync();
                using var reader = new StreamReader(BelrovanPatcher.Patch(stream, documentDescription));

                report = PersistenceFilter.Load(reader, resourceLocator);
                
                return (report, documentDescription, resourceLocator);
            }
        }

        /// <summary>
        /// A route extension wins over payload.ExportFormat because GetExtensionConfig takes the
        /// first non-empty value; with both empty the html entry is used. Failures are split by
        /// phase: an unknown format gives 400, any failure while loading gives 404, and any failure
        /// while preparing or queuing the rendering gives 400 wrapped as UnknownInitException.
        /// </summary>
        [HttpPost("{id}/{exportExtension?}")]
        public async Task<IActionResult> Export(string id,
            string exportExtension,
            [FromBody] ExportPayload payload,
            [FromServices] IBackendServer server,
            [FromServices] IHttpContextAccessor httpCtxAccessor,
            [FromServices] IHostApplicationLifetime appLifetime,
            [FromServices] Grapecity.Enterprise.LongRunningTask.IJobStore queue)
        {
            this._logger.LogInformation("Exporting document " + id);
            this._logger.LogDebug("Started exporting document {0}", id);

            var config = GetExtensionConfig(exportExtension, payload.ExportFormat);
            if (config == null)
            {
                return Error(StatusCodes.Status400BadRequest, new UnknownRenderingExtensionException(exportExtension ?? payload.ExportFormat));
            }

            Report report;
            DocumentDescription doc;
            BelrovanResourceLocator resourceLocator;
            try
            {
                (report, doc, resourceLocator) = await GetReportAsync(id, server);
                // Ties the report's disposal to the response's lifetime rather than to this
                // method's scope.
                Response.RegisterForDispose(report);
            }
            catch (System.IO.FileNotFoundException e)
            {
                return Error(StatusCodes.Status404NotFound, new Grapecity.Enterprise.ReportingPayloads.Worker.Rendering.FileNotFoundException(id, e));
            }
            catch (InternalDocumentApiException dae)
            {
                return Error(StatusCodes.Status404NotFound, new InternalDocumentApiFailCheckException(dae.ErrorMessage, dae));
            }
            catch (Exception e)
            {
                // Every other load failure, including the FileFormatException raised for a
                // malformed store document, becomes UnableToLoadFileException with status 404.
                return Error(StatusCodes.Status404NotFound, new UnableToLoadFileException(id, e));
            }
            this._logger.LogDebug("Just finished loading of the report {0}", report.Name);

            try
            {
                // Built from the current HTTP context and server, then handed on to DoLRTRendering
                // so the data tree is built with this same config.
                var arConfig = ArConfig.CreateDataTreeConfig(httpCtxAccessor, server);
                // Disposed at the end of the try block, which is after DoLRTRendering has been
                // awaited.
                using var assemblyLoader = new AssemblyLoader();

                // Each payload entry pairs a language key with source text and becomes one
                // SourceCode of type UserFunction; when the payload has no UserFunctions the array
                // stays null.
                var functions = payload?.UserFunctions
                    ?.Select(uf => new SourceCode() {Type = SourceCodeType.UserFunction, Code = uf.Value, Language = uf.Key})
                    .ToArray();
                var customContext = ArConfig.PopulateCustomContext(_userFunctionsService, payload?.AllowedClaims,
                    httpCtxAccessor.HttpContext?.User, assemblyLoader, server, report, functions);
                var userClaims = httpCtxAccessor.HttpContext?.User?.Claims;
                
                // Only its Parameters are used below: request values are applied to them, then
                // they are sorted into DataParameter values.
                var reportProcessor = new ReportProcessor(report, null, arConfig, customContext, null);

                // When the payload is not a RenderPayload, null is passed instead of parameters. A
                // false result ends the request with 422 before anything is queued.
                if (!ReportControllerImpl.ApplyParameters(reportProcessor.Parameters, (payload as RenderPayload)?.Parameters))
                {
                    return Error(StatusCodes.Status422UnprocessableEntity, new InvalidParametersException());
                }

                // A non-empty document title replaces the definition's name, which later names the
                // output stream and fills ReportName in the information service.
                if (!string.IsNullOrEmpty(doc.Title))
                {
                    report.Name = doc.Title;
                }

                // Parameters are ordered by ReportControllerImpl.SortParameters before their
                // current values are captured as name and value pairs.
                var reportParameters = ReportControllerImpl.SortParameters(reportProcessor.Parameters).Select(p => new DataParameter(p.Name, p.CurrentValue)).ToArray();

                // Language and UserID come from the request culture and identity; without an HTTP
                // context both stay null.
                var reportInformationService = new ReportInformationService
                {
                    ReportName = report.Name,
                    Language = httpCtxAccessor.HttpContext?.Features?.Get<IRequestCultureFeature>().RequestCulture.Culture.DisplayName,
                    UserID = httpCtxAccessor.HttpContext?.User?.Identity.Name
                };
                
                // Order matters: settings are merged first, the config is cloned with an extension
                // derived from the merged values, and the timestamp is added to the name before
                // any output is named.
                var overridenSettings = GetOverridenSettings(config.DefaultSettings, payload?.Settings);
                config = GetOverridenExtensionConfig(config, overridenSettings);
                report = AddTimestamp(report, overridenSettings);

                // Fonts are resolved from the references listed in the document's own description.
                var fonts = _fontsFactoryManager.MakeBelrovanFontsFactory(server, doc.References);
                // snapshot is null here, so Render builds fresh data from the report's data
                // sources.
                await DoLRTRendering(
                    server,
                    queue,
                    config,
                    report,
                    overridenSettings,
                    payload,
                    appLifetime,
                    reportParameters,
                    resourceLocator,
                    arConfig,
                    reportInformationService,
                    fonts,
                    userClaims,
                    snapshot: null,
                    customContext: customContext
                );
            }
            catch (Exception e)
            {
                // Any failure from preparing context and parameters up to queuing the job is
                // answered with 400.
                return Error(StatusCodes.Status400BadRequest, new UnknownInitException(e));
            }

            this._logger.LogDebug("Finished exporting a document from {0}", id);
            // Any output goes through the Response object handed to the job store, so the action
            // adds no content of its own.
            return new EmptyResult();
        }

        /// <summary>
        /// Exports from a captured snapshot instead of a document id: the template, data and
        /// parameters come from snapshot.json under ResourceRootURI, and resource references from
        /// referencesStorage.json. snapshot.Data is handed to Render, which skips data retrieval
        /// when it is not null. Only the preparation inside the try block is mapped to a 400 error
        /// result.
        /// </summary>
        [HttpPost("{exportExtension}/exportsnapshot")]
        [HttpPost("exportsnapshot")]
        public async Task<IActionResult> ExportSnapshot(
            string exportExtension,
            [FromBody] ExportSnapshotPayload payload,
            [FromServices] IBackendServer server,
            [FromServices] IHttpContextAccessor httpCtxAccessor,
            [FromServices] IHostApplicationLifetime appLifetime,
            [FromServices] Grapecity.Enterprise.LongRunningTask.IJobStore queue)
        {
            this._logger.LogInformation("Exporting document from " + payload.ResourceRootURI);
            this._logger.LogDebug("Started exporting document from {0}", payload.ResourceRootURI);

            var config = GetExtensionConfig(exportExtension, payload.ExportFormat);
            if (config == null)
            {
                return Error(StatusCodes.Status400BadRequest, new UnknownRenderingExtensionException(exportExtension ?? payload.ExportFormat));
            }
            
            // A blank root is rejected with a bare 400, but only after the format check, so an
            // unknown format is reported first.
            if (string.IsNullOrWhiteSpace(payload?.ResourceRootURI))
            {
                return BadRequest();
            }
            // The root is resolved against the server URL and the entry names against the root by
            // standard URI rules: a root ending in "/" keeps its last segment, otherwise that
            // segment is replaced, e.g. "a/b/" gives "a/b/snapshot.json" while "a/b" gives
            // "a/snapshot.json".
            var rootKey = new Uri(server.Url, payload.ResourceRootURI);
            using var responseSnapshot = await server.Get(new Uri(rootKey, SnapshotEntryName));
            using var snapshotStream = await responseSnapshot.Content.ReadAsStreamAsync();
            var snapshot = ReportSnapshot.Load(snapshotStream);

            using var responseRfs = await server.Get(new Uri(rootKey, ReferencesStorageEntryName));
            using var contentStreamRfs = await responseRfs.Content.ReadAsStreamAsync();
            var resourceReferencesSnapshot = await JsonSerializer.DeserializeAsync<ReferencesCollectorContract>(contentStreamRfs);
            // The locator is rebuilt from the stored references collector and root key, so
            // resources resolve through the references recorded with the snapshot.
            var resourceLocator = new BelrovanSnapshotResourceLocator(server, new DefaultResourceLocator(), ReferencesCollectorImpl.ToReferencesCollector(resourceReferencesSnapshot), resourceReferencesSnapshot.RootKey);
            using var treportTextReader = new StringReader(snapshot.Template);
            // The template is parsed from the snapshot's own string, not fetched from the document
            // store.
            Report report = PersistenceFilter.Load(treportTextReader, resourceLocator);
            this.Response.RegisterForDispose(report);
            this._logger.LogDebug("Just finished loading of the report {0}", report.Name);

            var arConfig = ArConfig.CreateDataTreeConfig(httpCtxAccessor, server);
            using var assemblyLoader = new AssemblyLoader();

            var functions = payload?.UserFunctions?.Select(uf =>
                new SourceCode()
                {
                    Type = SourceCodeType.UserFunction,
                    Code = uf.Value,
                    Language = uf.Key
                }).ToArray();
            
            var customContext = ArConfig.PopulateCustomContext(_userFunctionsService, payload?.AllowedClaims,
                httpCtxAccessor.HttpContext?.User, assemblyLoader, server, report, functions);
            var userClaims = httpCtxAccessor.HttpContext?.User?.Claims;
            
            // The fallback name is only logged; report.Name itself is not changed, so output
            // naming still uses the original, possibly empty, name.
            string reportName = report.Name;
            reportName = string.IsNullOrEmpty(reportName) ? DefaultReportName : reportName; 
            _logger.LogInformation("File name: " + reportName + ", export extension: " + config.ContentType); 
            
            // Parameters come from the snapshot, not the payload; MakeDataParameter receives the
            // definition's ReportParameters to build each DataParameter from a stored key and
            // value.
            var pararameters = snapshot.Parameters
                .Select(kv => ReportControllerImpl.MakeDataParameter(kv.Key, kv.Value, report.ReportParameters))
                .ToArray();
            
            var reportInformationService = new ReportInformationService
            {
                ReportName = report.Name,
                Language = httpCtxAccessor.HttpContext?.Features?.Get<IRequestCultureFeature>().RequestCulture.Culture.DisplayName,
                UserID = httpCtxAccessor.HttpContext?.User?.Identity.Name
            };

            try
            {
                var overridenSettings = GetOverridenSettings(config.DefaultSettings, payload?.Settings);
                config = GetOverridenExtensionConfig(config, overridenSettings);
                report = AddTimestamp(report, overridenSettings);

                // Fonts use the reference list stored under the root key; a missing key makes the
                // dictionary indexer throw KeyNotFoundException, which is caught below and
                // answered with 400.
                var fonts = _fontsFactoryManager.MakeBelrovanFontsFactory(server, resourceReferencesSnapshot.ReferencesMap[resourceReferencesSnapshot.RootKey]);
                // Passing the snapshot lets the rendering closure reuse snapshot.Data for both
                // Render and Prerender.
                await DoLRTRendering(
                    server,
                    queue,
                    config,
                    report,
                    overridenSettings,
                    payload,
                    appLifetime,
                    pararameters,
                    resourceLocator,
                    arConfig,
                    reportInformationService,
                    fonts,
                    userClaims,
                    snapshot: snapshot,
                    customContext: customContext
                );
            }
            catch (Exception e)
            {
                return Error(StatusCodes.Status400BadRequest, new UnknownInitException(e));
            }

            this._logger.LogDebug("Finished exporting document from {0}", payload.ResourceRootURI);
            return new EmptyResult();
        }

        /// <summary>
        /// True only when the value parses as a boolean and is true; a missing, empty or unparsable
        /// value such as "yes" gives false.
        /// </summary>
        private static bool IsTOCAutoUpdateSettings(NameValueCollection settings)
        {
            var outputTOC = false;
            return !String.IsNullOrEmpty(settings["TOCAutoUpdate"]) && Boolean.TryParse(settings["TOCAutoUpdate"], out outputTOC) && outputTOC;
        }

        /// <summary>
        /// Same parsing rule for the Print key; DoLRTRendering passes the result on to
        /// FailCheckRendering.
        /// </summary>
        private static bool IsPrintingSettings(NameValueCollection settings)
        {
            var print = false;
            return !String.IsNullOrEmpty(settings["Print"]) && Boolean.TryParse(settings["Print"], out print) && print;
        }

        /// <summary>
        /// Matches FileFormat xls in any letter case; used both to switch Excel output and to
        /// change the file extension to .xls.
        /// </summary>
        private static bool IsXlsSettings(NameValueCollection settings)
        {
            return Utils.TryGetValue<string>(settings, "FileFormat", out var fileFormat) &&
                   fileFormat.Equals("xls", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// FileFormat csv switches the data Excel export to zipped CSV files and the extension to
        /// .zip.
        /// </summary>
        private static bool IsCsvDataSettings(NameValueCollection settings)
        {
            return Utils.TryGetValue<string>(settings, "FileFormat", out var fileFormat)
                   && fileFormat.Equals("csv", StringComparison.InvariantCultureIgnoreCase);
        }
        
        /// <summary>
        /// Convenience overload without a report information service, so the service container gets
        /// only the image converter.
        /// </summary>
        internal static (IReport report, ReportDataSnapshot snapshot) Render(
            Report report, 
            ReportDataSnapshot pdata,
            DataParameter[] parameters, 
            ActionKey[] pinteractivity, 
            ResourceLocator resourceLocator,
            CancellationToken cancel,
            DataTreeBuilderConfig dataBuilderConfig,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext)
        {
            return Render(report, pdata, parameters, pinteractivity, resourceLocator, cancel, dataBuilderConfig, customContext, null);
        }

        /// <summary>
        /// Renders in two stages: the data stage builds or reuses a data tree and rebuilds its
        /// result tree with the current sort state, and the layout stage turns that data into an
        /// IReport through RenderingTreeBuilder. The returned data snapshot lets callers test for
        /// data and reuse it. The cancellation token is passed only to the data retrieval step.
        /// </summary>
        internal static (IReport report, ReportDataSnapshot snapshot) Render(
            Report report, 
            ReportDataSnapshot pdata,
            DataParameter[] parameters, 
            ActionKey[] pinteractivity, 
            ResourceLocator resourceLocator,
            CancellationToken cancel,
            DataTreeBuilderConfig dataBuilderConfig,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext,
            ReportInformationService reportInformationService)
        {
            // A null interactivity list is treated as no actions, so the same empty array feeds
            // both state application and the rendering tree.
            var interactivity = pinteractivity ?? Array.Empty<ActionKey>();

            var store = new ReportStore(report, resourceLocator);

            var data_query = DataTreeBuilder.BuildQuery(store);

            var interactiveStateStore = new InteractiveStateStore();
            // Actions are applied before any data is built, because the sort states they produce
            // are passed to BuildData and RebuildResultTree.
            interactiveStateStore.ApplyMany(store, interactivity);
            // Supplied data, such as a snapshot's, skips BuildData and its data queries entirely.
            var data = pdata ?? DataTreeBuilder.BuildData(store, cancel, data_query, dataBuilderConfig, parameters, interactiveStateStore.SortStates, null, customContext);
            var context = DataTreeBuilder.CreateSnapshotEvaluationContext(report, parameters, resourceLocator, null, customContext);
            // The result tree is rebuilt even for supplied data, so the current sort states and
            // parameters apply to captured data as well.
            var result = DataTreeBuilder.RebuildResultTree(data, store, context, parameters, interactiveStateStore.SortStates, null);

            var dataSnapshot = new ReportDataSnapshot(data.ReportDataDefinition, data.AggregateTree, result);

            var services = new ServiceContainer();
            // The image converter is always registered; the report information service only when
            // one is given.
            services.AddService(typeof(IImageConverterService), new ImageConverterService());
            if (reportInformationService != null)
            {
                services.AddService(typeof(IReportInformationService), reportInformationService);
            }

            var builder = new RenderingTreeBuilder(new RenderingTreeBuilderConfig
            {
                Services = services
            });
            var iReport = builder.BuildReport(store, dataSnapshot, parameters, null, interactivity, customContext);
            return (
                report: iReport,
                snapshot: dataSnapshot
            );
        }

        /// <summary>
        /// RenderMode picks the layout, then a Pagination value that Utils.TryGetValue reads as a
        /// bool overrides it, e.g. RenderMode Galley with Pagination true ends paginated. Any
        /// RenderMode other than Paginated, Galley or missing throws NotImplementedException. The
        /// workbook is built in memory and copied to the primary stream in one piece.
        /// </summary>
        private static void ExportExcel(
            IReport iReport,
            IStreamProvider streams,
            NameValueCollection settings,
            IFontsFactory fonts,
            CancellationToken cancellationToken)
        {
            var export = new ExcelExport(
                new TextMetricsProvider(fonts),
                new BitmapRenderersFactory(fonts),
                EncryptedOpenXmlTools.Export);

            var exportSettings = new ExcelExportSettings(settings);

            switch (settings["RenderMode"])
            {
                case "Paginated":
                    exportSettings.LayoutMode = LayoutMode.Paginated;
                    break;
                case "Galley":
                    exportSettings.LayoutMode = LayoutMode.Galley;
                    break;
                case null:
                    break;
                default:
                    throw new NotImplementedException();
            }
            if (Utils.TryGetValue<bool>(settings, "Pagination", out var isPaginatedValue))
            {
                exportSettings.LayoutMode = isPaginatedValue ? LayoutMode.Paginated : LayoutMode.Galley;
            }
            if (IsXlsSettings(settings))
            {
                exportSettings.OutputFormat = ExcelOutputFormat.Xls;
            }

            using var ms = new MemoryStream();
            export.Export(iReport, ms, cancellationToken, exportSettings);
            ms.WriteTo(streams.CreatePrimaryStream("message/rfc822", ".xlsx").OpenStream());
        }

        /// <summary>
        /// Writes either one xlsx workbook or, when FileFormat is csv, a zip of CSV files. In the
        /// CSV case the export asks for a writer per name through the callback; each gets its own
        /// MemoryStream, and after the export every stream is rewound and stored as an entry named
        /// after it plus .csv, e.g. a name Sales becomes Sales.csv.
        /// </summary>
        private static void ExportExcelData(
            IReport iReport,
            IStreamProvider streamProvider,
            NameValueCollection settings,
            IFontsFactory fonts,
            CancellationToken cancellationToken)
        {
            var export = new DataExcelExport(
                new TextMetricsProvider(fonts),
                new BitmapRenderersFactory(fonts),
                EncryptedOpenXmlTools.Export);
            
            if (IsCsvDataSettings(settings))
            {
                var streams = new Dictionary<string, Stream>();

                var csvSettings = new DataCsvSettings();
                settings.ApplyTo(csvSettings, onlyExisted: false);

                // Explicit delimiters are unescaped after ApplyTo, so a setting written as \t
                // becomes a real tab and \r\n a line break.
                if (Utils.TryGetValue<string>(settings, "ColumnsDelimiter", out var columnsDelimiter))
                {
                    csvSettings.ColumnsDelimiter = Regex.Unescape(columnsDelimiter);
                }

                if (Utils.TryGetValue<string>(settings, "RowsDelimiter", out var rowsDelimiter))
                {
                    csvSettings.RowsDelimiter = Regex.Unescape(rowsDelimiter);
                }
                
                var encoding = GetEncoding(settings);

                export.ExportToCsv(iReport, name =>
                {
                    var stream = new MemoryStream();
                    // A repeated name replaces the earlier stream in the dictionary, so only the
                    // last stream for a name is kept for zipping.
                    streams[name] = stream;
                        
                    return new StreamWriter(stream, encoding);
                }, csvSettings);

                using var zipArchive =
                    new ZipArchive(streamProvider.CreatePrimaryStream("application/zip", ".zip").OpenStream(),
                        ZipArchiveMode.Create);
                        
                foreach (var kv in streams)
                {
                    var zipEntry = zipArchive.CreateEntry($"{kv.Key}.csv");

                    using var zipEntryStream = zipEntry.Open();
                    // CopyTo reads from the current position, so each stream is rewound after
                    // being written.
                    kv.Value.Position = 0;
                    kv.Value.CopyTo(zipEntryStream);
                }

                // The streams are closed only after all entries are written; the archive itself is
                // disposed when the method returns.
                foreach (var kv in streams)
                {
                    kv.Value.Close();
                }
            }
            else
            {
                var xslxSettings = new DataXlsxSettings();
                settings.ApplyTo(xslxSettings, onlyExisted: false);
                using var ms = new MemoryStream();
                // The workbook is produced in memory first and only then copied to the primary
                // stream.
                export.ExportToXlsx(iReport, ms, xslxSettings, cancellationToken);
                using var destinationStream = streamProvider.CreatePrimaryStream("message/rfc822", ".xlsx").OpenStream();
                ms.WriteTo(destinationStream);
            }
        }

        /// <summary>
        /// No Encoding setting gives UTF-8 with a byte order mark; utf-8-without-BOM in any letter
        /// case gives UTF-8 without one; any other value goes to Encoding.GetEncoding, which throws
        /// ArgumentException for a name it does not know.
        /// </summary>
        private static Encoding GetEncoding(NameValueCollection settings)
        {
            if (Utils.TryGetValue<string>(settings, "Encoding", out var encodingName))
            {
                if (_utf8WithoutBom.Equals(encodingName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return new UTF8Encoding(false);
                }
                else
                {
                    return Encoding.GetEncoding(encodingName);
                }
            }
            else
            {
                return new UTF8Encoding(true);
            }
        }

        /// <summary>
        /// An explicit IsPaginated setting is left to PdfSettings; otherwise pagination follows
        /// RenderMode, true when it is missing or Paginated and false for Galley or any other
        /// value. The watermark is built from the Watermark settings.
        /// </summary>
        private static void ExportPdf(
            IReport iReport,
            IStreamProvider streams,
            NameValueCollection settings,
            IFontsFactory fonts,
            CancellationToken cancellationToken)
        {
            var export = new PdfExport(fonts);
            var pdfSettings = new PdfSettings(settings);
            pdfSettings.Watermark = CreateWatermarkSettings(settings);
            if (settings["IsPaginated"] == null)
            {
                pdfSettings.PageSettings.IsPaginated = (settings["RenderMode"] == null || settings["RenderMode"] == "Paginated");
            }
            using var outputStream = new MemoryStream();
            export.Export(iReport, outputStream, pdfSettings, cancellationToken);
            // Content type and extension come from the pdf registry entry rather than the
            // per-request clone, so an Extension setting does not change these arguments.
            outputStream.WriteTo(streams.CreatePrimaryStream(Extensions["pdf"].ContentType, Extensions["pdf"].FileExtension).OpenStream());
        }

        /// <summary>
        /// RenderMode maps Paginated to paginated mode and Galley to flow mode; a missing value
        /// leaves the mode as HtmlSettings constructed it, and any other value throws
        /// NotImplementedException. Every file the renderer produces goes into one zip written to
        /// the primary stream.
        /// </summary>
        private static void ExportHtml(
            IReport iReport,
            IStreamProvider streams,
            NameValueCollection settings,
            IFontsFactory fonts,
            CancellationToken cancellationToken)
        {
            var export = new HtmlRendering(new TextMetricsProvider(fonts), new SvgRenderersFactory(fonts));
            var htmlSettings = new HtmlSettings(settings) { Target = GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind.HTML5 };
            switch (settings["RenderMode"])
            {
                case "Paginated":
                    htmlSettings.Mode = RenderMode.Paginated;
                    break;
                case "Galley":
                    htmlSettings.Mode = RenderMode.Flow;
                    break;
                case null:
                    break;
                default:
                    throw new NotImplementedException();
            }

            {
                // The archive is disposed at the end of this block, after Render returns, which is
                // when a ZipArchive in Create mode writes its central directory.
                using var zipArchive = new ZipArchive(streams.CreatePrimaryStream("application/zip", ".zip").OpenStream(), ZipArchiveMode.Create);
                var zipStreamProvider = new ZipStreamProvider(zipArchive, cancellationToken);
                export.Render(iReport, ReportControllerImpl.ToGetStream(zipStreamProvider), htmlSettings, cancellationToken);
            }
        }

        /// <summary>
        /// Delimiters are unescaped as in ExportExcelData, and the text encoding comes from
        /// GetEncoding, so by default the output starts with a UTF-8 byte order mark.
        /// </summary>
        private static void ExportCsv(
            IReport iReport,
            IStreamProvider streams,
            NameValueCollection settings,
            IFontsFactory fonts,
            CancellationToken cancellationToken)
        {
            var exportSettings = new CsvExportSettings();
            settings.ApplyTo(exportSettings, onlyExisted: false);
            if (Utils.TryGetValue<string>(settings, "ColumnsDelimiter", out var columnsDelimiter))
            {
                exportSettings.ColumnsDelimiter = Regex.Unescape(columnsDelimiter);
            }

            if (Utils.TryGetValue<string>(settings, "RowsDelimiter", out var rowsDelimiter))
            {
                exportSettings.RowsDelimiter = Regex.Unescape(rowsDelimiter);
            }

            using var streamWriter = new StreamWriter(
                streams.CreatePrimaryStream(Extensions["csv"].ContentType, "csv").OpenStream(),
                GetEncoding(settings)
                );
            
            CsvExport.Export(iReport, streamWriter, cancellationToken, exportSettings);
        }

        /// <summary>
        /// Only a true AddTimestamp setting changes the name; the suffix uses local time with
        /// month, day, hour, minute and second without leading zeros, a 12-hour clock and the AM/PM
        /// designator, e.g. a report Sales at 3:05:09 PM gets a suffix ending in 3-5-9PM. The same
        /// Report instance is returned after being changed in place.
        /// </summary>
        public static Report AddTimestamp(Report report, NameValueCollection settings)
        {
            if (Utils.TryGetValue<bool>(settings, "AddTimestamp", out var addTimestamp) && addTimestamp)
            {
                report.Name = $"{report.Name}_{DateTime.Now:yyyy_M_d_h-m-stt}";
            }

            return report;
        }

        /// <summary>
        /// Pass-through used by every format except txt: returns the rendered report unchanged and
        /// ignores all other arguments.
        /// </summary>
        private static IReport Prerender(IReport report, NameValueCollection settings, ReportDataSnapshot pdata,
            DataParameter[] parameters, ActionKey[] pinteractivity, ResourceLocator resourceLocator, CancellationToken cancel, DataTreeBuilderConfig dataBuilderConfig, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext,
            ReportInformationService reportInformationService)
        {
            return report;
        }

        /// <summary>
        /// Text export needs its own layout: the rendered report is converted by
        /// TxtExport.PrepareReport with the merged settings and then rendered again through Render,
        /// so data is built a second time unless pdata carries snapshot data.
        /// </summary>
        private static IReport PrerenderTxt(IReport report, NameValueCollection settings, ReportDataSnapshot pdata,
            DataParameter[] parameters, ActionKey[] pinteractivity, ResourceLocator resourceLocator, CancellationToken cancel, DataTreeBuilderConfig dataBuilderConfig,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext,
            ReportInformationService reportInformationService)
        {
            var txtSettings = new TxtSettings();
            settings.ApplyTo(txtSettings, onlyExisted: false);
            var txtReport = TxtExport.PrepareReport(report, txtSettings, resourceLocator);
            var result = Render(txtReport, pdata, parameters, pinteractivity, resourceLocator, cancel, dataBuilderConfig, customContext, reportInformationService).report;
            return result;
        }

        /// <summary>
        /// LineEnding is unescaped after settings are applied, so a value written as \r\n becomes a
        /// real carriage return and line feed. Output is always UTF-8 with a byte order mark,
        /// whatever the Encoding setting says.
        /// </summary>
        private static void ExportTxt(
            IReport iReport,
            IStreamProvider streams,
            NameValueCollection settings,
            IFontsFactory fonts,
            CancellationToken cancellationToken)
        {
            var exportSettings = new TxtSettings();
            settings.ApplyTo(exportSettings, onlyExisted: false);
            exportSettings.LineEnding = Regex.Unescape(exportSettings.LineEnding);

            using var streamWriter = new StreamWriter(streams.CreatePrimaryStream(Extensions["txt"].ContentType, "txt").OpenStream(), new UTF8Encoding(true));
            TxtExport.Export(
                iReport,
                streamWriter,
                exportSettings,
                cancellationToken
            );
        }

        /// <summary>
        /// Settings such as Formatted reach JsonExportSettings through ApplyTo; output is always
        /// UTF-8 with a byte order mark.
        /// </summary>
        private static void ExportJson(
            IReport iReport,
            IStreamProvider streams,
            NameValueCollection settings,
            IFontsFactory fonts,
            CancellationToken cancellationToken)
        {
            var exportSettings = new JsonExportSettings();
            settings.ApplyTo(exportSettings, onlyExisted: false);

            using var streamWriter =
                new StreamWriter(streams.CreatePrimaryStream(Extensions["json"].ContentType, "json").OpenStream(),
                    new UTF8Encoding(true));
            JsonExport.Export(iReport, streamWriter, cancellationToken, exportSettings);
        }

        /// <summary>
        /// Each optional key is applied only when Utils.TryGetValue reads it as the target type, so
        /// missing or unparsable values keep the settings' own defaults. The page background
        /// follows the report body colour, white when none is set. Every page becomes its own zip
        /// entry named page plus the page number, with the lower-cased format name as extension and
        /// image subtype, e.g. a format named Png on page 2 gives page2 with .png and image/png.
        /// </summary>
        private static void ExportImage(
            IReport iReport,
            IStreamProvider streams,
            NameValueCollection settings,
            IFontsFactory fonts,
            CancellationToken cancellationToken)
        {
            var export = new ImageRendering(fonts, new BitmapRenderersFactory(fonts));
            var pageControllerSettings = new PageControllerSettings();
            if (Utils.TryGetValue<bool>(settings, "Pagination", out var isPagination))
            {
                pageControllerSettings.IsPaginated = isPagination;
            }
            if (Utils.TryGetValue<PrintLayoutMode>(settings, "PrintLayoutMode", out var printLayoutMode))
            {
                pageControllerSettings.PrintLayoutMode = printLayoutMode;
            }
            if (Utils.TryGetValue<int>(settings, "StartPage", out var startPage))
            {
                pageControllerSettings.StartPage = startPage;
            }
            if (Utils.TryGetValue<int>(settings, "EndPage", out var endPage))
            {
                pageControllerSettings.EndPage = endPage;
            }
            if (Utils.TryGetValue<bool>(settings, "SizeToFit", out var sizeToFit))
            {
                pageControllerSettings.SizeToFit = sizeToFit;
            }
            var exportSettings = new ImageRenderingSettings()
            {
                BackgroundColor = string.IsNullOrEmpty(iReport.Body.Style.BackgroundColor) ? Color.White : iReport.Body.Style.BackgroundColor.ToColor(),
                PageSettings = pageControllerSettings,
                Watermark = CreateWatermarkSettings(settings),
            };
            if (Utils.TryGetValue<ImageFormats>(settings, "ImageType", out var imageFormats))
            {
                exportSettings.OutputFormat = imageFormats;
            }
            if (Utils.TryGetValue<short>(settings, "DpiX", out var dpiX))
            {
                exportSettings.DpiX = dpiX;
            }
            if (Utils.TryGetValue<short>(settings, "DpiY", out var dpiY))
            {
                exportSettings.DpiY = dpiY;
            }
            // IsPaginated is set from RenderMode only when no Pagination value was read above.
            if (!Utils.TryGetValue<bool>(settings, "Pagination", out _))
            {
                exportSettings.PageSettings.IsPaginated =
                    (settings["RenderMode"] == null || settings["RenderMode"] == "Paginated");
            }

            using var zipArchive = new ZipArchive(streams.CreatePrimaryStream("application/zip", ".zip").OpenStream(), ZipArchiveMode.Create);
            var zipStreamProvider = new ZipStreamProvider(zipArchive, cancellationToken);
            var imageFormat = exportSettings.OutputFormat.ToString().ToLower();

            export.Render(
                iReport,
                pageNum => zipStreamProvider
                    .CreateSecondaryStream($"page{pageNum}", "image/" + imageFormat, "." + imageFormat)
                    .OpenStream(),
                exportSettings,
                cancellationToken
            );
        }

        /// <summary>
        /// Same writer setup as ExportJson; the OutputHiddenMatrixMembers default from the registry
        /// reaches XmlExportSettings through ApplyTo.
        /// </summary>
        private static void ExportXml(
            IReport iReport,
            IStreamProvider streams,
            NameValueCollection settings,
            IFontsFactory fonts,
            CancellationToken cancellationToken)
        {
            var exportSettings = new XmlExportSettings();
            settings.ApplyTo(exportSettings, onlyExisted: false);

            using var streamWriter =
                new StreamWriter(streams.CreatePrimaryStream(Extensions["xml"].ContentType, "xml").OpenStream(),
                    new UTF8Encoding(true));
            XmlExport.Export(iReport, streamWriter, cancellationToken, exportSettings);
        }

        /// <summary>
        /// The document is rendered into memory so it can be encrypted in place before anything
        /// reaches the primary stream.
        /// </summary>
        private static void ExportDocx(IReport iReport, IStreamProvider streams, NameValueCollection settings, IFontsFactory fonts, CancellationToken cancellationToken)
        {
            var docxExportSettings = new WordExportSettings(settings);

            // render report to stream
            using var docStream = new MemoryStream();
            DocxRenderer.Render(
                iReport,
                docStream,
                docxExportSettings,
                new BitmapRenderersFactory(fonts),
                cancellationToken);
            
            EncryptDocx(docStream, docxExportSettings.SecuritySettings);
            
            // write to output stream
            docStream.WriteTo(streams.CreatePrimaryStream("message/rfc822", ".docx").OpenStream());
        }

        /// <summary>
        /// Rewinds first so the encryption step reads the whole document. Without a password the
        /// stream stays as rendered. With one, the encrypted copy overwrites the original from the
        /// start and SetLength trims the stream to the encrypted size, so no trailing bytes of a
        /// longer plain document remain.
        /// </summary>
        private static void EncryptDocx(Stream stream, WordSecurity securitySettings)
        {
            stream.Position = 0;
            
            if (string.IsNullOrEmpty(securitySettings.Password))
            {
                return;
            }
            
            using var encryptedMs = new MemoryStream();
            EncryptedOpenXmlTools.Export(stream, encryptedMs, securitySettings.Password);
            stream.Position = 0;
            encryptedMs.WriteTo(stream);
            stream.SetLength(encryptedMs.Length);
        }

        /// <summary>
        /// Builds the watermark font from optional settings, defaulting to Arial, size 10, normal
        /// style and weight and no decoration; strikeout and underline combine, e.g. both true
        /// gives LineThrough together with Underline. Title, angle and colour are set only when
        /// present, the colour being looked up by name through Color.FromName, e.g. Red.
        /// </summary>
        private static WatermarkSettings CreateWatermarkSettings(NameValueCollection settings)
        {
            var fontName = Utils.TryGetValue<string>(settings, "WatermarkFontFamily", out var foundFontName)
                ? foundFontName
                : "Arial";

            var fontSize = Utils.TryGetValue<float>(settings, "WatermarkFontSize", out var foundFontSize)
                ? foundFontSize
                : 10.0f;

            var fontStyle = Utils.TryGetValue<bool>(settings, "WatermarkFontItalic", out var italic)
                ? italic ? GrapeCity.ActiveReports.Drawing.FontStyle.Italic : GrapeCity.ActiveReports.Drawing.FontStyle.Normal
                : GrapeCity.ActiveReports.Drawing.FontStyle.Normal;

            var fontWeight = Utils.TryGetValue<bool>(settings, "WatermarkFontBold", out var bold)
                ? bold ? GrapeCity.ActiveReports.Drawing.FontWeight.Bold : GrapeCity.ActiveReports.Drawing.FontWeight.Normal
                : GrapeCity.ActiveReports.Drawing.FontWeight.Normal;

            var decror = FontDecoration.None;
            if (Utils.TryGetValue<bool>(settings, "WatermarkFontStrikeout", out var strikeout) && strikeout)

            {
                decror |= FontDecoration.LineThrough;
            }
            if (Utils.TryGetValue<bool>(settings, "WatermarkFontUnderline", out var underline) && underline)
            {
                decror |= FontDecoration.Underline;
            }

            var result = new WatermarkSettings()
            {
                Font = new GrapeCity.ActiveReports.Drawing.FontInfo(fontName, fontSize, fontStyle, fontWeight, decror)
            };
            if (Utils.TryGetValue<string>(settings, "WatermarkTitle", out var title))
            {
                result.Title = title;
            }
            if (Utils.TryGetValue<float>(settings, "WatermarkAngle", out var angle))
            {
                result.Angle = angle;
            }
            if (!string.IsNullOrEmpty(settings["WatermarkColor"]))
            {
                result.Color = Color.FromName(settings["WatermarkColor"]);
            }
            
            return result;
        }

        /// <summary>
        /// Copies the defaults into a new collection, leaving the registry's DefaultSettings
        /// untouched, then lets each request value replace the value for its key. The copy keeps
        /// the source's comparer, which for the registry collections is case-insensitive, so a
        /// request key pagination overrides Pagination. A null request dictionary returns the plain
        /// copy.
        /// </summary>
        internal static NameValueCollection GetOverridenSettings(NameValueCollection defaultSettings,
            IDictionary<string, string> reqSettings)
        {
            var overridedSettings = new NameValueCollection(defaultSettings);
            if (reqSettings == null)
            {
                return overridedSettings;
            }
            
            foreach (var keyValue in reqSettings)
            {
                overridedSettings[keyValue.Key] = keyValue.Value;
            }

            return overridedSettings;
        }

        /// <summary>
        /// Changes the given collection in place and returns the same instance; Set replaces any
        /// existing value, putting EmbedImages to true and StyleStream and OutputTOC to false.
        /// </summary>
        internal static NameValueCollection GetOverrideEmailBodySettings(NameValueCollection settings)
        {
            settings.Set("EmbedImages", "true");
            settings.Set("StyleStream", "false");
            settings.Set("OutputTOC", "false");
            return settings;
        }

        /// <summary>
        /// Picks the first non-empty format name in argument order, falling back to html, e.g.
        /// (null, "pdf") gives the pdf entry and ("", null) the html entry. An unknown name returns
        /// null, which both actions turn into 400.
        /// </summary>
        internal static ExtensionConfig GetExtensionConfig(params string[] exportFormats)
        {
            string ext = exportFormats.FirstOrDefault(s => !string.IsNullOrEmpty(s)) ?? DefaultRenderExtension;
            Extensions.TryGetValue(ext, out var extConfig);
            return extConfig;
        }
        
        /// <summary>
        /// Logs the message and the full exception, then answers with the status and a DTO; an
        /// exception that is not a ReportingWorkerException is wrapped in UnknownInitException
        /// first.
        /// </summary>
        private ObjectResult Error(int statusCode, Exception ex)
        {
            _logger.LogError("Failed to export. Reason: {0}", ex.Message);
            _logger.LogDebug("Reason (extended): {0}", ex);

            var exception = (ex as ReportingWorkerException) ?? new UnknownInitException(ex);
            return StatusCode(statusCode, new ReportingWorkerExceptionDTO(exception));
        }
        
        /// <summary>
        /// Packages the whole rendering as a local function and hands it to the job store together
        /// with the current Response and the result and error reporters. MaxExecLimit sets the time
        /// limit in seconds when positive, e.g. 30 gives 30 seconds, while zero or a negative value
        /// leaves it null.
        /// </summary>
        private async Task DoLRTRendering(
            IBackendServer server,
            IJobStore queue,
            ExtensionConfig extensionConfig,
            Report report,
            NameValueCollection settings,
            ExportPayloadBase payload,
            IHostApplicationLifetime appLifetime,
            DataParameter[] dataParameters,
            BelrovanBaseResourceLocator resourceLocator,
            DataTreeBuilderConfig arConfig,
            ReportInformationService reportInformationService,
            IFontsFactory fonts,
            IEnumerable<Claim> claims,
            ReportSnapshot snapshot = null,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null
        )
        {
            this._logger.LogDebug("Do LRT Rendering of report {0}", report.Name);

            // Action strings are cast to ActionKey; a null list becomes an empty array.
            var interactivity = (payload.InteractiveActions ?? Enumerable.Empty<string>()).Select(a => (ActionKey)a).ToArray();
            async Task<RenderingStreamingImpl.FailCheckResult> FailCheckRendering(string jobId, CancellationToken cancellationToken, Action<string, bool> progress)
            {
                // Each response gets a write-only stream provider named from report.Name and the
                // config's file extension, both read when the provider is created, so the
                // timestamped name applies.
                IStreamProvider CreateStream(ResponseContext responseContext)
                {
                    return new WebStreamProvider(
                        new WriteOnlyStreamWrapper(responseContext.Stream),
                        responseContext.Token,
                        report.Name,
                        extensionConfig.FileExtension);
                }

                // Rendering stops when either the job's token or application shutdown is
                // signalled; the linked source is disposed when FailCheckRendering returns.
                using var mergedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, appLifetime.ApplicationStopping);

                return await RenderingStreamingImpl.FailCheckRendering(
                    server,
                    report.Name,
                    extensionConfig.FileExtension, 
                    extensionConfig.ContentType,
                    IsPrintingSettings(settings), 
                    CreateStream,
                    (streamProvider, localCancellation, fileNameCallback) =>
                    {
                        // For a document export snapshot is null, so data is built from the
                        // sources; for a snapshot export its Data is reused.
                        var renderingOut = Render(report, snapshot?.Data, dataParameters, interactivity, resourceLocator, localCancellation, arConfig, customContext, reportInformationService);
                        var reportOut = renderingOut.report;
                        var snapshot2 = renderingOut.snapshot;
                        // With SkipEmptyReport set, a rendering without data aborts through
                        // EmptyReportFailCheckException before any Prerender or export work.
                        if (payload.SkipEmptyReport && !snapshot2.HasData())
                        {
                            throw new EmptyReportFailCheckException();
                        }
                        
                        // Prerender receives the same inputs as Render, which PrerenderTxt needs
                        // to render its text layout again.
                        reportOut = extensionConfig.Prerender.Invoke(
                                reportOut, 
                                settings, 
                                snapshot?.Data, 
                                dataParameters, 
                                interactivity, 
                                resourceLocator,
                                localCancellation, arConfig, 
                                customContext, 
                                reportInformationService);
                        
                        // A file name is built only when the streaming layer supplies a callback
                        // and a FilenameTemplate setting exists; an empty built name is not passed
                        // on.
                        if (fileNameCallback != null && Utils.TryGetValue<string>(settings, "FilenameTemplate", out var filenameTemplate))
                        {
                            var fileName = ReportFilenameBuilder.Build(report, reportOut, filenameTemplate, fonts, localCancellation);
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                fileNameCallback(fileName);
                            }
                        }
                        
                        // The license check runs on the final report right before export, so a
                        // failure here stops rendering before Export writes anything.
                        LicenseChecker.CheckLicenseStatus(reportOut, claims);

                        extensionConfig.Export(reportOut, streamProvider, settings, fonts, localCancellation);
                        
                        return new RenderingResult(0, true);
                    },
                    mergedCancellation.Token,
                    _logger,
                    progress);
            }

            await queue.RespondOrQueue(
                new LRTSettings()
                {
                    MaxExecutionTime = payload.MaxExecLimit > 0
                        ? TimeSpan.FromSeconds(payload.MaxExecLimit)
                        : null
                },
                FailCheckRendering,
                RenderingStreamingImpl.ReportFailCheckResult,
                RenderingStreamingImpl.ReportFailCheckError,
                Response);
        }
    }
}
