/*
 * Serves HTTP endpoints that load a stored report and return its metadata, recompute its parameter
 * values, or build a standalone copy of it. Each action loads the report through ReportDataFetcher
 * or the backend server and registers the loaded report with the response so it is disposed when
 * the request ends. Runtime parameters come from ParametersManagerBuilder, either through
 * GetDocumentParameters or directly. GetReportInfo merges the report's static parameter
 * descriptors with runtime data through ConvertParameters and gathers resource references with
 * GraphQL queries. DownloadPatchedReport runs every data set query and embeds the results as CSV
 * text, so the returned report no longer needs its data sources.
 */
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports;
using Grapecity.Enterprise.ReportingPayloads.Worker.Rendering;
using Grapecity.Enterprise.ReportingPayloads.Worker.Report;
using Grapecity.Enterprise.ReportingPayloads.Worker;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Rdl.Persistence;
using FileNotFoundException = System.IO.FileNotFoundException;
using Grapecity.Enterprise.ReportingWorker.UserFunctions;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.WorkerApp;
using DocumentReference = Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports.DocumentReference;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Mime;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using ReportingPayloads.Worker;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Microsoft.AspNetCore.Http.Features;
using ReportData = Grapecity.Enterprise.ReportingWorker.ReportData;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    /// <summary>
    /// All actions take the report id from the route and resolve IBackendServer per request; only
    /// the user functions service is held for the controller's lifetime.
    /// </summary>
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class ReportsController : Controller
    {
        /// <summary>
        /// Passed into ArConfig.PopulateCustomContext by every path that builds a parameter
        /// manager.
        /// </summary>
        private readonly IUserFunctionsService _userFunctionsService;
        public ReportsController([FromServices] IUserFunctionsService userFunctionsService)
        {
            _userFunctionsService = userFunctionsService;
        }

        /// <summary>
        /// Returns a ReportInfoPayload with the parameters, display custom properties, resource
        /// references with font URLs rewritten, and the document meta. A missing document gives
        /// status 200 with an empty parameter list, not 404; other failures become 400 with a
        /// ReportingWorkerExceptionDTO. A null SkipParameterValues counts as true.
        /// </summary>
        [HttpPost("{reportId}/info")]
        public async Task<IActionResult> GetReportInfo(
            string reportId,
            [FromBody] InfoPayload payload,
            [FromServices] IBackendServer server,
            [FromServices] IHttpContextAccessor httpCtxAccessor)
        {
            // Thrown before the try block, so it escapes the handlers below and is not turned into
            // a 400 response.
            if (reportId == null)
                throw new ArgumentNullException(nameof(reportId));

            try
            {
                // Stays empty for stored documents; only a temporary document's store record can
                // supply it.
                string initialId = string.Empty;

                DocumentDescription? documentDescr;
                // A temporary id is looked up at the local store endpoint using the parsed id; any
                // other id goes to GetDocumentDescription.
                bool isTemporary = Utils.TryParseTemporaryId(reportId, out string researchId);
                if (isTemporary)

                    using (HttpResponseMessage response = await server.Get(new Uri("/api/store/auth/" + researchId, UriKind.Relative)))
                    {
                        // The response status is not inspected here; the body is parsed as JSON
                        // directly.
                        Stream docStream = await response.Content.ReadAsStreamAsync();
                        using Stream doc = docStream;
                        {
                            using var jdoc = await JsonSerializer.DeserializeAsync<JsonDocument>(doc).ConfigureAwait(false);
                            {
                                var rootItem = jdoc!.RootElement;

                                // The store record must have a Description property; without it an
                                // IOException is raised, which ends in the last catch handler.
                                if ((!rootItem.TryGetProperty("Description", out var documentDescrJson)))
                                    throw new IOException($"Can't get report description frol local store document ({reportId})");

                                // Deserialization can yield null, which is caught by the check
                                // after both branches.
                                documentDescr = JsonSerializer.Deserialize<DocumentDescription>(documentDescrJson);

                                // InitialId is optional and is read as a string.
                                if (rootItem.TryGetProperty("InitialId", out var initialIdJson))
                                    initialId = initialIdJson.GetString();
                            }
                        }
                    }
                else
                    documentDescr = await server.GetDocumentDescription(reportId);

                // Both lookup paths can end in null; throwing FileNotFoundException routes to the
                // handler that answers with an empty parameter list.
                if (documentDescr == null)
                    throw new FileNotFoundException($"Document description not found ({reportId})");

                var referencesCollector = ReferencesCollector.MakeReferencesCollector();
                // The locator receives the server, a DefaultResourceLocator, the collector and the
                // description, and is handed to DefaultReportReader.Read, whose result
                // ReportDataFetcher uses to load the report.
                var server_resources = new BelrovanResourceLocator(server, new DefaultResourceLocator(), referencesCollector, documentDescr);

                ReportData reportData =
                await ReportDataFetcher.Fetch(this, server, reportId, DefaultReportReader.Read(server_resources));
                // Ties the report's lifetime to the HTTP response, so it is disposed when the
                // request completes, whichever branch returns.
                Response.RegisterForDispose(reportData.Report);

                bool isSemantic = BelrovanPatcher.IsSemantic(reportData.Description);
                // ConvertParameters is an iterator and runs only when ToList is called in the
                // payload initializer below.
                var parameters = ConvertParameters(
                    reportData.Report.ReportParameters,
                    GetDocumentParameters(_userFunctionsService, payload.AllowedClaims, reportData.Report, server, httpCtxAccessor, Response, payload.SkipParameterValues ?? true));

                // Custom properties are matched by exact, case-sensitive name; absent ones give
                // null.
                var displayType = reportData.Report.CustomProperties.FirstOrDefault(p => p.Name == "DisplayType")?.Value;
                var sizeType = reportData.Report.CustomProperties.FirstOrDefault(p => p.Name == "SizeType")?.Value;
                var parametersView = reportData.Report.CustomProperties.FirstOrDefault(p => p.Name == "ParametersView")?.Value;

                // A missing or non-numeric value yields null: "240" gives 240, while "auto" or no
                // property gives null.
                int? topParameterPanelHeight = !int.TryParse(reportData.Report.CustomProperties.FirstOrDefault(p => p.Name == "BELROVAN_Preview_TopParameterPanelHeight")?.Value, out int res) ? default : res;

                IEnumerable<DocumentReference> allReferences;
                // Temporary documents are expanded from the references listed in their
                // description; stored ones are queried by id through GraphQL.
                if (isTemporary)
                    allReferences = await GetReferencesAsync(documentDescr, server);
                else
                    allReferences = await GetReferencesAsync(reportId, server);

                // The lambdas start when Task.WhenAll enumerates this sequence, so all font URI
                // rewrites run concurrently; each mutates and returns the same DocumentReference
                // it was given.
                var tasks = allReferences.Select(async r =>
                {
                    r.ContentUrl = await BelrovanFontsFactoryManager.MakeFontUriAsync(server, r.ContentUrl, r.DocumentId, r.ResourceDocType);
                    return r;
                });

                ReportInfoPayload info = new()
                {
                    Parameters = parameters.ToList(),
                    DisplayType = displayType,
                    SizeType = sizeType,
                    IsFPL = reportData.Report.IsFixedPageReport,
                    IsSemantic = isSemantic,
                    Name = reportData.Description.Title,
                    ParametersView = parametersView,
                    References = (await Task.WhenAll(tasks)),
                    InitialId = initialId,
                    TopParameterPanelHeight = topParameterPanelHeight,
                    Meta = documentDescr.Meta,
                };
                return Json(info);
            }
            catch (FileNotFoundException)
            {
                // A missing document is answered with success and an empty parameter list rather
                // than an error status.
                return Json(new ReportInfoPayload { Parameters = new List<ParameterPayload>() });
            }
            catch (InternalDocumentApiException ex)
            {
                // Backend document API failures are rewrapped so the DTO carries the API's own
                // error message.
                InternalDocumentApiFailCheckException workerException = new(ex.ErrorMessage, ex);
                return this.BadRequest(new ReportingWorkerExceptionDTO(workerException));
            }
            catch (ReportParameterException ex) when (ex.ErrorCode == ReportParameterException.ErrorCodes.CyclicParameterDependent)
            {
                // Only the cyclic-dependency code gets its own exception type; other
                // ReportParameterException codes fall through to the generic handler.
                return this.BadRequest(new ReportingWorkerExceptionDTO(new CyclicParameterReferencesException(ex)));
            }
            catch (Exception ex)
            {
                // Exceptions that are already ReportingWorkerException are reported as they are;
                // anything else is wrapped in UnknownReportException.
                return this.BadRequest(new ReportingWorkerExceptionDTO(ex as ReportingWorkerException ?? new UnknownReportException(ex)));
            }
        }

        /// <summary>
        /// Expands the references listed in a description. A font resource is replaced by the
        /// single reference from the font document lookup; any other resource is added as it
        /// stands, followed by all references fetched for its id. The resulting list is not
        /// deduplicated, so a resource reachable twice appears twice.
        /// </summary>
        private async Task<IEnumerable<DocumentReference>> GetReferencesAsync(DocumentDescription documentDescr, IBackendServer server)
        {
            List<DocumentReference> references = new();
            foreach (var resource in documentDescr.References)
            {
                // Case-insensitive prefix test: any ResourceDocType beginning with "font" takes
                // this branch and is not recursed into.
                if (resource.ResourceDocType.StartsWith("font", StringComparison.InvariantCultureIgnoreCase))
                {
                    references.AddRange(await GetFontReferencesAsync(resource.DocumentId, server));
                    continue;
                }
                references.Add(new DocumentReference()
                {
                    ContentUrl = resource.ContentUrl,
                    DocumentId = resource.DocumentId,
                    DocumentRev = resource.DocumentRev,
                    ResourceDocType = resource.ResourceDocType,
                    ResourceName = resource.ResourceName
                });
                // Uses the id overload, whose query includes indirect references, so nested
                // resources of this resource are added as well.
                references.AddRange(await GetReferencesAsync(resource.DocumentId, server));
            }

            return references;
        }

        /// <summary>
        /// Looks up one font document by id through GraphQL and returns it as a single reference,
        /// or an empty sequence when the id does not parse.
        /// </summary>
        private async Task<IEnumerable<DocumentReference>> GetFontReferencesAsync(string fontId, IBackendServer server)
        {
            if (StorageDocumentId.TryParse(fontId, out StorageDocumentId documentId))
            {
                // The id is wrapped in backslash-escaped quotes because the GraphQL string literal
                // sits inside a JSON string value; only the DocId part of the parsed id is sent.
                var idParam = $"id: \\\"{documentId.DocId}\\\"";
                string query = $"{{\"query\": \"{{ document({idParam}){{ contenturl id revisionNo type title meta }} }}\" }}";

                // Any failure, such as a missing JSON property or a null contenturl reaching the
                // Uri constructor, is swallowed and the method returns an empty sequence.
                try
                {
                    var response = await server.GraphQl(query);
                    var responseContentJson = await response.Content.ReadAsStringAsync();

                    using JsonDocument fontDocument = JsonDocument.Parse(responseContentJson);
                    {
                        var root = fontDocument.RootElement;
                        var docProp = root.GetProperty("data").GetProperty("document");

                        // A non-empty original name taken from the document meta wins; otherwise
                        // the document title becomes the resource name.
                        string originalName = BelrovanFontsFactoryManager.GetOriginalName(docProp.GetProperty("meta").GetString());
                        string resourceName = string.IsNullOrEmpty(originalName) ? docProp.GetProperty("title").GetString() : originalName;

                        return new List<DocumentReference>() {
                                new DocumentReference
                                {
                                    ContentUrl = new Uri(docProp.GetProperty("contenturl").GetString(), UriKind.Relative),
                                    DocumentId = docProp.GetProperty("id").GetString(),
                                    DocumentRev = docProp.GetProperty("revisionNo").GetInt32(),
                                    ResourceDocType = docProp.GetProperty("type").GetString(),
                                    ResourceName = resourceName
                                }
                            };
                    }
                }
                catch { }
            }
            return Enumerable.Empty<DocumentReference>();
        }

        /// <summary>
        /// Fetches all direct and indirect references of a stored document with one GraphQL query.
        /// Unlike the font lookup it sends the full reportId string, not the parsed DocId; an id
        /// that does not parse returns an empty list without querying.
        /// </summary>
        private async Task<IEnumerable<DocumentReference>> GetReferencesAsync(string reportId, IBackendServer server)
        {
            List<DocumentReference> references = new();
            if (StorageDocumentId.TryParse(reportId, out StorageDocumentId documentId))
            {
                var idParam = $"id: \\\"{reportId}\\\"";
                string query =
                    $"{{\"query\": \"{{ document({idParam}){{ references(includeIndirectReference: true) {{ contenturl documentid documentrev resourcedoctype resourcename meta }} }} }}\" }}";

                // Errors are swallowed; because the list is returned after the catch, a failure
                // partway through yields the references parsed so far.
                try
                {
                    using var response = await server.GraphQl(query);
                    var responseContentJson = await response.Content.ReadAsStringAsync();

                    using JsonDocument jsonDocument = JsonDocument.Parse(responseContentJson);
                    {
                        var root = jsonDocument.RootElement;
                        var references_json = root.GetProperty("data").GetProperty("document").GetProperty("references");
                        foreach (var reference in references_json.EnumerateArray())
                        {
                            // A non-empty original name from meta takes precedence over
                            // resourcename.
                            var meta = reference.GetProperty("meta").GetString();
                            string originalName = BelrovanFontsFactoryManager.GetOriginalName(meta);
                            string resourceName = !string.IsNullOrEmpty(originalName) ? originalName :
                                reference.GetProperty("resourcename").GetString();

                            references.Add(new DocumentReference
                            {
                                ContentUrl = new Uri(reference.GetProperty("contenturl").GetString(), UriKind.Relative),
                                DocumentId = reference.GetProperty("documentid").GetString(),
                                DocumentRev = int.TryParse(reference.GetProperty("documentrev").GetString(), out int revNo) ? revNo : 1,
                                ResourceDocType = reference.GetProperty("resourcedoctype").GetString(),
                                ResourceName = resourceName
                            });
                        }
                    }
                }
                catch { }
            }
            return references;
        }

        /// <summary>
        /// Recomputes valid values and current values of the parameters after applying the client's
        /// values. Parameters are built with skipValidValues true and each selected one is
        /// refreshed on its own. A null Request list means every parameter; FetcherException
        /// becomes 404 and other exceptions propagate.
        /// </summary>
        [HttpPost("{reportId}/requery")]
        public async Task<IActionResult> RequeryParams(string reportId, [FromBody] RequeryParametersPayload payload, [FromServices] IBackendServer server, [FromServices] IHttpContextAccessor ctxAccessor)
        {
            if (reportId == null)
                throw new ArgumentNullException(nameof(reportId));

            try
            {
                var reportData = await ReportDataFetcher.Fetch(this, server, reportId, DefaultReportReader.Read(null));
                Response.RegisterForDispose(reportData.Report);

                // The report name takes the document title when one is set.
                if (!string.IsNullOrEmpty(reportData.Description.Title))
                    reportData.Report.Name = reportData.Description.Title;

                var params_collection = GetDocumentParameters(
                    _userFunctionsService,
                    payload?.AllowedClaims,
                    reportData.Report, server,
                    ctxAccessor,
                    Response,
                    true);

                // Client values are applied to the whole collection before any refresh, so each
                // refresh runs with all supplied values in place.
                ReportControllerImpl.ApplyParameters(params_collection, payload?.Values);

                Dictionary<string, ParameterValidationResult> validParameterValues = new();
                foreach (var parameter in params_collection.Where(p => payload?.Request == null || payload.Request.Contains(p.Name)))
                {
                    parameter.RefreshParameterValues();

                    // A single null value counts as no value: Values [null] gives an empty list,
                    // while [null, 5] keeps both.
                    var values = parameter.Values.Count > 1 || parameter.Values.Count == 1 && parameter.Values[0].Value != null ?
                        parameter.Values : new ParameterValueCollection();

                    validParameterValues[parameter.Name] = new ParameterValidationResult
                    {
                        ValidValues = parameter.ValidValues.Cast<ParameterValue>().Select(pv =>
                            new ParameterValidValueDescriptor(pv.Label, pv.Value)).DistinctBy(x => x.Value).ToList(),

                        Values = values.Cast<ParameterValue>().Select(pv => pv.Value).ToList()
                    };
                }

                return Json(validParameterValues);
            }
            catch (FetcherException)
            {
                return this.NotFound();
            }
        }

        /// <summary>
        /// Variant of requery that also returns extra data set field values for each valid value
        /// and fills in a parameter that ends with exactly one distinct valid value and no current
        /// value. Request maps parameter names to entries whose Fields name the extra fields;
        /// UserFunctions maps a language to source code.
        /// </summary>
        [HttpPost("{reportId}/requeryvalues")]
        public async Task<IActionResult> RequeryParams(
            string reportId,
            [FromBody] RequeryParametersValuesPayload payload,
            [FromServices] IBackendServer server,
            [FromServices] IHttpContextAccessor ctxAccessor)
        {
            if (reportId == null)
                throw new ArgumentNullException(nameof(reportId));

            try
            {
                var reportData = await ReportDataFetcher.Fetch(this, server, reportId, DefaultReportReader.Read(null));

                Response.RegisterForDispose(reportData.Report);

                if (!string.IsNullOrEmpty(reportData.Description.Title))
                    reportData.Report.Name = reportData.Description.Title;

                // The assembly loader is disposed when the action returns, after the parameter
                // manager has finished its work in this method.
                var configuration = ArConfig.CreateDataTreeConfig(ctxAccessor, server);

                using var assemblyLoader = new AssemblyLoader();

                // Each dictionary entry becomes a user function source, with the key as language
                // and the value as code.
                var userFunctions = payload?.UserFunctions?.Select(uf =>
                    new SourceCode { Type = SourceCodeType.UserFunction, Code = uf.Value, Language = uf.Key }).ToArray();

                var customContext =
                    ArConfig.PopulateCustomContext(_userFunctionsService, payload?.AllowedClaims, ctxAccessor.HttpContext?.User, assemblyLoader, server, reportData.Report, userFunctions);

                var paramsManager = ParametersManagerBuilder.CreateForReport(reportData.Report, configuration, customContext, skipValidValues: true);

                ReportControllerImpl.ApplyParameters(paramsManager.Parameters, payload?.Values);

                Dictionary<string, ParameterValidationResultExtra> validParameterValues = new();
                // Request keys select the parameters; a null Request processes all of them.
                foreach (var parameter in paramsManager.Parameters.Where(p => payload?.Request == null || payload.Request.Keys.Contains(p.Name)))
                {
                    parameter.RefreshParameterValues();

                    var values = parameter.Values.Count > 1 || parameter.Values.Count == 1 && parameter.Values[0].Value != null ?
                        parameter.Values : new ParameterValueCollection();

                    // First would throw on no match, but the filter above only admits names that
                    // are Request keys when Request is not null.
                    var valuesFields = payload?.Request?.First(v => v.Key == parameter.Name).Value?.Fields;

                    // Each field name f becomes the expression =Fields!f.Value; for fields Region
                    // and Code there are two expressions.
                    var validValuesFields = valuesFields?.Select(f => ExpressionInfo.FromString($"=Fields!{f}.Value")).ToArray();

                    // The rows are indexed by each valid value's position below, so there must be
                    // a row for every valid value.
                    var fieldsValues = validValuesFields != null ? paramsManager.GetData(parameter, validValuesFields).ToArray() : null;

                    // Descriptors are deduplicated by their field values when any exist, otherwise
                    // by Value.
                    var vvds = parameter.ValidValues.Cast<ParameterValue>().Select(
                        (pv, index) => new ParameterValidValueDescriptorExtra(pv.Label, pv.Value, fieldsValues?[index])).
                        DistinctBy(x => (x.Fields != null && x.Fields.Length > 0) ? x.Fields : x.Value).ToList();

                    // Auto-selection applies only when the parameter has no current value and
                    // exactly one descriptor remains; valid values [A, A] with no value yield
                    // Values [A].
                    bool populateValues = values.Count == 0 && vvds.Count == 1;
                    validParameterValues[parameter.Name] = new ParameterValidationResultExtra
                    {
                        ValidValues = vvds,
                        Values = populateValues ? parameter.ValidValues.Cast<ParameterValue>().Select(pv => pv.Value).Distinct().ToList() : values.Cast<ParameterValue>().Select(pv => pv.Value).ToList()
                    };
                    // The parameter's own values are replaced too, so later refreshes in this loop
                    // run with the auto-selected value in place.
                    if (populateValues)
                    {
                        parameter.Values.Clear();
                        parameter.Values.AddRange(parameter.ValidValues.Cast<ParameterValue>().DistinctBy(x => x.Value).ToArray());
                    }
                }

                return Json(validParameterValues);
            }
            catch (FetcherException)
            {
                return this.NotFound();
            }
        }

        /// <summary>
        /// Produces a self-contained copy of the report: loads the patched definition, runs each
        /// data set query against its real source, stores the CSV result as the query text,
        /// switches data sources to the TESTING provider, removes the link properties and returns
        /// the RDL as a file download. Load failures give 404; errors after loading are not caught
        /// in this action.
        /// </summary>
        [HttpPost("{reportId}/embedded/download")]
        public async Task<IActionResult> DownloadPatchedReport(string reportId, [FromServices] IBackendServer server, [FromServices] IHttpContextAccessor httpCtxAccessor)
        {
            DocumentDescription documentDescr;
            GrapeCity.ActiveReports.PageReportModel.Report pageReport;
            try
            {
                documentDescr = await server.GetDocumentDescription(reportId);
                using (var response = await server.ReadDocument(reportId))
                {
                    // The stored stream goes through BelrovanPatcher.Patch with the description
                    // before PersistenceFilter parses it.
                    using (var docStream = await response.Content.ReadAsStreamAsync())
                    using (var reader = new StreamReader(BelrovanPatcher.Patch(docStream, documentDescr)))
                        pageReport = PersistenceFilter.Load(reader);
                    // Ties the report's disposal to the end of the response, after the file result
                    // has been written.
                    this.Response.RegisterForDispose(pageReport);
                }
            }
            catch (FileNotFoundException)
            {
                return this.StatusCode(404, new { Message = $"Unable to find document {reportId}" });
            }
            catch (InternalDocumentApiException ex)
            {
                return this.StatusCode(404, new InternalDocumentApiFailCheckException(ex.ErrorMessage, ex));
            }
            catch (Exception ex)
            {
                // Any other load failure is also a 404 and includes the full exception text.
                return this.StatusCode(404, new { Message = $"unable to load page report: {ex.Message}", Info = ex.ToString() });
            }

            // Each data source is opened once, all data sets that name it are materialized, and
            // only then is it switched away from its real provider.
            foreach (var dataSource in pageReport.DataSources)
            {
                var connection = dataSource.ConnectionProperties;

                var configuration = ArConfig.CreateDataTreeConfig(httpCtxAccessor, server);

                var prov = configuration.DataProviders.GetFactory(connection.DataProvider);
                using var conn = prov.CreateConnection();
                // The connection string is evaluated with EvalConstString and set directly, then
                // set again through the adapter when the adapter supports it.
                conn.ConnectionString = connection.ConnectString.EvalConstString();

                IDbConnectionAdapter adapter = configuration.DataProviders.GetAdapter(connection.DataProvider);
                if (adapter.IsSetConnectionStringSupported)
                    adapter.SetConnectionString(conn, connection.ConnectString.EvalConstString());


                // Credentials are applied only when the adapter supports them and a non-empty
                // login was resolved.
                LoginPasswordCredentials creds = configuration.ResolveCredentials(dataSource);
                if (adapter.IsCredentialsSupported && !string.IsNullOrEmpty(creds.Login))
                    adapter.SetCredentials(conn, creds.Login, creds.Password);

                conn.Open();

                // Data sets are matched to this data source by name, ignoring case.
                foreach (var ds in pageReport.DataSets.Where(ds => ds.Query.DataSourceName.Equals(dataSource.Name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    var cmd = conn.CreateCommand();
                    // The query runs as the literal command text, with no parameter binding.
                    cmd.CommandText = (string)ds.Query.CommandText;
                    StringBuilder sb = new();
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Header row lists each column as Name(TypeName), for example
                        // OrderId(Int32),Total(Decimal).
                        var headers = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetName(i) + "(" + reader.GetFieldType(i).Name + ")").ToList();
                        sb.Append(string.Join(",", headers));
                        sb.AppendLine();
                        while (reader.Read())
                        {
                            for (int i = 0; i < reader.FieldCount; ++i)
                            {
                                var val = reader[i].ToString();
                                // DateTime columns are rewritten in the round-trip "o" format with
                                // the invariant culture, so the embedded text does not depend on
                                // the server culture.
                                if (reader.GetFieldType(i) == typeof(DateTime) && DateTime.TryParse(val, out DateTime dateVal))
                                    val = dateVal.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
                                // Values containing a comma are wrapped in double quotes: a,b
                                // becomes "a,b".
                                if (val.Contains(","))
                                    val = $"\"{val}\"";
                                // Environment.NewLine sequences become spaces so each record stays
                                // on one line.
                                sb.Append($"{val.Replace(Environment.NewLine, " ")},");
                            }
                            // Drops the trailing comma left after the last column.
                            --sb.Length;
                            sb.AppendLine();
                        }
                    }
                    // The CSV text replaces the query, so the data set reads its rows from the
                    // report definition itself.
                    ds.Query.CommandText = sb.ToString();
                }

                conn.Close();

                // With the TESTING provider and an empty connection string and prompt, no
                // connection details remain in the downloaded report.
                connection.DataProvider = "TESTING";
                connection.Prompt = "";
                connection.ConnectString = "";
            }

            // Link custom properties are matched case-insensitively and removed so the copy
            // carries no links.
            var dataSetLinks = pageReport.CustomProperties.FirstOrDefault(i => String.Equals(i.Name, "DataSetLinks", StringComparison.InvariantCultureIgnoreCase));
            var dataSourceLinks = pageReport.CustomProperties.FirstOrDefault(i => String.Equals(i.Name, "DataSourceLinks", StringComparison.InvariantCultureIgnoreCase));

            if (dataSetLinks != null)
            {
                pageReport.CustomProperties.Remove(dataSetLinks);
            }

            if (dataSourceLinks != null)
            {
                pageReport.CustomProperties.Remove(dataSourceLinks);
            }

            // The writer leaves the stream open and the stream is rewound, because File streams it
            // to the client after the action returns and disposes it then.
            var ms = new MemoryStream();
            using (var sw = new StreamWriter(ms, leaveOpen: true))
            {

                var referencesCollector = ReferencesCollector.MakeReferencesCollector();
                var server_resources = new BelrovanResourceLocator(server, new DefaultResourceLocator(), referencesCollector, documentDescr);

                // Resources referenced by the report are serialized through a
                // BelrovanResourceLocator built the same way as in GetReportInfo.
                sw.Write(pageReport.ToRdlString(server_resources));
                sw.Flush();

                ms.Position = 0;
                return File(ms, MediaTypeNames.Application.Octet, documentDescr.FileName);

            }
        }

        /// <summary>
        /// Builds a parameter manager for the report with a custom context made from the caller's
        /// claims and user, and returns its runtime parameter collection. skipValidValues is
        /// forwarded unchanged to ParametersManagerBuilder.CreateForReport.
        /// </summary>
        private static ParameterCollection GetDocumentParameters(
            IUserFunctionsService userFunctionsService,
            string? allowedClaims,
            GrapeCity.ActiveReports.PageReportModel.Report report,
            IBackendServer backendServer,
            IHttpContextAccessor httpContextAccessor,
            HttpResponse response,
            bool skipValidValues = false)
        {
            var user = httpContextAccessor.HttpContext?.User;
            var configuration = ArConfig.CreateDataTreeConfig(httpContextAccessor, backendServer);

            using var assemblyLoader = new AssemblyLoader();

            var customContext = ArConfig.PopulateCustomContext(userFunctionsService, allowedClaims, user, assemblyLoader,
                backendServer, report);

            var manager = ParametersManagerBuilder.CreateForReport(report, configuration, customContext, skipValidValues);

            return manager!.Parameters;
        }

        /// <summary>
        /// Lazily maps each report parameter descriptor to a ParameterPayload: dependencies and
        /// prompt come from the runtime parameters, everything else from the descriptor. A null
        /// collection yields nothing.
        /// </summary>
        private static IEnumerable<ParameterPayload> ConvertParameters(ReportParameterCollection? parameters, ParameterCollection runtimeParameters)
        {
            if (parameters is null) yield break;
            foreach (ReportParameter descriptor in parameters)
            {
                // DependsOn inverts DependentParameters: if P1 lists P2 as dependent, P2 gets
                // DependsOn [P1].
                var dependsOn = runtimeParameters.OfType<Parameter>().Where(p => p.DependentParameters
                    .Any(dp => dp.Name == descriptor.Name)).Select(p => p.Name);
                var vv = new ParameterValidValueCollection();
                // A data set reference with a non-empty name takes precedence; static values are
                // used only otherwise, and an empty collection is sent when neither exists.
                if (descriptor.ValidValues?.DataSetReference?.DataSetName is string dataSet && !string.IsNullOrEmpty(dataSet))
                {
                    vv.DataSet = new ParameterValidValueDatasetReference(
                        descriptor.ValidValues.DataSetReference.DataSetName,
                        descriptor.ValidValues.DataSetReference.LabelField,
                        descriptor.ValidValues.DataSetReference.ValueField);
                }
                else if (descriptor?.ValidValues?.ParameterValues?.Count > 0)
                {
                    // Static labels and values are evaluated as constant expressions and sent as
                    // strings.
                    vv.Values = descriptor.ValidValues.ParameterValues
                        .Select(v => new ParameterValidValueDescriptor
                        {
                            Label = v.Label.EvalConst().ToString(),
                            Value = v.Value.EvalConst()?.ToString()
                        });
                }

                ParameterDefaultValueCollection defaultValue = new ParameterDefaultValueCollection();
                // Defaults follow the same precedence, but static defaults keep their evaluated
                // types instead of becoming strings.
                if (descriptor?.DefaultValue?.DataSetReference?.DataSetName is string defaultValueDataSet && !string.IsNullOrEmpty(defaultValueDataSet))
                {
                    defaultValue.DataSet = new ParameterValidValueDatasetReference(
                        descriptor.DefaultValue.DataSetReference.DataSetName,
                        descriptor.DefaultValue.DataSetReference.LabelField,
                        descriptor.DefaultValue.DataSetReference.ValueField);
                }
                else if (descriptor?.DefaultValue?.Values?.Count > 0)
                {
                    defaultValue.Values = descriptor.DefaultValue.Values.Select(v => v.EvalConst()).ToArray();
                }

                // A select-all value that evaluates to null or empty text is replaced by an object
                // with SELECT_ALL set to "$selectAll".
                object selectAllValue = descriptor.SelectAllValue?.EvalConst(true);
                if (string.IsNullOrEmpty(selectAllValue?.ToString()))
                    selectAllValue = new { SELECT_ALL = "$selectAll" };

                // The prompt comes from the runtime parameter of the same name; no match gives an
                // empty string.
                var prompt = runtimeParameters.FirstOrDefault(p => p.Name == descriptor.Name)?.Prompt;

                yield return new ParameterPayload
                {
                    Name = descriptor!.Name,
                    Prompt = prompt is null ? string.Empty : prompt,
                    DataType = descriptor.DataType.ToString(),
                    SelectAllValue = selectAllValue,
                    AllowBlank = descriptor.AllowBlank,
                    Nullable = descriptor.Nullable,
                    MultiValue = descriptor.MultiValue,
                    Multiline = descriptor.Multiline,
                    Hidden = descriptor.Hidden,
                    UsedInQuery = descriptor.UsedInQuery.ToString(),
                    DependsOn = dependsOn.ToArray(),
                    ValidValues = vv,
                    DefaultValue = defaultValue,
                    DateOnly = descriptor.DateOnly
                };
            }
        }
    }
}
