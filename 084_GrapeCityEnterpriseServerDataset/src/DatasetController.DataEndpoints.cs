/*
 * Serves the dataset controller's data-query endpoints and the private helpers that prepare
 * dataset queries. The two datasource data endpoints validate the request, load the datasource
 * document and its model through the execute session, and run the request's SQL. They also turn a
 * StreamDataHostException, the kind ExecuteWithParameter throws for an unknown context claim, into
 * a JSON response. The id-based query endpoints for datasources, datasets and data models reject
 * an empty id and otherwise hand a QueryModel to QueryCore. The helpers validate request fields,
 * load dataset and referenced datasource documents with a distinct error code per failure, and
 * merge runtime, context and constant parameter values into one name-to-JSON-text dictionary that
 * is then type-checked.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using Grapecity.Enterprise.Server.Dataset;
using System.Data.Common;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Data.Streaming.Host;
using QueryType = Grapecity.Enterprise.Server.Dataset.Model.QueryType;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// DataSet management controller
    /// </summary>
    public partial class DatasetController : NoCacheControllerBase<DatasetController>
    {       

        /// <summary>
        /// Type-checks each required parameter against the runtime values, which are held as JSON
        /// text. It returns the first error found, or null when every parameter passes. A missing
        /// name fails at once with 3401, before any type check runs.
        /// </summary>
        private ActionResult ValidateInputParameters(List<(string ParameterName, string ParameterType)> requiredParameters, Dictionary<string, string> runtimeParameters)
        {
            foreach (var (parameterName, parameterType) in requiredParameters)
            {
                if (!runtimeParameters.ContainsKey(parameterName))
                {
                    return WrapResult(new
                    {
                        ErrorCode = 3401,
                        Parameter = parameterName,
                        Message = $"Command parameter {parameterName} is required."
                    });
                }

                // Dates inside the JSON are parsed into DateTime only when the declared type is
                // "datetime". For any other type, date-looking text stays a string, so
                // CheckParameter compares the type the caller actually sent.
                var deserializeVal = JsonConvert.DeserializeObject(runtimeParameters[parameterName], new JsonSerializerSettings
                {
                    DateParseHandling = "datetime" == parameterType.ToLower() ? DateParseHandling.DateTime : DateParseHandling.None
                });

                // An array value is checked element by element. For example, "[1,2]" checks each
                // number against the declared type, and a null element is skipped rather than
                // rejected.
                if (deserializeVal is JArray)
                {
                    var jarr = deserializeVal as JArray;
                    var tokens = jarr!.Children();

                    foreach (var tokenValue in tokens.Select(t => t.ToObject<object>()).ToArray())
                    {
                        if (tokenValue is not null)
                        {
                            var checkResult = CheckParameter(tokenValue.GetType(), parameterName, parameterType);
                            if (checkResult is not null)
                            {
                                return checkResult;
                            }
                        }
                    }
                }
                else
                {
                    // A JSON null passes without a type check, so an explicit null satisfies any
                    // declared type.
                    if (deserializeVal is not null)
                    {
                        var checkResult = CheckParameter(deserializeVal.GetType(), parameterName, parameterType);
                        if (checkResult is not null)
                        {
                            return checkResult;
                        }
                    }
                    
                }
            }

            return null;
        }

        // Runtime Parameter > Context Parameter > Constant Parameter > Default Constant Parameter Value
        private ActionResult OverWriteParameterValues(DataSetDocument datasetDoc, Dictionary<string, string> runtimeParameters)
        {
            // Walks the dataset's declared query parameters and fills runtimeParameters in place.
            // Context parameters are resolved by the two Handle methods, which can fail with an
            // error result that stops the walk. A constant is only given its type's default when
            // the caller supplied no value, so a value already present always wins.
            ActionResult errResult = null;
            foreach (var parameter in datasetDoc.Query.QueryParameters)
            {
                // Refer the user context
                if (parameter.ParameterType.Equals("User Context", StringComparison.OrdinalIgnoreCase))
                {
                    errResult = HandleUserContextParameter(parameter, ref runtimeParameters);
                    if (errResult is not null)
                    {
                        return errResult;
                    }
                }
                // Refer the org context
                else if (parameter.ParameterType.Equals("Organization Context", StringComparison.OrdinalIgnoreCase))
                {
                    errResult = HandleOrganizationContextParameter(parameter, ref runtimeParameters);
                    if (errResult is not null)
                    {
                        return errResult;
                    }
                }
                // default constant
                else if (parameter.ParameterType.Equals("Constant", StringComparison.OrdinalIgnoreCase))
                {
                    if (!runtimeParameters.ContainsKey(parameter.Name))
                    {
                        var ret = GetDefaultParameterValue(parameter.DataType);
                        // The stored value is JSON text, matching what ValidateInputParameters
                        // deserializes. A number constant, for example, becomes "0".
                        runtimeParameters[parameter.Name] = ret.ParameterJsonString;
                    }
                }
            }
            return errResult;
        }

        /// <summary>
        /// Parses valueString according to dataType and returns three things: the value as JSON
        /// text, an error result if parsing failed, and the parsed raw value. The numeric, date and
        /// boolean parses use the current culture. On failure the raw value stays null, so the JSON
        /// text is "null" alongside the error. The type match ignores case, and a null dataType
        /// throws.
        /// </summary>
        private (string ParameterJsonString, ActionResult? ActionError, object ParameterRawVal) ConvertToJsonString(string? valueString, string dataType, string parameterName)
        {
            object paramVal = null;
            ActionResult? actionResult = null;
            switch (dataType!.ToLower())
            {
                case "number":
                    // For example, "3.5" parses to the double 3.5 and serializes as 3.5. An empty
                    // or null string fails the parse and yields error 3410.
                    if (double.TryParse(valueString, out var realVal))
                    {
                        paramVal = realVal;
                    }
                    else
                    {
                        actionResult = WrapResult(new
                        {
                            ErrorCode = 3410,
                            Parameter = parameterName,
                            Message = $"Value of command parameter {parameterName} must be NUMBER type."
                        });
                    }

                    break;

                case "datetime":

                    if (DateTime.TryParse(valueString, out var dateVal))
                    {
                        paramVal = dateVal;
                    }
                    else
                    {
                        actionResult = WrapResult(new
                        {
                            ErrorCode = 3412,
                            Parameter = parameterName,
                            Message = $"Value of command parameter {parameterName} must be DATETIME type."
                        });
                    }

                    break;
                case "boolean":
                    if (bool.TryParse(valueString, out var boolVal))
                    {
                        paramVal = boolVal;
                    }
                    else
                    {
                        actionResult = WrapResult(new
                        {
                            ErrorCode = 3413,
                            Parameter = parameterName,
                            Message = $"Value of command parameter {parameterName} must be BOOLEAN type."
                        });
                    }

                    break;
                default:
                    // Any other type is treated as text. A null value becomes an empty string,
                    // which serializes as a pair of quotes rather than null.
                    paramVal = valueString ?? string.Empty;
                    break;
            }

            var jsonString = JsonConvert.SerializeObject(paramVal);
            return (jsonString, actionResult, paramVal);
        }

        /// <summary>
        /// Supplies the fallback value for a constant parameter that has no runtime value, keyed by
        /// the same case-insensitive type names that ConvertToJsonString uses. Any unknown type
        /// falls back to the empty string.
        /// </summary>
        private static (string ParameterJsonString, object ParameterRawVal) GetDefaultParameterValue(string dataType)
        {
            object paramVal;
            switch (dataType.ToLower())
            {
                case "number":
                    paramVal = 0d;
                    break;
                case "datetime":
                    // DateTime.MinValue serializes as the first instant of year one in ISO form,
                    // so that text is what a datetime constant receives when no value is given.
                    paramVal = DateTime.MinValue;
                    break;
                case "boolean":
                    paramVal = false;
                    break;
                default:
                    paramVal = string.Empty;
                    break;
            }

            return (JsonConvert.SerializeObject(paramVal), paramVal);
        }

        /// <summary>
        /// Copies the request's parameters into runtimeParameters, keyed by name with any leading
        /// '@' removed. A null or empty parameter list adds nothing and returns null.
        /// </summary>
        private ActionResult ParseParameters(DataEndpointQueryModel.DataSet model, Dictionary<string, string> runtimeParameters)
        {
            if (model.Parameters != null && model.Parameters.Any())
            {
                foreach (var parameter in model.Parameters!)
                {
                    var key = parameter.Name.TrimStart('@');
                    var value = parameter.Value.ToString();
                    // Because '@' is stripped first, "@id" and "id" land on the same key and are
                    // rejected with 3301. A key that the dictionary already held before this call
                    // is rejected the same way.
                    if (runtimeParameters.ContainsKey(key))
                    {
                        return WrapResult(new
                        {
                            ErrorCode = 3301,
                            Parameter = key,
                            Message = "Duplicated query parameter names found."
                        });
                    }

                    runtimeParameters[key] = value;
                }
            }

            return null;
        }

        /// <summary>
        /// Loads every datasource the dataset refers to, both from its custom SQL tables and from
        /// its query, into datasourceDocDict. It stops at the first failure and returns that error,
        /// leaving earlier entries in the dictionary. The revision argument appears only in error
        /// payloads, and each datasource itself is read at its latest revision.
        /// </summary>
        private async Task<ActionResult> GetReferenceDatasourceDocumentsAsync(DataSetDocument datasetDoc,
            IExecuteSession executeSession, int? revision, Dictionary<string, DataSourceDocument> datasourceDocDict, ILogger<DatasetController> logger)
        {
            // A set, so a datasource referenced by several tables is fetched once. This also keeps
            // the later Add from receiving the same id twice within one call.
            HashSet<string> dsIdList = new HashSet<string>();

            // add the data source id in the custom sql table to dsIdList
            if (datasetDoc.CustomSqlTables != null && datasetDoc.CustomSqlTables.Any())
            {
                foreach (var customSqlTable in datasetDoc.CustomSqlTables)
                {
                    dsIdList.Add(customSqlTable.DataSourceId);
                }
            }

            // add the data source id in the DataSources to dsIdList
            foreach (var ds in datasetDoc.Query.DataSources)
            {
                dsIdList.Add(ds.Id);
            }

            // read reference datasource
            foreach (var dsId in dsIdList)
            {
                Revision<Document> dsDocEnvelope = null;
                var datasourceName = string.Empty;
                try
                {
                    dsDocEnvelope = await executeSession.GetAsync<Document>(dsId, null);
                    datasourceName = dsDocEnvelope.Value.Title;
                }
                catch (InvalidOperationException ex)
                {
                    return WrapResult(new
                    {
                        ErrorCode = 3214,
                        Parameters = new[]
                        {
                            dsId,
                            revision.HasValue ? revision.Value.ToString() : "Latest"
                        },
                        Message = ex.Message
                    });
                }
                catch (GrapeCity.Enterprise.Storage.Facade.Exceptions.NoEntityPermissionException)
                {
                    // The permission failure means no envelope, and so no title, was read. The
                    // title is therefore looked up separately to name the datasource in the
                    // message.
                    datasourceName = await GetDocumentTitleAsync(executeSession, dsId);
                    return WrapResult(new
                    {
                        ErrorCode = 3211,
                        Parameters = new[]
                        {
                            dsId,
                            revision.HasValue ? revision.Value.ToString() : "Latest"
                        },
                        Message = "You have not enough permission to access reference datasource '" + datasourceName + "'"
                    });
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Get Datasource " + dsId + " error.");
                }

                if (dsDocEnvelope is null)
                {
                    return WrapResult(new
                    {
                        ErrorCode = 3212,
                        Parameter = dsId,
                        Message = "Reference datasource document with id '" + dsId + "' is not found."
                    });
                }

                DataSourceDocument dsDoc = null;
                try
                {
                    // A failure to read or deserialize the attachment is logged, not rethrown, so
                    // it surfaces as 3213 through the null check that follows.
                    dsDoc = await executeSession
                        .GetAttachmentContentAsync<Document, DataSourceDocument>(dsDocEnvelope);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Deserialize Datasource " + dsId + " error.");
                }

                if (dsDoc is null)
                {
                    return WrapResult(new
                    {
                        ErrorCode = 3213,
                        Parameter = dsId,
                        Message = "Can't read specified datasource document '" + datasourceName + "'."
                    });
                }

                // Add throws if the caller passed a dictionary that already holds this id, so the
                // dictionary is expected to start without these ids.
                datasourceDocDict.Add(dsId, dsDoc);
                dsDocEnvelope = null;
                dsDoc = null;
            }

            return null;
        }

        /// <summary>
        /// Checks the basic request fields in order and returns the first error, or null. A null
        /// revision means the latest revision, and zero is allowed for both revision and preview
        /// rows.
        /// </summary>
        private ActionResult CheckModelValidity(string datasetId, int? revision, int previewRows)
        {
            if (string.IsNullOrEmpty(datasetId))
            {
                return WrapResult(new
                {
                    ErrorCode = 3100,
                    Parameter = string.Empty,
                    Message = "'DatasetId' is empty."
                });
            }

            if (revision.HasValue && revision.Value < 0)
            {
                return WrapResult(new
                {
                    ErrorCode = 3101,
                    Parameter = revision.Value,
                    Message = $"'Revision' value must be non-negative integer."
                });
            }

            if (previewRows < 0)
            {
                return WrapResult(new
                {
                    ErrorCode = 3110,
                    Parameter = string.Empty,
                    Message = $"'PreviewRows' value must be an non-negative integer."
                });
            }

            return null;
        }

        /// <summary>
        /// Loads a dataset envelope and its attachment, choosing the model type from the file
        /// extension. It returns a tuple of the document, the extension without its dot, an error
        /// result, and the envelope's document info. Failures before the envelope is read return
        /// all nulls except the error.
        /// </summary>
        private async Task<(object document, string document_type, ActionResult errorResult, Document document_info)> GetDataSetDocumentAsync(IExecuteSession executeSession, string datasetId, int? revision,
            ILogger<DatasetController> logger)
        {
            Revision<Document> datasetEnvelope = null;
            var documentTitle = string.Empty;
            ActionResult wrapResult = null;
            try
            {
                // The revision is passed through as given, and a null revision reads the latest
                // one.
                datasetEnvelope = await executeSession.GetAsync<Document>(datasetId, revision);
                documentTitle = datasetEnvelope.Value.Title;
            }
            catch (InvalidOperationException ex)
            {
                wrapResult = WrapResult(new
                {
                    ErrorCode = 3204,
                    Parameters = new[]
                    {
                        datasetId, revision.HasValue ? revision.Value.ToString() : "Latest"
                    },
                    Message = ex.Message
                });
                return (null, null, wrapResult, null);
            }
            catch (NoEntityPermissionException)
            {
                documentTitle = await GetDocumentTitleAsync(executeSession, datasetId, revision);
                wrapResult = WrapResult(new
                {
                    ErrorCode = 3201,
                    Parameters = new[]
                    {
                        datasetId,
                        revision.HasValue ? revision.Value.ToString() : "Latest"
                    },
                    Message = "You have not enough permission to access dataset '" + documentTitle + "'"
                });
                return (null, null, wrapResult, null);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Get Document " + datasetId + " error.");
            }

            if (datasetEnvelope is null)
            {
                wrapResult = WrapResult(new
                {
                    ErrorCode = 3202,
                    Parameters = new[]
                    {
                        datasetId,
                        revision.HasValue ? revision.Value.ToString() : "Latest"
                    },
                    Message = "Specified dataset document with id " + datasetId + " is not found."
                });
                return (null, null, wrapResult, null);
            }

            object document = null;
            try
            {
                // A streaming extension loads a StreamingDatasetModel and a push extension loads a
                // PushDatasetModel. Any other extension is read as a regular DataSetDocument, so
                // the caller must inspect the returned type string before casting the document.
                if (datasetEnvelope.Value.FileExt.TrimStart('.') == DatasetConstants.StreamingDatasetFileExtension)
                {
                    document = await executeSession
                        .GetAttachmentContentAsync<Document, StreamingDatasetModel>(datasetEnvelope);
                }
                else if (datasetEnvelope.Value.FileExt.TrimStart('.') == DatasetConstants.PushDatasetFileExtension)
                {
                    document = await executeSession
                        .GetAttachmentContentAsync<Document, PushDatasetModel>(datasetEnvelope);
                }
                else
                {
                    document = await executeSession
                        .GetAttachmentContentAsync<Document, DataSetDocument>(datasetEnvelope);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Deserialize Document " + datasetId + " error.");
            }

            // When deserialization failed, the extension and envelope info are still returned next
            // to error 3203. Callers must therefore test the error result rather than the other
            // fields.
            if (document is null)
                wrapResult = WrapResult(new
                {
                    ErrorCode = 3203,
                    Parameters = new[]
                    {
                        datasetId,
                        revision.HasValue ? revision.Value.ToString() : "Latest"
                    },
                    Message = "Can't read specified dataset document '" + documentTitle + "'."
                });
            return (document, datasetEnvelope.Value.FileExt.TrimStart('.'), wrapResult, datasetEnvelope.Value);
        }

        /// <summary>
        /// Builds every error payload in this file as JSON. The response is sent with status 201,
        /// so clients detect failure from the ErrorCode field rather than from the HTTP status.
        /// </summary>
        private ActionResult WrapResult(object obj)
        {
            var result = Json(obj);
            result.ContentType = "application/json";
            result.StatusCode = (int)HttpStatusCode.Created;
            return result;
        }       

        /// <summary>
        /// Runs caller-supplied SQL against a datasource identified by id and returns the result of
        /// ExecuteDatasourceQuery.
        /// </summary>
        [HttpPost]
        [Route("/api/datasource/data")]
        [ProducesResponseType(typeof(StreamDataResult), (int)HttpStatusCode.OK)]
        public async Task<IActionResult> QueryDataSourceData(
            [FromBody] DataEndpointQueryModel.DataSource model,
            [FromServices] IExecuteSession executeSession,
            [FromServices] IProviderManager providerMgr)
        {
            var documentTitle = string.Empty;
            try
            {
                ValidateDataSourceModel(model);
                var datasourceEnvelope = await GetDatasourceDocumentAsync(executeSession, model.DatasourceId);
                documentTitle = datasourceEnvelope.Value.Title;
                var datasourceDoc = await GetDatasourceModelAsync(executeSession, datasourceEnvelope.RefId);
                return ExecuteDatasourceQuery(datasourceDoc, model.Sql, model.Parameters, providerMgr);
            }
            catch (StreamDataHostException hostEx)
            {
                var result = Json(hostEx.BadRequest.Value);
                result.ContentType = "application/json";
                result.StatusCode = (int)HttpStatusCode.Created;
                return result;
            }
        }
        /// <summary>
        /// Binds each request parameter to the command and then executes it. The returned reader is
        /// owned by the caller, which must dispose it. A name with a recognized prefix, matched
        /// case-insensitively, takes its value from elsewhere, and any other name takes its value
        /// from the parameter's JSON text.
        /// </summary>
        private DbDataReader ExecuteWithParameter(DbCommand command, List<DataEndpointQueryModel.DataSource.Parameter> queryParameters, IReadOnlyList<DataSourceParameterDefinition> datasourceParameters)
        {
            if (queryParameters is not null && queryParameters.Any())
            {
                foreach (var queryPara in queryParameters)
                {
                    var cmdParameter = command.CreateParameter();
                    var paraName = queryPara.Name.TrimStart('@');
                    cmdParameter.ParameterName = paraName;
                    if (paraName.StartsWith("UserContext_", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // For example, "UserContext_groupId" is cut at 12, the length of
                        // "UserContext_", leaving "groupId". A claim of that type is then looked
                        // up, and a missing claim throws 2301.
                        var contextParaName = paraName.Substring(12).TrimEnd(); // UserContext_groupId, cut from index '12'
                        var matchClaim = User.Claims.FirstOrDefault(c => c.Type.Equals(contextParaName, StringComparison.InvariantCultureIgnoreCase));
                        if (matchClaim is null)
                        {
                            throw new StreamDataHostException(
                                BadRequest(new
                                {
                                    ErrorCode = 2301,
                                    Parameter = contextParaName,
                                    Message = $"Invalid user context property used in parameters."
                                }));
                        }
                        cmdParameter.Value = matchClaim.GetClaimValue();
                    }
                    else if (paraName.StartsWith("OrganizationContext_", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // For example, "OrganizationContext_groupId" is cut at 20, the length of
                        // "OrganizationContext_". The claim sought is "tenant$groupId", and a
                        // missing claim throws 2302.
                        var contextParaName = paraName.Substring(20).TrimEnd(); // OrganizationContext_groupId, cut from index '20'
                        var matchClaim = User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$" + contextParaName, StringComparison.InvariantCultureIgnoreCase));
                        if (matchClaim is null)
                        {
                            throw new StreamDataHostException(
                                BadRequest(new
                                {
                                    ErrorCode = 2302,
                                    Parameter = contextParaName,
                                    Message = $"Invalid organization context property used in parameters."
                                }));
                        }
                        cmdParameter.Value = matchClaim.GetClaimValue();
                    }
                    else if (paraName.StartsWith("DataSourceParameter_", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // This branch binds only when the provider's parameter is a GCDbParameter
                        // and definitions were supplied. A match renames the parameter to the bare
                        // name, marks it as a datasource parameter, and turns a null value into an
                        // empty string.
                        if (cmdParameter is GCDbParameter gcParameter && datasourceParameters != null)
                        {
                            var datasourceParaName = paraName.Substring(20).TrimEnd(); // DataSourceParameter_parameter1, cut from index '20'
                            // Matching accepts either the plain name or "Table.Name". For example,
                            // "DataSourceParameter_Orders.Region" matches a definition with
                            // TableName Orders and Name Region, and the parameter is renamed
                            // "Orders.Region".
                            if (datasourceParameters.Any(p => p.Name.Equals(datasourceParaName, StringComparison.InvariantCultureIgnoreCase) || (p.TableName + "." + p.Name).Equals(datasourceParaName, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                cmdParameter.ParameterName = datasourceParaName;
                                gcParameter.IsDataSourceParameter = true;
                                cmdParameter.Value = queryPara.Value ?? "";
                            }
                        }
                    }
                    else
                    {
                        // deserialize to get the right value
                        var deserializeVal = queryPara.Value is null ? null : JsonConvert.DeserializeObject(queryPara.Value.ToString());

                        // A JSON array is bound as an object[] of its element values. For example,
                        // "[1,2]" becomes a two-element array, so the provider receives a list
                        // value rather than a JArray.
                        if (deserializeVal is JArray)
                        {
                            var jarr = deserializeVal as JArray;
                            cmdParameter.Value = jarr.Select(t => t.ToObject<object>()).ToArray();
                        }
                        else
                        {
                            cmdParameter.Value = deserializeVal;
                        }
                    }

                    command.Parameters.Add(cmdParameter);
                }
            }

            var dataReader = command.ExecuteReader();
            return dataReader;
        }

        /// <summary>
        /// Same flow as QueryDataSourceData, but the query runs through ExecuteDatasourceQueryV1.
        /// It uses the same JSON and 201 status for StreamDataHostException errors.
        /// </summary>
        [HttpPost]
        [Route("/api/v1/datasource/data")]
        [ProducesResponseType(typeof(StreamResult), (int)HttpStatusCode.OK)]
        public async Task<IActionResult> QueryDataSourceDataV1(
            [FromBody] DataEndpointQueryModel.DataSource model,
            [FromServices] IExecuteSession executeSession,
            [FromServices] IProviderManager providerMgr)
        {
            var documentTitle = string.Empty;
            try
            {
                ValidateDataSourceModel(model);
                var datasourceEnvelope = await GetDatasourceDocumentAsync(executeSession, model.DatasourceId);
                documentTitle = datasourceEnvelope.Value.Title;
                var datasourceDoc = await GetDatasourceModelAsync(executeSession, datasourceEnvelope.RefId);
                return ExecuteDatasourceQueryV1(datasourceDoc, model.Sql, model.Parameters, providerMgr);
            }
            catch (StreamDataHostException hostEx)
            {
                var result = Json(hostEx.BadRequest.Value);
                result.ContentType = "application/json";
                result.StatusCode = (int)HttpStatusCode.Created;
                return result;
            }
        }


        /// <summary>
        /// Queries a datasource by id through QueryCore. Unlike the dataset and data model
        /// endpoints, it is given an IStorageSession rather than an IExecuteSession.
        /// </summary>
        [HttpGet]
        [HttpPost]
        [Route("/api/v1/datasource/{id}/query")]
        [ProducesResponseType(typeof(FileContentResult), (int)HttpStatusCode.OK)]
        public Task<IActionResult> QueryDatasource(
            string id,
            [FromServices] IStorageSession storageSession,
            [FromServices] ILogger<DatasetController> logger)
        {
            if (string.IsNullOrEmpty(id))
            {
                return Task.FromResult<IActionResult>(BuildBadRequest(QueryException.QueryErrorCodes.DocumentIdIsEmpty));
            }

            var queryModel = new QueryModel
            {
                DocumentId = id,
                DataProvider = DataProvider.DataSource,
                StorageSession = storageSession
            };
            return QueryCore(queryModel, logger);
        }




       
    }

    public partial class DatasetController
    {

        /// <summary>
        /// Queries a dataset by id through QueryCore, with the execute session acting as the
        /// storage session. An empty id returns BuildBadRequest's DocumentIdIsEmpty response
        /// without calling QueryCore.
        /// </summary>
        [HttpGet]
        [HttpPost]
        [Route("/api/v1/dataset/{id}/query")]
        [ProducesResponseType(typeof(FileContentResult), (int)HttpStatusCode.OK)]
        public Task<IActionResult> QueryDataset(
            string id,
            [FromServices] IExecuteSession executeSession,
            [FromServices] ILogger<DatasetController> logger)
        {
            if (string.IsNullOrEmpty(id))
            {
                return Task.FromResult<IActionResult>(BuildBadRequest(QueryException.QueryErrorCodes.DocumentIdIsEmpty));
            }

            var queryModel = new QueryModel
            {
                DocumentId = id,
                DataProvider = DataProvider.Dataset,
                StorageSession = executeSession,
            };
            return QueryCore(queryModel, logger);
        }
    }

    public partial class DatasetController
    {

        /// <summary>
        /// Queries a data model by id through QueryCore. It differs from the dataset endpoint only
        /// in its provider and in setting QueryType to WAX.
        /// </summary>
        [HttpGet]
        [HttpPost]
        [Route("/api/v1/datamodel/{id}/query")]
        [ProducesResponseType(typeof(FileContentResult), (int)HttpStatusCode.OK)]
        public Task<IActionResult> QueryDataModel(
            string id,
            [FromServices] IExecuteSession executeSession,
            [FromServices] ILogger<DatasetController> logger)
        {
            if (string.IsNullOrEmpty(id))
            {
                return Task.FromResult<IActionResult>(BuildBadRequest(QueryException.QueryErrorCodes.DocumentIdIsEmpty));
            }

            var queryModel = new QueryModel
            {
                DocumentId = id,
                DataProvider = DataProvider.DataModel,
                StorageSession = executeSession,
                QueryType = QueryType.WAX
            };
            return QueryCore(queryModel, logger);
        }
    }
}
