/*
 * Serves a POST endpoint that returns a dataset's columns and rows as a StreamDataResult, choosing
 * how to fetch them from the file extension of the stored dataset document. The request's dataset
 * id, revision and preview row count are checked first, then the document is loaded. Streaming,
 * push and cached-extension documents each go to their own loader. Any other document runs as a
 * normal query after its referenced data source documents are gathered and its runtime parameters
 * are parsed, merged and validated. The streaming, push and normal loaders wrap rows in a
 * RowCollectionEnumerable and give StreamDataResult a callback that disposes it; failures come
 * back as WrapResult results carrying a numeric code.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Streaming.Host;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DatasetManager;
using Grapecity.Enterprise.Server.Dataset.Utils;
using GrapeCity.Enterprise.Storage.Facade;
using System.Runtime.CompilerServices;
using GrapeCity.Data.DataSource.Common.Abstraction;
using System.Net.Http;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Services;
using NewLife.Caching;
using System.ComponentModel.DataAnnotations;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.DataModel.RelationalProvider;
using static GrapeCity.Enterprise.Storage.Facade.Users;

namespace Grapecity.Enterprise.Server.Dataset
{
    [Route("/api/datasetmanagement")]
    public partial class DatasetController : NoCacheControllerBase<DatasetController>
    {
        private readonly GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing.IModelDraftStorage _modelDraftStorage;
        private readonly IModelEditorApi _modelEditorApi;

        /// <summary>
        /// Reads the title under a local-admin impersonated session, so the caller's own
        /// permissions do not limit the lookup. With a version it reads the revision whose RefId
        /// and Version match; otherwise it reads the current document by Id. FirstOrDefaultAsync
        /// yields null when nothing matches.
        /// </summary>
        private static async Task<string> GetDocumentTitleAsync(IStorageSession storageSession, string documentId, int? version = null)
        {
            // `using var` keeps the impersonated session alive through either awaited query and
            // disposes it when the method returns.
            using var adminSession = storageSession.Impersonate(Users.LocalAdmin);
            if (version != null)
            {
                return await adminSession.QueryRevision<Document>().Where(d => d.RefId == documentId && d.Version == version.Value).Select(d => d.Value.Title).AsAsync(adminSession).FirstOrDefaultAsync();
            }

            return await adminSession.Query<Document>().Where(d => d.Id == documentId).Select(d => d.Value.Title).AsAsync(adminSession).FirstOrDefaultAsync();
        }

        /// <summary>
        /// 数据集数据查询服务。
        /// </summary>
        [HttpPost]
        [Route("/api/dataset/data")]
        [ProducesResponseType(typeof(StreamDataResult), StatusCodes.Status200OK)]
        public async Task<IActionResult> QueryDatasetData([FromBody] DataEndpointQueryModel.DataSet model, [FromServices] IExecuteSession executeSession, [FromServices] IDatasetManager datasetManager, [FromServices] IStreamingDatasetService streamingDatasetService, [FromServices] IDatabaseOperationService databaseOperationService,
            [FromServices] IPushDatasetDatabaseAdapter pushDatasetDatabaseAdapter, [FromServices] ILogger<DatasetController> logger, [FromServices] ILoggerFactory loggerFactory)
        {

            var _datasetId = model.DatasetId;
            var _revision = model.Revision;
            // A missing PreviewRows becomes 0, and that same value goes to the validity check and
            // to whichever loader is chosen below.
            var _previewRows = model.PreviewRows ?? 0;
            // Each helper in this action returns null on success and a ready error result
            // otherwise, so every non-null result ends the request at once.
            var checkResult = CheckModelValidity(_datasetId, _revision, _previewRows);
            if (checkResult != null)
            {
                return checkResult;
            }

            // Yields the deserialized document, its file extension, an error result when loading
            // failed, and the envelope Document that only the cached branch uses.
            var (document, datasetDocFileExtension, wrapResult, envelopeValue) = await GetDataSetDocumentAsync(executeSession, _datasetId, _revision, logger);

            if (wrapResult != null)
            {
                return wrapResult;
            }

            // Filled only on the normal branch by GetReferenceDatasourceDocumentsAsync. Its keys
            // later become the Id of each data source info.
            var datasourceDocDict = new Dictionary<string, DataSourceDocument>();
            StreamDataResult result;
            try
            {
                // The casts in each branch assume the document type matches the extension. An
                // InvalidCastException on a mismatch lands in the catch below as error 3501.
                if (datasetDocFileExtension == DatasetConstants.StreamingDatasetFileExtension)
                {
                    //处理流式数据集
                    result = await GetStreamingDatasetStreamDataResultAsync(_datasetId, (StreamingDatasetModel)document, _previewRows,
                        databaseOperationService, logger, streamingDatasetService, loggerFactory);
                }
                else if (datasetDocFileExtension == DatasetConstants.PushDatasetFileExtension)
                {
                    result = await GetPushDatasetStreamDataResultAsync(_datasetId, (PushDatasetModel)document, pushDatasetDatabaseAdapter, _previewRows, logger, loggerFactory);
                }
                else if (datasetDocFileExtension == DatasetConstants.FileExtensionWithCOT)
                {
                    // The cached loader returns either data or an error result, never needing the
                    // data source or parameter steps of the normal branch.
                    var (resultData, error) = await GetCachedDatasetStreamDataResultAsync(_datasetId, model, (DataSetDocument)document, envelopeValue, executeSession, logger);
                    if (error != null)
                    {
                        return error;
                    }
                    else
                    {
                        result = resultData;
                    }
                }
                else
                {
                    var datasetDoc = (DataSetDocument)document;
                    //处理返回普通数据集的数据
                    checkResult = await GetReferenceDatasourceDocumentsAsync(datasetDoc, executeSession, _revision, datasourceDocDict, logger);
                    if (checkResult != null)
                    {
                        return checkResult;
                    }

                    // Case-insensitive keys let request parameter names match declared names
                    // regardless of case, which matches the OrdinalIgnoreCase lookup in
                    // GetQuertParameter.
                    var runtimeParameters = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                    // The order matters: request values are parsed first, then written into the
                    // document, and only then checked against the declared names and types.
                    checkResult = ParseParameters(model, runtimeParameters);
                    if (checkResult != null)
                    {
                        return checkResult;
                    }

                    checkResult = OverWriteParameterValues(datasetDoc, runtimeParameters);
                    if (checkResult != null)
                    {
                        return checkResult;
                    }

                    // Declared parameters as (Name, DataType) pairs. The same list drives
                    // validation here and later picks how each JSON value is deserialized.
                    var requiredParameters = datasetDoc.Query.QueryParameters.Select(q => (q.Name, q.DataType)).ToList();

                    checkResult = ValidateInputParameters(requiredParameters, runtimeParameters);
                    if (checkResult != null)
                    {
                        return checkResult;
                    }
                    result = GetNormalDatasetStreamDataResult(datasetDoc, datasourceDocDict, runtimeParameters, requiredParameters, datasetManager, _previewRows, logger);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while choosing or running a loader, casts included, becomes
                // code 3501 with the full exception text in the message.
                var errorResult = WrapResult(3501, _datasetId, $"Server inner error on dataset executor. Exception detail:{ex.ToString()}");
                return errorResult;
            }

            return result;
        }
        /// <summary>
        /// Loads a cached-extension dataset through the result-set data provider registered in the
        /// session's services. It returns a (data, error) pair in which exactly one side is
        /// non-null.
        /// </summary>
        private async Task<(StreamDataResult, ActionResult)> GetCachedDatasetStreamDataResultAsync(string datasetId, DataEndpointQueryModel.DataSet model, DataSetDocument document, Document envelopeValue, IExecuteSession executeSession, ILogger logger)
        {
            var query = new Grapecity.Enterprise.Server.Dataset.Model.QueryModel
            {
                DocumentId = datasetId,
                DataProvider = DataProvider.Dataset,
                StorageSession = executeSession
            };
            // Request parameters are parsed separately here. When none come back, the query keeps
            // its default parameters.
            var (userInputParameters, error) = ParseInputParameters(model, logger);
            if (error != null) return (null, error);

            if (userInputParameters is not null)
            {
                query.SetQueryParameters(userInputParameters);
            }

            var resultSetDataProviderFactory = executeSession.Services.GetRequiredService<IResultSetDataProviderFactory>();

            // The provider is chosen from DataProvider.Dataset together with the envelope
            // document.
            var dataProvider = resultSetDataProviderFactory.GetDataProvider(query.DataProvider, envelopeValue);

            // The row limit and missing-parameter handling come from query.Options, not from the
            // request's PreviewRows. The user's claims come from the current HTTP context.
            var info = new GenerateInfo
            {
                DocumentId = query.DocumentId,
                DocumentTitle = envelopeValue.Title,
                Parameters = query.QueryParameters,
                QueryType = query.QueryType,
                Query = query.Query,
                Session = query.StorageSession,
                UserClaims = HttpContext.User.Claims,
                MissParameterHandle = query.Options.MissParameterHandle,
                RowLimit = query.Options.RowLimit,
            };
            Grapecity.Enterprise.Server.Dataset.Model.QueryResultModel resultSet;
            try
            {
                // Passing RequestAborted lets a client disconnect cancel generation.
                resultSet = await dataProvider.GenerateAsync(info, HttpContext.RequestAborted);
            }
            catch (Exception queryEndpointException)
            {
                // Generation failures become code 3601, which is distinct from the outer 3501, so
                // callers can tell a cached-query error from a dispatch error.
                var err = WrapResult(3601, datasetId, $"Failed to query the resultset from the specified cached dataset. Exception detail: {queryEndpointException}");
                return (null, err);
            }
            // Columns are projected to (name, type) pairs. The cleanup callback is empty because
            // no wrapper or reader is created here.
            var result = new StreamDataResult(resultSet.Columns.Select(c => (c.ColumnName, c.DataType)).ToList(), resultSet.Rows, () => { });
            return (result, null);
        }

        /// <summary>
        /// Runs a normal dataset through the dataset manager. It converts the runtime parameters
        /// first, then queries with the preview row count.
        /// </summary>
        private StreamDataResult GetNormalDatasetStreamDataResult(DataSetDocument datasetDoc, Dictionary<string, DataSourceDocument> datasourceDocDict, Dictionary<string, string> runtimeParameters, List<(string Name, string DataType)> requiredParameters, IDatasetManager datasetManager, int previewRows, ILogger<DatasetController> logger)
        {
            // 参数解析
            var queryParameter = GetQuertParameter(datasetDoc, datasourceDocDict, runtimeParameters, requiredParameters);
            // 数据集查询
            var (data, cleanUp) = datasetManager.QueryData(queryParameter, previewRows);
            // Pairs the returned rows with the cleanUp handle from QueryData, so disposing the
            // wrapper can also release what the query opened.
            var wrappedData = new RowCollectionEnumerable(data.GetRows(), cleanUp);
            // 构建数据结果
            var result = new StreamDataResult(data.GetColumns().ToList(), wrappedData, () =>
            {
                // Disposes the wrapper and clears the captured references so the closure no longer
                // holds the rows. A failure is logged and not rethrown.
                try
                {
                    wrappedData.Dispose();
                    wrappedData = null;
                    data = null;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, $"build StreamDataResult failed.");
                }
            });
            return result;
        }

        /// <summary>
        /// Rows come from the streaming dataset service, but the column list is built from the
        /// model's own column definitions; the fields the service returns are not used.
        /// </summary>
        private async Task<StreamDataResult> GetStreamingDatasetStreamDataResultAsync(string datasetId, StreamingDatasetModel streamingDaasetModel, int previewRows,
            IDatabaseOperationService databaseOperationService, ILogger<DatasetController> logger, IStreamingDatasetService streamingDatasetService, [FromServices] ILoggerFactory loggerFactory)
        {
            var columns = new List<(string Name, Type Type)>();
            var (rowdatas, fields) = await streamingDatasetService.GetAllStreamingDatasetDataAsync(datasetId, streamingDaasetModel, databaseOperationService, previewRows);
            // A fresh ResourceCleanUp is supplied because the service returns only rows, with no
            // cleanup handle of its own.
            var wrappedData = new RowCollectionEnumerable(rowdatas, new ResourceCleanUp());

            foreach (var column in streamingDaasetModel.Columns)
            {
                // Each column's type name is mapped through GetTypeByTypeName. For example,
                // "Number" becomes double and an unrecognised name becomes string.
                columns.Add((column.Name, GetTypeByTypeName(column.Type)));
            }

            var result = new StreamDataResult(columns, wrappedData, () =>
            {
                try
                {
                    wrappedData.Dispose();
                    wrappedData = null;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, $"build StreamDataResult failed.");
                }
            });
            return result;
        }

        /// <summary>
        /// Unlike the streaming loader, the column list here comes straight from the adapter along
        /// with the rows.
        /// </summary>
        private static async Task<StreamDataResult> GetPushDatasetStreamDataResultAsync(string datasetId, PushDatasetModel pushDatasetModel, IPushDatasetDatabaseAdapter pushDatasetDatabaseAdapter, int previewRows, ILogger<DatasetController> logger, ILoggerFactory loggerFactory)
        {
            var (data, columns) = await pushDatasetDatabaseAdapter.QueryDataAsync(datasetId, pushDatasetModel, previewRows);
            var wrappedData = new RowCollectionEnumerable(data, new ResourceCleanUp());

            var result = new StreamDataResult(columns, wrappedData, () =>
            {
                try
                {
                    wrappedData.Dispose();
                    wrappedData = null;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, $"build StreamDataResult failed.");
                }
            });
            return result;
        }

        /// <summary>
        /// Builds the dataset manager's query parameter. Every collected data source document
        /// becomes a data source info keyed by its id. Each runtime value is turned from JSON text
        /// into a typed value according to its declared DataType, and SQL optimisation is switched
        /// on.
        /// </summary>
        private static FennetixQueryParameter GetQuertParameter(DataSetDocument datasetDoc, Dictionary<string, DataSourceDocument> datasourceDocDict, Dictionary<string, string> runtimeParameters, List<(string Name, string DataType)> requiredParameters)
        {
            var queryParameter = new FennetixQueryParameter
            {
                DataSetDocument = datasetDoc,
                DataSourceInfos = datasourceDocDict.Select(p => new GrapeCity.Enterprise.Data.DatasetManager.DataSourceInfo
                {
                    Id = p.Key,
                    ConnectionString = p.Value.ConnectionString,
                    Name = p.Value.Name,
                    Provider = p.Value.Provider
                }).ToList(),
                OptimizeSql = true,
                Parameters = runtimeParameters.ToDictionary(p => p.Key, p =>
                {
                    // Every runtime key is expected to have a declared parameter here, because
                    // param.DataType is dereferenced right after this lookup.
                    var param = requiredParameters.FirstOrDefault(rp => rp.Name.Equals(p.Key, StringComparison.OrdinalIgnoreCase));
                    // Each runtime value is JSON text, and a JSON null becomes DBNull.Value. For a
                    // parameter declared as "string", date-like text stays a string because
                    // DateParseHandling is None. For any other type, such text parses to
                    // DateTimeOffset.
                    var value = Newtonsoft.Json.JsonConvert.DeserializeObject(p.Value, new Newtonsoft.Json.JsonSerializerSettings
                    {
                        DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.RoundtripKind,
                        //客户端传来的json数据，字符串类型能自动转换为datetime类型会引发ADO.NET 根据参数指定类型增强验证时出现【The underlying type of JArray is not a primitive type.】异常
                        //这里设置为左后判断parameter类型设置datetimehandling主要是为了防止Date类型会自动转换为DateTime类型而造成版本兼容性问题
                        DateParseHandling = param.DataType.Equals("string", StringComparison.OrdinalIgnoreCase) ? Newtonsoft.Json.DateParseHandling.None : Newtonsoft.Json.DateParseHandling.DateTimeOffset
                    }) ?? DBNull.Value;
                    // An array becomes a lazily evaluated sequence in which each element is
                    // converted by its token type and the declared DataType.
                    if (value is Newtonsoft.Json.Linq.JArray)
                    {
                        return ((Newtonsoft.Json.Linq.JArray)value).Select(a =>
                        {
                            // String elements of a guid parameter go through ToObject<Guid>, which
                            // throws on text that is not a valid Guid.
                            if (param.DataType.Equals("guid", StringComparison.OrdinalIgnoreCase) && a.Type == Newtonsoft.Json.Linq.JTokenType.String)
                            {
                                return a.ToObject<Guid>();
                            }
                            // Date tokens keep their clock time and lose their offset through
                            // DateTimeOffset.DateTime.
                            if (a.Type == Newtonsoft.Json.Linq.JTokenType.Date)
                            {
                                return a.ToObject<DateTimeOffset>().DateTime;
                            }
                            if (a.Type == Newtonsoft.Json.Linq.JTokenType.String)
                            {
                                return a.ToObject<string>();
                            }
                            // Object elements are read as DateTimeEx. When StrValue is non-empty,
                            // the element yields DateValue for "datetime", DateValue.Date for
                            // "date", and StrValue for any other type. When StrValue is empty, a
                            // guid parameter falls back to parsing the raw token text. Any other
                            // case drops through to ToObject<object>.
                            if (a.Type == Newtonsoft.Json.Linq.JTokenType.Object)
                            {
                                var stirngValue = a.ToObject<DateTimeEx>();
                                if (stirngValue != null && !string.IsNullOrEmpty(stirngValue.StrValue))
                                {
                                    if (param.DataType.Equals("datetime", StringComparison.OrdinalIgnoreCase))
                                    {
                                        return stirngValue.DateValue;
                                    }
                                    if (param.DataType.Equals("date", StringComparison.OrdinalIgnoreCase))
                                    {
                                        return stirngValue.DateValue.Date;
                                    }
                                    return stirngValue.StrValue;
                                }
                                if (param.DataType.Equals("guid", StringComparison.OrdinalIgnoreCase))
                                {
                                    // If the token text is not a Guid, the JToken itself is
                                    // returned unchanged.
                                    return Guid.TryParse(a.ToString(), out var guidValue) ? guidValue : a;
                                }
                            }
                            return a.ToObject<object>();
                        });
                    }
                    else if (value is DateTimeEx)
                    {
                        var dateTimeEx = value as DateTimeEx;
                        // A single DateTimeEx value follows the same per-type rule as array
                        // elements, except that it has no guid fallback.
                        if (param.DataType.Equals("datetime", StringComparison.OrdinalIgnoreCase))
                        {
                            return dateTimeEx.DateValue;
                        }
                        else if (param.DataType.Equals("date", StringComparison.OrdinalIgnoreCase))
                        {
                            return dateTimeEx.DateValue.Date;
                        }
                        else
                        {
                            return dateTimeEx.StrValue;
                        }
                    }
                    else if (param.DataType.Equals("guid", StringComparison.OrdinalIgnoreCase))
                    {
                        // Scalar guid parameters are parsed from the value's string form. When
                        // parsing fails, the original deserialized value is passed through.
                        return Guid.TryParse(value.ToString(), out var guidValue) ? guidValue : value;
                    }
                    else if (value is DateTimeOffset dateTimeOffset)
                    {
                        // The offset is dropped. For example, 10:00+02:00 becomes 10:00 with
                        // DateTimeKind.Unspecified.
                        return dateTimeOffset.DateTime;
                    }
                    // Remaining values, such as integers, doubles, booleans, plain strings and
                    // DBNull.Value, pass through as deserialized.
                    return value;
                })
            };
            return queryParameter;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, and any unlisted name defaults to string. For
        /// example, "number" in lower case maps to string, not double.
        /// </summary>
        private Type GetTypeByTypeName(string typeName)
        {
            switch (typeName)
            {
                case ("Text"):
                    return typeof(string);
                case ("Number"):
                case ("Double"):
                    return typeof(double);
                case ("Boolean"):
                    return typeof(bool);
                case ("Date"):
                case ("DateTime"):
                    return typeof(DateTime);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// Compares the CLR type of a supplied value with the declared client type name. The name
        /// is lower-cased, so "Number" and "NUMBER" both select the numeric check. It returns null
        /// when the type fits or when the declared name is not one of the four handled ones.
        /// </summary>
        private ActionResult CheckParameter(Type inputValueType, string parameterName, string requiredClientType)
        {
            switch (requiredClientType.ToLower())
            {
                case "number":
                    // A string value for a "number" parameter fails with 3410 unless
                    // DataTypeHelper.NumericTypes contains typeof(string). Codes 3410 to 3413 each
                    // identify which declared type was violated.
                    if (!DataTypeHelper.NumericTypes.Contains(inputValueType))
                    {
                        return WrapResult(3410, parameterName, $"Value of command parameter {parameterName} must be NUMBER type.");
                    }
                    break;
                case "string":
                    if (!DataTypeHelper.StringTypes.Contains(inputValueType))
                    {
                        return WrapResult(3411, parameterName, $"Value of command parameter {parameterName} must be STRING type.");
                    }
                    break;
                case "datetime":
                    if (!DataTypeHelper.DateTimeTypes.Contains(inputValueType))
                    {
                        return WrapResult(3412, parameterName, $"Value of command parameter {parameterName} must be DATETIME type.");
                    }
                    break;
                case "boolean":
                    // Boolean is checked by exact type equality rather than against a set of
                    // accepted types.
                    if (typeof(bool) != inputValueType)
                    {
                        return WrapResult(3413, parameterName, $"Value of command parameter {parameterName} must be BOOLEAN type.");
                    }
                    break;
                default:
                    break;
            }
            return null;
        }
    }
}
